using UnityEngine;
using Xunit;

public class StartSceneTests : Play
{
    [Fact]
    public void StartScreenShowsBestScoreAsksForBannerAndQuitsOnEscape()
    {
        GamePref.updateScore(12);
        Load("StartScene");
        Assert.Equal("BEST SCORE: 12", Text("Canvas/SinglePlayer/Score"));
        Assert.True(Printed("ads: banner show"));
        Host.Key(KeyCode.Escape);
        Assert.True(Host.QuitRequested);
    }

    [Theory]
    [InlineData("Canvas/SinglePlayer/Play", "PlayingScene")]
    [InlineData("Canvas/TwoPlayers", "TwoPlayer")]
    public void ButtonsOpenTheirScenes(string button, string scene)
    {
        Load("StartScene");
        Host.Tap(button);
        Host.Frame();
        Assert.True(Printed("scene: " + scene));
    }
}

/*
 * Tests the start scene through the shared Play helpers. Stored preferences such as best score and
 * coins are set before the scene loads, so the scene reads them when it starts. Each test then
 * drives input through Host with taps, keys, frames and timed runs, and checks printed output
 * lines or UI text and objects by hierarchy path.
 */
using UnityEngine;
using Xunit;

public class StartSceneTests : Play
{
    const string Shop = "Canvas/ShopCoins(Clone)";

    [Fact]
    public void StartScreenShowsBestScoreAsksForBannerAndQuitsOnEscape()
    {
        // Two scores are recorded, 12 then 5, and the screen must show 12, so a lower later score
        // does not replace the best.
        GamePref.updateScore(12);
        GamePref.updateScore(5);
        Load("StartScene");
        Assert.Equal("BEST SCORE: 12", Text("Canvas/SinglePlayer/Score"));
        Assert.True(Printed("ads: banner show"));
        Assert.False(Host.QuitRequested);
        Host.Key(KeyCode.Escape);
        Assert.True(Host.QuitRequested);
    }

    [Theory]
    [InlineData("Canvas/SinglePlayer/Play", "scene: PlayingScene")]
    [InlineData("Canvas/TwoPlayers", "scene: TwoPlayer")]
    public void ButtonsOpenTheirScenes(string button, string line)
    {
        Load("StartScene");
        Host.Tap(button);
        // One more frame is run after the tap before the scene line and the removal of the start
        // UI are checked.
        Host.Frame();
        Assert.Contains(line, Host.Output);
        Assert.Null(Obj("Canvas/SinglePlayer"));
    }

    [Theory]
    [InlineData("Canvas/Rate", "open url: market://details?id=org.example.archerduel")]
    [InlineData("Canvas/MoreGames", "open url: market://search?q=pub:Example")]
    public void RateAndMoreGamesOpenStorePages(string button, string line)
    {
        Load("StartScene");
        Host.Tap(button);
        Assert.Contains(line, Host.Output);
    }

    [Fact]
    public void CoinShopBuysAPackOnlyWhenPaidAndCountsUp()
    {
        GamePref.addCoin(40);
        Load("StartScene");
        Host.Tap("Canvas/ShopCoin");
        Host.Frame();
        // The shop opened from Canvas/ShopCoin shows the 40 coins added before loading.
        Assert.Equal("40", Text(Shop + "/Panel/Coins/NumberOfCoins"));
        Host.Tap(Shop + "/Packs/Pack500");
        // While unpaid, the purchase prints the unpaid line, leaves the balance at 40 and spawns
        // no flying coin.
        Assert.Contains("store: coin pack 1 unpaid", Host.Output);
        Assert.Equal(40, GamePref.getCoin());
        Assert.Null(Obj(Shop + "/CollectedCoin(Clone)"));
        // With Store.paid set, the same tap adds the 500 pack, so 40 + 500 gives 540.
        Store.paid = true;
        Host.Tap(Shop + "/Packs/Pack500");
        Assert.Equal(540, GamePref.getCoin());
        var coin = Obj(Shop + "/CollectedCoin(Clone)").transform;
        var icon = Obj(Shop + "/Panel/Coins/Icon").transform.position;
        var d = Vector3.Distance(coin.position, icon);
        Host.Run(0.3f);
        // After 0.3 s the spawned coin must be more than 50 units closer to the coin icon than it
        // started.
        Assert.True(Vector3.Distance(coin.position, icon) < d - 50);
        Host.Run(1f);
        var shown = int.Parse(Text(Shop + "/Panel/Coins/NumberOfCoins"));
        // At 1.3 s the label must be strictly between 40 and 540, so the count rises over time
        // rather than jumping.
        Assert.InRange(shown, 41, 539);
        Host.Run(1f);
        // By 2.3 s the shop label and the main Canvas/Coin value both read the final 540.
        Assert.Equal("540", Text(Shop + "/Panel/Coins/NumberOfCoins"));
        Assert.Equal("540", Text("Canvas/Coin/Value"));
        Host.Tap(Shop + "/Close");
        Assert.Null(Obj(Shop));
    }
}

/*
 * Checks the menus around a round: the save-me offer after the first death, the game-over screen
 * and its buttons, and pausing. Die kills the player and runs two seconds so the next menu is up
 * before the test looks.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class MenuTests : Play
{
    const string SaveMe = "Canvas/SaveMeMenu", Over = "Canvas/GameOverMenu";
    static StickmanArcherCharacter P() { return Get<StickmanArcherCharacter>("Canvas/Player(Clone)/Character"); }
    static void Die() { P().die(); Host.Run(2); }

    [Fact]
    public void FirstDeathOffersSaveMeCoinsRevivePlayerWithShieldSecondDeathEndsTheGame()
    {
        GamePref.addCoin(1200);
        Load("PlayingScene");
        Die();
        Assert.NotNull(Obj(SaveMe));
        Assert.Equal("00:09", Text(SaveMe + "/Panel/Time/Value"));
        Host.Tap(SaveMe + "/Panel/Coin");
        // After two taps on Coin, the saved coins are 700 of 1200. The player is alive again with
        // a shield that is gone between 4.8 and 5.1 s later.
        Host.Tap(SaveMe + "/Panel/Coin");
        Host.Frame();
        Assert.Equal(700, GamePref.getCoin());
        Assert.True(P().archer.alive);
        Assert.NotNull(P().GetComponentInChildren<ShieldController>());
        Host.Run(4.8f);
        Assert.NotNull(P().GetComponentInChildren<ShieldController>());
        Host.Run(0.3f);
        Assert.Null(P().GetComponentInChildren<ShieldController>());
        Die();
        Assert.Null(Obj(SaveMe));
        Assert.NotNull(Obj(Over));
    }

    // Too few coins (shake; the countdown runs out), a failed ad (countdown starts again), a watched ad, close.
    [Theory]
    [InlineData("Coin", false)]
    [InlineData("Ads", false)]
    [InlineData("Ads", true)]
    [InlineData("Close", false)]
    public void SaveMePaths(string button, bool watched)
    {
        Load("PlayingScene");
        // Waits 5 s into the countdown, then taps. Six seconds on, a failed ad has restarted the
        // countdown so save-me is still up, the coin and close paths are at game over, and a
        // watched ad shows neither. Five more seconds decide between revival and game over.
        Die();
        Host.Run(5);
        if (watched) Advertisement.nextResult = ShowResult.Finished;
        Host.Tap(SaveMe + "/Panel/" + button);
        Assert.Equal(button == "Coin", Get<iTween>("Canvas/Coin") != null);
        Host.Run(6);
        bool ad = button == "Ads";
        Assert.Equal(ad && !watched, Obj(SaveMe) != null);
        Assert.Equal(!ad, Obj(Over) != null);
        Host.Run(5);
        Assert.Equal(watched, P().archer.alive);
        Assert.Equal(!watched, Obj(Over) != null);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(5)]
    public void GameOverShowsScoreBestAndCoinsAndCelebratesANewBest(int best)
    {
        GamePref.updateScore(best);
        Load("PlayingScene");
        Host.Frame();
        // Killing the enemy first gives a score of 1 and 10 coins. A best of 0 is beaten, which
        // brings the firework and the win sound; a best of 5 is kept.
        Object.FindObjectsOfType<StickmanArcherCharacter>().First(c => c.tag == "Enemy").die();
        Die();
        Host.Tap(SaveMe + "/Panel/Close");
        Host.Run(1.5f);
        Assert.Equal("1", Text(Over + "/Param/Score/Value"));
        Assert.Equal(best == 0 ? "1" : "5", Text(Over + "/Param/Best/Value"));
        Assert.Equal("10", Text(Over + "/Param/Coin/Value"));
        Assert.Equal(best == 0 ? 1 : 5, GamePref.getScore());
        Assert.Equal(best == 0, Obj(Over + "/Firework/Spark(Clone)") != null);
        Assert.Equal(best == 0, Host.Show(Over).Contains("audio: win"));
        // each spark goes 2 s after it came, so the bursts of a second apiece don't pile up
        Host.Run(10);
        Assert.InRange(Get<RandomParticle>(Over + "/Firework").transform.childCount, 1, 4);
    }

    [Fact]
    public void PauseStopsGameTimeUntilResumed()
    {
        Load("PlayingScene");
        Host.Drag("Canvas/Player(Clone)/DragConsole", 400, 400, 250, 350);
        // The arrow is in flight when paused. It stays put for a second at time scale 0 and moves
        // more than 10 units within 0.2 s of resuming.
        Host.Tap("Canvas/Pause");
        var arrow = Object.FindObjectsOfType<ArrowController>().First(a => a.status == ArrowController.ArrowStatus.simulating).transform;
        var at = arrow.position;
        Host.Run(1);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(at, arrow.position);
        Host.Tap("Canvas/PauseMenu/Resume");
        Host.Run(0.2f);
        Assert.Equal(1, Time.timeScale);
        Assert.True(arrow.position.x > at.x + 10);
    }

    [Theory]
    [InlineData("Home", "ads: interstitial not loaded", "scene: StartScene")]
    [InlineData("Replay", "ads: interstitial not loaded", "scene: PlayingScene")]
    [InlineData("Share", "share: screenshot", "analytics: event: share/one player/share score/1")]
    public void GameOverButtons(string button, string first, string then)
    {
        Load("PlayingScene");
        Die();
        Host.Tap(SaveMe + "/Panel/Close");
        // The output is cleared after the save-me Close so only the button's lines count. IndexOf
        // returns -1 for a missing line, so a missing then fails the range, and first must come no
        // later than then.
        Host.Output.Clear();
        Host.Tap(Over + "/" + button);
        Host.Frame();
        var all = string.Join("\n", Host.Output);
        Assert.InRange(all.IndexOf(first), 0, all.IndexOf(then));
    }
}

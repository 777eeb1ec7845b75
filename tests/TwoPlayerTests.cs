/*
 * Tests the two-player scene. Each player is a clone under Canvas/Respawn, aims with its own
 * DragConsole and respawns after being killed. A kill scores for the opponent, and the end of
 * Canvas/Clock opens a game-over menu that names the winner. Other checks cover events at 60, 90
 * and 120 seconds. Shared helpers handle start, kill, clock end, spawn-area and loaded-arrow
 * checks.
 */
using UnityEngine;
using Xunit;

public class TwoPlayerTests : Play
{
    const string R = "Canvas/Respawn/", M = "Canvas2/Content/GameOverMenu/";

    /// <summary>
    /// Kill calls die on the player's character, then runs one frame before any scores or respawn
    /// are checked.
    /// </summary>
    static void Kill(string p) { Get<StickmanArcherCharacter>(R + p + "(Clone)/Character").die(); Host.Frame(); }

    /// <summary>
    /// Start runs 0.1 s after loading so that both player clones exist before their paths are
    /// looked up.
    /// </summary>
    static void Start() { Load("TwoPlayer"); Host.Run(0.1f); }

    /// <summary>
    /// EndClock shortens the countdown to 1 s and restarts it. The 1.1 s run then carries it past
    /// zero.
    /// </summary>
    static void EndClock()
    {
        var c = Get<CountdownController>("Canvas/Clock");
        c.duration = 1;
        c.resetTime();
        Host.Run(1.1f);
    }

    /// <summary>
    /// The character must have moved from its fixed start point, (200, 250) for PlayerA and (1080,
    /// 250) otherwise. Both corners of its rect, mapped into GenerateArea's local space, must lie
    /// inside that area.
    /// </summary>
    static void InArea(Transform p)
    {
        var a = (RectTransform)p.Find("GenerateArea");
        var c = (RectTransform)p.Find("Character");
        Assert.NotEqual(Vector3.zero, c.localPosition - new Vector3(p.name.StartsWith("PlayerA") ? 200 : 1080, 250));
        foreach (var v in new[] { c.rect.min, c.rect.max })
            Assert.True(a.rect.Contains(a.InverseTransformPoint(c.TransformPoint(v))));
    }

    /// <summary>
    /// A player counts as loaded while an Arrow exists on its bow. A released drag removes that
    /// arrow.
    /// </summary>
    static bool Loaded(string p) { return Obj(R + p + "(Clone)/Character/Stickman/Bow/Arrow") != null; }

    [Fact]
    public void PlayersAimOwnBowsKillScoresRespawnWithShieldAndClockNamesWinner()
    {
        Start();
        InArea(Obj(R + "PlayerA(Clone)").transform);
        InArea(Obj(R + "PlayerB(Clone)").transform);
        // Dragging PlayerA's console shoots only A's arrow, and B stays loaded.
        Host.Drag(R + "PlayerA(Clone)/DragConsole", 300, 300, 150, 250);
        Assert.False(Loaded("PlayerA"));
        Assert.True(Loaded("PlayerB"));
        Host.Drag(R + "PlayerB(Clone)/DragConsole", 1000, 300, 1150, 250);
        Assert.False(Loaded("PlayerB"));

        Kill("PlayerB");
        Assert.Equal("1", Text("Canvas/ScoreA/Value"));
        Assert.Equal("0", Text("Canvas/ScoreB/Value"));
        var r = Obj("Canvas/Respawn").transform;
        // At 1.9 s the four children under Canvas/Respawn are unchanged. By 2.1 s a fifth child,
        // the new PlayerB with a shield, has been added.
        Host.Run(1.9f);
        Assert.Equal(4, r.childCount);
        Host.Run(0.2f);
        var b = r.GetChild(4);
        Assert.Equal("PlayerB(Clone)", b.name);
        Assert.NotNull(b.Find("Character").GetComponentInChildren<ShieldController>());
        InArea(b);

        Assert.Null(Obj("Canvas2/Content/GameOverMenu"));
        EndClock();
        // The score is 1 to 0, so the left player wins.
        Assert.Equal("LEFT PLAYER WIN", Text(M + "Title"));
        Assert.Equal("1", Text(M + "Param/LeftPlayer/value"));
        Host.Tap(M + "Share");
        Assert.True(Printed("share: "));
        Host.Tap(M + "Home");
        Host.Frame();
        Assert.True(Printed("scene: StartScene"));
    }

    [Theory]
    [InlineData(false, "DRAW MATCH")]
    [InlineData(true, "RIGHT PLAYER WIN")]
    public void GameOverNamesRightWinnerOrDrawThenStopsCountingAndReplays(bool killA, string title)
    {
        Start();
        // Killing A scores 1 for the right side. Without that kill, 0 to 0 gives a draw.
        if (killA) Kill("PlayerA");
        EndClock();
        Assert.Equal(title, Text(M + "Title"));
        Assert.Equal(killA ? "1" : "0", Text(M + "Param/RightPlayer/value"));
        Assert.Equal("0", Text(M + "Param/LeftPlayer/value"));
        // Kills after the game is over must leave both scores unchanged.
        Kill("PlayerB");
        Kill("PlayerA");
        Assert.Equal("0", Text("Canvas/ScoreA/Value"));
        Assert.Equal(killA ? "1" : "0", Text("Canvas/ScoreB/Value"));
        // Output is cleared so that only lines printed after the Replay tap are checked.
        Host.Output.Clear();
        Host.Tap(M + "Replay");
        Host.Frame();
        Assert.True(Printed("ads: interstitial not loaded") && Printed("scene: TwoPlayer"));
    }

    [Fact]
    public void BarrierAt60PlayersMoveAt90BarrierTurnsAt120()
    {
        Start();
        // Timings add to Start's 0.1 s. At 59.6 s there is no barrier, and at 60.6 s there is one.
        Host.Run(59.5f);
        Assert.Null(Obj("Canvas/Barrier"));
        Host.Run(1);
        Assert.NotNull(Obj("Canvas/Barrier"));
        // At 89.6 s PlayerA's character has no MovableObject. At 90.6 s PlayerB's has one, and A's
        // height changes over the next second.
        Host.Run(29);
        var a = Obj(R + "PlayerA(Clone)/Character");
        Assert.Null(a.GetComponent<MovableObject>());
        Host.Run(1);
        Assert.NotNull(Get<MovableObject>(R + "PlayerB(Clone)/Character"));
        var y = a.transform.position.y;
        Host.Run(1);
        Assert.NotEqual(y, a.transform.position.y);
        // Rotate is still false at 119.6 s and true at 120.6 s. The clock then reads a value in
        // the fifties of its first field.
        Host.Run(28);
        Assert.False(Get<Animator>("Canvas/Barrier").GetBool("Rotate"));
        Host.Run(1);
        Assert.True(Get<Animator>("Canvas/Barrier").GetBool("Rotate"));
        Assert.StartsWith("00:5", Text("Canvas/Clock"));
    }
}

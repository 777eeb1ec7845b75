/*
 * Plays PlayingScene and checks the enemy archer: its shooting rhythm, how its shots reach a
 * point, how often it hits, what changes with the score and when the barrier turns. Watch steps
 * frames up to a game time and logs each arrow it finds in the shots field. Tests call it with
 * rising end times and then read the log. xUnit builds a new instance per test, so the log starts
 * empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class EnemyTests : Play
{
    const string Fig = "Canvas/Player(Clone)/Character", Foe = "Canvas/Spawner/Enemy(Clone)";

    // Each arrow in the order it left a bow: x = the time, y = its height at the player's x (or where it stuck).
    readonly Dictionary<ArrowController, Vector2> shots = new Dictionary<ArrowController, Vector2>();

    /// <summary>
    /// Inclusive range check: Near(4.5, 4.53, 0.05) passes, and Near(4.5, 4.56, 0.05) fails.
    /// </summary>
    static void Near(double expected, double actual, double tolerance = 0.01) { Assert.InRange(actual, expected - tolerance, expected + tolerance); }
    /// <summary>
    /// NaN fails both comparisons, so a shot with no recorded height counts as off target.
    /// </summary>
    static bool Aimed(Vector2 shot) { return shot.y >= 170 && shot.y <= 330; }

    /// <summary>
    /// Runs no frame if until is not past Time.time. An arrow's time is taken on the first frame it
    /// is found. Its height is written once, on the first frame it is at x 200 or less or stuck,
    /// and is then kept because y is no longer NaN.
    /// </summary>
    void Watch(float until)
    {
        while (Time.time < until)
        {
            Host.Frame();
            foreach (var a in Object.FindObjectsOfType<ArrowController>())
            {
                if (!shots.TryGetValue(a, out var s))
                    s = new Vector2(Time.time, float.NaN);
                if (float.IsNaN(s.y) && (a.transform.position.x <= 200 || a.status == ArrowController.ArrowStatus.fixedjoint))
                    s.y = a.transform.position.y;
                shots[a] = s;
            }
        }
    }

    [Fact]
    public void EnemyDrawsAndShootsEveryShootDelayAndHoldsFireWhileFrozen()
    {
        Load("PlayingScene");
        var stickman = Obj(Foe + "/Stickman");
        var anim = stickman.GetComponent<Animation>();
        // By 2.9 s nothing has been shot, yet the draw is done: Pulling is at its end, Bowing is
        // halfway and the nocked arrow is back at -28.
        Watch(2.9f);
        Assert.Empty(shots);
        Near(1, anim["Pulling"].normalizedTime);
        Near(0.5, anim["Bowing"].normalizedTime);
        Near(-28, stickman.transform.Find("Bow/Arrow").localPosition.x, 0.1);
        Watch(7.7f);
        var s = shots.Values.ToArray();
        Assert.Equal(2, s.Length);
        Near(4.5, s[1].x - s[0].x, 0.05);
        Assert.False(Aimed(s[0]));
        Watch(11.9f);
        Assert.Equal(2, shots.Count);
        // frozen while drawing the third shot, due at 12.08
        Get<StickmanArcherCharacter>(Fig).freezeEnemy(true);
        Watch(14.9f);
        Assert.Equal(2, shots.Count);
    }

    [Theory]
    [InlineData(500, 400, 0)]
    [InlineData(500, 900, 300)]
    [InlineData(-3000, 311, 800)]
    public void EnemyShotSolvesItsFlightToTheTargetPoint(float x, float y, float speed)
    {
        // A row with speed 0 follows the arrow to the target x, with a cap at game time 5, and
        // checks its height within 5. Any other speed is checked against the launch velocity's
        // magnitude. Assert.Single also fails if any other arrow is present.
        Load("PlayingScene");
        PlayingSceneController.playing = false;
        Host.Frame();
        Get<StickmanArcherCharacter>(Foe).archer.shot(300, new Vector3(x, y));
        var a = Assert.Single(Object.FindObjectsOfType<ArrowController>());
        if (speed > 0)
            Near(speed, a.GetComponent<Rigidbody2D>().velocity.magnitude, 0.5);
        else
        {
            while (a.transform.position.x > x && Time.time < 5)
                Host.Frame();
            Near(y, a.transform.position.y, 5);
        }
    }

    [Fact]
    public void EnemyAimsAfterAFewShotsOffTarget()
    {
        const int count = 5, fewest = 2, most = 4;
        Load("PlayingScene");
        var health = Get<StickmanArcherCharacter>(Fig).health;
        health.maximumHealth = health.currentHealth = 1e5f;
        AutomaticStickmanController.perfectShotCountMin = 3;
        AutomaticStickmanController.perfectShotCountMax = 6;
        AutomaticStickmanController.shootDelay = 3;
        // Watches one second at a time until five shots exist and each of the first five has a
        // height, or until 30 s have passed.
        while ((shots.Count < count || shots.Values.Take(count).Any(s => float.IsNaN(s.y))) && Time.time < 30)
            Watch(Time.time + 1);
        int misses = 0, aimed = 0;
        // Every run of misses before an aimed shot must be 2 to 4 long. For example, miss, miss,
        // aimed, miss passes: the run of 2 resets at the hit, and the trailing 1 passes the final
        // check.
        foreach (var s in shots.Values.Take(count))
        {
            if (!Aimed(s))
            {
                misses++;
                continue;
            }
            Assert.InRange(misses, fewest, most);
            aimed++;
            misses = 0;
        }
        Assert.True(aimed > 0);
        Assert.True(misses <= most);
    }

    /// <summary>
    /// Stage fingerprint as one string: spawner count, whether all spawners move, whether the
    /// barrier is active, the static perfect-shot range and delay, whether the player has a
    /// MovableObject, and the summed maximum health under each spawner's first child, inactive ones
    /// included.
    /// </summary>
    static string Stage()
    {
        var spawners = Object.FindObjectsOfType<AutomaticSpawnController>();
        return string.Join(" ", spawners.Length, spawners.All(s => s.isStickmanMove), Obj("Canvas/Barrier") != null,
            AutomaticStickmanController.perfectShotCountMin, AutomaticStickmanController.perfectShotCountMax, AutomaticStickmanController.shootDelay,
            Obj(Fig).GetComponent<MovableObject>() != null, spawners.Sum(s => s.transform.GetChild(0).GetComponentInChildren<HealthController>(true).maximumHealth));
    }

    [Fact]
    public void StagesChangeExactlyAtTheirScores()
    {
        Load("PlayingScene");
        var game = Get<PlayingSceneController>("Canvas/Controller");
        var changes = new List<int>();
        string last = Stage();
        for (int score = 1; score <= 60; score++)
        {
            game.addScore(1);
            Host.Frame();
            if (Stage() != last)
                changes.Add(score);
            last = Stage();
        }
        Assert.Equal(new[] { 4, 7, 10, 12, 15, 20, 30, 50, 60 }, changes);
        Assert.Equal("2 True True 1 1 3 True 600", last);
        Assert.Equal("60", Text("Canvas/Score/Value"));
        Assert.Equal(2, Object.FindObjectsOfType<AutomaticStickmanController>().Count(c => c.GetComponent<MovableObject>() != null));
        Assert.True(Mathf.Abs(Obj(Fig).transform.position.y - 250) > 20);
    }

    [Fact]
    public void BarrierTurnsAtSixtySecondsAndBackAtOneHundredTwenty()
    {
        Load("PlayingScene");
        PlayingSceneController.playing = false;
        // At 10 fps, Host.Run(t - Time.time) stops half a second either side of 60 s and 120 s,
        // and Rotate is read at each stop.
        Application.targetFrameRate = 10;
        var turn = Get<PlayingSceneController>("Canvas/Controller").barrierPanel.GetComponent<Animator>();
        var seen = new List<bool>();
        foreach (var t in new[] { 59.5f, 60.5f, 119.5f, 120.5f })
        {
            Host.Run(t - Time.time);
            seen.Add(turn.GetBool("Rotate"));
        }
        Assert.Equal(new[] { false, true, true, false }, seen);
    }
}

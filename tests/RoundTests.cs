/*
 * Checks the core of a round: the start state, the drag that aims, pulls and fires, an arrow's
 * flight and sticking, the headshot reward and respawn, and that a death counts once. EnemyAt
 * moves the spawned enemy to a point hit by the standard drag from (400, 300) to (150, 210).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class RoundTests : Play
{
    const string Fig = "Canvas/Player(Clone)/Character", Con = "Canvas/Player(Clone)/DragConsole", Foe = "Canvas/Spawner/Enemy(Clone)";

    static void Near(double expected, double actual, double tolerance = 0.01) { Assert.InRange(actual, expected - tolerance, expected + tolerance); }
    static ArrowController[] Arrows() { return Object.FindObjectsOfType<ArrowController>().ToArray(); }

    static GameObject EnemyAt(float x, float y)
    {
        var e = Obj(Foe);
        e.transform.position = new Vector3(x, y, 0);
        return e;
    }

    [Fact]
    public void RoundStartsWithPlayerCopyEnemyInAFreeSpotScoreZeroAndSavedCoins()
    {
        GamePref.addCoin(35);
        Load("PlayingScene");
        // The scene's Player object is absent or inactive, while its clone starts at 200 health.
        Assert.Null(Obj("Canvas/Player"));
        Assert.Equal(200, Get<StickmanArcherCharacter>(Fig).health.currentHealth);
        var e = Obj(Foe).transform.position;
        Assert.InRange(e.x, 880, 1120);
        Assert.InRange(e.y, 230, 370);
        // seed 7's first draw overlaps the spawner's StickmanMovePoint at (1000,300): the spawn must draw again
        Assert.True(Math.Abs(e.x - 1000) > 30);
        Assert.Equal("0", Text("Canvas/Score/Value"));
        Assert.Equal("35", Text("Canvas/Coin/Value"));
    }

    [Fact]
    public void DragShowsConsoleAimsAndPullsThenFiresAndTheBowReloads()
    {
        Load("PlayingScene");
        var anim = Obj(Fig + "/Stickman").GetComponent<Animation>();
        float aim = 0, pull = 0, nock = 0;
        bool shown = false;
        Get<DragConsoleController>(Con).onDragging.AddListener((p, a) =>
        {
            aim = anim["Bowing"].normalizedTime;
            pull = anim["Pulling"].normalizedTime;
            nock = Obj(Fig + "/Stickman/Bow/Arrow").transform.localPosition.x;
            shown = Obj(Con + "/Pointer-Start") != null && Obj(Con + "/Pointer-End") != null && Obj(Con + "/Line") != null;
        });
        // A drag of 30 by 10 shows the pointers and the line but fires nothing and leaves
        // shootable false.
        Host.Drag(Con, 400, 300, 370, 290);
        Assert.True(shown);
        Assert.Empty(Arrows());
        Assert.False(Get<Animator>(Con).GetBool("shootable"));

        // The standard drag gives aim 0.699 and pull 0.863. The nocked arrow sits at -8 - 20 ×
        // 0.863 = -25.26, and the arrow leaves at 200 + 400 × 0.863 = 545.2, the force used below
        // for a sticking shot. The bow has no arrow for 0.4 s and has one again by 0.55 s.
        Host.Drag(Con, 400, 300, 150, 210);
        Near(0.699, aim);
        Near(0.863, pull);
        Near(-8 - 20 * 0.863, nock, 0.1);
        Assert.True(Get<Animator>(Con).GetBool("shootable"));
        Assert.Null(Obj(Con + "/Pointer-Start"));
        var arrow = Assert.Single(Arrows());
        Near(200 + 0.863 * 400, arrow.GetComponent<Rigidbody2D>().velocity.magnitude, 0.5);
        Assert.Null(Obj(Fig + "/Stickman/Bow/Arrow"));
        Host.Run(0.4f);
        Assert.Null(Obj(Fig + "/Stickman/Bow/Arrow"));
        Host.Run(0.15f);
        Assert.NotNull(Obj(Fig + "/Stickman/Bow/Arrow"));
    }

    [Theory]
    [InlineData(false, 400, 500, 100, 100, 1, 1)]
    [InlineData(true, 150, 300, 400, 210, 0.863, 0.699)]
    [InlineData(true, 400, 400, 430, 440, 0, 0)]
    public void DragGivesPowerAndAimForEitherFacing(bool mirrored, float x1, float y1, float x2, float y2, double power, double aim)
    {
        Load("PlayingScene");
        var stickman = Obj(Fig + "/Stickman");
        if (mirrored)
            stickman.transform.localScale = new Vector3(-1, 1, 1);
        var anim = stickman.GetComponent<Animation>();
        float pull = -1, bow = -1;
        // Starting at -1 makes the checks fail if onDragging never fires. The mirrored row
        // reverses the standard drag and expects the standard drag's values.
        Get<DragConsoleController>(Con).onDragging.AddListener((p, a) => { pull = anim["Pulling"].normalizedTime; bow = anim["Bowing"].normalizedTime; });
        Host.Drag(Con, x1, y1, x2, y2);
        Near(power, pull);
        Near(aim, bow);
    }

    // An arrow without its flash child sticks and hurts as well; a limb four times the arrow's mass
    // takes the hit without a spray of blood.
    [Theory]
    [InlineData(true, 1, true)]
    [InlineData(false, 1, true)]
    [InlineData(true, 4, false)]
    public void ArrowFliesUnderGravityTurnsWithItsFlightAndSticksInTheEnemy(bool flash, float limbMass, bool spray)
    {
        Load("PlayingScene");
        var e = EnemyAt(1100, 280);
        foreach (var limb in e.GetComponentsInChildren<Rigidbody2D>()) limb.mass = limbMass;
        var bow = Get<StickmanArcherCharacter>(Fig).archer.bow;
        if (!flash)
        {
            // The copy without fire arrow becomes the bow's prefab for this test's shots.
            bow.arrowPrefab = Object.Instantiate(bow.arrowPrefab, null);
            Object.Destroy(bow.arrowPrefab.transform.Find("fire arrow").gameObject);
        }
        Host.Drag(Con, 400, 300, 150, 210);
        var a = Arrows().Single(x => x.status == ArrowController.ArrowStatus.simulating);
        var body = a.GetComponent<Rigidbody2D>();
        Vector2 v0 = body.velocity, v = v0;
        float rot = 0;
        // v and rot keep the values from the last frame before the arrow stops simulating, or
        // before 4 s.
        while (a.status == ArrowController.ArrowStatus.simulating && Time.time < 4)
        {
            v = body.velocity;
            rot = a.transform.eulerAngles.z;
            Host.Frame();
        }
        // Gravity lowers the vertical speed by more than 400 while the horizontal speed holds
        // within 1.
        Assert.True(v.y < v0.y - 400);
        Near(v0.x, v.x, 1);
        Assert.InRange(rot, 300, 340);
        // The wrap maps the gap between the transform angle (0 to 360) and the velocity angle
        // (-180 to 180) into -180..180. For example, rot 320 against -40 gives a gap of 360, and
        // (360 + 540) % 360 - 180 = 0.
        Near(0, (rot - Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg + 540) % 360 - 180, 5);
        Assert.Equal(ArrowController.ArrowStatus.fixedjoint, a.status);
        Assert.Equal(e, a.GetComponentInParent<StickmanArcherCharacter>().gameObject);
        // The hit leaves the enemy at 100 health with the bar's top at half scale and a
        // BloodController attached. The spray object shows only for limb mass 1.
        Assert.Equal(100, e.GetComponentInChildren<HealthController>().currentHealth);
        Near(0.5, e.transform.Find("Health/Top").localScale.x);
        Assert.NotNull(e.GetComponentInChildren<BloodController>());
        Assert.Equal(spray, Obj("Canvas/Blood(Clone)") != null);
        Assert.Null(e.transform.Find("HeadshotTip(Clone)"));
        var shown = Host.Show(Foe);
        Assert.Contains("audio: behit", shown);
        Assert.Contains("anim: beHit", shown);
    }

    [Theory]
    [InlineData(545, true)]
    [InlineData(45, false)]
    public void ArrowSticksOnlyWhenItHitsFastAndHeadOn(float force, bool sticks)
    {
        Load("PlayingScene");
        PlayingSceneController.playing = false;
        var barrier = Get<PlayingSceneController>("Canvas/Controller").barrierPanel;
        barrier.gameObject.SetActive(true);
        barrier.position = new Vector3(300, 240, 0);
        // With the barrier at (300, 240), the 545 shot sticks and is parented to it, and the 45
        // shot does not.
        Get<StickmanArcherCharacter>(Fig).archer.shot(force, new Vector3(float.NaN, float.NaN));
        var a = Assert.Single(Arrows());
        Host.Run(1.2f);
        Assert.Equal(sticks, a.transform.parent == barrier);
        Assert.Equal(sticks, a.status == ArrowController.ArrowStatus.fixedjoint);
    }

    [Fact]
    public void HeadshotKillsTheEnemyForFifteenCoinsAPointAndANewEnemyTwoSecondsLater()
    {
        Load("PlayingScene");
        var e = EnemyAt(1100, 243);
        var health = e.GetComponentInChildren<HealthController>();
        var head = e.transform.Find("Stickman/Head");
        Host.Drag(Con, 400, 300, 150, 210);
        // Frames run until the enemy's health reaches 0 or 4 s pass, plus one more frame. The
        // headshot pays 15 coins, where a body kill pays 10, and no enemy controller exists until
        // a new one appears between 1.8 and 2.1 s later.
        while (health.currentHealth > 0 && Time.time < 4)
            Host.Frame();
        Host.Frame();
        Assert.NotNull(e.transform.Find("HeadshotTip(Clone)"));
        Assert.Equal(15, GamePref.getCoin());
        Assert.Equal(15, Get<PlayingSceneController>("Canvas/Controller").collectedCoin);
        Assert.Equal("1", Text("Canvas/Score/Value"));
        Assert.Empty(Object.FindObjectsOfType<AutomaticStickmanController>());
        float y = head.position.y;
        Host.Run(1.8f);
        Assert.True(head.position.y < y - 100);
        Assert.Empty(Object.FindObjectsOfType<AutomaticStickmanController>());
        Host.Run(0.3f);
        Assert.Single(Object.FindObjectsOfType<AutomaticStickmanController>());
        Assert.Equal("15", Text("Canvas/Coin/Value"));
    }

    [Fact]
    public void ADeathCountsOnceWhateverHitsTheBodyAfter()
    {
        Load("PlayingScene");
        Host.Frame();
        var enemy = Get<StickmanArcherCharacter>(Foe);
        enemy.health.addHealth(-150);
        enemy.health.addHealth(-150);
        enemy.health.addHealth(-150);
        // Three hits of 150 and an extra die call still give a score of 1 and 10 coins.
        enemy.die(null, Vector2.up);
        Host.Frame();
        Assert.Equal("1", Text("Canvas/Score/Value"));
        Assert.Equal(10, GamePref.getCoin());
        Assert.Equal(10, Get<PlayingSceneController>("Canvas/Controller").collectedCoin);
    }
}

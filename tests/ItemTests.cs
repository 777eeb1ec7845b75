/*
 * Checks items in PlayingScene: the timed drop from the top, the effect an arrow applies when it
 * passes through an item, the bomb, the health pickup, and the coins or stock spent through the
 * item panel and the pause-menu shop. Drop places an item prefab at a point, and Shoot makes a
 * drag whose arrow crosses (460, 356), so most tests drop there and then shoot. Effects are read
 * as four flags: shield child, health at 150, enemy frozen and arrow damage 200.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ItemTests : Play
{
    static StickmanArcherCharacter P() { return Get<StickmanArcherCharacter>("Canvas/Player(Clone)/Character"); }
    static StickmanArcherCharacter Enemy() { return Object.FindObjectsOfType<StickmanArcherCharacter>().First(c => c.tag == "Enemy"); }

    // Puts the scene's item asset i (shield, health, freeze, superarrow, bomb, HealthPickup) under ItemSpawn.
    static Transform Drop(int i, float x, float y)
    {
        var s = Get<ItemSpawnController>("Canvas/ItemSpawn");
        return Object.Instantiate(s.items[i], new Vector2(x, y), Quaternion.identity, s.transform);
    }

    // The arrow of this drag passes (460, 356).
    static void Shoot() { Host.Drag("Canvas/Player(Clone)/DragConsole", 400, 400, 250, 350); Host.Run(1); }

    [Fact]
    public void ItemsDropFromTheTopAtRandomTimes()
    {
        Load("PlayingScene");
        // Nothing drops by 4.9 s. One item is under ItemSpawn by 5.1 s, somewhere in x 420 to 860
        // at height 700 (rounded to whole units), and it has fallen below 690 two seconds later.
        Host.Run(4.9f);
        Assert.Equal(0, Obj("Canvas/ItemSpawn").transform.childCount);
        Host.Run(0.2f);
        var item = Obj("Canvas/ItemSpawn").transform.GetChild(0);
        Assert.InRange(item.position.x, 420, 860);
        Assert.Equal(700, item.position.y, 0);
        Host.Run(2);
        Assert.True(item.position.y < 690);
        // the next one comes 5 to 10 s after the first
        var seen = new System.Collections.Generic.HashSet<Transform>();
        // Every child ever seen is kept, so a second item before 10.1 s fails Assert.Single, and
        // exactly two must be seen by 15.2 s.
        while (Time.time < 15.2f)
        {
            Host.Frame();
            foreach (Transform c in Obj("Canvas/ItemSpawn").transform) seen.Add(c);
            if (Time.time < 10.1f) Assert.Single(seen);
        }
        Assert.Equal(2, seen.Count);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(3)]
    public void ArrowThroughAnItemAppliesIt(int i)
    {
        Load("PlayingScene");
        var p = P();
        // Takes 150 off so the health item shows as a rise to 150. The item == null check uses
        // Unity's equality, which is true once the object is destroyed.
        p.health.addHealth(-150);
        var item = Drop(i, 460, 356);
        Shoot();
        Assert.True(item == null);
        bool[] applied = { p.GetComponentInChildren<ShieldController>() != null, p.health.currentHealth == 150, Enemy().frozen, p.archer.bow.arrowDamage == 200 };
        // Only flag i may be true; for example, i = 2 expects false, false, true, false.
        Assert.Equal(Enumerable.Range(0, 4).Select(k => k == i), applied);
        Host.Run(5);
        // shield 5 s and freeze 3 s are over
        Assert.False(p.GetComponentInChildren<ShieldController>() != null || Enemy().frozen);
    }

    [Fact]
    public void ASuperShotFlashesAndTheReloadedArrowIsPlain()
    {
        Load("PlayingScene");
        // The arrow fired after superArrow has an active fire arrow child, and a second later the
        // bow shows no playing particles.
        P().superArrow();
        Host.Drag("Canvas/Player(Clone)/DragConsole", 400, 400, 250, 350);
        Assert.NotNull(Obj("Arrow(Clone)/fire arrow"));
        Host.Run(1);
        Assert.DoesNotContain("particles: playing", Host.Show("Canvas/Player(Clone)/Character/Stickman/Bow"));
    }

    [Fact]
    public void WithForceUseItemOffTheItemGoesToThePanel()
    {
        Load("PlayingScene");
        // With forceUseItem cleared, the shield hit is banked: the saved shield count becomes 1
        // and no shield is applied. The item is gone within half a second, and the panel shows 1.
        P().forceUseItem = false;
        var item = Drop(0, 460, 356);
        Shoot();
        Assert.Equal(1, GamePref.getShield());
        Assert.Null(P().GetComponentInChildren<ShieldController>());
        Host.Run(0.5f);
        Assert.True(item == null);
        Assert.Equal("1", Text("Canvas/ItemPanel/shield/number/text"));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void BombHitByAnArrowKillsUnshieldedArchersInItsRadius(bool shield)
    {
        Load("PlayingScene");
        if (shield) P().addShield(true, 5);
        // The bomb sits at (350, 335) on the arrow's path. A shielded player survives and the
        // freeExplode sound plays, an unshielded one dies, and the enemy lives either way.
        Drop(4, 350, 335);
        Shoot();
        Assert.Contains(shield ? "audio: freeExplode" : "audio: damageExplode", Host.Show("Canvas/ItemSpawn"));
        Assert.Equal(shield, P().archer.alive);
        Assert.True(Enemy().archer.alive);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void HealthPickupRefillsItsToucher(bool byArrow)
    {
        Load("PlayingScene");
        var p = P();
        p.health.addHealth(-150);
        // At (200, 312) the pickup touches the player without a shot. Either way, health goes from
        // 50 back to 200 and the pickup is gone.
        var item = byArrow ? Drop(5, 460, 356) : Drop(5, 200, 312);
        if (byArrow) Shoot(); else Host.Run(0.1f);
        Assert.Equal(200, p.health.currentHealth);
        Assert.True(item == null);
    }

    [Theory]
    [InlineData("shield", 30)]
    [InlineData("health", 20)]
    [InlineData("freeze", 40)]
    [InlineData("superarrow", 10)]
    public void PanelButtonsChargeTheirPriceWhenTheEffectApplies(string b, int price)
    {
        GamePref.addCoin(100);
        Load("PlayingScene");
        var p = P();
        p.health.addHealth(-150);
        Host.Tap("Canvas/ItemPanel/" + b);
        Host.Frame();
        Assert.Equal(100 - price, GamePref.getCoin());
        bool[] applied = { p.GetComponentInChildren<ShieldController>() != null, p.health.currentHealth == 150, Enemy().frozen, p.archer.bow.arrowDamage == 200 };
        Assert.Equal(new[] { "shield", "health", "freeze", "superarrow" }.Select(n => n == b), applied);
        // A second tap charges again only for health, which is still below full: at price 20 the
        // coins go 100 → 80 → 60. The others stay at 100 - price, and the coin label shows the
        // same value a second later.
        Host.Tap("Canvas/ItemPanel/" + b);
        Assert.Equal(100 - price - (b == "health" ? price : 0), GamePref.getCoin());
        Host.Run(1);
        Assert.Equal((100 - price - (b == "health" ? price : 0)).ToString(), Text("Canvas/Coin/Value"));
    }

    [Fact]
    public void PanelChargesNothingWithoutEffectOrWithTooFewCoins()
    {
        GamePref.addCoin(25);
        Load("PlayingScene");
        // Health is full, so the health button charges nothing and adds no iTween to the coin
        // label. Shield costs 30 against 25 coins, so it is refused and the label gets an iTween.
        Host.Tap("Canvas/ItemPanel/health");
        Assert.Equal(25, GamePref.getCoin());
        Assert.Null(Get<iTween>("Canvas/Coin"));
        Host.Tap("Canvas/ItemPanel/shield");
        Assert.Equal(25, GamePref.getCoin());
        Assert.Null(P().GetComponentInChildren<ShieldController>());
        Assert.NotNull(Get<iTween>("Canvas/Coin"));
    }

    [Fact]
    public void PanelShowsTheStockAtStartAndKeepsItsOpenStateAcrossRuns()
    {
        GamePref.addShield(2);
        Load("PlayingScene");
        Assert.Equal("2", Text("Canvas/ItemPanel/shield/number/text"));
        Assert.Equal(new[] { 1, 0.3f }, new[] { "shield", "health" }.Select(n => Get<Image>("Canvas/ItemPanel/" + n + "/icon").color.a));
        // The panel button toggles the panel. The last state is saved under the panel pref, 0 when
        // closed and 1 when open, and the next Load restores it closed.
        Host.Tap("Canvas/ItemPanelButton");
        Assert.Null(Obj("Canvas/ItemPanel/shield"));
        Host.Tap("Canvas/ItemPanelButton");
        Assert.NotNull(Obj("Canvas/ItemPanel/shield"));
        Host.Tap("Canvas/ItemPanelButton");
        Assert.Null(Obj("Canvas/ItemPanel/shield"));
        Assert.Equal(0, PlayerPrefs.GetInt("panel"));
        Load("PlayingScene");
        Assert.Null(Obj("Canvas/ItemPanel/shield"));
        Host.Tap("Canvas/ItemPanelButton");
        Assert.NotNull(Obj("Canvas/ItemPanel/shield"));
        Assert.Equal(1, PlayerPrefs.GetInt("panel"));
    }

    [Theory]
    [InlineData("shield")]
    [InlineData("health")]
    [InlineData("freeze")]
    [InlineData("superarrow")]
    public void ShopSellsAnItemForFiftyCoinsAndDimsEmptyButtons(string b)
    {
        GamePref.addCoin(60);
        Load("PlayingScene");
        Host.Tap("Canvas/Pause");
        // A buy costs 50, leaving 10 of the 60 coins. Only the bought item's stock, count text and
        // full-alpha icon change, and only its ButtonLurchController is enabled; the rest stay at
        // 0.3 alpha.
        Host.Tap("Canvas/PauseMenu/ItemShop/" + b);
        Assert.Equal(10, GamePref.getCoin());
        var names = new[] { "shield", "health", "freeze", "superarrow" };
        Assert.Equal(names.Select(n => n == b ? 1 : 0), new[] { GamePref.getShield(), GamePref.getHealth(), GamePref.getFreeze(), GamePref.getSA() });
        foreach (var n in names)
        {
            Assert.Equal(n == b ? "1" : "0", Text("Canvas/ItemPanel/" + n + "/number/text"));
            Assert.Equal(n == b ? 1 : 0.3f, Get<Image>("Canvas/ItemPanel/" + n + "/icon").color.a, 3);
            Assert.Equal(n == b, Get<ButtonLurchController>("Canvas/ItemPanel/" + n).enabled);
        }
        // A second buy with 10 coins is refused, and the coin label gets an iTween.
        Host.Tap("Canvas/PauseMenu/ItemShop/" + b);
        Assert.Equal(10, GamePref.getCoin());
        Assert.NotNull(Get<iTween>("Canvas/Coin"));
    }
}

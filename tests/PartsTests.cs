/*
 * Checks JointUtility's copy of HingeJoint2D settings between figures as one JSON object per line.
 * Also checks how ButtonLurchController answers a press and how often interstitial ads are
 * requested.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PartsTests : Play
{
    const string P = "Canvas/Player(Clone)/Character/Stickman", E = "Canvas/Spawner/Enemy(Clone)/Stickman";

    static HingeJoint2D J(string fig, string part) { return Obj(fig).transform.Find(part).GetComponent<HingeJoint2D>(); }

    [Fact]
    public void JointsGoToJsonLinesAndBackOntoAnotherFigureByName()
    {
        Load("PlayingScene");
        var h = J(P, "Head");
        // Extreme values survive the trip: the infinite motor torque comes back as float.MaxValue,
        // breakForce reads float.MaxValue, and exporting the enemy gives the same text.
        h.limits = new JointAngleLimits2D { min = -30, max = float.MaxValue };
        h.motor = new JointMotor2D { motorSpeed = 50, maxMotorTorque = float.PositiveInfinity };
        h.useMotor = true;
        var json = JointUtility.toJson(Obj(P));
        // Expects four lines once the trailing newline is trimmed.
        Assert.Equal(4, json.Trim().Split('\n').Length);
        JointUtility.fromJson(Obj(E), json);
        var e = J(E, "Head");
        Assert.Equal(-30, e.limits.min);
        Assert.Equal(float.MaxValue, e.limits.max);
        Assert.Equal(float.MaxValue, e.motor.maxMotorTorque);
        Assert.Equal(float.MaxValue, e.breakForce);
        Assert.True(e.useMotor);
        Assert.Equal(json, JointUtility.toJson(Obj(E)));
    }

    [Fact]
    public void JointNamesMatchIgnoringCaseAndTheFirstEntryWins()
    {
        Load("PlayingScene");
        var leg = J(E, "Leg_L").limits;
        // hEAD matches Head regardless of case and is applied. The later Head entry after the
        // blank line is ignored, and Leg_L is untouched.
        JointUtility.fromJson(Obj(E), "{\"name\":\"hEAD\",\"useLimits\":true,\"min\":-5,\"max\":5}\n\n{\"name\":\"Head\",\"min\":-9}\n");
        var e = J(E, "Head");
        Assert.Equal(-5, e.limits.min);
        Assert.Equal(5, e.limits.max);
        Assert.True(e.useLimits);
        Assert.Equal(leg, J(E, "Leg_L").limits);
    }

    [Fact]
    public void ButtonPressBouncesAndClicksThenReleaseRaisesOnClicked()
    {
        Load("StartScene");
        var b = Get<ButtonLurchController>("Canvas/Rate");
        int t = 0, c = 0;
        b.onTouched.AddListener(() => t = Time.frameCount);
        b.onClicked.AddListener(() => c = Time.frameCount);
        Host.Tap("Canvas/Rate");
        // onTouched fires on an earlier frame than onClicked.
        Assert.True(t > 0 && t < c);
        var shown = Host.Show("Canvas/Rate");
        Assert.Contains("anim: Lurch", shown);
        Assert.Contains("audio: click", shown);
    }

    [Fact]
    public void DisabledButtonNeitherBouncesNorSounds()
    {
        Load("StartScene");
        var b = Get<ButtonLurchController>("Canvas/Rate");
        var touched = 0;
        b.onTouched.AddListener(() => touched++);
        b.enabled = false;
        Host.Tap("Canvas/Rate");
        Assert.Equal(0, touched);
        var shown = Host.Show("Canvas/Rate");
        Assert.DoesNotContain("anim:", shown);
        Assert.DoesNotContain("audio:", shown);
    }

    [Fact]
    public void AdsAskedAtStartAndInterstitialAtMostOnceASecond()
    {
        Load("StartScene");
        Assert.True(Printed("ads: banner requested"));
        // One interstitial request comes with the load. Two calls at 0.5 s add one, a call at 1.4
        // s adds none, and a call at 1.6 s adds one.
        Assert.Equal(1, Asked());
        Host.Run(0.5f);
        GlobalFunction.showInterstitialAds();
        GlobalFunction.showInterstitialAds();
        Assert.Equal(2, Asked());
        Host.Run(0.9f);
        GlobalFunction.showInterstitialAds();
        Assert.Equal(2, Asked());
        Host.Run(0.2f);
        GlobalFunction.showInterstitialAds();
        Assert.Equal(3, Asked());
    }

    static int Asked() { return Host.Output.Count(l => l == "ads: interstitial requested"); }
}

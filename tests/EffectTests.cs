/*
 * Triggers each effect of the pack in a new Host and checks, frame by frame, what it did to the
 * stub game objects, the sounds and Time.timeScale. Timings are checked to the frame: an effect
 * lasting n seconds ends on frame n × 60 after its trigger. Refusals are checked as well, as
 * Failure_Temporary or Retry, while an effect, its timer or its cooldown runs. Static state such
 * as Time.timeScale carries over between tests, which relies on HostTest's cleanup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CCEffects;
using UnityEngine;
using WarpWorld.CrowdControl;
using Xunit;

public class EffectTests : HostTest
{
    ArmScript_v2[] Arms => new[] { host.Climber.arm_Left, host.Climber.arm_Right };

    /// <summary>
    /// Each row gives the ID, the duration in seconds, a reader of the changed value, the value
    /// while the effect runs and the value after it stops. The values are boxed, so a float such as
    /// 100f only equals another float.
    /// </summary>
    public static TheoryData<string, int, Func<Host, object>, object, object> Switches => new()
    {
        { "fadetoblack", 3, h => h.Fade.dark, true, false },
        { "disableleftarm", 3, h => h.Climber.arm_Left.listenToInput, false, true },
        { "disablerightarm", 3, h => h.Climber.arm_Right.listenToInput, false, true },
        { "invertgrab", 30, h => h.Menu.grabInverted, true, false },
        { "fasthands", 30, h => h.Climber.mouseSpeed, 100f, 0.5f },
        { "floatplayer", 4, h => h.Climber.frozen, true, false },
    };

    [Theory, MemberData(nameof(Switches))]
    public void TimedEffectSwitchesForItsDuration(string id, int seconds, Func<Host, object> read, object during, object after)
    {
        Assert.Equal(EffectResult.Success, host.Trigger(id));
        // For fadetoblack, 3 × 60 − 1 = 179 frames still show the effect. The 180th frame is its
        // last update and stops it.
        host.Run(seconds * Host.FramesPerSecond - 1);
        Assert.Equal(during, read(host));
        host.Frame();
        Assert.Equal(after, read(host));
    }

    [Fact]
    public void FadeRefusesASecondFadeAndNewGameWhileDark()
    {
        host.Trigger("fadetoblack");
        // While the screen is dark, a second fade and newgame are both refused. After 180 frames
        // the fade has stopped and newgame succeeds.
        Assert.Equal(EffectResult.Failure_Temporary, host.Trigger("fadetoblack"));
        Assert.Equal(EffectResult.Failure_Temporary, host.Trigger("newgame"));
        Seconds(3);
        Assert.Equal(EffectResult.Success, host.Trigger("newgame"));
    }

    [Theory]
    [InlineData("disableleftarm", "disablerightarm")]
    [InlineData("disablerightarm", "disableleftarm")]
    public void DisablingAnArmNeedsBothArmsTakingInput(string id, string other)
    {
        host.Trigger(id);
        // One frame after the first arm is disabled, disabling the other is refused, so both arms
        // are never off at once.
        host.Frame();
        Assert.Equal(EffectResult.Failure_Temporary, host.Trigger(other));
    }

    [Fact]
    public void LaunchPlayerPushesOnceWithTheBigFallVoice()
    {
        Assert.Equal(EffectResult.Success, host.Trigger("launchplayer"));
        host.Frame();
        var force = Assert.Single(host.Rigidbody.forcesReceived);
        // One push only, with x in −7500..7499 and y in 70000..99999, and one big-fall voice.
        Assert.InRange(force.x, -7500, 7499);
        Assert.InRange(force.y, 70000, 99999);
        Assert.Equal(new[] { "VoiceBigFall" }, host.Sounds.played);
    }

    [Fact]
    public void BumpPlayerPushesEveryFewUpdatesThenCoolsDown()
    {
        Assert.Equal(EffectResult.Success, host.Trigger("bumpplayer"));
        var bumps = new List<int>();
        // Runs 900 frames (15 seconds) and records the frame on which each new force arrives.
        for (int frame = 0; frame < 15 * Host.FramesPerSecond; frame++)
        {
            host.Frame();
            if (host.Rigidbody.forcesReceived.Count > bumps.Count)
                bumps.Add(frame);
            if (frame == 0)
                Assert.Equal(EffectResult.Failure_Temporary, host.Trigger("bumpplayer")); // its timer runs
        }

        Assert.Equal(0, bumps[0]);
        // The first bump is on frame 0 and the last on frame 899 or earlier, with gaps of 35 to 54
        // frames. Integer division gives 1 + 16 = 17 to 1 + 25 = 26 bumps.
        Assert.InRange(bumps.Count, 1 + 899 / 54, 1 + 899 / 35);
        Assert.All(bumps.Zip(bumps.Skip(1)), pair => Assert.InRange(pair.Second - pair.First, 35, 54));
        // Each axis is pushed by 5000 to 9999 either way, and each push has one upset voice.
        Assert.All(host.Rigidbody.forcesReceived, force => Assert.True(force.x is >= 5000 and <= 9999 or >= -10000 and <= -5001
            && force.y is >= 5000 and <= 9999 or >= -10000 and <= -5001, force.ToString()));
        Assert.Equal(bumps.Count, host.Sounds.played.Count(sound => sound == "VoiceUpset"));

        Assert.Equal(EffectResult.Failure_Temporary, host.Trigger("bumpplayer")); // its cooldown runs
        // Ten frames after the effect ends, the cooldown is over.
        host.Run(10);
        Assert.Equal(EffectResult.Success, host.Trigger("bumpplayer"));
    }

    [Fact]
    public void GiveCrownShowsTheHatOnce()
    {
        // The hat is shown without confetti and the unlock sound plays. A second crown is refused
        // while the hat shows.
        Assert.Equal(EffectResult.Success, host.Trigger("givecrown"));
        host.Frame();
        Assert.True(host.Hat.activeSelf);
        Assert.Equal(new[] { false }, host.Climber.hatsSpawned);
        Assert.Equal(new[] { "ItemUnlock" }, host.Sounds.played);
        Assert.Equal(EffectResult.Failure_Temporary, host.Trigger("givecrown"));
    }

    [Fact]
    public void TakeCrownHidesAShownHat()
    {
        // Retry while no hat shows; once the hat is set active, the crown is taken.
        Assert.Equal(EffectResult.Retry, host.Trigger("takecrown"));
        host.Hat.SetActive(true);
        Assert.Equal(EffectResult.Success, host.Trigger("takecrown"));
        host.Frame();
        Assert.False(host.Hat.activeSelf);
        Assert.Equal(new[] { "ItemUnlock" }, host.Sounds.played);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ConfettiLeavesTheHatAsItWas(bool shown)
    {
        host.Hat.SetActive(shown);
        // SpawnHat is called with confetti, yet the hat keeps the state it had before.
        Assert.Equal(EffectResult.Success, host.Trigger("confetti"));
        host.Frame();
        Assert.Equal(new[] { true }, host.Climber.hatsSpawned);
        Assert.Equal(shown, host.Hat.activeSelf);
    }

    [Theory]
    [InlineData("speedupgame", 40, 2f, "slowdowngame")]
    [InlineData("slowdowngame", 60, 0.5f, "speedupgame")]
    public void SpeedEffectsScaleTimeOneAtATime(string id, int seconds, float scale, string other)
    {
        Assert.Equal(EffectResult.Success, host.Trigger(id));
        host.Frame();
        // The scale holds while the effect runs, and the opposite speed effect is refused.
        Assert.Equal(scale, Time.timeScale);
        Assert.Equal(EffectResult.Failure_Temporary, host.Trigger(other));

        // 40 or 60 seconds, that is 2400 or 3600 frames, bring the scale back to 1. The opposite
        // effect is still refused until ten more frames pass.
        Seconds(seconds);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(EffectResult.Failure_Temporary, host.Trigger(other)); // the reset still runs
        host.Run(10);
        Assert.Equal(EffectResult.Success, host.Trigger(other));
    }

    [Fact]
    public void NewGameStartsANewGame()
    {
        Assert.Equal(EffectResult.Success, host.Trigger("newgame"));
        host.Frame();
        Assert.Equal(new[] { true }, host.Menu.newGames);
    }

    [Theory]
    [InlineData("flipcamera90", 90f, 270f)]
    [InlineData("flipcamera180", 180f, 180f)]
    public void FlipTurnsTheCameraOnceUntilItStops(string id, float roll, float otherRoll)
    {
        // Either direction of turn is accepted, so a 90° flip reads 90 or 270. Meanwhile another
        // flip is refused and spincamera gets Retry.
        Assert.Equal(EffectResult.Success, host.Trigger(id));
        Seconds(1);
        Assert.Contains(host.Roll, new[] { roll, otherRoll });
        Assert.Equal(EffectResult.Failure_Temporary, host.Trigger("flipcamera180"));
        Assert.Equal(EffectResult.Retry, host.Trigger("spincamera"));

        // After 45 seconds in all, the roll is back to 0.
        Seconds(44);
        Assert.Equal(0f, host.Roll);
    }

    [Fact]
    public void SpinCameraTurnsADegreeEveryFourthFrame()
    {
        Assert.Equal(EffectResult.Success, host.Trigger("spincamera"));
        // The roll reads 1 after four frames and 2 after the fifth.
        host.Run(4);
        Assert.Equal(1f, host.Roll);
        host.Frame();
        Assert.Equal(2f, host.Roll);
        Assert.Equal(EffectResult.Retry, host.Trigger("spincamera"));
        Assert.Equal(EffectResult.Failure_Temporary, host.Trigger("flipcamera90"));

        // After 45 seconds the roll is 0 again, and the next spin counts its degrees from there.
        Seconds(45);
        Assert.Equal(0f, host.Roll);
        host.Trigger("spincamera");
        host.Frame();
        Assert.Equal(1f, host.Roll); // the next spin starts from zero
    }

    [Theory]
    [InlineData("strongarms", 130f, 2f, "weakarms")]
    [InlineData("weakarms", 50f, 0.8f, "strongarms")]
    public void ArmEffectsSetStrengthThenCoolDown(string id, float strength, float friction, string other)
    {
        // Both arms get the effect's strength and friction; the opposite arm effect gets Retry.
        Assert.Equal(EffectResult.Success, host.Trigger(id));
        host.Frame();
        Assert.All(Arms, arm => Assert.Equal((strength, friction), (host.Strength(arm), host.Friction(arm))));
        Assert.Equal(EffectResult.Retry, host.Trigger(other));

        Seconds(60);
        // Once the effect has stopped, values set by hand are put back on the next frame:
        // maxVelocity to 25 and strength to 75. The same effect then answers Retry until 30 more
        // frames pass.
        Base.setProperty(host.Body, "maxVelocity", 40f);
        Base.setProperty(host.Climber.arm_Left, "strength", 90f);
        host.Frame();
        Assert.Equal(25f, host.MaxVelocity);
        Assert.All(Arms, arm => Assert.Equal(75f, host.Strength(arm)));
        Assert.Equal(EffectResult.Retry, host.Trigger(id));

        host.Run(30);
        Assert.Equal(EffectResult.Success, host.Trigger(other));
    }

    [Fact]
    public void SuperGripKeepsItsFrictionOverAnArmEffect()
    {
        Assert.Equal(EffectResult.Success, host.Trigger("supergrip"));
        // Grip friction of 30 stays on both arms after strongarms is triggered on top of it.
        host.Trigger("strongarms");
        host.Frame();
        Assert.All(Arms, arm => Assert.Equal(30f, host.Friction(arm)));
        Assert.Equal(EffectResult.Retry, host.Trigger("supergrip"));
    }

    [Fact]
    public void YellLogsTheStrengthAndPlaysTheBigFallVoice()
    {
        // MelonLogger writes to Console in this build, so the log is caught by redirecting
        // Console. The finally block restores Console even when the assert fails.
        var console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            Assert.Equal(EffectResult.Success, host.Trigger("yell"));
        }
        finally
        {
            Console.SetOut(console);
        }
        // The logged text is the arm's default strength, 75.
        Assert.Equal("75", log.ToString().Trim());
        host.Frame();
        Assert.Equal(new[] { "VoiceBigFall" }, host.Sounds.played);
    }
}

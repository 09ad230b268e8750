/*
 * Checks the pack's start-up and shared machinery through the example host. This covers patching
 * the five game methods, the object references the patched methods keep, the action queue,
 * authentication and the helper process. It also covers pause handling and the reflection helpers
 * on Base. One test runs the example program as its own process and reads its console output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using CCEffects;
using HarmonyLib;
using WarpWorld.CrowdControl;
using Xunit;

public class StartTests : HostTest
{
    [Fact]
    public void LoadPatchesTheFiveGameMethodsOnce()
    {
        // Loading the pack a second time must leave a single prefix on each method.
        new Host(); // the pack is loaded a second time

        Assert.True(Base.patched);
        foreach (var (type, method) in new[] { (typeof(PauseMenu), "Update"), (typeof(ClimberMain), "Update"),
            (typeof(ArmScript_v2), "Update"), (typeof(Body), "FixedUpdate"), (typeof(CameraScript), "LateUpdate") })
            Assert.Single(Harmony.GetPatchInfo(AccessTools.Method(type, method)).Prefixes);
    }

    [Fact]
    public void FramesKeepTheLiveGameInstancesAndRunTheQueue()
    {
        // The constructor's first frame has already given Base the host's own objects.
        Assert.Same(host.Menu, Base.pauseMenu);
        Assert.Same(host.Climber, Base.climberMain);
        Assert.Same(host.Climber.arm_Right, Base.armScript);
        Assert.Same(host.Body, Base.body);
        Assert.Same(host.CameraScript, Base.cameraScript);

        bool ran = false;
        CrowdControl.ActionQueue.Enqueue(() => ran = true);
        host.Frame();
        Assert.True(ran);
    }

    /// <summary>
    /// The action throws on tries 1 and 2 and stays queued, one try per frame. On the third frame
    /// it runs and leaves the queue.
    /// </summary>
    [Fact]
    public void AnActionThatThrowsStaysQueuedUntilItCanRun()
    {
        int tries = 0;
        CrowdControl.ActionQueue.Enqueue(() => { if (++tries < 3) throw new InvalidOperationException(); });

        host.Frame();
        host.Frame();
        Assert.Single(CrowdControl.ActionQueue);
        host.Frame();
        Assert.Empty(CrowdControl.ActionQueue);
        Assert.Equal(3, tries);
    }

    [Fact]
    public void TheStartHandsTheSixArgumentsToTheHelper()
    {
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
        // The host's arguments are the streamer and the token; the program prints what the helper
        // receives.
        foreach (var argument in new[] { Path.Combine(AppContext.BaseDirectory, "example.dll"), "--streamer", "Some One", "--token", "abc" })
            start.ArgumentList.Add(argument);
        using var example = Process.Start(start);
        // The helper shares the output, so it is read to its end only once the helper has ended too.
        var lines = example.StandardOutput.ReadToEnd().Split('\n');
        example.WaitForExit();

        Assert.Equal(0, example.ExitCode);
        Assert.Single(lines, line => line.StartsWith("Harmony: "));
        Assert.Single(lines, line => line == "Patched");
        int first = Array.IndexOf(lines, "A Difficult Game about Climbing");
        Assert.Matches("^[A-Z0-9]{5}$", lines[first + 1]);
        // The four lines after the title must appear in exactly this order.
        Assert.Equal(new[] { "abc", "126", "1.0.1", "Some One" }, lines[(first + 2)..(first + 6)]);
    }

    [Fact]
    public void AuthenticationMakesTheSecretOnceAndStartsTheHelper()
    {
        // The second Authenticate must keep the secret made by the first: five capital letters or
        // digits.
        host.Authenticate("Some One", "abc");
        string secret = Base.secret;
        Assert.True(Base.helperProcess.WaitForExit(10000));
        Assert.Equal(0, Base.helperProcess.ExitCode);

        host.Authenticate("Some One", "abc");
        Assert.Equal(secret, Base.secret);
        Assert.Matches("^[A-Z0-9]{5}$", secret);
        Base.helperProcess.WaitForExit();
    }

    [Fact]
    public void PauseRefusesEveryEffect()
    {
        // Every loaded effect is refused while paused, either for now or with Retry.
        PauseMenu.GameIsPaused = true;
        foreach (var id in host.Effects.Keys)
            Assert.Contains(host.Trigger(id), new[] { EffectResult.Failure_Temporary, EffectResult.Retry });
    }

    [Fact]
    public void PauseHoldsTimedEffectsAndTheirTime()
    {
        host.Trigger("strongarms");
        PauseMenu.GameIsPaused = true;
        // 61 seconds are 3660 frames, yet strength stays 75. One unpaused frame then applies the
        // effect's 130.
        Seconds(61);
        Assert.Equal(75f, host.Strength(host.Climber.arm_Left));

        PauseMenu.GameIsPaused = false;
        host.Frame();
        Assert.Equal(130f, host.Strength(host.Climber.arm_Left));
    }

#pragma warning disable CS0169, CS0649 // reached by reflection
    /// <summary>
    /// Private fields and methods, plus one public field, for the reflection helpers to reach.
    /// </summary>
    class Target
    {
        int value;
        Target inner;
        public int publicValue;

        void Add(int amount) => value += amount;

        int Twice(int amount) => 2 * amount;
    }
#pragma warning restore CS0169, CS0649

    [Fact]
    public void ReflectionHelpersReachNonPublicMembersOnly()
    {
        var target = new Target();
        Base.setProperty(target, "inner", new Target());
        Base.setProperty(target, "value", 5);
        Base.callFunc(target, "Add", 2);
        Assert.Equal(7, Base.getProperty(target, "value"));

        // The sub variants act on the object held in the named field.
        Base.setSubProperty(target, "inner", "value", 1);
        Base.callSubFunc(target, "inner", "Add", 3);
        Assert.Equal(4, Base.getProperty(Base.getProperty(target, "inner"), "value"));
        Assert.Equal(8, Base.callAndReturnFunc(target, "Twice", 4));

        // A public field is not found, nor is a missing name; both throw NullReferenceException.
        Assert.Throws<NullReferenceException>(() => Base.getProperty(target, "publicValue"));
        Assert.Throws<NullReferenceException>(() => Base.setProperty(target, "missing", 1));
    }
}

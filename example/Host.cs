// The example host: it does the part of the engine (the scene and its frames), of MelonLoader and
// of the Crowd Control framework (finding, loading, triggering and timing the effects).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CCEffects;
using ML_CrowdControl.Effects;
using ML_CrowdControl.Effects.Data;
using UnityEngine;
using WarpWorld.CrowdControl;

/// <summary>
/// Frames per simulated second. Trigger turns an effect's Duration into frames with it, and the
/// tests turn seconds into frames the same way, so 3 seconds is 180 frames.
/// </summary>
public class Host
{
    public const int FramesPerSecond = 60;

    public readonly PauseMenu Menu;
    public readonly FadeFromBlackScript Fade;
    public readonly ClimberMain Climber;
    public readonly GameObject Hat;
    public readonly PlayerSoundManager Sounds;
    public readonly Body Body;
    public readonly Rigidbody2D Rigidbody;
    public readonly CameraScript CameraScript;
    /// <summary>
    /// Keyed by the ID in each effect's MLCC_EffectData. It is filled once in the constructor, then
    /// read by Trigger, Program and the tests.
    /// </summary>
    public readonly Dictionary<string, MLCC_Effect> Effects = new Dictionary<string, MLCC_Effect>();

    /// <summary>A timed effect that has started and not stopped, with the frames it has run.</summary>
    class Running
    {
        public MLCC_TimedEffect effect;
        public CCEffectInstance instance;
        /// <summary>
        /// length is the duration in frames, fixed when the effect is triggered. frames counts only
        /// the frames in which ShouldRun let the effect update.
        /// </summary>
        public int length, frames;
    }

    readonly List<Running> running = new List<Running>();

    /// <summary>Builds the scene, loads every effect of the pack and runs a first frame.</summary>
    public Host()
    {
        Menu = new GameObject().AddComponent<PauseMenu>();
        Fade = new GameObject().AddComponent<FadeFromBlackScript>();
        // PauseMenu keeps this field non-public, so it is set by name through the pack's helper.
        Base.setProperty(Menu, "fadeBlackScript", Fade);

        Climber = new GameObject().AddComponent<ClimberMain>();
        Climber.arm_Left = new GameObject().AddComponent<ArmScript_v2>();
        Climber.arm_Right = new GameObject().AddComponent<ArmScript_v2>();
        Sounds = Climber.arm_Right.gameObject.AddComponent<PlayerSoundManager>();
        Hat = new GameObject();
        // The hat starts hidden, so takecrown answers Retry until something shows it.
        Hat.SetActive(false);
        Base.setProperty(Climber, "hat", Hat);

        Body = new GameObject().AddComponent<Body>();
        Rigidbody = Body.gameObject.AddComponent<Rigidbody2D>();
        CameraScript = new GameObject().AddComponent<CameraScript>();
        CameraScript.gameObject.AddComponent<Camera>();

        // Each class in the pack's assembly (the one that declares Base) that carries
        // MLCC_EffectData gets one instance. MLCC_TimedEffectData derives from that attribute, so
        // timed effects match too. A later class with the same ID replaces the earlier one.
        foreach (var type in typeof(Base).Assembly.GetTypes())
        {
            var data = type.GetCustomAttribute<MLCC_EffectData>();
            if (data != null)
                Effects[data.ID] = (MLCC_Effect)Activator.CreateInstance(type);
        }
        // OnLoad runs only once every effect exists.
        foreach (var effect in Effects.Values)
            effect.OnLoad();

        // A first frame runs the patched game methods, so Base holds the scene's objects before
        // anything is triggered.
        Frame();
    }

    public void Authenticate(string streamer, string token)
    {
        // The name and the token are in place before any effect hears of authentication.
        CrowdControl.instance.Streamer.name = streamer;
        PlayerPrefs.SetString("CCToken126False", token);
        foreach (var effect in Effects.Values)
            effect.OnAuthenticated();
    }

    public EffectResult Trigger(string id)
    {
        // An unknown ID throws KeyNotFoundException, so Program checks ContainsKey first.
        var effect = Effects[id];
        var instance = new CCEffectInstance();
        var result = effect.OnTriggerEffect(instance);
        // Only a timed effect that started with Success is tracked. Any other result gets no
        // frames and no OnStop.
        if (result == EffectResult.Success && effect is MLCC_TimedEffect timed)
        {
            // The cast truncates, so 0.5 seconds gives 30 frames, and a duration under 1/60 second
            // gives 0, which stops after the first update.
            var seconds = timed.GetType().GetCustomAttribute<MLCC_TimedEffectData>().Duration;
            running.Add(new Running { effect = timed, instance = instance, length = (int)(seconds * FramesPerSecond) });
        }
        return result;
    }

    /// <summary>One frame, the game's methods called as the engine calls them, by name.</summary>
    public void Frame()
    {
        foreach (var script in new MonoBehaviour[] { Menu, Climber, Climber.arm_Left, Climber.arm_Right })
            Base.callFunc(script, "Update", Array.Empty<object>());
        Base.callFunc(Body, "FixedUpdate", Array.Empty<object>());

        // A copy is walked because Stop removes entries. An effect whose ShouldRun is false
        // neither updates nor counts the frame, so a pause holds its time. With length 180, the
        // 180th counted update stops it in that same frame.
        foreach (var run in running.ToList())
        {
            if (!run.effect.ShouldRun())
                continue;
            run.effect.OnUpdate();
            if (++run.frames >= run.length)
                Stop(run, false);
        }

        // LateUpdate runs after the effects' updates of this frame.
        Base.callFunc(CameraScript, "LateUpdate", Array.Empty<object>());
    }

    public void Run(int frames)
    {
        for (int i = 0; i < frames; i++)
            Frame();
    }

    /// <summary>Runs on until every timed effect has stopped, stopping with force those a pause holds.</summary>
    public void Finish()
    {
        // While paused, frames may never count the effects down, so each one is stopped with force
        // instead.
        while (running.Count > 0)
        {
            if (PauseMenu.GameIsPaused)
                running.ToList().ForEach(run => Stop(run, true));
            else
                Frame();
        }
        // One more frame runs after the last stop, so the game's methods and the action queue run
        // once with no timed effect running.
        Frame();
    }

    void Stop(Running run, bool force)
    {
        // The bool that OnStop returns is ignored; the run leaves the list whatever it says.
        run.effect.OnStop(run.instance, force);
        running.Remove(run);
    }

    /// <summary>
    /// After Rotate this lies between 0 and 360.
    /// </summary>
    public float Roll => CameraScript.GetComponent<Camera>().transform.eulerAngles.z;

    /// <summary>
    /// The cast throws if the field does not hold a float.
    /// </summary>
    public float Strength(ArmScript_v2 arm) => (float)Base.getProperty(arm, "strength");

    public float Friction(ArmScript_v2 arm) => (float)Base.getProperty(arm, "frictionScaler");

    public float MaxVelocity => (float)Base.getProperty(Body, "maxVelocity");

    public void Print(TextWriter output)
    {
        output.WriteLine($"camera roll: {Roll}");
        output.WriteLine($"time scale: {Time.timeScale}");
        foreach (var (side, arm) in new[] { ("left", Climber.arm_Left), ("right", Climber.arm_Right) })
            output.WriteLine($"{side} arm: strength {Strength(arm)}, friction {Friction(arm)}, input {arm.listenToInput}");
        output.WriteLine($"hat shows: {Hat.activeSelf}");
        output.WriteLine($"mouse speed: {Climber.mouseSpeed}");
        output.WriteLine($"grab inverted: {Menu.grabInverted}");
        output.WriteLine($"body frozen: {Climber.frozen}");
        output.WriteLine($"max velocity: {MaxVelocity}");
        output.WriteLine($"screen dark: {Fade.dark}");
        output.WriteLine($"forces: {string.Join(" ", Rigidbody.forcesReceived)}");
        output.WriteLine($"sounds: {string.Join(" ", Sounds.played)}");
        output.WriteLine($"new games: {Menu.newGames.Count}");
    }
}

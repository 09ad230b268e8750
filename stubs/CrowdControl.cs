// Stand-in for the Crowd Control framework, which can't be had here: the effect base classes and
// attributes that the pack builds on, the action queue and the streamer. Calling the effects is the
// example host's part.
using System;
using System.Collections.Generic;
using MelonLoader;
using ML_CrowdControl.Effects.Data;
using WarpWorld.CrowdControl;

namespace ML_CrowdControl.Effects
{
    public abstract class MLCC_Effect
    {
        public MelonLogger.Instance Logger { get; } = new MelonLogger.Instance();

        public virtual void OnLoad() { }

        public virtual void OnAuthenticated() { }

        public abstract EffectResult OnTriggerEffect(CCEffectInstance effectInstance);
    }

    /// <summary>A timed effect starts when it is triggered.</summary>
    public abstract class MLCC_TimedEffect : MLCC_Effect
    {
        public sealed override EffectResult OnTriggerEffect(CCEffectInstance effectInstance) => OnStart(effectInstance);

        public abstract EffectResult OnStart(CCEffectInstance effectInstance);

        public abstract bool OnStop(CCEffectInstance effectInstance, bool force);

        public abstract void OnUpdate();

        public abstract bool ShouldRun();
    }
}

namespace ML_CrowdControl.Effects.Data
{
    public enum Morality { NEUTRAL, GOOD, CHARITABLE, Evil }

    [AttributeUsage(AttributeTargets.Class)]
    public class MLCC_EffectData : Attribute
    {
        public string ID;
        public string Name;
        public int Price;
        public Morality Morality;
        public string Description;
        public string[] Categories;
    }

    public class MLCC_TimedEffectData : MLCC_EffectData
    {
        /// <summary>In seconds.</summary>
        public float Duration;
    }
}

namespace WarpWorld.CrowdControl
{
    public enum EffectResult { Success, Failure_Temporary, Retry }

    public class CCEffectInstance { }

    public class Streamer
    {
        public string name = "";
    }

    public class CrowdControl
    {
        public static Queue<Action> ActionQueue = new Queue<Action>();

        public static CrowdControl instance = new CrowdControl();

        public Streamer Streamer = new Streamer();
    }
}

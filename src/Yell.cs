/*
 * Plays the big-fall voice sound from the right arm as a one-shot effect. The sound is queued on
 * CrowdControl.ActionQueue, and the effect returns Success once it is queued.
 */
using System;
using ML_CrowdControl.Effects;
using ML_CrowdControl.Effects.Data;
using MelonLoader;
using UnityEngine;
using WarpWorld.CrowdControl;

namespace CCEffects
{
    [MLCC_EffectData(ID = "yell", Name = "Yell", Price = 50, Morality = Morality.GOOD, Description = "Play a yell sound effect", Categories = new string[] { "" })]
    class Yell : MLCC_Effect
    {
        public override EffectResult OnTriggerEffect(CCEffectInstance effectInstance)
        {
            if (!Base.isReady())
            {
                return EffectResult.Retry;
            }
            try
            {
                // The right arm's strength is read and logged first. If that read or the unboxing
                // cast to float throws, the sound is never queued and the effect returns Retry.
                var strength = (float)Base.getProperty(Base.climberMain.arm_Right, "strength");
                MelonLogger.Msg(strength);
                CrowdControl.ActionQueue.Enqueue(delegate {
                    Base.climberMain.arm_Right.GetComponent<PlayerSoundManager>().PlayVoiceBigFallSound();
                });
            }
            catch (Exception e)
            {
                Logger.Msg(string.Format("Error: {0}", e));
                return EffectResult.Retry;
            } 
            
            return EffectResult.Success;
        }
    }
}

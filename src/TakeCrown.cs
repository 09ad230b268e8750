/*
 * Hides the climber's hat as a one-shot effect and plays an unlock sound from the right arm. The
 * hat is looked up and checked at once, but the change runs later from CrowdControl.ActionQueue,
 * so Success means it was queued, not yet applied.
 */
using System;
using ML_CrowdControl.Effects;
using ML_CrowdControl.Effects.Data;
using UnityEngine;
using WarpWorld.CrowdControl;

namespace CCEffects
{
    [MLCC_EffectData(ID = "takecrown", Name = "Take Hat", Price = 50, Morality = Morality.GOOD, Description = "Take the player's crown", Categories = new string[] { "" })]
    class TakeCrown : MLCC_Effect
    {
        public override EffectResult OnTriggerEffect(CCEffectInstance effectInstance)
        {
            if (!Base.isReady())
            {
                return EffectResult.Retry;
            }
            try
            {
                var hat = (GameObject)Base.getProperty(Base.climberMain, "hat");
                // A hat that is already hidden gives Retry rather than a success that changes
                // nothing.
                if (!hat.activeSelf)
                {
                    return EffectResult.Retry;
                }
                CrowdControl.ActionQueue.Enqueue(delegate {
                    hat.SetActive(false);
                    Base.climberMain.arm_Right.GetComponent<PlayerSoundManager>().PlaySound("ItemUnlock", false, 1f, 0f);
                });
            }
            catch (Exception e)
            {
                // A failure such as a null hat or a failed cast to GameObject is logged here and
                // becomes Retry.
                Logger.Msg(string.Format("Error: {0}", e));
                return EffectResult.Retry;
            } 
            
            return EffectResult.Success;
        }
    }
}

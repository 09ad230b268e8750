/*
 * Raises both arms' strength and friction for a timed period by rewriting properties on
 * Base.climberMain on every update, then sets strength back to 75 on stop. It shares
 * Base.armStrength and Base.resetCount with the weak-arms effect, so only one arm effect runs at a
 * time.
 */
using ML_CrowdControl.Effects;
using ML_CrowdControl.Effects.Data;
using WarpWorld.CrowdControl;

namespace CCEffects
{
    [MLCC_TimedEffectData(ID = "strongarms", Name = "Strong Arms", Duration = 60, Price = 50, Morality = Morality.GOOD, Description = "Make the player's arms stronger", Categories = new string[] { "Player" })]
    class StrongArms : MLCC_TimedEffect
    {
        public override EffectResult OnStart(CCEffectInstance effectInstance)
        {
            // Retry while another arm effect holds armStrength, or while resetCount is still above
            // zero after the last arm effect stopped.
            if (Base.isReady() && ! Base.armStrength && Base.resetCount <= 0)
            {
                Base.armStrength = true;
                return EffectResult.Success;
            } else
            {
                return EffectResult.Retry;
            }
        }

        public override bool OnStop(CCEffectInstance effectInstance, bool force)
        {
            Base.setProperty(Base.climberMain.arm_Right, "strength", 75f);
            Base.setProperty(Base.climberMain.arm_Left, "strength", 75f);
            // A new arm effect can't start while this is above zero.
            Base.resetCount = 60;
            Base.armStrength = false;
            return true;
        }

        public override void OnUpdate()
        {
            Base.setProperty(Base.climberMain.arm_Right, "strength", 130f);
            Base.setProperty(Base.climberMain.arm_Left, "strength", 130f);
            
            // Friction is left alone while grip is set, so this doesn't overwrite the grip
            // effect's value.
            if (! Base.grip)
            {
                Base.setProperty(Base.climberMain.arm_Left, "frictionScaler", 2f);
                Base.setProperty(Base.climberMain.arm_Right, "frictionScaler", 2f);
            }
        }

        public override bool ShouldRun()
        {
            return Base.isReady();
        }
    }
}

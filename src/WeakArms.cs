/*
 * Lowers both arms' strength to 50 and friction to 0.8 for a timed period by rewriting
 * Base.climberMain properties on every update, and sets strength back to 75 on stop. It uses the
 * same Base.armStrength flag and Base.resetCount as the strong-arms effect, so the two exclude
 * each other.
 */
using ML_CrowdControl.Effects;
using ML_CrowdControl.Effects.Data;
using WarpWorld.CrowdControl;

namespace CCEffects
{
    [MLCC_TimedEffectData(ID = "weakarms", Name = "Weak Arms", Duration = 60, Price = 50, Morality = Morality.GOOD, Description = "Make the player's arms weak", Categories = new string[] { "Player" })]
    class WeakArms : MLCC_TimedEffect
    {
        public override EffectResult OnStart(CCEffectInstance effectInstance)
        {
            if (Base.isReady() && !Base.armStrength && Base.resetCount <= 0)
            {
                Base.armStrength = true;
                return EffectResult.Success;
            }
            else
            {
                return EffectResult.Retry;
            }
        }

        public override bool OnStop(CCEffectInstance effectInstance, bool force)
        {
            Base.setProperty(Base.climberMain.arm_Right, "strength", 75f);
            Base.setProperty(Base.climberMain.arm_Left, "strength", 75f);
            // Setting resetCount to 60 makes both arm effects return Retry on start until it is
            // zero or below.
            Base.resetCount = 60;
            Base.armStrength = false;
            return true;
        }

        public override void OnUpdate()
        {
            Base.setProperty(Base.climberMain.arm_Right, "strength", 50f);
            Base.setProperty(Base.climberMain.arm_Left, "strength", 50f);

            // This is skipped while grip is set, so an active grip keeps its higher friction of
            // 30.
            if (!Base.grip)
            {
                Base.setProperty(Base.climberMain.arm_Left, "frictionScaler", .8f);
                Base.setProperty(Base.climberMain.arm_Right, "frictionScaler", .8f);
            }
        }

        public override bool ShouldRun()
        {
            return Base.isReady();
        }
    }
}

/*
 * Gives both arms a friction scaler of 30 on every update while active, guarded by the shared
 * Base.grip flag. The arm strength effects check the same flag and skip their own friction writes,
 * so this value is not overwritten.
 */
using ML_CrowdControl.Effects;
using ML_CrowdControl.Effects.Data;
using WarpWorld.CrowdControl;

namespace CCEffects
{
    [MLCC_TimedEffectData(ID = "supergrip", Name = "Super Grip", Duration = 60, Price = 50, Morality = Morality.NEUTRAL, Description = "Give the player super stong grip", Categories = new string[] { "Player" })]
    class SuperGrip : MLCC_TimedEffect
    {
        public override EffectResult OnStart(CCEffectInstance effectInstance)
        {
            if (Base.isReady() && ! Base.grip)
            {
                Base.grip = true;
                return EffectResult.Success;
            } else
            {
                return EffectResult.Retry;
            }
        }

        public override bool OnStop(CCEffectInstance effectInstance, bool force)
        {
            // Clearing grip lets the arm strength effects resume writing their own friction
            // values.
            Base.grip = false;
            return true;
        }

        public override void OnUpdate()
        {
            Base.setProperty(Base.climberMain.arm_Left, "frictionScaler", 30f);
            Base.setProperty(Base.climberMain.arm_Right, "frictionScaler", 30f);
        }

        public override bool ShouldRun()
        {
            return Base.isReady();
        }
    }
}

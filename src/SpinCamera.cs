/*
 * Starts a timed camera spin by raising the shared Base.rotate flag. On stop it clears the flag,
 * zeroes Base.rotateCount and requests a camera reset through Base.cameraReset, and no per-update
 * work happens here.
 */
using ML_CrowdControl.Effects;
using ML_CrowdControl.Effects.Data;
using WarpWorld.CrowdControl;

namespace CCEffects
{
    [MLCC_TimedEffectData(ID = "spincamera", Name = "Spin Camera", Duration = 45, Price = 50, Morality = Morality.CHARITABLE, Description = "Spin the camera around", Categories = new string[] { "Camera" })]
    class SpinCamera : MLCC_TimedEffect
    {
        public override EffectResult OnStart(CCEffectInstance effectInstance)
        {
            // A start is refused while a spin or a flip is already active, and it returns Retry so
            // the request can be tried again later.
            if (Base.isReady() && ! Base.rotate && ! Base.flip)
            {
                Base.rotate = true;
                return EffectResult.Success;
            } else
            {
                return EffectResult.Retry;
            }
        }

        public override bool OnStop(CCEffectInstance effectInstance, bool force)
        {
            Base.rotateCount = 0;
            Base.cameraReset = true;
            Base.rotate = false;
            return true;
        }

        public override void OnUpdate()
        {
            //noop
        }

        public override bool ShouldRun()
        {
            return Base.isReady();
        }
    }
}

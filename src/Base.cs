/*
 * Connects the game's Unity components to timed and instant viewer effects, using Harmony prefixes
 * and a shared action queue. Each prefix stores the live game object it runs on into a static
 * field of Base, so effect classes can reach the player, arms, pause menu and camera. Effects
 * mostly run outside the game loop: they either enqueue lambdas on CrowdControl.ActionQueue or set
 * flags and counters on Base. CameraPatch reads those flags and drains the queue once per camera
 * LateUpdate, so that one prefix applies most changes. Start guards on Base flags stop clashing
 * effects, such as two speed changes or two camera flips, from running together.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using HarmonyLib;
using MelonLoader;
using ML_CrowdControl.Effects;
using ML_CrowdControl.Effects.Data;
using WarpWorld.CrowdControl;
using UnityEngine;

/// <summary>
/// Runs before every PauseMenu.Update, so Base.pauseMenu always holds the most recently updated
/// pause menu; effects that call pause menu methods depend on it being set at least once.
/// </summary>
[HarmonyPatch(typeof(PauseMenu), "Update")]
class PauseMenuPatch
{
    public static void Prefix(PauseMenu __instance)
    {
        CCEffects.Base.pauseMenu = __instance;
    }
}

[HarmonyPatch(typeof(ClimberMain), "Update")]
class ClimberMainPatch
{
    public static void Prefix(ClimberMain __instance)
    {
        CCEffects.Base.climberMain = __instance;
    }
}

[HarmonyPatch(typeof(ArmScript_v2), "Update")]
class ArmScriptPatch
{
    public static void Prefix(ArmScript_v2 __instance)
    {
        CCEffects.Base.armScript = __instance;
    }
}

/// <summary>
/// Captures the player's body each physics step, and spends one reset count per step restoring its
/// private maxVelocity field to 25.
/// </summary>
[HarmonyPatch(typeof(Body), "FixedUpdate")]
class BodyPatch
{
    public static void Prefix(Body __instance)
    {
        CCEffects.Base.body = __instance;

        // resetCount is shared with CameraPatch, which also takes one off per frame, so a count of
        // N is spread across both resets rather than given to each in full.
        if (CCEffects.Base.resetCount > 0)
        {
            CCEffects.Base.setProperty(CCEffects.Base.body, "maxVelocity", 25.0f);
            CCEffects.Base.resetCount--;
        }
    }
}

/// <summary>
/// Does most of the effect work, once per camera LateUpdate: camera turns, bump and speed resets,
/// time scale, and running every queued action. Actions therefore run on the game's own thread.
/// </summary>
[HarmonyPatch(typeof(CameraScript), "LateUpdate")]
class CameraPatch
{
    public static void Prefix(CameraScript __instance)
    {
        CCEffects.Base.cameraScript = __instance;

        // Restores both arms' private strength field to 75. This reads climberMain, so it needs
        // ClimberMainPatch to have run first.
        if (CCEffects.Base.resetCount > 0)
        {
            CCEffects.Base.setProperty(CCEffects.Base.climberMain.arm_Right, "strength", 75.0f);
            CCEffects.Base.setProperty(CCEffects.Base.climberMain.arm_Left, "strength", 75.0f);
            CCEffects.Base.resetCount--;
        }

        if (CCEffects.Base.rotate)
        {
            // Turns the camera one degree about z every fourth frame while rotate is set. Starting
            // from 0, frame 1 rotates and sets 4, then decrements to 3; frames 2 to 4 take it to
            // 0; frame 5 rotates again.
            if (CCEffects.Base.rotateCount == 0)
            {
                Camera camera = CCEffects.Base.cameraScript.GetComponent<Camera>();
                camera.transform.Rotate(0, 0, 1);
                CCEffects.Base.rotateCount = 4;
            }

            CCEffects.Base.rotateCount--;
        }

        // Clears any flip by setting the rotation back to zero about every axis while keeping the
        // current position, then drops the flag so it happens only once.
        if (CCEffects.Base.cameraReset)
        {
            Camera camera = CCEffects.Base.cameraScript.GetComponent<Camera>();
            Vector3 pos = camera.transform.position;
            Quaternion rot = Quaternion.Euler(0, 0, 0);

            camera.transform.SetPositionAndRotation(pos, rot);

            CCEffects.Base.cameraReset = false;
        }

        // Each flip flag rotates the camera a single time and is then cleared. 90 turns one way,
        // 270 is the same quarter turn the other way, and 180 turns it upside down.
        if (CCEffects.Base.flipLeft)
        {
            Camera camera = CCEffects.Base.cameraScript.GetComponent<Camera>();
            camera.transform.Rotate(0, 0, 90);

            CCEffects.Base.flipLeft = false;
        }

        if (CCEffects.Base.flipRight)
        {
            Camera camera = CCEffects.Base.cameraScript.GetComponent<Camera>();
            camera.transform.Rotate(0, 0, 270);

            CCEffects.Base.flipRight = false;
        }

        if (CCEffects.Base.flip180)
        {
            Camera camera = CCEffects.Base.cameraScript.GetComponent<Camera>();
            camera.transform.Rotate(0, 0, 180);

            CCEffects.Base.flip180 = false;
        }

        // Keeps bumpTimer at zero for bumpReset frames after BumpPlayer stops, so the next bump
        // effect fires on its first update. BumpPlayer refuses to start until this reaches zero.
        if (CCEffects.Base.bumpReset > 0)
        {
            CCEffects.Base.bumpTimer = 0;
            CCEffects.Base.bumpReset--;
        }

        // The speed flags set timeScale again every frame, which keeps the speed in place even if
        // something else changes it; speedReset then forces 1.0 for ten frames once the flag is
        // cleared.
        if (CCEffects.Base.speedUp)
        {
            Time.timeScale = 2.0f;
        }

        if (CCEffects.Base.speedDown)
        {
            Time.timeScale = 0.5f;
        }

        if (CCEffects.Base.speedReset > 0)
        {
            Time.timeScale = 1.0f;
            CCEffects.Base.speedReset--;
        }

        // Drains every queued effect action in order. An action that throws, for example because a
        // game object is not captured yet, is kept so it can be tried again on the next frame.
        if (CrowdControl.ActionQueue.Count > 0)
        {
            var retry = new Queue<System.Action>();

            while (CrowdControl.ActionQueue.Count > 0)
            {
                var doAction = CrowdControl.ActionQueue.Dequeue();
                try
                {
                    doAction();
                }
                catch (Exception)
                {
                    retry.Enqueue(doAction);
                }
            }

            // The queue is replaced only when something failed; if all actions succeeded, the
            // emptied original queue stays.
            if (retry.Count > 0)
                CrowdControl.ActionQueue = retry;
        }
    }
}

namespace CCEffects
{
	/// <summary>
	/// Holds the state shared by the patches and the effects: captured game objects, effect flags
	/// and counters, and reflection helpers for reaching the game's non-public members.
	/// </summary>
	public class Base
	{
		public static System.Random rnd = new System.Random();

		public static bool patched = false;

		/// <summary>
		/// Applies every Harmony patch in the assembly at most once; the patched flag is set before
		/// patching, so a failed attempt is logged and never retried.
		/// </summary>
		public static void patch()
		{
            if (!patched)
            {
                patched = true;
                Harmony harmony = new Harmony("com.warpworld.adifficultgameaboutclimbingcc");
                MelonLogger.Msg(string.Format("Harmony: {0}", harmony));
                try
                {
                    harmony.PatchAll();
                }
                catch (Exception e)
                {
                    MelonLogger.Msg(string.Format("{0}", e));
                }

                MelonLogger.Msg("Patched");
            }
        }

		public static int screenWait = 50;

		public static PauseMenu pauseMenu = null;
		public static SettingsManager settingsManager = null;
		public static ClimberMain climberMain = null;
		public static ArmScript_v2 armScript = null;
		public static Body body = null;
		public static CameraScript cameraScript = null;
		public static Rigidbody2D rigidbody = null;

		/// <summary>
		/// Counters are frame budgets that the patches count down to zero, while the booleans are
		/// flags set by effects and read by CameraPatch.
		/// </summary>
		public static int resetCount = 0;
		public static int rotateCount = 0;
		public static int bumpTimer = 0;
		public static int bumpReset = 0;
		public static int speedReset = 0;
		public static bool screenModeChanged = false;
		public static bool grip = false;
		public static bool armStrength = false;
		public static bool fade = false;
		public static bool rotate = false;
		public static bool cameraReset = false;
		public static bool flip = false;
		public static bool flipLeft = false;
		public static bool flipRight = false;
		public static bool flip180 = false;
		public static bool speedUp = false;
		public static bool speedDown = false;
		public static bool armDisabled = false;
		public static string secret = "";
		public static string version = "1.0.1";
		public static Process helperProcess = null;

        /// <summary>
        /// The one readiness test used by every effect: effects start and run only while the game
        /// is not paused.
        /// </summary>
        public static bool isReady()
        {
			return !PauseMenu.GameIsPaused;
	    }

		/// <summary>
		/// Looks up a non-public instance field by name on the object's runtime type. A wrong name,
		/// or a public field, makes GetField return null, and SetValue then throws
		/// NullReferenceException.
		/// </summary>
		public static void setProperty(object a, string prop, object val)
		{
			FieldInfo fieldInfo = a.GetType().GetField(prop, BindingFlags.Instance | BindingFlags.NonPublic);
			fieldInfo.SetValue(a, val);
		}

		/// <summary>
		/// Returns the field's value boxed as object; callers cast it, for example to GameObject
		/// for the climber's hat.
		/// </summary>
		public static object getProperty(object a, string prop)
		{
			FieldInfo fieldInfo = a.GetType().GetField(prop, BindingFlags.Instance | BindingFlags.NonPublic);
			return fieldInfo.GetValue(a);
		}

		/// <summary>
		/// Reaches one level deeper: reads the named non-public field of a, then sets a non-public
		/// field on that inner object.
		/// </summary>
		public static void setSubProperty(object a, string prop, string prop2, object val)
		{
			FieldInfo fieldInfo = a.GetType().GetField(prop, BindingFlags.Instance | BindingFlags.NonPublic);
			object sub = fieldInfo.GetValue(a);
			FieldInfo fieldInfo2 = sub.GetType().GetField(prop2, BindingFlags.Instance | BindingFlags.NonPublic);
			fieldInfo2.SetValue(sub, val);
		}

		/// <summary>
		/// Wraps a single argument in an array for the array overload below.
		/// </summary>
		public static void callSubFunc(object a, string prop, string func, object val)
		{
			callSubFunc(a, prop, func, new object[] { val });
		}

		/// <summary>
		/// Unlike callFunc, the method lookup here also accepts public methods and walks the
		/// hierarchy. An overloaded name makes GetMethod throw AmbiguousMatchException.
		/// </summary>
		public static void callSubFunc(object a, string prop, string func, object[] vals)
		{
			FieldInfo fieldInfo = a.GetType().GetField(prop, BindingFlags.Instance | BindingFlags.NonPublic);
			object sub = fieldInfo.GetValue(a);
			MethodInfo methodInfo = sub.GetType().GetMethod(func, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);

			methodInfo.Invoke(sub, vals);
		}

		public static void callFunc(object a, string func, object val)
		{
			callFunc(a, func, new object[] { val });
		}

		/// <summary>
		/// Finds non-public instance methods only. Invoke wraps any exception the target throws in
		/// TargetInvocationException.
		/// </summary>
		public static void callFunc(object a, string func, object[] vals)
		{
			MethodInfo methodInfo = a.GetType().GetMethod(func, BindingFlags.Instance | BindingFlags.NonPublic);
			methodInfo.Invoke(a, vals);
		}

		public static object callAndReturnFunc(object a, string func, object val)
		{
			return callAndReturnFunc(a, func, new object[] { val });
		}

		/// <summary>
		/// Same lookup as callFunc, but hands back the invoked method's boxed return value.
		/// </summary>
		public static object callAndReturnFunc(object a, string func, object[] vals)
		{
			MethodInfo methodInfo = a.GetType().GetMethod(func, BindingFlags.Instance | BindingFlags.NonPublic);
			return methodInfo.Invoke(a, vals);
		}
	}

	/// <summary>
	/// Fades the screen out for the duration and back in on stop. Base.fade blocks a second fade,
	/// and it also stops NewGame from running while a fade is active.
	/// </summary>
	[MLCC_TimedEffectData(ID="fadetoblack", Name = "Fade to Black", Duration = 3, Price = 50, Morality = Morality.Evil, Description = "Fade the screen to black", Categories = new string[] { "Camera" })]
	class FadeToBlack : MLCC_TimedEffect
	{
        public override EffectResult OnStart(CCEffectInstance effectInstance)
        {
            if (!Base.isReady() || Base.fade)
                return EffectResult.Failure_Temporary;

            Base.fade = true;

            // The fade script is read from the pause menu's private field inside the queued
            // action, so the lookup happens on the game thread after pauseMenu has been captured.
            CrowdControl.ActionQueue.Enqueue(() =>
            {
                FadeFromBlackScript fadeBlackScript = (FadeFromBlackScript)Base.getProperty(Base.pauseMenu, "fadeBlackScript");
                fadeBlackScript.FadeToBlack(1.0f, 0);
            });

            return EffectResult.Success;
        }

        public override bool OnStop(CCEffectInstance effectInstance, bool force)
        {
            Base.fade = false;

            CrowdControl.ActionQueue.Enqueue(() =>
            {
                FadeFromBlackScript fadeBlackScript = (FadeFromBlackScript)Base.getProperty(Base.pauseMenu, "fadeBlackScript");
                fadeBlackScript.FadeFromBlack(1.0f, 0);
            });

            return true;
        }

        public override void OnUpdate()
        {
        }

        public override bool ShouldRun()
        {
            return Base.isReady();
        }
    }

	/// <summary>
	/// Instant effect that pushes the player's rigidbody once with a random force and plays a
	/// falling voice line.
	/// </summary>
	[MLCC_EffectData(ID = "launchplayer", Name = "Launch Player", Price = 50, Morality = Morality.NEUTRAL, Description = "Launch the player in the air", Categories = new string[] { "Player" })]
	class LaunchPlayer : MLCC_Effect
    {
        public override EffectResult OnTriggerEffect(CCEffectInstance effectInstance)
        {
            if (!Base.isReady())
                return EffectResult.Failure_Temporary;

            try
            {
                // If Base.body has not been captured yet, this throws; the catch then reports a
                // temporary failure instead of queueing anything.
                Rigidbody2D body = Base.body.GetComponent<Rigidbody2D>();
                // Next(0, 15000) minus 7500 gives a sideways push in the range
                // -7500 to 7499, with an upward push of 70000 to 99999.
                float xForce = Base.rnd.Next(0, 15000);
                xForce -= 7500;

                float yForce = Base.rnd.Next(70000, 100000);

                // The forces are drawn now and captured by the lambda, so the values rolled here
                // are the ones applied later on the game thread.
                CrowdControl.ActionQueue.Enqueue(() =>
                {
                    body.AddForce(new Vector2(xForce, yForce));
                    Base.climberMain.arm_Right.GetComponent<PlayerSoundManager>().PlayVoiceBigFallSound();
                });
            }
            catch (Exception e)
            {
                this.Logger.Msg(string.Format("Error: {0}", e));
                return EffectResult.Failure_Temporary;
            }

            return EffectResult.Success;
        }
    }

	/// <summary>
	/// Stops the left arm from listening to input for the duration. The armDisabled flag is shared
	/// with DisableRightArm, so only one arm can be disabled at a time.
	/// </summary>
	[MLCC_TimedEffectData(ID = "disableleftarm", Name = "Disable Left Arm", Duration = 3, Price = 50, Morality = Morality.Evil, Description = "Briefly disable the player's left arm", Categories = new string[] { "Player" })]
	class DisableLeftArm : MLCC_TimedEffect
    {
        public override EffectResult OnStart(CCEffectInstance effectInstance)
        {
            // Also refuses if either arm has already stopped listening to input, which avoids
            // turning on an arm that something else switched off.
            if (!Base.isReady() || Base.armDisabled || !Base.climberMain.arm_Left.listenToInput || !Base.climberMain.arm_Right.listenToInput)
                return EffectResult.Failure_Temporary;

            Base.armDisabled = true;

            CrowdControl.ActionQueue.Enqueue(() =>
            {
                Base.climberMain.arm_Left.listenToInput = false;
            });

            return EffectResult.Success;
        }

        // Clears the flag right away, while the arm itself is re-enabled later, when the queue is
        // drained.
        public override bool OnStop(CCEffectInstance effectInstance, bool force)
        {
            Base.armDisabled = false;
            CrowdControl.ActionQueue.Enqueue(() =>
            {
                Base.climberMain.arm_Left.listenToInput = true;
            });

            return true;
        }

        public override void OnUpdate()
        {
        }

        public override bool ShouldRun()
        {
            return Base.isReady();
        }
    }

	/// <summary>
	/// Mirror of DisableLeftArm for the right arm, sharing the same armDisabled guard and start
	/// checks.
	/// </summary>
	[MLCC_TimedEffectData(ID = "disablerightarm", Name = "Disable Right Arm", Duration = 3, Price = 50, Morality = Morality.Evil, Description = "Briefly disable the player's right arm", Categories = new string[] { "Player" })]
	class DisableRightArm : MLCC_TimedEffect
    {
        public override EffectResult OnStart(CCEffectInstance effectInstance)
        {
            if (!Base.isReady() || Base.armDisabled || !Base.climberMain.arm_Left.listenToInput || !Base.climberMain.arm_Right.listenToInput)
                return EffectResult.Failure_Temporary;

            Base.armDisabled = true;

            CrowdControl.ActionQueue.Enqueue(() =>
            {
                Base.climberMain.arm_Right.listenToInput = false;
            });

            return EffectResult.Success;
        }

        public override bool OnStop(CCEffectInstance effectInstance, bool force)
        {
            Base.armDisabled = false;
            CrowdControl.ActionQueue.Enqueue(() =>
            {
                Base.climberMain.arm_Right.listenToInput = true;
            });

            return true;
        }

        public override void OnUpdate()
        {
        }

        public override bool ShouldRun()
        {
            return Base.isReady();
        }
    }

	/// <summary>
	/// Turns the pause menu's inverted-grab setting on for 30 seconds and then off. There is no
	/// guard flag, so overlapping starts set the same value twice.
	/// </summary>
	[MLCC_TimedEffectData(ID = "invertgrab", Name = "Invert Grab", Duration = 30, Price = 50, Morality = Morality.Evil, Description = "Invert the controls for grabbing", Categories = new string[] { "Player" })]
	class InvertGrab : MLCC_TimedEffect
    {
        public override EffectResult OnStart(CCEffectInstance effectInstance)
        {
            if (!Base.isReady())
                return EffectResult.Failure_Temporary;

            CrowdControl.ActionQueue.Enqueue(() =>
            {
                Base.pauseMenu.SetInvertGrab(true);
            });

            return EffectResult.Success;
        }

        public override bool OnStop(CCEffectInstance effectInstance, bool force)
        {
            CrowdControl.ActionQueue.Enqueue(() =>
            {
                Base.pauseMenu.SetInvertGrab(false);
            });

            return true;
        }

        public override void OnUpdate()
        {
        }

        public override bool ShouldRun()
        {
            return Base.isReady();
        }
    }

	/// <summary>
	/// Gives the player random pushes during the effect's duration, spaced by a frame countdown in
	/// bumpTimer.
	/// </summary>
	[MLCC_TimedEffectData(ID="bumpplayer", Name = "Bump Player", Duration = 15, Price = 50, Morality = Morality.Evil, Description = "Bump the player a few times", Categories = new string[] { "Player" })]
    class BumpPlayer : MLCC_TimedEffect
    {
        public override EffectResult OnStart(CCEffectInstance effectInstance)
        {
            // Requires both counters to be zero, so a new bump waits until the previous one's
            // reset frames in CameraPatch have run out.
            if (!Base.isReady() || Base.bumpTimer != 0 || Base.bumpReset != 0)
                return EffectResult.Failure_Temporary;

            return EffectResult.Success;
        }

        // Leaves bumpTimer as it is and asks CameraPatch to zero it over the next ten frames.
        public override bool OnStop(CCEffectInstance effectInstance, bool force)
        {
            Base.bumpReset = 10;

            return true;
        }

        public override void OnUpdate()
        {
            if (Base.bumpTimer == 0)
            {
                Rigidbody2D body = Base.body.GetComponent<Rigidbody2D>();
                // 5000 to 9999 each way, and when the coin flip comes up the push
                // is flipped to -10000 to -5001. Each axis is flipped on its own.
                float xForce = Base.rnd.Next(5000, 10000);
                if (Base.rnd.Next(0,2) == 1)
                    xForce -= 15000;

                float yForce = Base.rnd.Next(5000, 10000);
                if (Base.rnd.Next(0, 2) == 1)
                    yForce -= 15000;

                // The delay is 35 to 54, and the decrement below runs on this same call. Setting
                // 40 therefore leaves 39, and the next bump happens 40 updates after this one.
                Base.bumpTimer = Base.rnd.Next(35, 55);

                CrowdControl.ActionQueue.Enqueue(() =>
                {
                    body.AddForce(new Vector2(xForce, yForce));
                    Base.climberMain.arm_Right.GetComponent<PlayerSoundManager>().PlayVoiceUpsetSound();
                });
            }
            Base.bumpTimer--;
        }

        public override bool ShouldRun()
        {
            return Base.isReady();
        }
    }

	/// <summary>
	/// Spawns the crown through the climber's SpawnHat(false) and plays the item-unlock sound, but
	/// only when the private hat object is inactive.
	/// </summary>
	[MLCC_EffectData(ID = "givecrown", Name = "Give Crown", Price = 50, Morality = Morality.NEUTRAL, Description = "Give the player a crown", Categories = new string[] { "" })]
	class GiveCrown : MLCC_Effect
    {
        public override EffectResult OnTriggerEffect(CCEffectInstance effectInstance)
        {
            if (!Base.isReady())
                return EffectResult.Failure_Temporary;

            try
            {
                // Reads the climber's private hat field; a missing climber or field throws and is
                // reported as a temporary failure.
                GameObject hat = (GameObject)Base.getProperty(Base.climberMain, "hat");

                if (hat.activeSelf)
                {
                    return EffectResult.Failure_Temporary;
                }
                else
                {
                    CrowdControl.ActionQueue.Enqueue(() =>
                    {
                        Base.climberMain.SpawnHat(false);
                        Base.climberMain.arm_Right.GetComponent<PlayerSoundManager>().PlaySound("ItemUnlock", false, 1f, 0f);
                    });
                }
            }
            catch (Exception e)
            {
                this.Logger.Msg(string.Format("Error: {0}", e));
                return EffectResult.Failure_Temporary;
            }

            return EffectResult.Success;
        }
    }

	/// <summary>
	/// Calls SpawnHat(true) and keeps the hat hidden; only the order of hiding and spawning depends
	/// on whether the hat is showing now.
	/// </summary>
	[MLCC_EffectData(ID = "confetti", Name = "Confetti", Price = 50, Morality = Morality.NEUTRAL, Description = "Spawn some confetti", Categories = new string[] { "" })]
	class Confetti : MLCC_Effect
    {
        public override EffectResult OnTriggerEffect(CCEffectInstance effectInstance)
        {
            if (!Base.isReady())
                return EffectResult.Failure_Temporary;

            try
            {
                GameObject hat = (GameObject)Base.getProperty(Base.climberMain, "hat");

                // When the hat is showing, it is hidden before SpawnHat(true) runs. Otherwise it
                // is hidden right after, so the spawn does not leave it visible.
                if (hat.activeSelf)
                {
                    CrowdControl.ActionQueue.Enqueue(() =>
                    {
                        hat.SetActive(false);
                        Base.climberMain.SpawnHat(true);
                    });
                }
                else
                {
                    CrowdControl.ActionQueue.Enqueue(() =>
                    {
                        Base.climberMain.SpawnHat(true);
                        hat.SetActive(false);
                    });
                }
            }
            catch (Exception e)
            {
                this.Logger.Msg(string.Format("Error: {0}", e));
                return EffectResult.Failure_Temporary;
            }

            return EffectResult.Success;
        }
    }

	/// <summary>
	/// Raises mouse speed to 100 for the duration and sets it to 0.5 on stop. It also hosts the
	/// mod's load and authentication hooks.
	/// </summary>
	[MLCC_TimedEffectData(ID = "fasthands", Name = "Fast Hands", Duration = 30, Price = 50, Morality = Morality.NEUTRAL, Description = "Speed up the player's hands", Categories = new string[] { "Player" })]
	class FastHands : MLCC_TimedEffect
    {
        public override EffectResult OnStart(CCEffectInstance effectInstance)
        {
            if (!Base.isReady())
                return EffectResult.Failure_Temporary;

            CrowdControl.ActionQueue.Enqueue(() =>
            {
                Base.climberMain.SetMouseSpeed(100.0f);
            });

            return EffectResult.Success;
        }

        public override bool OnStop(CCEffectInstance effectInstance, bool force)
        {
            CrowdControl.ActionQueue.Enqueue(() =>
            {
                Base.climberMain.SetMouseSpeed(0.5f);
            });

            return true;
        }

        public override void OnUpdate()
        {
        }

        public override bool ShouldRun()
        {
            return Base.isReady();
        }

        // Loading this effect is what installs the Harmony patches. Base.patch guards against
        // doing it twice.
        public override void OnLoad()
        {
            Base.patch();
        }

        public override void OnAuthenticated()
        {
            // The key is formatted from its parts, giving "CCToken126False", since bool formats as
            // "False"; an empty string comes back when the key is absent.
            string token = PlayerPrefs.GetString(string.Format("CCToken{0}{1}", 126, false), string.Empty);
            
            // The code is created once per run and reused on later authentications, because it is
            // only filled while still empty.
            if (Base.secret == "")
            {
                using (var r = RandomNumberGenerator.Create())
                {
                    var bytes = new byte[5];
                    r.GetBytes(bytes);
                    // Each of the five random bytes picks one of 36 letters and digits by
                    // remainder; byte 40 gives 40 % 36 = 4, which is 'E'.
                    var chars = bytes.Select(x => "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789"[x % "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789".Length]);
                    Base.secret = new string(chars.ToArray());
                }
            }

            MelonLogger.Msg("Starting Process");
            Process process = new Process();
            // Starts the CCHelper executable from the application's base directory, passing six
            // quoted arguments: the game title, the generated code, the stored token, 126, the mod
            // version and the streamer's name. Each call starts another process and keeps only the
            // newest one in helperProcess.
            process.StartInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CCHelper");
            process.StartInfo.Arguments = "\"A Difficult Game about Climbing\" \"" + Base.secret + "\" \"" + token + "\" \"126\" \"" + Base.version + "\" \"" + CrowdControl.instance.Streamer.name + "\"";
            process.Start();
            Base.helperProcess = process;
        }
    }

    /// <summary>
    /// Doubles the time scale through a flag that CameraPatch applies every frame. It cannot start
    /// alongside a slow-down or while a reset is still pending.
    /// </summary>
    [MLCC_TimedEffectData(ID = "speedupgame", Name = "Speed Up Game", Duration = 40, Price = 50, Morality = Morality.Evil, Description = "Speed up the game", Categories = new string[] { "" })]
    class SpeedUpGame : MLCC_TimedEffect
    {
        public override EffectResult OnStart(CCEffectInstance effectInstance)
        {
            if (!Base.isReady() || Base.speedUp || Base.speedDown || Base.speedReset != 0)
                return EffectResult.Failure_Temporary;

            Base.speedUp = true;

            return EffectResult.Success;
        }

        public override bool OnStop(CCEffectInstance effectInstance, bool force)
        {
            Base.speedUp = false;
            // Ten frames of forcing timeScale back to 1.0, which also blocks both speed effects
            // from starting until they are done.
            Base.speedReset = 10;

            return true;
        }

        public override void OnUpdate()
        {
        }

        public override bool ShouldRun()
        {
            return Base.isReady();
        }
    }

    /// <summary>
    /// Halves the time scale by the same flag-and-reset scheme as SpeedUpGame, sharing its start
    /// checks.
    /// </summary>
    [MLCC_TimedEffectData(ID="slowdowngame", Name = "Slow Down Game", Duration = 60, Price = 50, Morality = Morality.Evil, Description = "Slow down the game", Categories = new string[] { "" })]
    class SlowDownGame : MLCC_TimedEffect
    {
        public override EffectResult OnStart(CCEffectInstance effectInstance)
        {
            if (!Base.isReady() || Base.speedUp || Base.speedDown || Base.speedReset != 0)
                return EffectResult.Failure_Temporary;

            Base.speedDown = true;

            return EffectResult.Success;
        }

        public override bool OnStop(CCEffectInstance effectInstance, bool force)
        {
            Base.speedDown = false;
            Base.speedReset = 10;

            return true;
        }

        public override void OnUpdate()
        {
        }

        public override bool ShouldRun()
        {
            return Base.isReady();
        }
    }

    /// <summary>
    /// Instant effect that queues the pause menu's NewGame(true). It is refused while a fade to
    /// black is running.
    /// </summary>
    [MLCC_EffectData(ID="newgame", Name = "New Game", Price = 50, Morality = Morality.Evil, Description="Start a new game from the beginning", Categories = new string[] { "" })]
    class NewGame : MLCC_Effect
    {
        public override EffectResult OnTriggerEffect(CCEffectInstance effectInstance)
        {
            if (!Base.isReady() || Base.fade)
                return EffectResult.Failure_Temporary;

            try
            {
                CrowdControl.ActionQueue.Enqueue(() =>
                {
                    Base.pauseMenu.NewGame(true);
                });
            }
            catch (Exception e)
            {
                this.Logger.Msg(string.Format("Error: {0}", e));
                return EffectResult.Failure_Temporary;
            }

            return EffectResult.Success;
        }
    }

    /// <summary>
    /// Marks a flip as active and picks a random quarter-turn direction; CameraPatch performs the
    /// turn and clears the direction flag.
    /// </summary>
    [MLCC_TimedEffectData(ID="flipcamera90", Name = "Flip Camera 90 degrees", Duration = 45, Price = 50, Morality = Morality.Evil, Description = "Flip the camera 90 degrees", Categories = new string[] { "Camera" })]
    class FlipCamera90 : MLCC_TimedEffect
    {
        public override EffectResult OnStart(CCEffectInstance effectInstance)
        {
            if (!Base.isReady() || Base.rotate || Base.flip)
                return EffectResult.Failure_Temporary;

            Base.flip = true;

            // Next(0, 2) yields 0 or 1, giving an even chance of each direction.
            int dir = Base.rnd.Next(0, 2);
            if (dir == 0)
            {
                Base.flipLeft = true;
            }
            else
            {
                Base.flipRight = true;
            }

            return EffectResult.Success;
        }

        public override bool OnStop(CCEffectInstance effectInstance, bool force)
        {
            Base.flip = false;
            // Stopping asks CameraPatch to zero the camera rotation instead of turning it back,
            // which also undoes any other rotation the camera had.
            Base.cameraReset = true;

            return true;
        }

        public override void OnUpdate()
        {
        }

        public override bool ShouldRun()
        {
            return Base.isReady();
        }
    }

    /// <summary>
    /// Turns the camera upside down once through flip180. It shares the flip and rotate guards with
    /// FlipCamera90 and is undone the same way.
    /// </summary>
    [MLCC_TimedEffectData(ID = "flipcamera180", Name = "Flip Camera 180 degrees", Duration = 45, Price = 50, Morality = Morality.Evil, Description = "Flip the camera 180 degrees", Categories = new string[] { "Camera" })]
    class FlipCamera180 : MLCC_TimedEffect
    {
        public override EffectResult OnStart(CCEffectInstance effectInstance)
        {
            if (!Base.isReady() || Base.rotate || Base.flip)
                return EffectResult.Failure_Temporary;

            Base.flip = true;
            Base.flip180 = true;

            return EffectResult.Success;
        }

        public override bool OnStop(CCEffectInstance effectInstance, bool force)
        {
            Base.flip = false;
            Base.cameraReset = true;

            return true;
        }

        public override void OnUpdate()
        {
        }

        public override bool ShouldRun()
        {
            return Base.isReady();
        }
    }

    /// <summary>
    /// Freezes the player's body through the climber for four seconds and then unfreezes it; both
    /// calls go through the action queue.
    /// </summary>
    [MLCC_TimedEffectData(ID = "floatplayer", Name = "Float Player", Duration = 4f, Price = 50, Morality = Morality.NEUTRAL, Description = "Make the player float out of control", Categories = new string[] { "Player" })]
	class FloatPlayer : MLCC_TimedEffect
	{
		public override EffectResult OnStart(CCEffectInstance effectInstance)
		{
			if(!Base.isReady())
				return EffectResult.Failure_Temporary;

            CrowdControl.ActionQueue.Enqueue(() =>
            {
                Base.climberMain.FreezeBody();
            });

			return EffectResult.Success;
		}

		public override bool OnStop(CCEffectInstance effectInstance, bool force)
		{
            CrowdControl.ActionQueue.Enqueue(() =>
            {
                Base.climberMain.UnfreezeBody();
            });            

			return true;
		}

        public override void OnUpdate()
        {
        }

        public override bool ShouldRun()
		{
			return Base.isReady();
		}
	}
}

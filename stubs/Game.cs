// Stand-in for the game's own classes, which can't be had here: the members that the effect pack
// calls or reaches by reflection, each recording what it was asked. The patched Update, FixedUpdate
// and LateUpdate methods are the game's own non-public ones; here they do nothing.
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable CS0169, CS0414, CS0649 // fields the pack and the host reach by reflection

public class PauseMenu : MonoBehaviour
{
    public static bool GameIsPaused;

    FadeFromBlackScript fadeBlackScript;

    public bool grabInverted { get; private set; }

    public readonly List<bool> newGames = new List<bool>();

    void Update() { }

    public void SetInvertGrab(bool invert)
    {
        grabInverted = invert;
    }

    public void NewGame(bool value)
    {
        newGames.Add(value);
    }
}

public class FadeFromBlackScript : MonoBehaviour
{
    public bool dark { get; private set; }

    public void FadeToBlack(float time, int delay)
    {
        dark = true;
    }

    public void FadeFromBlack(float time, int delay)
    {
        dark = false;
    }
}

public class ClimberMain : MonoBehaviour
{
    public ArmScript_v2 arm_Left;
    public ArmScript_v2 arm_Right;

    GameObject hat;

    public float mouseSpeed { get; private set; } = 0.5f;

    public bool frozen { get; private set; }

    public readonly List<bool> hatsSpawned = new List<bool>();

    void Update() { }

    /// <summary>Shows the worn hat, with confetti when asked.</summary>
    public void SpawnHat(bool confetti)
    {
        hatsSpawned.Add(confetti);
        hat.SetActive(true);
    }

    public void SetMouseSpeed(float speed)
    {
        mouseSpeed = speed;
    }

    public void FreezeBody()
    {
        frozen = true;
    }

    public void UnfreezeBody()
    {
        frozen = false;
    }
}

public class ArmScript_v2 : MonoBehaviour
{
    public bool listenToInput = true;

    float strength = 75f;

    float frictionScaler = 1f;

    void Update() { }
}

public class Body : MonoBehaviour
{
    float maxVelocity = 25f;

    void FixedUpdate() { }
}

public class CameraScript : MonoBehaviour
{
    void LateUpdate() { }
}

public class SettingsManager : MonoBehaviour { }

public class PlayerSoundManager : MonoBehaviour
{
    public readonly List<string> played = new List<string>();

    public void PlayVoiceBigFallSound()
    {
        played.Add("VoiceBigFall");
    }

    public void PlayVoiceUpsetSound()
    {
        played.Add("VoiceUpset");
    }

    public void PlaySound(string sound, bool loop, float volume, float delay)
    {
        played.Add(sound);
    }
}

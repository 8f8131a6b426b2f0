using UnityEngine;
using UnityEngine.Audio;

public class SoundManager : MonoBehaviour
{
    public static SoundManager sound;

    public AudioMixer mixer; // the mixer that the settings set the volumes on
    public int soundIndex; // the footstep sound for ground without a FootstepSoundOverride

    void Awake()
    {
        // --- sets up singleton pattern ---
        if (sound == null)
        {
            sound = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (sound != this)
        {
            Destroy(gameObject);
        }
        // --- sets up singleton pattern ---
    }
}

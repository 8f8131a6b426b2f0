// Stand-in for the Unity engine's modules and packages that the scripts use: events, scenes, UI, the audio mixer,
// post-processing, TextMesh Pro and Cinemachine. Each keeps what it is given.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToList()) call();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene { name = Engine.scene };

        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.LoadAsync(sceneName);

        internal static void Loaded(string name) => sceneLoaded?.Invoke(new Scene { name = name }, LoadSceneMode.Single);

        internal static void Clear() => sceneLoaded = null;
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        /// <summary>
        /// fillAmount is a plain field here, so values outside 0 to 1 stay as set, while Unity's
        /// Image clamps them to that range.
        /// </summary>
        public float fillAmount = 1;
    }

    public class Slider : Component
    {
        /// <summary>
        /// Unity's Slider clamps value to its minimum and maximum; here any float is kept.
        /// </summary>
        public float value;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : UnityEngine.Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        /// <summary>
        /// Any name is stored and true comes back, while Unity returns false for a name the mixer
        /// does not expose.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            floats[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => floats.TryGetValue(name, out value);
    }
}

namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessVolume : Component
    {
        public PostProcessProfile profile;
    }

    public class PostProcessProfile : UnityEngine.Object
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        public T AddSettings<T>() where T : PostProcessEffectSettings, new()
        {
            var effect = new T();
            settings.Add(effect);
            return effect;
        }

        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            outSetting = settings.OfType<T>().FirstOrDefault();
            return outSetting != null;
        }
    }

    public class BoolParameter
    {
        public bool value;

        public void Override(bool x)
        {
            value = x;
        }
    }

    public class PostProcessEffectSettings : UnityEngine.Object
    {
        public BoolParameter enabled = new BoolParameter();
    }

    public class Vignette : PostProcessEffectSettings
    {
    }

    public class Bloom : PostProcessEffectSettings
    {
    }

    public class ColorGrading : PostProcessEffectSettings
    {
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : Component
    {
        public string text;
    }
}

namespace Cinemachine
{
    public class CinemachineVirtualCamera : Component
    {
        public int Priority = 10;
    }
}

// Stand-in for the Unity engine: the host's own surface (register a scene, load the first one, run frames, press a
// button, move the mouse), which Unity has no public name for, and the frame loop behind it. Only the example and the
// tests call Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal const float step = 0.02f; // seconds of a frame at a time scale of 1
        internal static List<GameObject> objects = new List<GameObject>();
        internal static HashSet<GameObject> toDestroy = new HashSet<GameObject>();
        internal static string scene = "";
        internal static bool quit;
        static int frameCount;
        static List<Coroutine> coroutines = new List<Coroutine>();
        static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static AsyncOperation load;
        static HashSet<string> pressed = new HashSet<string>();
        static Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        public static bool running => !quit;

        // --- starts afresh: no objects, no scene, saves and settings in the given folder ---
        public static void Reset(string dataPath = null)
        {
            foreach (GameObject o in objects.ToList()) DestroyNow(o);
            coroutines.Clear();
            toDestroy.Clear();
            Physics2D.contacts.Clear();
            SceneManager.Clear();
            load = null;
            scene = "";
            quit = false;
            Time.timeScale = 1;
            Time.time = 0;
            if (dataPath != null) Application.persistentDataPath = Directory.CreateDirectory(dataPath).FullName;
        }

        public static void AddScene(string name, Action build) => scenes[name] = build;

        public static void LoadFirst(string name) => Activate(name);

        public static void Press(string button) => pressed.Add(button);

        public static void SetMouse(Vector3 position) => Input.mousePosition = position;

        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds && !quit; t += step) Frame();
        }

        public static void Frame()
        {
            frameCount++;
            Input.down = pressed;
            pressed = new HashSet<string>();
            // Every frame advances game time by exactly 0.02 s times the time scale, unlike Unity,
            // where deltaTime follows the real length of the frame.
            Time.deltaTime = step * Time.timeScale;
            Time.time += Time.deltaTime;

            foreach (MonoBehaviour b in Behaviours().Where(b => !b.started))
            {
                b.started = true;
                // A disabled behaviour is marked started yet skipped by Send, so it never gets
                // Start, unlike Unity, which calls Start when the script is first enabled.
                Send(b, "Start");
            }
            if (Time.timeScale > 0)
            {
                // FixedUpdate runs once in every frame whose time scale is above zero, unlike
                // Unity, where at a time scale of 0.5 it runs about every other frame.
                foreach (MonoBehaviour b in Behaviours()) Send(b, "FixedUpdate");
                Physics2D.Step();
            }
            foreach (MonoBehaviour b in Behaviours()) Send(b, "Update");
            RunCoroutines(false);
            Load();
            RunCoroutines(true);
            foreach (GameObject o in toDestroy.ToList()) DestroyNow(o);
            toDestroy.Clear();
        }

        internal static IEnumerable<GameObject> Active() => objects.Where(o => o.activeInHierarchy).ToList();

        internal static List<MonoBehaviour> Behaviours() => Active().SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.awoken).ToList();

        // --- a message is called where the script declares it, private too ---
        internal static void Send(MonoBehaviour b, string message, params object[] args)
        {
            if (b == null || !b.enabled || !b.gameObject.activeInHierarchy) return;
            if (!messages.TryGetValue((b.GetType(), message), out MethodInfo method))
            {
                method = messages[(b.GetType(), message)] = b.GetType().GetMethod(message, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            }
            try
            {
                method?.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException); // as in Unity, a script's exception is logged and the frame goes on
            }
        }

        internal static void Awake(Component component)
        {
            if (component is MonoBehaviour b && !b.awoken)
            {
                b.awoken = true;
                // Send skips disabled behaviours, so a disabled script gets no Awake, unlike
                // Unity, which calls it for a disabled script on an active object.
                Send(b, "Awake");
            }
        }

        internal static void AwakeAll(GameObject o)
        {
            foreach (Component c in o.components.ToList()) Awake(c);
            foreach (Transform child in o.transform.children.ToList())
            {
                if (child.gameObject.active) AwakeAll(child.gameObject);
            }
        }

        static void DestroyNow(GameObject o)
        {
            if (o.destroyed) return;
            o.destroyed = true;
            foreach (Component c in o.components) c.destroyed = true;
            foreach (Transform child in o.transform.children.ToList()) DestroyNow(child.gameObject);
            o.transform.parent?.children.Remove(o.transform);
            objects.Remove(o);
        }

        // --- coroutines ---
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { routine = routine, owner = owner };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                more = false;
            }
            c.frame = frameCount;
            if (!more)
            {
                c.done = true;
                coroutines.Remove(c);
            }
            else if (c.routine.Current is WaitForSeconds w)
            {
                c.until = Time.time + w.seconds;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                object wait = c.routine.Current;
                if (c.done || endOfFrame != wait is WaitForEndOfFrame) continue;
                if (c.owner == null)
                {
                    // Only a destroyed owner stops a coroutine here; Unity also stops them when
                    // the owner's object is deactivated.
                    coroutines.Remove(c); // they stop when the behaviour that started them is destroyed
                    continue;
                }
                if (!endOfFrame && (c.frame == frameCount || wait is WaitForSeconds && Time.time < c.until || wait is Coroutine other && !other.done || wait is AsyncOperation op && !op.isDone)) continue;
                Step(c);
            }
        }

        // --- scenes ---
        internal static AsyncOperation LoadAsync(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            return load = new AsyncOperation { scene = name };
        }

        static void Load()
        {
            if (load == null) return;
            if (load.progress < 0.9f)
            {
                load.progress = Math.Min(0.9f, load.progress + 0.3f);
                return;
            }
            AsyncOperation done = load;
            load = null;
            Activate(done.scene);
            done.progress = 1;
            done.isDone = true;
        }

        static void Activate(string name)
        {
            foreach (GameObject o in objects.ToList())
            {
                Transform root = o.transform;
                while (root.parent != null) root = root.parent;
                if (!root.gameObject.kept) DestroyNow(o);
            }
            scenes[name]();
            scene = name;
            SceneManager.Loaded(name);
        }
    }
}

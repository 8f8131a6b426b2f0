// Stand-in for the Unity engine: objects, game objects, components, behaviours and transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        // --- a destroyed object compares equal to null, as in Unity ---
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => o != null;

        public static GameObject Instantiate(GameObject original) => Instantiate(original, original.transform.position, original.transform.rotation, null);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) => Instantiate(original, position, rotation, null);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            // --- the clone is built inactive, its fields copied, then it wakes up ---
            var map = new Dictionary<Object, Object>();
            GameObject clone = Clone(original, map);
            clone.name = original.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            }
            clone.transform.SetParent(parent);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            // The clone is always activated here, even when the original was inactive; Unity
            // leaves such a clone inactive.
            clone.SetActive(true);
            return clone;
        }

        static GameObject Clone(GameObject original, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(original.name) { active = false, tag = original.tag, layer = original.layer };
            map[original] = clone;
            map[original.transform] = clone.transform;
            foreach (Component c in original.components.Skip(1))
            {
                map[c] = clone.Attach((Component)Activator.CreateInstance(c.GetType()), false);
            }
            foreach (Transform child in original.transform.children)
            {
                GameObject childClone = Clone(child.gameObject, map);
                childClone.transform.SetParent(clone.transform);
                childClone.transform.localPosition = child.localPosition;
                childClone.active = child.gameObject.active;
            }
            return clone;
        }

        // --- public fields are copied; what points into the original's hierarchy points into the clone's ---
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            // Only public fields are copied; Unity also copies private fields marked
            // SerializeField.
            foreach (FieldInfo f in to.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                f.SetValue(to, Copy(f.GetValue(from), map));
            }
        }

        static object Copy(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Copy(item, map));
                return copy;
            }
            if (value != null && Serialized(value.GetType()))
            {
                object copy = Activator.CreateInstance(value.GetType());
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }

        internal static bool Serialized(Type type) => type.IsClass && !typeof(Object).IsAssignableFrom(type) && type.Assembly != typeof(object).Assembly && type.IsDefined(typeof(SerializableAttribute), false);

        public static void Destroy(Object obj)
        {
            // Passing a component throws an InvalidCastException here, while Unity's Destroy also
            // removes a single component.
            Engine.toDestroy.Add((GameObject)obj); // the scripts destroy game objects only
        }

        /// <summary>
        /// Any object is marked, child or root, while Unity applies DontDestroyOnLoad only to root
        /// objects.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            (target is Component c ? c.gameObject : (GameObject)target).kept = true;
        }

        public static Object FindObjectOfType(Type type) => Engine.Active().SelectMany(o => o.components).FirstOrDefault(c => type.IsInstanceOfType(c));

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static T[] FindObjectsOfType<T>() where T : Object => Engine.Active().SelectMany(o => o.components).OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool kept; // kept across scene loads
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            Attach(new Transform(), false);
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            // --- as Unity's serializer does, empty lists, arrays and serializable classes are filled in ---
            foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // Only public fields are filled in; Unity's serializer also fills private fields
                // marked SerializeField.
                Type t = f.FieldType;
                if (f.GetValue(component) != null) continue;
                if (t.IsArray) f.SetValue(component, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) || Serialized(t)) f.SetValue(component, Activator.CreateInstance(t));
            }
            return (T)Attach(component, activeInHierarchy);
        }

        internal Component Attach(Component component, bool awake)
        {
            component.gameObject = this;
            components.Add(component);
            if (awake) Engine.Awake(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy) Engine.AwakeAll(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        /// <summary>
        /// In Unity, enabled belongs to Behaviour and some other subclasses, not to every
        /// Component.
        /// </summary>
        public bool enabled = true;

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        public bool CompareTag(string tag) => gameObject.tag == tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponents<T>() => gameObject.GetComponents<T>();

        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>(GetComponents<T>());
            foreach (Transform child in transform.children)
            {
                if (child.gameObject.active) found.AddRange(child.GetComponentsInChildren<T>());
            }
            return found.ToArray();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        internal Vector3 localPosition;
        /// <summary>
        /// rotation is a plain field, not tied to the parent, so children don't turn with their
        /// parent as they do in Unity.
        /// </summary>
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        // --- a child keeps its offset from its parent ---
        public Vector3 position
        {
            // World position here is only the sum of the parents' offsets; Unity also applies each
            // parent's rotation and scale.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Transform parent => parentTransform;

        public Transform GetChild(int index) => children[index];

        public int GetSiblingIndex() => parent == null ? Engine.objects.Where(o => o.transform.parent == null).ToList().IndexOf(gameObject) : parent.children.IndexOf(this);

        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            parent?.children.Remove(this);
            parentTransform = newParent;
            parent?.children.Add(this);
            position = world;
        }

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
    }

    public class YieldInstruction
    {
    }

    public class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        internal int frame; // the frame it last yielded in
        internal float until; // when a WaitForSeconds ends
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string scene;
        public float progress;
        public bool isDone;
    }

    // --- inspector attributes: they change nothing here ---
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public class HideInInspector : Attribute
    {
    }

    public class MultilineAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }
}

// Stand-in for the engine's object model (Object, GameObject, Component, MonoBehaviour), Debug and Time; not the engine.
// A destroyed Object compares equal to null. Scene objects live in Engine's list; prefabs are assets that no frame reaches.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        static bool Alive(Object o) => o is not null && !o.destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (!Alive(a) && !Alive(b) && (a is null || b is null));
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other && this == other;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj) { if (obj) Engine.destroyQueue.Add(obj); }

        public static GameObject Instantiate(GameObject original) => Engine.Copy(original, null);
        public static GameObject Instantiate(GameObject original, Transform parent) => Engine.Copy(original, parent);

        public static T FindFirstObjectByType<T>() where T : Object =>
            Engine.LiveComponents<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool asset;
        bool active = true;

        public Transform transform { get; private set; }
        /// <summary>
        /// Any string can be set as a tag in this stub, unlike Unity, which throws when the tag is
        /// not defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.objects.Add(this);
            foreach (Type t in types.Where(t => t != typeof(RectTransform))) AddComponent(t);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool inScene => !transform.root.gameObject.asset && !destroyed;

        public void SetActive(bool value)
        {
            active = value;
            if (value) Engine.Wake(this);
        }

        public bool CompareTag(string t) => tag == t;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Engine.Wake(this);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        /// <summary>An object that is not active in the hierarchy, and all under it, only with includeInactive.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return new T[0];
            var found = new List<T>(components.OfType<T>());
            foreach (Transform child in transform)
                found.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
            return found.ToArray();
        }

        public static GameObject FindGameObjectWithTag(string tag) => Engine.Live().FirstOrDefault(go => go.CompareTag(tag));
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag => gameObject.tag;
        public bool CompareTag(string t) => gameObject.CompareTag(t);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here, so setting it runs no OnEnable or OnDisable at that moment, unlike
        /// Unity, where setting enabled on a MonoBehaviour calls them.
        /// </summary>
        public bool enabled = true;
    }

    /// <summary>Messages (Awake, Start, Update, OnTrigger…, OnMouseDown) are found by name, private ones included.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class TextAreaAttribute : Attribute { public TextAreaAttribute(int minLines, int maxLines) { } }

    public static class Debug
    {
        /// <summary>
        /// The context is ignored and messages go to standard output with a "Warning: " or "Error:
        /// " prefix, unlike Unity, which writes them to its log unprefixed and uses context to
        /// select the object.
        /// </summary>
        public static void Log(object message, Object context = null) => Console.WriteLine(message);
        public static void LogWarning(object message, Object context = null) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message, Object context = null) => Console.WriteLine("Error: " + message);
    }

    public static class Time
    {
        /// <summary>Every frame lasts a sixtieth of a second.</summary>
        public static float deltaTime => 1f / 60f;
    }
}

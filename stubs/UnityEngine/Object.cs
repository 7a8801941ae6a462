// A plain stand-in for the Unity engine, which can't be had here: objects, the hierarchy and
// behaviours, with only the members that src/ calls and the host calls that example/ needs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        // Unity's null: a destroyed object equals null and is false.
        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b) { return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

        public static Object Instantiate(Object original) { return Instantiate<Object>(original); }

        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : original as GameObject;
            if (source == null) return (T)original.MemberwiseClone();
            GameObject copy = source.Copy();
            copy.name = source.name + "(Clone)";
            Player.AddRoot(copy);
            if (original is GameObject) return copy as T;
            return copy.components[source.components.IndexOf((Component)(Object)original)] as T;
        }

        public static void Destroy(Object obj) { if (obj) Player.destroyQueue.Add(obj); }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) { Player.DestroyNow(obj); }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Component c in Player.SceneComponents())
                if (c is T t && c.gameObject.activeInHierarchy) return t;
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool activeSelfValue = true;

        public int layer;
        public Transform transform { get; private set; }
        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy { get { return activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        public bool active { get { return activeInHierarchy; } }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            // Every object gets a RectTransform here, unlike Unity, where only UI objects have
            // one.
            transform = new RectTransform();
            transform.gameObject = this;
            components.Add(transform);
            if (inScene) Player.AddRoot(this);
        }

        public GameObject(string name) : this(name, true) { }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelfValue = value;
            if (!was && activeInHierarchy) Player.Activate(this);
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in components) if (c is T t) return t;
            return null;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            if (activeInHierarchy && Player.InScene(this)) Player.Awaken(c);
            return c;
        }

        /// <summary>
        /// Only an exact name matches here; Unity also takes a path with "/" separators.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject g in Player.SceneObjects())
                if (g.name == name && g.activeInHierarchy) return g;
            return null;
        }

        internal GameObject Copy()
        {
            GameObject copy = new GameObject(name, false) { layer = layer, activeSelfValue = activeSelfValue };
            copy.transform.position = transform.position;
            copy.transform.rotation = transform.rotation;
            copy.transform.localScale = transform.localScale;
            foreach (Component c in components)
                if (c != transform) copy.components.Add(c.CopyFor(copy));
            foreach (Transform child in transform.children) child.gameObject.Copy().transform.SetParent(copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }

        internal Component CopyFor(GameObject owner)
        {
            // The copy is shallow: its reference fields still point at the original's objects,
            // unlike Unity's Instantiate, which remaps references within the copied hierarchy to
            // the copies.
            Component c = (Component)MemberwiseClone();
            c.gameObject = owner;
            if (c is Behaviour b) b.awoken = b.started = false;
            return c;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentValue;

        /// <summary>
        /// position is a plain field per object, so moving a parent leaves its children where they
        /// were, unlike Unity.
        /// </summary>
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent { get { return parentValue; } set { SetParent(value); } }
        public int childCount { get { return children.Count; } }
        public int GetChildCount() { return children.Count; }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.GetEnumerator(); }

        public Transform FindChild(string name)
        {
            foreach (Transform t in children) if (t.name == name) return t;
            return null;
        }

        public void SetParent(Transform newParent)
        {
            bool wasActive = gameObject.activeInHierarchy;
            if (parentValue != null) parentValue.children.Remove(this);
            else Player.roots.Remove(gameObject);
            parentValue = newParent;
            if (newParent != null) newParent.children.Add(this);
            else Player.roots.Add(gameObject);
            if (!wasActive && gameObject.activeInHierarchy) Player.Activate(gameObject);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion turn = Quaternion.AngleAxis(angle, axis);
            position = point + turn * (position - point);
            rotation = turn * rotation;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition;
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// enabled is a plain field here. In Unity, setting it calls OnEnable or OnDisable.
        /// </summary>
        public bool enabled = true;
        internal bool awoken, started;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Player.StartCoroutine(this, routine); }

        public static void print(object message) { Debug.Log(message); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}

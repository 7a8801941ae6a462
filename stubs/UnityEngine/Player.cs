// A plain stand-in for the Unity engine, which can't be had here: the player loop (scenes,
// lifecycle calls, coroutines, destroys) and the host calls that example/ uses to play the player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs the player loop by hand: Frame calls Start, Update, ready coroutines, LateUpdate, OnGUI
    /// and end-of-frame coroutines in that order, then applies queued destroys and any requested
    /// scene load. Unlike Unity, it runs no FixedUpdate or physics step and draws nothing.
    /// </summary>
    public static class Player
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static int pendingScene = -1;
        static bool loading;
        static int frameCount;

        // Host calls.
        public static void RegisterScene(int index, Action build) { scenes[index] = build; }

        /// <summary>Takes a built object out of the scene, as a prefab or asset: no callbacks, not found.</summary>
        public static void Prefab(GameObject prefab) { roots.Remove(prefab); }

        public static void LoadScene(int index) { RequestScene(index); EndOfEvent(); }

        internal static void RequestScene(int index) { pendingScene = index; }

        public static void SetPointer(Vector3 position, bool held)
        {
            Input.down = held && !Input.held;
            Input.up = !held && Input.held;
            Input.held = held;
            Input.mousePosition = position;
        }

        public static void SetKey(KeyCode key) { Input.key = key; }

        /// <summary>Calls METHOD, public or not, on each behaviour of the active object, ARG converted to its parameter.</summary>
        public static void SendMessage(string objectName, string method, string arg)
        {
            GameObject target = GameObject.Find(objectName);
            bool received = false;
            if (target != null)
                foreach (Component c in target.components.ToArray())
                {
                    MethodInfo m = Method(c.GetType(), method, true);
                    if (m == null) continue;
                    received = true;
                    ParameterInfo[] ps = m.GetParameters();
                    Call(c, m, ps.Length == 0 ? null : new[] { Convert.ChangeType(arg, ps[0].ParameterType, CultureInfo.InvariantCulture) });
                }
            if (!received) Debug.Log("SendMessage " + method + " has no receiver on " + objectName + "!");
            EndOfEvent();
        }

        public static void Frame()
        {
            frameCount++;
            Time.time += Time.deltaTime;
            // Real time since startup just follows game time here, unlike Unity, where it is
            // wall-clock time and is not affected by Time.timeScale.
            Time.realtimeSinceStartup = Time.time;
            foreach (MonoBehaviour b in Live())
                if (!b.started && Alive(b)) { b.started = true; Call(b, "Start"); }
            Each("Update");
            Resume(false);
            Each("LateUpdate");
            Each("OnGUI");
            Resume(true);
            EndOfEvent();
            Input.down = Input.up = false;
            Input.key = KeyCode.None;
        }

        /// <summary>Runs what waits for the end of a frame or host event: destroys, then a scene load.</summary>
        public static void EndOfEvent()
        {
            foreach (Object o in destroyQueue.ToArray()) DestroyNow(o);
            destroyQueue.Clear();
            if (pendingScene < 0) return;
            int index = pendingScene;
            pendingScene = -1;
            foreach (GameObject g in roots.ToArray()) DestroyNow(g);
            coroutines.Clear();
            loading = true;
            try { scenes[index](); }
            finally { loading = false; }
            foreach (GameObject g in roots.ToArray()) Activate(g);
        }

        // Engine internals.
        internal static void AddRoot(GameObject g) { roots.Add(g); Activate(g); }

        internal static bool InScene(GameObject g)
        {
            Transform t = g.transform;
            while (t.parent != null) t = t.parent;
            return roots.Contains(t.gameObject);
        }

        internal static void Activate(GameObject g)
        {
            if (loading || !g.activeInHierarchy || !InScene(g)) return;
            foreach (Component c in g.components.ToArray()) Awaken(c);
            foreach (Transform child in g.transform.children.ToArray()) Activate(child.gameObject);
        }

        internal static void Awaken(Component c)
        {
            if (loading || !(c is MonoBehaviour b) || b.destroyed) return;
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b.enabled) Call(b, "OnEnable");
        }

        /// <summary>
        /// Destroying only sets the destroyed flags on the object, its components and its children,
        /// and unhooks it from its parent or from the roots. No OnDisable or OnDestroy is called,
        /// unlike Unity, which calls them on the behaviours it destroys. That holds for scene loads
        /// too, which go through here.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject g)
            {
                if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
                else roots.Remove(g);
                MarkDestroyed(g);
            }
            else obj.destroyed = true;
        }

        static void MarkDestroyed(GameObject g)
        {
            g.destroyed = true;
            foreach (Component c in g.components) c.destroyed = true;
            foreach (Transform child in g.transform.children) MarkDestroyed(child.gameObject);
        }

        /// <summary>Every object in the scene, active or not, parents first.</summary>
        public static List<GameObject> SceneObjects()
        {
            List<GameObject> all = new List<GameObject>();
            foreach (GameObject g in roots.ToArray()) Collect(g, all);
            return all;
        }

        static void Collect(GameObject g, List<GameObject> all)
        {
            all.Add(g);
            foreach (Transform child in g.transform.children) Collect(child.gameObject, all);
        }

        internal static IEnumerable<Component> SceneComponents()
        {
            return SceneObjects().SelectMany(g => g.components.ToArray());
        }

        static bool Alive(MonoBehaviour b) { return !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy; }

        static List<MonoBehaviour> Live() { return SceneComponents().OfType<MonoBehaviour>().Where(Alive).ToList(); }

        static void Each(string method)
        {
            foreach (MonoBehaviour b in Live())
                if (b.started && Alive(b)) Call(b, method);
        }

        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();

        static MethodInfo Method(Type type, string name, bool withArgument)
        {
            if (methods.TryGetValue((type, name, withArgument), out MethodInfo found)) return found;
            for (Type t = type; found == null && t != null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= (withArgument ? 1 : 0));
            return methods[(type, name, withArgument)] = found;
        }

        static void Call(Component c, string method)
        {
            MethodInfo m = Method(c.GetType(), method, false);
            if (m != null) Call(c, m, null);
        }

        // An exception is printed, as Unity's console does, and ends only that call.
        static void Call(Component c, MethodInfo m, object[] args)
        {
            try { m.Invoke(c, args); }
            catch (TargetInvocationException e) { Console.WriteLine(e.InnerException); }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            c.frame = frameCount;
            try
            {
                if (!c.routine.MoveNext()) { c.done = true; return; }
                c.wait = c.routine.Current;
                if (c.wait is WaitForSeconds w) c.until = Time.time + w.seconds;
            }
            catch (Exception e) { Console.WriteLine(e); c.done = true; }
        }

        static bool Ready(Coroutine c)
        {
            if (c.frame >= frameCount) return false;
            if (c.wait is WaitForSeconds) return Time.time >= c.until;
            if (c.wait is Coroutine other) return other.done;
            if (c.wait is WWW www) return www.isDone;
            return true;
        }

        static void Resume(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) c.done = true;
                else if ((c.wait is WaitForEndOfFrame) == endOfFrame && (endOfFrame || Ready(c))) Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal float until;
        internal int frame;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
}

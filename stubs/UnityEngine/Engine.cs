// Stand-in for the Unity engine's player loop (not Unity API): the host advances time in frames of a
// fixed real length. Each frame: Start for new behaviours, FixedUpdate rounds (each followed by the
// physics step), Update, coroutines, LateUpdate, end-of-frame coroutines, then the destructions due.
// Unity messages are found by name on the behaviours (private and inherited ones too).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Real seconds per frame.</summary>
        public static float FrameTime = 1f / 60f;

        /// <summary>Called after each FixedUpdate round with Time.fixedDeltaTime (Rigidbody2D steps the bodies).</summary>
        internal static event Action<float> PhysicsStep;

        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(Object target, double due)> s_PendingDestroy = new List<(Object, double)>();
        private static readonly Dictionary<(Type, string, bool), MethodInfo> s_Messages = new Dictionary<(Type, string, bool), MethodInfo>();
        private static double s_FixedTime;
        private static long s_YieldStamp;

        /// <summary>One frame.</summary>
        public static void Tick()
        {
            // In this stub, every frame lasts exactly FrameTime real seconds, while a Unity frame
            // lasts as long as the device takes to produce it.
            Time.BeginFrame(FrameTime);
            RunStarts();
            s_FixedTime += Time.deltaTime;
            while (s_FixedTime >= Time.fixedDeltaTime - 1e-7 && Time.fixedDeltaTime > 0f)
            {
                s_FixedTime -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                try
                {
                    Broadcast("FixedUpdate");
                    PhysicsStep?.Invoke(Time.fixedDeltaTime);
                }
                finally
                {
                    Time.inFixedStep = false;
                }
            }
            Broadcast("Update");
            RunCoroutines(false);
            Broadcast("LateUpdate");
            RunCoroutines(true);
            // Scheduled destructions run here, after the end-of-frame coroutines, while Unity
            // carries out a Destroy before rendering and so before WaitForEndOfFrame coroutines
            // resume.
            DestroyDue();
        }

        /// <summary>As many frames as it takes for at least that much real time to pass.</summary>
        public static void Advance(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            for (int i = 0; i < frames; i++) Tick();
        }

        /// <summary>Destroys every object and clears the engine's clocks, coroutines and records (for tests).</summary>
        public static void Reset()
        {
            foreach (Transform root in roots.ToArray()) DestroyNow(root.gameObject);
            roots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            s_PendingDestroy.Clear();
            s_FixedTime = 0.0;
            Time.Reset();
            lock (Debug.Logs) Debug.Logs.Clear();
            Application.OpenedUrls.Clear();
            Handheld.VibrateCount = 0;
            SceneManagement.SceneManager.LoadedScenes.Clear();
        }

        /// <summary>The named message to every active object's behaviours (OnApplicationPause, OnApplicationFocus, OnApplicationQuit).</summary>
        public static void SendMessageToAll(string method, object arg = null)
        {
            foreach (GameObject go in AllObjects()) Send(go, method, arg);
        }

        internal static object CreateRaw(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(type);
            }
        }

        /// <summary>Every object, depth first in sibling order.</summary>
        internal static List<GameObject> AllObjects()
        {
            var all = new List<GameObject>();
            foreach (Transform root in roots.ToArray()) Collect(root.gameObject, all);
            return all;
        }

        private static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.transform.children) Collect(child.gameObject, all);
        }

        internal static IEnumerable<Component> ActiveComponents(Type type)
        {
            foreach (GameObject go in AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (type.IsInstanceOfType(c)) yield return c;
                }
            }
        }

        // ---- Lifecycle ----

        /// <summary>
        /// Brings a behaviour in line with its object: Awake the first time the object is active, then
        /// OnEnable/OnDisable when "active and enabled" changes; an inactive object's coroutines stop.
        /// </summary>
        internal static void Refresh(MonoBehaviour b)
        {
            if (b.destroyed) return;
            bool active = !b.dying && b.gameObject.activeInHierarchy;
            if (active && !b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
                if (b.destroyed) return;
                active = !b.dying && b.gameObject.activeInHierarchy;
            }
            bool live = active && b.enabled;
            if (live != b.live)
            {
                b.live = live;
                Call(b, live ? "OnEnable" : "OnDisable");
            }
            if (!active) b.StopAllCoroutines();
        }

        internal static void RefreshTree(GameObject go)
        {
            RefreshObject(go);
            foreach (Transform child in go.transform.children.ToArray()) RefreshTree(child.gameObject);
        }

        private static void RefreshObject(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour b) Refresh(b);
            }
        }

        private static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour b in behaviours.ToArray())
                {
                    if (b.started || !b.live || b.destroyed) continue;
                    b.started = true;
                    any = true;
                    Call(b, "Start");
                }
            }
        }

        private static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.started && b.live && !b.destroyed) Call(b, message);
            }
        }

        /// <summary>An engine callback (OnTransformChildrenChanged, ...) to the object's active and enabled behaviours.</summary>
        internal static void Notify(GameObject go, string message)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour b && b.live) Call(b, message);
            }
        }

        // ---- Messages ----

        /// <summary>Calls the parameterless message if the object's class has it; an IEnumerator result runs as a coroutine.</summary>
        internal static object Call(Object target, string message)
        {
            MethodInfo method = FindMessage(target.GetType(), message, false);
            return method == null ? null : Invoke(method, target, null);
        }

        /// <summary>SendMessage: every MonoBehaviour of an active object with the method gets it; false when none has it.</summary>
        internal static bool Send(GameObject go, string message, object arg)
        {
            if (!go.activeInHierarchy) return false;
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour b) || b.destroyed) continue;
                MethodInfo method = FindMessage(b.GetType(), message, true);
                if (method == null) continue;
                received = true;
                Invoke(method, b, method.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            return received;
        }

        private static MethodInfo FindMessage(Type type, string name, bool allowArgument)
        {
            var key = (type, name, allowArgument);
            if (s_Messages.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; found == null && !IsEngineBase(t); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int count = m.GetParameters().Length;
                    if (m.Name == name && (count == 0 || allowArgument && count == 1) && !m.ContainsGenericParameters)
                    {
                        found = m;
                        break;
                    }
                }
            }
            s_Messages[key] = found;
            return found;
        }

        internal static bool IsEngineBase(Type t)
        {
            return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component)
                || t == typeof(ScriptableObject) || t == typeof(Object) || t == typeof(object);
        }

        /// <summary>As in Unity, an exception in a message is logged and the frame goes on.</summary>
        private static object Invoke(MethodInfo method, Object target, object[] args)
        {
            object result;
            try
            {
                result = method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
            if (result is IEnumerator routine && target is MonoBehaviour b) b.StartCoroutine(routine);
            return result;
        }

        // ---- Destruction ----

        internal static void ScheduleDestroy(Object target, float t)
        {
            s_PendingDestroy.Add((target, Time.timeAsDouble + t));
        }

        private static void DestroyDue()
        {
            foreach (var pending in s_PendingDestroy.ToArray())
            {
                if (pending.due > Time.timeAsDouble) continue;
                s_PendingDestroy.Remove(pending);
                DestroyNow(pending.target);
            }
        }

        /// <summary>OnDisable, then OnDestroy (children too for a GameObject); afterwards the object equals null.</summary>
        internal static void DestroyNow(Object target)
        {
            if (target.destroyed) return;
            switch (target)
            {
                case GameObject go:
                    if (go.dying) return;
                    var tree = new List<GameObject>();
                    Collect(go, tree);
                    foreach (GameObject g in tree) g.dying = true;
                    foreach (GameObject g in tree) RefreshObject(g);
                    foreach (GameObject g in tree)
                    {
                        foreach (Component c in g.components.ToArray())
                        {
                            if (c is MonoBehaviour b && b.awoken) Call(b, "OnDestroy");
                        }
                    }
                    Transform parent = go.transform.parent;
                    if (parent != null) parent.children.Remove(go.transform);
                    else roots.Remove(go.transform);
                    foreach (GameObject g in tree)
                    {
                        foreach (Component c in g.components)
                        {
                            c.destroyed = true;
                            if (c is MonoBehaviour b) behaviours.Remove(b);
                        }
                        g.destroyed = true;
                    }
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case MonoBehaviour b:
                    if (b.dying) return;
                    b.dying = true;
                    Refresh(b);
                    if (b.awoken) Call(b, "OnDestroy");
                    b.gameObject.components.Remove(b);
                    behaviours.Remove(b);
                    b.destroyed = true;
                    break;
                case Component c:
                    c.gameObject.components.Remove(c);
                    c.destroyed = true;
                    break;
                case ScriptableObject so:
                    Call(so, "OnDisable");
                    Call(so, "OnDestroy");
                    so.destroyed = true;
                    break;
                default:
                    target.destroyed = true;
                    break;
            }
        }

        // ---- Coroutines ----

        /// <summary>Runs the coroutine until it yields something to wait for, or ends.</summary>
        internal static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop(c);
                    return;
                }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) Stop(c);
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.waitingFor = yielded;
                c.yieldFrame = Time.frameCount;
                c.yieldStamp = ++s_YieldStamp;
                if (yielded is WaitForSeconds seconds) c.resumeAt = Time.timeAsDouble + seconds.seconds;
                return;
            }
        }

        internal static void Stop(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
        }

        /// <summary>
        /// Resumes the coroutines whose wait is over. A coroutine that ends can release the ones waiting on it
        /// in the same pass of the frame, so passes repeat while some coroutine ends.
        /// </summary>
        private static void RunCoroutines(bool endOfFrame)
        {
            long phaseStart = s_YieldStamp;
            bool again = true;
            while (again)
            {
                again = false;
                foreach (Coroutine c in coroutines.ToArray())
                {
                    if (c.done) continue;
                    MonoBehaviour owner = c.owner;
                    if (owner.destroyed || owner.dying || !owner.gameObject.activeInHierarchy)
                    {
                        Stop(c);
                        continue;
                    }
                    if (!Ready(c, endOfFrame, phaseStart)) continue;
                    Step(c);
                    if (c.done) again = true;
                }
            }
        }

        private static bool Ready(Coroutine c, bool endOfFrame, long phaseStart)
        {
            object waitingFor = c.waitingFor;
            if (waitingFor is Coroutine inner) return inner.done;
            if (waitingFor is WaitForEndOfFrame) return endOfFrame && c.yieldStamp <= phaseStart;
            if (endOfFrame || c.yieldFrame >= Time.frameCount) return false;
            if (waitingFor is WaitForSeconds) return Time.timeAsDouble >= c.resumeAt;
            if (waitingFor is AsyncOperation operation) return operation.isDone;
            return true;
        }
    }
}

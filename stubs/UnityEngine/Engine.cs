// Stand-in for the Unity player loop (Unity engine), written for this project: the frame loop, messages by name, coroutines, destruction and logging.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static string AssetRoot;
        internal static string SaveFolder;
        internal const float FrameTime = 1f / 30f;

        // Called once per frame after Update and coroutines, before LateUpdate, with Time.deltaTime.
        internal static event Action<float> Updaters;
        internal static event Action<string, string, LogType> LogReceived;
        // Raised at the end of Reset, for other stand-ins that keep static state.
        internal static event Action Resetting;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        static double fixedTime;

        internal static IEnumerable<GameObject> SceneObjects
        {
            get { return objects.ToArray(); }
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
                go.destroyed = true;
            }
            foreach (Coroutine co in coroutines)
            {
                co.done = true;
            }
            objects.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            Time.frames = 0;
            Time.now = 0.0;
            Time.realNow = 0.0;
            Time.timeScale = 1f;
            fixedTime = 0.0;
            Input.Reset();
            AssetStore.Clear();
            Physics2D.Reset();
            if (Resetting != null)
            {
                Resetting();
            }
        }

        internal static void RunFor(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            for (int i = 0; i < frames; i++)
            {
                Step();
            }
        }

        internal static void Step()
        {
            Input.BeginFrame();
            // (1) Start, also for behaviours that other Starts create.
            for (int pass = 0; pass < 16; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in LiveBehaviours())
                {
                    if (!mb.started && mb.awoken && mb.isActiveAndEnabled)
                    {
                        mb.started = true;
                        any = true;
                        Call(mb, "Start", null);
                    }
                }
                if (!any)
                {
                    break;
                }
            }
            // (2) fixed steps: one per frame at time scale 1.
            fixedTime += Time.deltaTime;
            int steps = 0;
            // Fixed steps here are spaced by the frame time constant, not by Time.fixedDeltaTime,
            // which only sets the step size passed to Physics2D.Simulate. In Unity, fixed steps
            // are spaced by Time.fixedDeltaTime. At most eight steps run per frame, and any
            // leftover time is dropped when that cap is hit.
            while (fixedTime >= FrameTime - 1e-6 && steps < 8)
            {
                fixedTime -= FrameTime;
                steps++;
                Broadcast("FixedUpdate");
                // Every simulation mode except Script simulates inside the fixed step here. In
                // Unity, the Update mode instead simulates once per frame, during the Update phase
                // rather than in FixedUpdate.
                if (Physics2D.simulationMode != SimulationMode2D.Script)
                {
                    Physics2D.Simulate(Time.fixedDeltaTime);
                }
            }
            if (steps == 8)
            {
                fixedTime = 0.0;
            }
            // (3) Update
            Broadcast("Update");
            // (4) coroutines
            foreach (Coroutine co in coroutines.ToArray())
            {
                Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
            // (5) frame-driven stand-ins (tweens)
            if (Updaters != null)
            {
                foreach (Action<float> updater in Updaters.GetInvocationList())
                {
                    try
                    {
                        updater(Time.deltaTime);
                    }
                    catch (Exception e)
                    {
                        LogException(e);
                    }
                }
            }
            // (6) LateUpdate
            Broadcast("LateUpdate");
            for (int pass = 0; pass < 16 && pendingDestroy.Count > 0; pass++)
            {
                Object[] list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in list)
                {
                    DestroyNow(o);
                }
            }
            // (7) time
            Time.now += Time.deltaTime;
            Time.realNow += FrameTime;
            Time.frames++;
            Input.EndFrame();
        }

        static List<MonoBehaviour> LiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components)
                {
                    if (c is MonoBehaviour mb && mb.enabledFlag && !mb.destroyed)
                    {
                        list.Add(mb);
                    }
                }
            }
            return list;
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb.started && mb.isActiveAndEnabled)
                {
                    Call(mb, message, null);
                }
            }
        }

        // Calls the method by name on every enabled behaviour of the active object (arg null: the parameterless form is fine).
        internal static void SendMessage(GameObject go, string method, object arg)
        {
            if (go == null)
            {
                return;
            }
            // Nothing is reported when no behaviour has the method, whereas Unity's
            // GameObject.SendMessage, with its default option, logs an error that the message has
            // no receiver.
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.isActiveAndEnabled)
                {
                    Call(mb, method, arg);
                }
            }
        }

        static MethodInfo FindMethod(Type type, string name)
        {
            Dictionary<string, MethodInfo> byName;
            if (!methodCache.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo>();
                methodCache[type] = byName;
            }
            MethodInfo found;
            if (byName.TryGetValue(name, out found))
            {
                return found;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    // Only methods with no parameter or one reference-type parameter can match. A
                    // message method taking an int or float is therefore never called here, while
                    // Unity's SendMessage does pass such value arguments.
                    bool fits = ps.Length == 0 || (ps.Length == 1 && !ps[0].ParameterType.IsValueType);
                    if (m.Name == name && fits && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
            }
            byName[name] = found;
            return found;
        }

        internal static void Call(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null)
            {
                return;
            }
            object result;
            try
            {
                result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new object[] { arg });
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException ?? e);
                return;
            }
            if (result is IEnumerator routine && mb.isActiveAndEnabled)
            {
                mb.StartCoroutine(routine);
            }
        }

        // Runs the coroutine to its next yield if what it waits for is over.
        internal static void Advance(Coroutine co)
        {
            if (co.done)
            {
                return;
            }
            MonoBehaviour owner = co.owner;
            if (owner.destroyed || owner.owner == null || !owner.owner.activeInHierarchy)
            {
                co.done = true;
                return;
            }
            if (Time.frames < co.resumeFrame || Time.now + 1e-6 < co.resumeTime || (co.waitFor != null && !co.waitFor.done))
            {
                return;
            }
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                LogException(e);
                more = false;
            }
            if (!more || co.done)
            {
                co.done = true;
                owner.coroutines.Remove(co);
                return;
            }
            object y = co.routine.Current;
            co.resumeFrame = Time.frames + 1;
            co.resumeTime = 0.0;
            co.waitFor = null;
            // Any other yielded value, WaitForEndOfFrame and WaitForFixedUpdate included, just
            // resumes after Update on the next frame. Unity resumes those at the end of the
            // current frame and after the next fixed step instead.
            if (y is WaitForSeconds w)
            {
                co.resumeTime = Time.now + w.seconds;
            }
            else if (y is Coroutine other)
            {
                co.waitFor = other;
            }
            else if (y is IEnumerator nested)
            {
                co.waitFor = owner.StartCoroutine(nested);
            }
        }

        // Awake / OnEnable / OnDisable as the object's active state and the behaviours' enabled flags now say.
        internal static void Refresh(GameObject go, bool recursive = true)
        {
            if (go.destroyed || go.isTemplate)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (go.destroyed)
                {
                    return;
                }
                var mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed || mb.owner != go)
                {
                    continue;
                }
                if (!mb.awoken && go.activeInHierarchy)
                {
                    mb.awoken = true;
                    Call(mb, "Awake", null);
                }
                bool on = mb.awoken && mb.isActiveAndEnabled;
                if (on && !mb.enableSent)
                {
                    mb.enableSent = true;
                    Call(mb, "OnEnable", null);
                }
                else if (!on && mb.enableSent)
                {
                    mb.enableSent = false;
                    Call(mb, "OnDisable", null);
                }
                if (!go.activeInHierarchy)
                {
                    mb.StopAllCoroutines();
                }
            }
            if (recursive)
            {
                foreach (Transform child in go.transform.children.ToArray())
                {
                    Refresh(child.gameObject);
                }
            }
        }

        internal static void DestroyLater(Object obj)
        {
            if (obj && !pendingDestroy.Contains(obj))
            {
                pendingDestroy.Add(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                DestroyObject(go);
            }
            else if (obj is Transform)
            {
                Log(LogType.Error, "Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DestroyObject(GameObject go)
        {
            if (go.isTemplate && AssetStore.IsTemplate(go))
            {
                Log(LogType.Error, "Destroying assets is not permitted to avoid data loss.");
                return;
            }
            var all = new List<GameObject>();
            Collect(go, all);
            if (all.Exists(g => g.destroying))
            {
                return;
            }
            foreach (GameObject g in all)
            {
                g.destroying = true;
            }
            if (!go.isTemplate)
            {
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb.enableSent)
                        {
                            mb.enableSent = false;
                            Call(mb, "OnDisable", null);
                        }
                    }
                }
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
                        {
                            Call(mb, "OnDestroy", null);
                        }
                    }
                }
            }
            Transform parent = go.transform.parentTransform;
            if (parent != null)
            {
                parent.children.Remove(go.transform);
            }
            var gone = new HashSet<GameObject>(all);
            foreach (GameObject g in all)
            {
                foreach (Component c in g.components)
                {
                    if (c is MonoBehaviour mb)
                    {
                        mb.StopAllCoroutines();
                    }
                    c.destroyed = true;
                }
                g.destroyed = true;
            }
            objects.RemoveAll(g => gone.Contains(g));
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.transform.children)
            {
                Collect(child.gameObject, all);
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb && c.owner != null && !c.owner.isTemplate)
            {
                if (mb.enableSent)
                {
                    mb.enableSent = false;
                    Call(mb, "OnDisable", null);
                }
                if (mb.awoken)
                {
                    Call(mb, "OnDestroy", null);
                }
                mb.StopAllCoroutines();
            }
            c.destroyed = true;
            if (c.owner != null)
            {
                c.owner.components.Remove(c);
            }
        }

        internal static void Log(LogType type, string message)
        {
            Log(type, message, "");
        }

        internal static void Log(LogType type, string message, string stackTrace)
        {
            Console.WriteLine("[" + type + "] " + message);
            if (LogReceived != null)
            {
                LogReceived(message, stackTrace ?? "", type);
            }
        }

        internal static void LogException(Exception e)
        {
            Log(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace);
        }
    }
}

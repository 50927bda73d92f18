// Stand-in for the Unity engine (player loop): frames, lifecycle messages, coroutines, Invoke, Destroy, Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static List<GameObject> s_Objects = new List<GameObject>();
        static List<Behaviour> s_Behaviours = new List<Behaviour>();
        static List<Coroutine> s_Coroutines = new List<Coroutine>();
        static List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
        static List<AsyncOperation> s_Operations = new List<AsyncOperation>();
        static Dictionary<ValueTuple<Type, string, int>, MethodInfo> s_Methods = new Dictionary<ValueTuple<Type, string, int>, MethodInfo>();
        static Stopwatch s_Clock;
        static float s_FixedAccum;

        // Set by Application.Quit; the player program reads it.
        public static bool QuitRequested;

        // The device's network (Application.internetReachability): Wi-Fi until the player or a test cuts it.
        public static NetworkReachability Network = NetworkReachability.ReachableViaLocalAreaNetwork;

        // What each scene holds, built when it loads (the player fills it: scene files are not written).
        public static readonly Dictionary<int, Action> Scenes = new Dictionary<int, Action>();

        public static void Init(string dataRoot, string streamingAssets)
        {
            string p = Path.Combine(Path.GetFullPath(dataRoot), "Android", "data", "com.lorbetra.drum", "files");
            Directory.CreateDirectory(p);
            Application.persistentDataPath = p;
            Application.streamingAssetsPath = streamingAssets;
        }

        public static IEnumerable<GameObject> Roots
        {
            get
            {
                foreach (GameObject go in s_Objects.ToArray())
                {
                    if (!go.m_Destroyed && !go.m_Asset && go.m_Transform.m_Parent == null)
                    {
                        yield return go;
                    }
                }
            }
        }

        public static void Frame()
        {
            if (s_Clock == null)
            {
                s_Clock = Stopwatch.StartNew();
            }
            float dt = (float)s_Clock.Elapsed.TotalSeconds;
            s_Clock.Restart();
            Frame(dt);
        }

        public static void Frame(float deltaSeconds)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaSeconds;
            Time.m_DeltaTime = deltaSeconds * Time.timeScale;
            Time.unscaledTime += deltaSeconds;
            Time.realtimeSinceStartup += deltaSeconds;
            Time.time += Time.m_DeltaTime;
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            s_Objects.RemoveAll(g => g.m_Destroyed);

            CallAll(null);
            s_FixedAccum += Time.m_DeltaTime;
            while (s_FixedAccum >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                s_FixedAccum -= Time.fixedDeltaTime;
                Time.m_InFixed = true;
                CallAll("FixedUpdate");
                RunCoroutines(Phase.Fixed);
                Time.m_InFixed = false;
            }
            CallAll("Update");
            RunCoroutines(Phase.Update);
            RunInvokes();
            CallAll("LateUpdate");
            RunOperations();
            RunCoroutines(Phase.EndOfFrame);
            RunDestroys();
        }

        public static void Reset()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.m_Transform.m_Parent == null)
                {
                    DestroyNow(go);
                }
            }
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_Destroys.Clear();
            s_Operations.Clear();
            s_FixedAccum = 0f;
            s_Clock = null;
            QuitRequested = false;
            AndroidJavaObject.Calls.Clear();
            Network = NetworkReachability.ReachableViaLocalAreaNetwork;
            Time.Reset();
            Resources.Clear();
            EventSystems.EventSystem.Clear();
        }

        // OnApplicationQuit() on every active script, as Unity sends it when the app quits.
        public static void ApplicationQuit()
        {
            foreach (Behaviour b in s_Behaviours.ToArray())
            {
                if (b.isActiveAndEnabled && !b.m_Destroyed)
                {
                    Send(b, "OnApplicationQuit", null);
                }
            }
        }

        // ---- registry -------------------------------------------------------------------------

        internal static void Register(GameObject go)
        {
            s_Objects.Add(go);
        }

        internal static void Register(Component c)
        {
            if (c is Behaviour)
            {
                s_Behaviours.Add((Behaviour)c);
            }
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (!go.m_Destroyed && !go.m_Transform.root.m_GO.m_Asset)
                {
                    yield return go;
                }
            }
        }

        internal static List<GameObject> Subtree(GameObject go)
        {
            List<GameObject> list = new List<GameObject>();
            AddSubtree(go.m_Transform, list);
            return list;
        }

        static void AddSubtree(Transform t, List<GameObject> list)
        {
            list.Add(t.m_GO);
            foreach (Transform c in t.m_Children.ToArray())
            {
                AddSubtree(c, list);
            }
        }

        // ---- lifecycle ------------------------------------------------------------------------

        // Delivers Awake/OnEnable/OnDisable for every object under go whose active-in-hierarchy
        // state changed, parents first.
        internal static void RefreshActive(GameObject go)
        {
            if (go.m_Destroyed)
            {
                return;
            }
            bool now = go.activeInHierarchy;
            if (now != go.m_LiveActive)
            {
                go.m_LiveActive = now;
                foreach (Component c in go.m_Components.ToArray())
                {
                    Behaviour b = c as Behaviour;
                    if (b == null || b.m_Destroyed || go.m_LiveActive != now)
                    {
                        continue;
                    }
                    if (now)
                    {
                        Awaken(b);
                    }
                    else if (b.m_EnableCalled)
                    {
                        b.m_EnableCalled = false;
                        Send(b, "OnDisable", null);
                    }
                    if (!now && b is MonoBehaviour)
                    {
                        StopCoroutines((MonoBehaviour)b, x => true);
                    }
                }
            }
            foreach (Transform t in go.m_Transform.m_Children.ToArray())
            {
                RefreshActive(t.m_GO);
            }
        }

        // Awake (once) and OnEnable for a component whose object is live.
        internal static void Awaken(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null || !c.m_GO.m_LiveActive || b.m_Destroyed)
            {
                return;
            }
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                Send(b, "Awake", null);
            }
            if (b.m_Enabled && !b.m_EnableCalled && b.m_GO.m_LiveActive && !b.m_Destroyed)
            {
                b.m_EnableCalled = true;
                Send(b, "OnEnable", null);
            }
        }

        internal static void RefreshEnabled(Behaviour b)
        {
            if (!b.m_GO.m_LiveActive || b.m_Destroyed)
            {
                return;
            }
            if (b.m_Enabled)
            {
                Awaken(b);
            }
            else if (b.m_EnableCalled)
            {
                b.m_EnableCalled = false;
                Send(b, "OnDisable", null);
            }
        }

        static void CallAll(string method)
        {
            foreach (Behaviour b in s_Behaviours.ToArray())
            {
                if (!b.isActiveAndEnabled || b.m_Destroyed)
                {
                    continue;
                }
                if (!b.m_Started)
                {
                    b.m_Started = true;
                    Send(b, "Start", null);
                    if (!b.isActiveAndEnabled || b.m_Destroyed)
                    {
                        continue;
                    }
                }
                if (method != null)
                {
                    Send(b, method, null);
                }
            }
        }

        // ---- messages -------------------------------------------------------------------------

        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            ValueTuple<Type, string, int> key = ValueTuple.Create(type, name, argc);
            MethodInfo found;
            if (s_Methods.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == argc && !m.ContainsGenericParameters)
                    {
                        found = m;
                        break;
                    }
                }
            }
            s_Methods[key] = found;
            return found;
        }

        internal static object Call(MethodInfo m, object target, object arg)
        {
            try
            {
                return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new object[] { arg }, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        // Calls method (no argument, or one argument when arg is given or the method takes one).
        static bool Send(Behaviour b, string method, object arg)
        {
            if (!(b is MonoBehaviour))
            {
                return false;
            }
            Type t = b.GetType();
            MethodInfo m = arg == null ? FindMethod(t, method, 0) ?? FindMethod(t, method, 1) : FindMethod(t, method, 1) ?? FindMethod(t, method, 0);
            if (m == null)
            {
                return false;
            }
            Call(m, b, arg);
            return true;
        }

        internal static bool Message(GameObject go, string method, object arg)
        {
            bool got = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is Behaviour && !c.m_Destroyed)
                {
                    got |= Send((Behaviour)c, method, arg);
                }
            }
            return got;
        }

        // ---- coroutines -----------------------------------------------------------------------

        internal enum Phase
        {
            Update,
            Fixed,
            EndOfFrame
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine(owner, routine);
            s_Coroutines.Add(c);
            c.Step();
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Owner == owner && which(c))
                {
                    c.Stop();
                }
            }
        }

        internal static void Remove(Coroutine c)
        {
            s_Coroutines.Remove(c);
        }

        static void RunCoroutines(Phase phase)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Done)
                {
                    continue;
                }
                if (!Object.Alive(c.m_Owner))
                {
                    c.Stop();
                }
                else if (c.Ready(phase))
                {
                    c.Step();
                }
            }
        }

        // ---- Invoke ---------------------------------------------------------------------------

        class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time)
        {
            s_Invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.time + time });
        }

        internal static void CancelInvokes(MonoBehaviour owner)
        {
            s_Invokes.RemoveAll(e => e.owner == owner);
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(e) || Time.time < e.due)
                {
                    continue;
                }
                s_Invokes.Remove(e);
                if (!Object.Alive(e.owner))
                {
                    continue;
                }
                MethodInfo m = FindMethod(e.owner.GetType(), e.method, 0);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                }
                else
                {
                    Call(m, e.owner, null);
                }
            }
        }

        // ---- async operations (scene loads) ---------------------------------------------------

        internal static void AddOperation(AsyncOperation op)
        {
            op.m_StartFrame = Time.frameCount;
            s_Operations.Add(op);
        }

        static void RunOperations()
        {
            foreach (AsyncOperation op in s_Operations.ToArray())
            {
                if (op.Advance())
                {
                    s_Operations.Remove(op);
                }
            }
        }

        // ---- Destroy --------------------------------------------------------------------------

        internal static void ScheduleDestroy(Object obj, float t)
        {
            s_Destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        static void RunDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                List<KeyValuePair<Object, float>> due = s_Destroys.FindAll(d => d.Value <= Time.time);
                if (due.Count == 0)
                {
                    return;
                }
                s_Destroys.RemoveAll(d => due.Contains(d));
                foreach (KeyValuePair<Object, float> d in due)
                {
                    DestroyNow(d.Key);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj))
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                List<GameObject> nodes = Subtree(go);
                foreach (GameObject n in nodes)
                {
                    foreach (Component c in n.m_Components.ToArray())
                    {
                        Disable(c as Behaviour);
                    }
                }
                foreach (GameObject n in nodes)
                {
                    foreach (Component c in n.m_Components.ToArray())
                    {
                        Finish(c as Behaviour);
                        c.m_Destroyed = true;
                    }
                    n.m_Destroyed = true;
                    n.m_LiveActive = false;
                }
                go.m_Transform.Attach(null);
                return;
            }
            Component comp = obj as Component;
            if (comp is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            if (comp != null)
            {
                Disable(comp as Behaviour);
                Finish(comp as Behaviour);
                comp.m_GO.m_Components.Remove(comp);
            }
            obj.m_Destroyed = true;
        }

        static void Disable(Behaviour b)
        {
            if (b != null && b.m_EnableCalled && !b.m_Destroyed)
            {
                b.m_EnableCalled = false;
                Send(b, "OnDisable", null);
            }
        }

        static void Finish(Behaviour b)
        {
            if (b == null || b.m_Destroyed)
            {
                return;
            }
            if (b is MonoBehaviour)
            {
                StopCoroutines((MonoBehaviour)b, x => true);
                CancelInvokes((MonoBehaviour)b);
            }
            if (b.m_Awoken)
            {
                Send(b, "OnDestroy", null);
            }
            b.m_Destroyed = true;
        }

        // Destroys the scene's root objects except those kept by DontDestroyOnLoad.
        internal static void UnloadScene()
        {
            foreach (GameObject go in Roots)
            {
                if (!go.m_DontDestroy)
                {
                    DestroyNow(go);
                }
            }
        }

        // ---- Instantiate ----------------------------------------------------------------------

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (!Object.Alive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject src = original as GameObject ?? (original is Component ? ((Component)original).m_GO : null);
            if (src == null)
            {
                Object copy = (Object)Copier.MemberwiseCopy(original);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<Component> pairs = new List<Component>();
            GameObject root = CloneNode(src, map, pairs);
            root.name = src.name + "(Clone)";
            for (int i = 0; i < pairs.Count; i += 2)
            {
                Copier.CopyFields(pairs[i], pairs[i + 1], map);
            }
            Transform rt = root.m_Transform, st = src.m_Transform;
            if (worldStays || parent == null)
            {
                rt.m_LocalPosition = st.position;
                rt.m_LocalRotation = st.rotation;
                rt.m_LocalScale = st.lossyScale;
            }
            if (parent != null)
            {
                rt.Reparent(parent, worldStays);
            }
            if (position.HasValue)
            {
                rt.position = position.Value;
                rt.rotation = rotation.Value;
            }
            RefreshActive(root);
            return map[original];
        }

        static GameObject CloneNode(GameObject src, Dictionary<Object, Object> map, List<Component> pairs)
        {
            GameObject go = new GameObject(src.name);
            go.m_LiveActive = false;
            go.m_Active = src.m_Active;
            go.m_Placeholder = src.m_Placeholder;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            foreach (Component c in src.m_Components)
            {
                if (c.m_Destroyed)
                {
                    continue;
                }
                Component n = c is Transform ? go.m_Transform : (Component)Activator.CreateInstance(c.GetType(), true);
                if (!(c is Transform))
                {
                    go.Attach(n);
                }
                map[c] = n;
                pairs.Add(c);
                pairs.Add(n);
            }
            foreach (Transform t in src.m_Transform.m_Children)
            {
                if (!t.m_Destroyed)
                {
                    CloneNode(t.m_GO, map, pairs).m_Transform.Attach(go.m_Transform);
                }
            }
            return go;
        }
    }

    // Field copying for Instantiate: plain values, strings and engine objects (pointed at their clone
    // when inside the cloned hierarchy) are copied, as are lists and arrays of them (new collections);
    // events, delegates and other reference types keep the fresh component's own value, and engine
    // bookkeeping fields are not copied.
    static class Copier
    {
        static readonly MethodInfo s_Memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static object MemberwiseCopy(object o)
        {
            return s_Memberwise.Invoke(o, null);
        }

        internal static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            Behaviour bf = from as Behaviour;
            if (bf != null)
            {
                ((Behaviour)to).m_Enabled = bf.m_Enabled;
            }
            for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    object v = f.GetValue(from);
                    bool ok;
                    object n = Convert(f.FieldType, v, map, out ok);
                    if (ok)
                    {
                        f.SetValue(to, n);
                    }
                }
            }
        }

        static bool Plain(Type t)
        {
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t);
        }

        static object Map(object v, Dictionary<Object, Object> map)
        {
            Object o = v as Object;
            Object n;
            return o != null && map.TryGetValue(o, out n) ? n : v;
        }

        static object Convert(Type ft, object v, Dictionary<Object, Object> map, out bool ok)
        {
            ok = true;
            if (Plain(ft))
            {
                return Map(v, map);
            }
            if (ft.IsArray && Plain(ft.GetElementType()))
            {
                if (v == null)
                {
                    return null;
                }
                Array a = (Array)v, c = Array.CreateInstance(ft.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    c.SetValue(Map(a.GetValue(i), map), i);
                }
                return c;
            }
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && Plain(ft.GetGenericArguments()[0]))
            {
                if (v == null)
                {
                    return null;
                }
                IList l = (IList)Activator.CreateInstance(ft);
                foreach (object x in (IList)v)
                {
                    l.Add(Map(x, map));
                }
                return l;
            }
            ok = ft.IsClass && ft.IsDefined(typeof(SerializableAttribute), false) && ft.Assembly != typeof(object).Assembly
                && !typeof(Delegate).IsAssignableFrom(ft) && !typeof(Events.UnityEventBase).IsAssignableFrom(ft);
            return v;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_Until = -1f;

        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (m_Until < 0f)
                {
                    m_Until = Time.realtimeSinceStartup + waitTime;
                }
                if (Time.realtimeSinceStartup < m_Until)
                {
                    return true;
                }
                m_Until = -1f;
                return false;
            }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        internal string m_MethodName;
        internal bool m_Done;
        object m_Wait;
        int m_WaitFrame;
        float m_WaitUntil;
        readonly List<Coroutine> m_Waiters = new List<Coroutine>();

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Root = routine;
        }

        internal bool Ready(Engine.Phase phase)
        {
            if (Time.frameCount <= m_WaitFrame && !(phase == Engine.Phase.EndOfFrame && m_Wait is WaitForEndOfFrame))
            {
                return false;
            }
            object w = m_Wait;
            if (w is WaitForEndOfFrame)
            {
                return phase == Engine.Phase.EndOfFrame;
            }
            if (w is WaitForFixedUpdate)
            {
                return phase == Engine.Phase.Fixed;
            }
            if (phase != Engine.Phase.Update)
            {
                return false;
            }
            if (w is WaitForSeconds)
            {
                return Time.time >= m_WaitUntil;
            }
            if (w is Coroutine)
            {
                return ((Coroutine)w).m_Done;
            }
            if (w is CustomYieldInstruction)
            {
                return !((CustomYieldInstruction)w).keepWaiting;
            }
            if (w is AsyncOperation)
            {
                return ((AsyncOperation)w).isDone;
            }
            return true;
        }

        internal void Step()
        {
            while (!m_Done)
            {
                bool more;
                try
                {
                    more = m_Root.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                }
                if (!more)
                {
                    Stop();
                    return;
                }
                object y = m_Root.Current;
                m_Wait = y;
                m_WaitFrame = Time.frameCount;
                if (y is WaitForSeconds)
                {
                    m_WaitUntil = Time.time + ((WaitForSeconds)y).m_Seconds;
                }
                else if (y is IEnumerator && !(y is CustomYieldInstruction))
                {
                    // A nested routine runs at once; this one waits for its end.
                    Coroutine child = Engine.StartCoroutine(m_Owner, (IEnumerator)y);
                    m_Wait = child;
                    if (child.m_Done)
                    {
                        continue;
                    }
                    child.m_Waiters.Add(this);
                }
                else if (y is Coroutine && !((Coroutine)y).m_Done)
                {
                    ((Coroutine)y).m_Waiters.Add(this);
                }
                return;
            }
        }

        internal void Stop()
        {
            if (m_Done)
            {
                return;
            }
            m_Done = true;
            Engine.Remove(this);
            foreach (Coroutine w in m_Waiters.ToArray())
            {
                if (!w.m_Done && w.m_Wait == this && Object.Alive(w.m_Owner) && w.m_Owner.m_GO.m_LiveActive)
                {
                    w.Step();
                }
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal int m_StartFrame;
        internal bool m_Done;
        internal float m_Progress;
        internal Action m_Activate;

        public virtual bool isDone { get { return m_Done; } }
        public virtual float progress { get { return m_Progress; } }
        public bool allowSceneActivation = true;

        public event Action<AsyncOperation> completed;

        // Scene loads: loaded (0.9) after a frame, then activated once allowSceneActivation is true.
        internal bool Advance()
        {
            if (Time.frameCount <= m_StartFrame)
            {
                return false;
            }
            m_Progress = 0.9f;
            if (!allowSceneActivation)
            {
                return false;
            }
            if (m_Activate != null)
            {
                m_Activate();
            }
            m_Progress = 1f;
            m_Done = true;
            RaiseCompleted();
            return true;
        }

        // For the devices' request classes: call once when the operation ends.
        protected void RaiseCompleted()
        {
            if (completed != null)
            {
                try
                {
                    completed(this);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    public static class Time
    {
        internal static float m_DeltaTime;
        internal static bool m_InFixed;

        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;

        public static float deltaTime { get { return m_InFixed ? fixedDeltaTime : m_DeltaTime; } }

        internal static void Reset()
        {
            m_DeltaTime = 0f;
            time = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}

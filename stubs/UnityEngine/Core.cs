// Stand-in for the Unity engine (core): Object, GameObject, Component, Behaviour, MonoBehaviour, attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_Destroyed;
        string m_Name = "";

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            return other == null ? !Alive(this) : ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }

        internal static bool Alive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.m_Destroyed;
        }

        // Unity's null: a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool la = Alive(a), lb = Alive(b);
            if (!la || !lb)
            {
                return !la && !lb;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return Alive(o);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (Alive(obj))
            {
                Engine.ScheduleDestroy(obj, t);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
            if (go != null)
            {
                go.transform.root.gameObject.m_DontDestroy = true;
            }
        }

        public static Object Instantiate(Object original)
        {
            return Engine.Clone(original, null, false, null, null);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Engine.Clone(original, parent, false, null, null);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Engine.Clone(original, parent, instantiateInWorldSpace, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Engine.Clone(original, null, false, position, rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Engine.Clone(original, parent, false, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Engine.Clone(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Engine.Clone(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Engine.Clone(original, parent, worldPositionStays, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Engine.Clone(original, null, false, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Engine.Clone(original, parent, false, position, rotation);
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal readonly Transform m_Transform;
        internal bool m_Active = true;
        internal bool m_LiveActive;       // the activation state the lifecycle has delivered
        internal bool m_Placeholder;      // blank stand-in: Find creates children, GetComponent adds
        internal bool m_DontDestroy;
        internal readonly int m_Born = Time.frameCount;
        bool m_IsAsset;
        string m_Tag = "Untagged";
        public int layer;

        // A prefab asset root: not in the scene, no lifecycle until instantiated.
        internal bool m_Asset
        {
            get { return m_IsAsset; }
            set
            {
                m_IsAsset = value;
                m_LiveActive = m_LiveActive && !value;
            }
        }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        // asset: a prefab root outside the scene (no lifecycle until instantiated).
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            m_Asset = asset;
            m_LiveActive = !asset;
            m_Transform = new RectTransform();
            m_Transform.m_GO = this;
            m_Components.Add(m_Transform);
            Engine.Register(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
            {
                if (!typeof(Transform).IsAssignableFrom(t))
                {
                    AddComponent(t);
                }
            }
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_Active; } }

        public bool activeInHierarchy
        {
            get
            {
                Transform p = m_Transform.m_Parent;
                return m_Active && !m_Destroyed && (p == null ? !m_Asset : p.m_GO.activeInHierarchy);
            }
        }

        public string tag
        {
            get { return m_Tag; }
            set { m_Tag = value; }
        }

        public void SetActive(bool value)
        {
            if (m_Active != value)
            {
                m_Active = value;
                Engine.RefreshActive(this);
            }
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c) && Alive(c))
                {
                    return c;
                }
            }
            // Event triggers are added by the code at run time (it checks for null first), not carried by a prefab.
            if (m_Placeholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters
                && !typeof(EventSystems.EventTrigger).IsAssignableFrom(type))
            {
                Component c = AddComponent(type);
                // An engine component the prefab held had its Start (a ToggleGroup's check) on the object's first frame.
                if (c is Behaviour b && m_Born < Time.frameCount && type.Assembly == typeof(GameObject).Assembly)
                {
                    b.m_Started = true;
                }
                // A prefab's toggle group lets all its toggles go off, as the code that clears them expects.
                if (c is UI.ToggleGroup)
                {
                    ((UI.ToggleGroup)c).allowSwitchOff = true;
                }
                return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_Components)
            {
                if (c is T && Alive(c))
                {
                    list.Add((T)(object)c);
                }
            }
            return list.ToArray();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type req in new Type[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                {
                    if (req != null && !typeof(Transform).IsAssignableFrom(req) && GetExisting(req) == null)
                    {
                        AddComponent(req);
                    }
                }
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return m_Transform;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (m_Placeholder)
            {
                Wire(c);
            }
            Engine.Awaken(c);
            return c;
        }

        // What a scene or prefab would have wired: each serialized field of an engine object type left
        // empty gets a placeholder child named after the field (or a blank sprite).
        void Wire(Component c)
        {
            for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    // A toggle's group is left empty: "None" is valid, and a group of its own would force it on.
                    if (!serialized || f.IsDefined(typeof(NonSerializedAttribute), false) || f.FieldType.IsAbstract || f.GetValue(c) != null
                        || f.FieldType == typeof(UI.ToggleGroup))
                    {
                        continue;
                    }
                    if (f.FieldType == typeof(GameObject))
                    {
                        f.SetValue(c, m_Transform.Find(f.Name).gameObject);
                    }
                    // An engine component's own references (a Toggle's group) start empty, as in a new component.
                    else if (typeof(Component).IsAssignableFrom(f.FieldType) && f.FieldType.Assembly == typeof(Component).Assembly && t.Assembly != typeof(Component).Assembly)
                    {
                        f.SetValue(c, m_Transform.Find(f.Name).gameObject.GetComponent(f.FieldType));
                    }
                    else if (f.FieldType == typeof(Sprite))
                    {
                        f.SetValue(c, Resources.Blank(f.FieldType, f.Name));
                    }
                }
            }
        }

        internal Component GetExisting(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c) && Alive(c))
                {
                    return c;
                }
            }
            return null;
        }

        internal void Attach(Component c)
        {
            c.m_GO = this;
            m_Components.Add(c);
            Engine.Register(c);
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Engine.Message(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        // Unity's Find: an active object by name, or by path from a root with '/'. Here, when
        // nothing matches, a blank placeholder is created (once) along the missing part of the path.
        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            GameObject root = null;
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (go.name != parts[0])
                {
                    continue;
                }
                if (parts.Length == 1 && go.activeInHierarchy)
                {
                    return go;
                }
                if (go.m_Transform.m_Parent == null)
                {
                    Transform t = parts.Length == 1 ? null : go.m_Transform.FindPath(parts, 1, false);
                    if (t != null && t.m_GO.activeInHierarchy)
                    {
                        return t.m_GO;
                    }
                    root = root ?? go;
                }
            }
            if (root == null)
            {
                root = new GameObject(parts[0]);
                root.m_Placeholder = true;
            }
            return parts.Length == 1 ? root : root.m_Transform.FindPath(parts, 1, true).m_GO;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject inactive = null;
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (go.m_Tag == tag)
                {
                    if (go.activeInHierarchy)
                    {
                        return go;
                    }
                    inactive = inactive ?? (go.m_Placeholder ? go : null);
                }
            }
            if (inactive != null)
            {
                return inactive;
            }
            GameObject made = new GameObject(tag);
            made.m_Tag = tag;
            made.m_Placeholder = true;
            return made;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GO;

        public GameObject gameObject { get { return m_GO; } }
        public Transform transform { get { return m_GO.m_Transform; } }

        public override string name
        {
            get { return m_GO != null ? m_GO.name : base.name; }
            set { if (m_GO != null) m_GO.name = value; else base.name = value; }
        }

        public string tag
        {
            get { return m_GO.tag; }
            set { m_GO.tag = value; }
        }

        public T GetComponent<T>()
        {
            return m_GO.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return m_GO.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return m_GO.GetComponents<T>();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            m_GO.SendMessage(methodName, value, options);
        }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_EnableCalled;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled != value)
                {
                    m_Enabled = value;
                    Engine.RefreshEnabled(this);
                }
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && m_GO != null && m_GO.m_LiveActive; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (m_GO == null || !m_GO.m_LiveActive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            if (m == null)
            {
                m = Engine.FindMethod(GetType(), methodName, 1);
            }
            IEnumerator e = m == null ? null : (IEnumerator)Engine.Call(m, this, value);
            if (e == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            Coroutine c = StartCoroutine(e);
            if (c != null)
            {
                c.m_MethodName = methodName;
            }
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.Stop();
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Engine.StopCoroutines(this, c => c.m_Root == routine);
        }

        public void StopCoroutine(string methodName)
        {
            Engine.StopCoroutines(this, c => c.m_MethodName == methodName);
        }

        public void StopAllCoroutines()
        {
            Engine.StopCoroutines(this, c => true);
        }

        public void Invoke(string methodName, float time)
        {
            Engine.AddInvoke(this, methodName, time);
        }
    }

    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }

        public RequireComponent(Type requiredComponent, Type requiredComponent2)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
        }

        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
            m_Type2 = requiredComponent3;
        }
    }
}

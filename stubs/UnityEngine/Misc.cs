// Stand-in for the Unity engine (services and assets): Application, Screen, Input, Debug, Resources, scenes, Sprite, Texture2D, Renderer, Animation, Rigidbody.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        Android = 11
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public static string persistentDataPath { get; internal set; } = "";
        public static string streamingAssetsPath { get; internal set; } = "";
        public static string version { get { return "1.0.0"; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static NetworkReachability internetReachability { get { return Engine.Network; } }
        public static bool runInBackground { get; set; }

        public static void Quit()
        {
            Engine.QuitRequested = true;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get { return 1920; } }
        public static int height { get { return 1200; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class Input
    {
        // Set by the player program (the pointer's position in screen pixels).
        public static Vector3 mousePosition { get; set; }
    }

    public static class Debug
    {
        static void Write(string kind, object message)
        {
            string s = message == null ? "Null" : message.ToString();
            Console.Error.WriteLine(kind + s.Replace("\r", "").Replace("\n", " | "));
        }

        public static void Log(object message)
        {
            Write("[Log] ", message);
        }

        public static void LogWarning(object message)
        {
            Write("[Warning] ", message);
        }

        public static void LogError(object message)
        {
            Write("[Error] ", message);
        }

        public static void LogException(Exception exception)
        {
            Write("[Exception] ", exception);
        }
    }

    // Nothing is stored under Resources here: every load yields a blank placeholder (cached per path).
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static Dictionary<string, Type> s_Scripts;

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance == typeof(Object) ? typeof(GameObject) : systemTypeInstance;
            if (typeof(Component).IsAssignableFrom(type))
            {
                return ((GameObject)Load(path, typeof(GameObject))).GetComponent(type);
            }
            string key = type.FullName + ":" + path;
            Object o;
            if (s_Cache.TryGetValue(key, out o) && Object.Alive(o))
            {
                return o;
            }
            o = type == typeof(GameObject) ? Prefab(path) : Blank(type, FileName(path));
            s_Cache[key] = o;
            return o;
        }

        // A sliced sheet placeholder: ten blank sprites "<file>_0" .. "<file>_9".
        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> list = new List<T>();
            for (int i = 0; i < 10; i++)
            {
                list.Add((T)Load(path + "_" + i, typeof(T)));
            }
            return list.ToArray();
        }

        internal static string FileName(string path)
        {
            return path.Substring(path.LastIndexOf('/') + 1);
        }

        // Where the views live: <Root>/<path>.txt lists a prefab's children, one path a line.
        public static string Root = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");

        static GameObject Prefab(string path)
        {
            string file = FileName(path);
            GameObject go = new GameObject(file, true);
            go.m_Placeholder = true;
            string view = System.IO.Path.Combine(Root, path + ".txt");
            if (System.IO.File.Exists(view))
            {
                // A line starting with "-" names a child saved inactive; "PATH:ToggleGroup", the toggles
                // under PATH as one group there, as Unity makes it (one kept on), or one that may be all
                // off with "PATH:ToggleGroup allowSwitchOff (why)".
                List<UI.ToggleGroup> groups = new List<UI.ToggleGroup>();
                foreach (string line in System.IO.File.ReadAllLines(view))
                {
                    string child = line.Trim().TrimStart('-');
                    int at = child.IndexOf(":ToggleGroup");
                    if (at >= 0)
                    {
                        UI.ToggleGroup group = go.transform.Find(child.Substring(0, at)).gameObject.AddComponent<UI.ToggleGroup>();
                        group.allowSwitchOff = child.Contains(" allowSwitchOff");
                        groups.Add(group);
                    }
                    else if (child.Length > 0)
                    {
                        go.transform.Find(child).gameObject.SetActive(!line.Trim().StartsWith("-"));
                    }
                }
                foreach (UI.ToggleGroup group in groups)
                {
                    foreach (Transform toggle in group.transform)
                    {
                        toggle.GetComponent<UI.Toggle>().group = group;
                    }
                }
            }
            Type script = FindScript(file);
            if (script != null)
            {
                go.AddComponent(script);
            }
            return go;
        }

        static Type FindScript(string name)
        {
            if (s_Scripts == null)
            {
                s_Scripts = new Dictionary<string, Type>();
                foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try
                    {
                        types = a.GetTypes();
                    }
                    catch (System.Reflection.ReflectionTypeLoadException e)
                    {
                        types = e.Types;
                    }
                    foreach (Type t in types)
                    {
                        if (t != null && typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition && !s_Scripts.ContainsKey(t.Name))
                        {
                            s_Scripts[t.Name] = t;
                        }
                    }
                }
            }
            Type found;
            return s_Scripts.TryGetValue(name, out found) ? found : null;
        }

        // A blank asset of the type, named after the file.
        internal static Object Blank(Type type, string name)
        {
            Object o;
            if (type == typeof(Sprite))
            {
                o = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
            }
            else if (type == typeof(Texture2D) || type == typeof(Texture))
            {
                o = new Texture2D(100, 100);
            }
            else
            {
                o = (Object)Activator.CreateInstance(type, true);
            }
            o.name = name;
            return o;
        }

        internal static void Clear()
        {
            s_Cache.Clear();
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; }
    }

    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear
    }

    public class Texture2D : Texture
    {
        Color[] m_Pixels;

        public Texture2D(int width, int height)
        {
            Resize(width, height);
        }

        void Resize(int w, int h)
        {
            width = w;
            height = h;
            m_Pixels = new Color[Math.Max(0, w * h)];
        }

        public bool LoadImage(byte[] data)
        {
            // PNG: the size is in the IHDR chunk; other formats keep the current size.
            if (data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
            {
                Resize(BigEndian(data, 16), BigEndian(data, 20));
            }
            return true;
        }

        static int BigEndian(byte[] d, int i)
        {
            return d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                m_Pixels[y * width + x] = color;
            }
        }

        public void Apply()
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public Sprite()
        {
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Sprite s = new Sprite();
            s.texture = texture;
            s.rect = rect;
            s.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            s.name = texture != null ? texture.name : "";
            return s;
        }
    }

    public class Material : Object
    {
        public Vector2 mainTextureOffset;
    }

    public class Renderer : Component
    {
        [NonSerialized] Material m_Material;
        public bool enabled = true;

        public Material material
        {
            get { return m_Material ?? (m_Material = new Material()); }
            set { m_Material = value; }
        }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { Array.Resize(ref m_Positions, value); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            m_Positions[index] = position;
        }
    }

    public class Rigidbody : Component
    {
        public float drag;
        public bool useGravity = true;
    }

    public class AnimationClip : Object
    {
        public float length;
    }

    // Plays no picture: a clip "plays" for its length on the scaled clock.
    public sealed class Animation : Behaviour
    {
        public AnimationClip clip;
        float m_End = -1f;

        public bool isPlaying { get { return m_End >= 0f && Time.time < m_End; } }

        public bool Play()
        {
            if (clip == null)
            {
                return false;
            }
            m_End = Time.time + clip.length;
            return true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    // Scenes hold nothing here: loading one destroys the root objects not kept by DontDestroyOnLoad.
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            return Load(sceneBuildIndex, 1);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            Load(sceneBuildIndex, 0);
        }

        // delay 0: done at the end of this frame (LoadScene); 1: loaded after a frame. The scene's
        // objects are what Engine.Scenes builds for its index (scene files are not written).
        static AsyncOperation Load(int index, int delay)
        {
            AsyncOperation op = new AsyncOperation();
            op.m_Activate = () =>
            {
                Engine.UnloadScene();
                Action build;
                if (Engine.Scenes.TryGetValue(index, out build))
                {
                    build();
                }
            };
            Engine.AddOperation(op);
            op.m_StartFrame -= 1 - delay;
            return op;
        }
    }
}

namespace UnityEngine.Rendering
{
    internal static class RenderingNamespace
    {
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    internal static class GameCenterNamespace
    {
    }
}

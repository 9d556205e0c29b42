// Stand-in for the Unity engine (namespace UnityEngine), plain: only the members the game's
// scripts call, and the frame loop (Engine) that the start and the tests drive. Nothing is drawn
// or heard; what would be seen or heard is printed, one line a change (Engine.Print).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0.0f);
    }

    public struct Vector3
    {
        public float x, y, z;

        public static Vector3 zero => new Vector3(0.0f, 0.0f, 0.0f);

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float this[int i] => i == 0 ? x : i == 1 ? y : z;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", x, y, z);
    }

    public struct Quaternion
    {
        public float w;

        public static Quaternion identity => new Quaternion { w = 1.0f };
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Transform transform;
    }

    public enum KeyCode { Escape }

    public enum TouchPhase { Began }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)Math.PI / 180.0f;
        public const float Infinity = float.PositiveInfinity;

        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Abs(float f) => Math.Abs(f);
        public static float Max(float a, float b) => Math.Max(a, b);
    }

    public class GameObject
    {
        public string name;
        public string tag = "Untagged";
        public int layer;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        internal bool awoken;
        private bool m_Active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.Objects.Add(this);
        }

        public bool activeSelf => m_Active;

        public void SetActive(bool value)
        {
            if(value == m_Active)
            {
                return;
            }

            m_Active = value;
            Engine.Print((value ? "show " : "hide ") + name);

            if(awoken)
            {
                Engine.Send(this, value ? "OnEnable" : "OnDisable");
            }
            else if(Engine.Running)
            {
                // While the scene is still being built, the first Awake of a newly shown object
                // waits for the first frame. Unity would run it inside SetActive.
                Engine.Awake(this);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// Unity runs Awake and OnEnable at once on a script added to an active object; this stub
        /// only attaches the component, which gets its messages when its object is next awoken or
        /// enabled.
        /// </summary>
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation;
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
        private readonly List<(string method, float time)> m_Invokes = new List<(string, float)>();

        public void Invoke(string methodName, float time) => m_Invokes.Add((methodName, time));

        public void CancelInvoke() => m_Invokes.Clear();

        internal void RunInvokes(float deltaTime)
        {
            List<string> due = new List<string>();

            for(int i = m_Invokes.Count - 1; i >= 0; i--)
            {
                (string method, float time) = m_Invokes[i];

                if(time - deltaTime <= 0.0f)
                {
                    due.Add(method);
                    m_Invokes.RemoveAt(i);
                }
                else
                {
                    m_Invokes[i] = (method, time - deltaTime);
                }
            }

            foreach(string method in due)
            {
                Engine.Call(this, method);
            }
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1.0f, 1.0f, 1.0f);

        internal Vector3 min => transform.position - size * 0.5f;
        internal Vector3 max => transform.position + size * 0.5f;

        internal bool Overlaps(BoxCollider other)
        {
            for(int i = 0; i < 3; i++)
            {
                if(max[i] < other.min[i] || min[i] > other.max[i])
                {
                    return false;
                }
            }
            return true;
        }

        // Slab test: the distance along the ray to where it enters the box.
        internal bool Intersect(Ray ray, out float distance)
        {
            float near = 0.0f;
            float far = float.MaxValue;

            for(int i = 0; i < 3; i++)
            {
                float o = ray.origin[i];
                float d = ray.direction[i];

                if(Math.Abs(d) < 1e-6f)
                {
                    if(o < min[i] || o > max[i])
                    {
                        near = float.MaxValue;
                    }
                    continue;
                }

                float t1 = (min[i] - o) / d;
                float t2 = (max[i] - o) / d;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }

            distance = near;
            return near <= far;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float drag;

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }
    }

    public class Animator : Component
    {
        /// <summary>
        /// Both methods do nothing in this stub, unlike Unity, which sets the named animator
        /// parameter.
        /// </summary>
        public void SetBool(string name, bool value) { }
        public void SetTrigger(string name) { }
    }

    public class Material
    {
        public string name;
    }

    public class SkinnedMeshRenderer : Component
    {
        public Material material;
    }

    public class AudioClip
    {
        public string name;
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Engine.Print("music " + clip.name);
        }

        public void Stop() => isPlaying = false;

        public void PlayOneShot(AudioClip clip) => Engine.Print("sound " + clip.name);
    }

    /// <summary>A camera looking straight down at the rink: screen x is world x, screen y world z.</summary>
    public class Camera : Component
    {
        public float orthographicSize = 5.0f;

        /// <summary>
        /// The ray always points straight down, and the camera's rotation and projection are
        /// ignored, unlike Unity. For example, with size 5 and a 1080 by 1920 screen, one pixel is
        /// 10/1920 of a unit, so a tap at (1080, 960) lands 2.8125 units along +x from the camera.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float unitsPerPixel = 2.0f * orthographicSize / Screen.height;
            Vector3 origin = transform.position + new Vector3((pos.x - Screen.width * 0.5f) * unitsPerPixel, 0.0f, (pos.y - Screen.height * 0.5f) * unitsPerPixel);
            return new Ray(origin, new Vector3(0.0f, -1.0f, 0.0f));
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed here, where Unity reports the real display.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
    }

    public static class Physics
    {
        // No collisions are simulated, so there is nothing to ignore.
        public static void IgnoreCollision(Collider a, Collider b) { }

        /// <summary>
        /// Only box colliders on active objects are tested, unlike Unity, which tests every
        /// collider kind.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask = ~0)
        {
            hitInfo = new RaycastHit();
            float nearest = float.MaxValue;

            foreach(BoxCollider box in Engine.Active<BoxCollider>())
            {
                if((layerMask & (1 << box.gameObject.layer)) != 0 && box.Intersect(ray, out float d) && d <= maxDistance && d < nearest)
                {
                    nearest = d;
                    hitInfo.point = ray.origin + ray.direction * d;
                    hitInfo.transform = box.transform;
                }
            }

            return nearest < float.MaxValue;
        }
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Random
    {
        private static readonly System.Random s_Random = new System.Random();

        public static float Range(float min, float max) => min + (float)s_Random.NextDouble() * (max - min);

        public static int Range(int min, int max) => max <= min ? min : s_Random.Next(min, max);
    }

    public static class Input
    {
        private static KeyCode? s_KeyUp;
        private static Vector2? s_Touch;

        /// <summary>
        /// This is always the origin here. Unity gives the pointer's real position.
        /// </summary>
        public static Vector3 mousePosition => Vector3.zero;
        public static int touchCount => s_Touch.HasValue ? 1 : 0;

        public static bool GetKeyUp(KeyCode key) => s_KeyUp == key;

        // The phone has no mouse: taps come as touches.
        public static bool GetMouseButtonDown(int button) => false;

        /// <summary>
        /// The index is ignored, because this stub holds at most one touch.
        /// </summary>
        public static Touch GetTouch(int index) => new Touch { phase = TouchPhase.Began, position = s_Touch.Value };

        /// <summary>The start's: a key released, or a touch begun, for the next frame.</summary>
        public static void PressKey(KeyCode key) => s_KeyUp = key;

        public static void Tap(Vector2 position) => s_Touch = position;

        internal static void EndFrame()
        {
            s_KeyUp = null;
            s_Touch = null;
        }
    }

    /// <summary>Kept in a plain file, one "key=value" line each, read at the first use.</summary>
    public static class PlayerPrefs
    {
        public static string path = "playerprefs.txt";
        private static Dictionary<string, string> s_Prefs;

        private static Dictionary<string, string> Prefs
        {
            get
            {
                if(s_Prefs == null)
                {
                    s_Prefs = new Dictionary<string, string>();

                    if(File.Exists(path))
                    {
                        foreach(string line in File.ReadAllLines(path))
                        {
                            int eq = line.IndexOf('=');
                            if(eq > 0)
                            {
                                s_Prefs[line.Substring(0, eq)] = line.Substring(eq + 1);
                            }
                        }
                    }
                }
                return s_Prefs;
            }
        }

        public static bool HasKey(string key) => Prefs.ContainsKey(key);

        public static int GetInt(string key, int defaultValue = 0) =>
            Prefs.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0.0f) =>
            Prefs.TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue;

        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out string v) ? v : defaultValue;

        public static void SetString(string key, string value) => Prefs[key] = value;

        public static void SetInt(string key, int value) => Prefs[key] = value.ToString(CultureInfo.InvariantCulture);

        public static void SetFloat(string key, float value) => Prefs[key] = value.ToString(CultureInfo.InvariantCulture);

        public static void Save() => File.WriteAllLines(path, Prefs.Select(p => p.Key + "=" + p.Value));

        // Forgets what was read, so the next use reads the file again, as after a restart.
        internal static void Unload() => s_Prefs = null;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        public static void OpenURL(string url) => Engine.Print("url " + url);

        public static void Quit()
        {
            Engine.Print("quit");
            Engine.QuitRequested = true;
        }
    }

    /// <summary>
    /// The stand-in's frame loop: the scripts' messages called by name as the engine does, game
    /// time, rigidbodies moved by their velocity with drag, and trigger enters.
    /// </summary>
    public static class Engine
    {
        public const int FrameRate = 30;
        public static readonly List<GameObject> Objects = new List<GameObject>();
        public static bool QuitRequested;
        internal static bool Running;

        /// <summary>Prints what would be seen or heard; quiet while the scene is being built.</summary>
        public static void Print(string line)
        {
            if(Running)
            {
                Console.WriteLine(line);
            }
        }

        public static IEnumerable<T> Active<T>() where T : Component =>
            Objects.Where(go => go.activeSelf).SelectMany(go => go.components.OfType<T>()).ToList();

        public static void Frame()
        {
            Running = true;
            Time.deltaTime = 1.0f / FrameRate;

            foreach(GameObject go in Objects.Where(go => go.activeSelf && !go.awoken).ToList())
            {
                Awake(go);
            }

            foreach(MonoBehaviour mb in Active<MonoBehaviour>().Where(mb => !mb.started))
            {
                mb.started = true;
                Call(mb, "Start");
            }

            MoveRigidbodies();

            foreach(GameObject go in Objects.ToList())
            {
                if(go.activeSelf)
                {
                    Send(go, "Update");
                }
            }

            foreach(MonoBehaviour mb in Active<MonoBehaviour>())
            {
                mb.RunInvokes(Time.deltaTime);
            }

            Input.EndFrame();
        }

        internal static void Awake(GameObject go)
        {
            go.awoken = true;
            Send(go, "Awake");
            Send(go, "OnEnable");
        }

        private static void MoveRigidbodies()
        {
            List<BoxCollider> triggers = Active<BoxCollider>().Where(b => b.isTrigger).ToList();

            foreach(Rigidbody rb in Active<Rigidbody>())
            {
                BoxCollider box = rb.GetComponent<BoxCollider>();
                List<BoxCollider> before = box == null || box.isTrigger ? null : triggers.Where(t => t.gameObject != rb.gameObject && t.Overlaps(box)).ToList();

                rb.position += rb.velocity * Time.deltaTime;
                rb.velocity = rb.velocity * Math.Max(0.0f, 1.0f - rb.drag * Time.deltaTime);

                if(before == null)
                {
                    continue;
                }

                foreach(BoxCollider t in triggers)
                {
                    if(t.gameObject != rb.gameObject && !before.Contains(t) && t.Overlaps(box))
                    {
                        Send(rb.gameObject, "OnTriggerEnter", t);
                        Send(t.gameObject, "OnTriggerEnter", box);
                    }
                }
            }
        }

        /// <summary>Calls a message on each script of the object, as the engine does.</summary>
        public static void Send(GameObject go, string message, params object[] args)
        {
            foreach(MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
            {
                Call(mb, message, args);
            }
        }

        public static void SendToAll(string message, params object[] args)
        {
            foreach(GameObject go in Objects.Where(go => go.awoken).ToList())
            {
                Send(go, message, args);
            }
        }

        internal static void Call(MonoBehaviour mb, string message, params object[] args)
        {
            MethodInfo m = mb.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

            if(m == null)
            {
                return;
            }

            try
            {
                m.Invoke(mb, m.GetParameters().Length == 0 ? null : args);
            }
            catch(TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        /// <summary>The app closing: scripts disabled, PlayerPrefs saved, the scene emptied.</summary>
        public static void Shutdown()
        {
            foreach(GameObject go in Objects.Where(go => go.activeSelf && go.awoken).ToList())
            {
                Send(go, "OnDisable");
            }

            Objects.Clear();
            PlayerPrefs.Save();
            PlayerPrefs.Unload();
            QuitRequested = false;
            Running = false;
        }
    }
}

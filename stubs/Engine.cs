// Stand-in for the Unity engine's running part (UnityEngine.Object, GameObject, MonoBehaviour, coroutines, Time, ...):
// not the real engine. Engine plays the host: it runs frames and loads the scenes that the host builds in code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public enum FindObjectsSortMode { None }

    public class Object
    {
        internal bool destroyed;
        public string name;

        // A destroyed object equals null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj) => Engine.dying.Add(Engine.ObjectOf(obj));

        public static void DontDestroyOnLoad(Object target) => Engine.ObjectOf(target).kept = true;

        /// <summary>
        /// Copies the prefab's object with its components' field values to position, then wakes the copy.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // The rotation argument is ignored, and only the prefab's own components are copied,
            // shallowly: child objects are not copied and references keep pointing at the prefab's
            // objects, whereas Unity clones the whole hierarchy and points internal references at
            // the clones.
            GameObject prefab = Engine.ObjectOf(original);
            var copy = new GameObject(prefab.name, false);
            copy.layer = prefab.layer;
            copy.transform.localScale = prefab.transform.localScale;
            copy.transform.position = position;
            foreach (Component component in prefab.components.Skip(1))
            {
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            foreach (MonoBehaviour behaviour in copy.components.OfType<MonoBehaviour>())
            {
                Engine.Wake(behaviour);
            }
            return (T)(Object)copy.components[prefab.components.IndexOf((Component)(Object)original)];
        }

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object =>
            Engine.Live.SelectMany(o => o.components.OfType<T>()).ToArray();

        public static T FindAnyObjectByType<T>() where T : Object => FindObjectsByType<T>(FindObjectsSortMode.None).FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        public int layer;

        public GameObject(string name) : this(name, false) { }

        // A prefab stays out of every scene: it is only copied.
        internal GameObject(string name, bool prefab)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            if (!prefab)
            {
                Engine.objects.Add(this);
            }
        }

        public Transform transform => (Transform)components[0];

        internal bool Kept => kept || (transform.parent != null && transform.parent.gameObject.Kept);

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            if (component is MonoBehaviour behaviour && Engine.objects.Contains(this))
            {
                Engine.Wake(behaviour);
            }
            return component;
        }

        /// <summary>
        /// Calls the method of that name, private too, on each script of this object; value only where it takes one.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            // A message that no script handles does nothing here; Unity's default option logs an
            // error when there is no receiver.
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                Engine.Call(behaviour, methodName, value);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => GetComponent<T>() ??
            transform.children.Select(child => child.GetComponentInChildren<T>()).FirstOrDefault(found => found != null);
    }

    /// <summary>
    /// No rotation: a child follows its parent's position and scale.
    /// </summary>
    public class Transform : Component
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Vector3 up => new Vector3(0, 1, 0);
        public Vector3 right => Vector3.right;

        internal Vector3 lossyScale => parentTransform == null ? localScale : Scale(parentTransform.lossyScale, localScale);

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + Scale(parentTransform.lossyScale, localPosition);
            set
            {
                Vector3 scale = parentTransform == null ? Vector3.one : parentTransform.lossyScale;
                Vector3 local = parentTransform == null ? value : value - parentTransform.position;
                localPosition = new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
            }
        }

        // Keeps the world position, as Unity's setter does.
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
            }
        }

        private static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    }

    public class MonoBehaviour : Component
    {
        internal bool awake, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this };
            coroutine.stack.Push(routine);
            Engine.coroutines.Add(coroutine);
            if (!coroutine.Step())
            {
                Engine.coroutines.Remove(coroutine);
            }
            return coroutine;
        }

        public void StopAllCoroutines() => Engine.coroutines.RemoveAll(c => c.owner == this);
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float resumeAt;
        internal int frame;

        /// <summary>
        /// Runs to the next yield, a yielded IEnumerator nested inside it; false once the routine has ended.
        /// </summary>
        internal bool Step()
        {
            frame = Engine.frame;
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                if (!top.MoveNext())
                {
                    stack.Pop();
                }
                else if (top.Current is IEnumerator nested)
                {
                    stack.Push(nested);
                }
                else
                {
                    resumeAt = top.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
                    return true;
                }
            }
            return false;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// Treated as a one-frame wait: the coroutine resumes in the next frame's coroutine pass,
    /// whereas Unity resumes it at the end of the same frame.
    /// </summary>
    public class WaitForEndOfFrame { }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }

    /// <summary>
    /// The host: runs the frames and loads scenes, the engine's part that nothing in the game does.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly HashSet<GameObject> dying = new HashSet<GameObject>();
        private static List<MonoBehaviour> toWake;
        internal static int frame;

        internal static IEnumerable<GameObject> Live => objects.Where(o => !o.destroyed).ToList();

        private static List<MonoBehaviour> Behaviours =>
            Live.Where(o => !dying.Contains(o)).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

        /// <summary>
        /// An object kept out of every scene, for Instantiate to copy.
        /// </summary>
        public static GameObject Prefab(string name) => new GameObject(name, true);

        /// <summary>
        /// Ends whatever an earlier game left, kept objects too, sets the clock to 0 and loads the first scene.
        /// </summary>
        public static void Start(string firstScene)
        {
            objects.ForEach(Kill);
            objects.Clear();
            coroutines.Clear();
            dying.Clear();
            Physics2D.touching.Clear();
            frame = 0;
            Time.time = 0;
            Load(firstScene);
        }

        /// <summary>
        /// One fixed step: Start where due, FixedUpdate, physics, Update, coroutines, OnPreRender, then the removal
        /// of what Destroy marked.
        /// </summary>
        public static void Frame()
        {
            // deltaTime always equals fixedDeltaTime and FixedUpdate runs exactly once per frame,
            // unlike Unity, where frame times vary and FixedUpdate may run zero or several times
            // in one frame.
            frame++;
            Time.time = frame * Time.fixedDeltaTime;
            Time.deltaTime = Time.fixedDeltaTime;
            List<MonoBehaviour> due;
            while ((due = Behaviours.Where(b => b.awake && !b.started).ToList()).Count > 0)
            {
                foreach (MonoBehaviour behaviour in due)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            Behaviours.Where(b => b.started).ToList().ForEach(b => Call(b, "FixedUpdate"));
            Physics2D.Step();
            Behaviours.Where(b => b.started).ToList().ForEach(b => Call(b, "Update"));
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                bool owned = coroutines.Contains(coroutine) && !coroutine.owner.gameObject.destroyed;
                // The margin keeps float steps from delaying a wait by a frame.
                if (owned && (coroutine.frame == frame || Time.time < coroutine.resumeAt - 1e-5f))
                {
                    continue;
                }
                if (!owned || !coroutine.Step())
                {
                    coroutines.Remove(coroutine);
                }
            }
            Live.Where(o => o.GetComponent<Camera>() != null).ToList().ForEach(o => o.SendMessage("OnPreRender"));
            foreach (GameObject doomed in dying)
            {
                Kill(doomed);
            }
            dying.Clear();
            objects.RemoveAll(o => o.destroyed);
        }

        /// <summary>
        /// Ends the objects of the scene but the kept ones, builds the named scene, then wakes what it built in order.
        /// </summary>
        internal static void Load(string sceneName)
        {
            Live.Where(o => !o.Kept).ToList().ForEach(Kill);
            objects.RemoveAll(o => o.destroyed);
            toWake = new List<MonoBehaviour>();
            SceneManagement.SceneManager.builders[sceneName]();
            List<MonoBehaviour> built = toWake;
            toWake = null;
            built.ForEach(Wake);
        }

        internal static void Wake(MonoBehaviour behaviour)
        {
            if (toWake != null)
            {
                toWake.Add(behaviour);
                return;
            }
            behaviour.awake = true;
            Call(behaviour, "Awake");
            Call(behaviour, "OnEnable");
        }

        internal static void Call(MonoBehaviour behaviour, string methodName, object value = null)
        {
            if (behaviour.gameObject.destroyed)
            {
                return;
            }
            MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                method?.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal static GameObject ObjectOf(Object target) => target as GameObject ?? ((Component)target).gameObject;

        private static void Kill(GameObject target)
        {
            target.components.OfType<MonoBehaviour>().Where(b => b.awake).ToList().ForEach(b => Call(b, "OnDisable"));
            target.destroyed = true;
            target.components.ForEach(c => c.destroyed = true);
            target.transform.children.ForEach(child => Kill(child.gameObject));
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Fixed at 0.02, Unity's default, which Unity lets scripts change.
        /// </summary>
        public static float fixedDeltaTime { get; } = 0.02f;
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here so the host can resize the window; Unity's Screen.width and height are
        /// read-only.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static class Application
    {
        private static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CatGame");

        /// <summary>
        /// A per-user folder, made on first use; the host may point it elsewhere.
        /// </summary>
        public static string persistentDataPath
        {
            // Unity's persistentDataPath has no setter; the stub adds one for the host.
            get { Directory.CreateDirectory(dataPath); return dataPath; }
            set { dataPath = value; }
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// System.Text.Json with IncludeFields writes public fields and public properties and skips
        /// private fields, while Unity's JsonUtility writes public and [SerializeField] fields and
        /// no properties.
        /// </summary>
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    public class Camera : Component
    {
        public Rect rect = new Rect(0, 0, 1, 1);
    }

    public class Animator : Component
    {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => bools[name] = value;
        /// <summary>
        /// Any name is accepted; Unity warns for a parameter its controller lacks, and both read it
        /// as false.
        /// </summary>
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    public class Sprite : Object { }

    public class ScriptableObject : Object { }

    public class SerializeField : Attribute { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    /// <summary>
    /// Does nothing here; in Unity, adding a script with this attribute also adds the named
    /// component if it is missing.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
    }

    /// <summary>
    /// Editor drawing: nothing to draw here.
    /// </summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}

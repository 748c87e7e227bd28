// Stands in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.Advertisements): only the types and members
// that the game's scripts, the example and the tests call. Engine plays Unity's player loop for the host;
// there is no physics or drawing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// The host's side of the stand-in: the frame loop that Unity's player runs, and a clean slate for a new scene.
    /// </summary>
    public static class Engine
    {
        const BindingFlags Methods = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly List<(IEnumerator routine, float until)> routines = new List<(IEnumerator, float)>();

        public static void Clear()
        {
            GameObject.all.Clear();
            routines.Clear();
            Input.keys.Clear();
            Time.time = 0;
        }

        // Start once for each enabled behaviour on an active object, then Update, then the coroutines that are due.
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            List<(IEnumerator routine, float until)> due = routines.FindAll(r => r.until <= Time.time);
            routines.RemoveAll(r => r.until <= Time.time);
            List<MonoBehaviour> live = GameObject.all.Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();
            foreach(MonoBehaviour b in live.Where(b => !b.started)){
                b.started = true;
                Call(b, "Start");
            }
            foreach(MonoBehaviour b in live.Where(b => b.gameObject.activeInHierarchy && b.enabled)){
                Call(b, "Update");
            }
            foreach((IEnumerator routine, float until) r in due){
                Run(r.routine);
            }
            Input.keys.Clear();
        }

        // Runs a coroutine up to its next yield: null or a number waits a frame, WaitForSeconds that much game time.
        internal static void Run(IEnumerator routine)
        {
            if(routine.MoveNext()){
                routines.Add((routine, routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0));
            }
        }

        internal static bool Call(object target, string method, object value = null)
        {
            MethodInfo m = target.GetType().GetMethod(method, Methods);
            if(m == null){
                return false;
            }
            object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
            object result = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            if(result is IEnumerator routine){
                Run(routine);
            }
            return true;
        }
    }

    public class GameObject
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        public string name;
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            all.Add(this);
        }

        public GameObject gameObject => this;
        public Transform transform { get; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            // Only OnEnable is sent, to every behaviour here whether enabled or not and never to
            // children; Unity also sends OnDisable on deactivation, skips disabled behaviours and
            // reaches children.
            if(!was && activeInHierarchy){
                foreach(MonoBehaviour b in components.OfType<MonoBehaviour>().ToList()){
                    Engine.Call(b, "OnEnable");
                }
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            // Awake runs at once even on an inactive object, and OnEnable is never called, unlike
            // Unity, which defers Awake until the object is active and calls OnEnable on an active
            // one.
            Engine.Call(component, "Awake");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Inactive children are included, unlike Unity's default, which leaves them out.
        /// </summary>
        public T[] GetComponentsInChildren<T>() =>
            components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

        // Calls the named method, public or private, on every behaviour of this object.
        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            foreach(MonoBehaviour b in components.OfType<MonoBehaviour>().ToList()){
                received |= Engine.Call(b, methodName, value);
            }
            if(!received){
                Debug.Log("SendMessage " + methodName + " has no receiver!");
            }
        }

        public static GameObject Find(string name) => all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        /// <summary>
        /// An unknown tag gives an empty array here, unlike Unity, which throws for a tag that is
        /// not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => all.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine) => Engine.Run(routine);

        public void StartCoroutine(string methodName) => Engine.Call(this, methodName);
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Transform parent { get; private set; }

        /// <summary>
        /// The old parent keeps this transform among its children and a null parent throws, unlike
        /// Unity, which moves the child and takes null as detaching it.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            parent = newParent;
            newParent.children.Add(this);
        }

        public void Rotate(Vector3 eulers) => rotation = rotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z);

        // Moves in the object's own axes, as it is turned.
        public void Translate(Vector3 translation) => position = position + rotation * translation;
    }

    public struct Vector2
    {
        public float x, y;
        public static Vector2 zero => new Vector2();
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 left => new Vector3(-1, 0, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        // Unity's order: around z, then x, then y.
        public static Quaternion Euler(float x, float y, float z) => Axis(0, 1, 0, y) * Axis(1, 0, 0, x) * Axis(0, 0, 1, z);

        static Quaternion Axis(float ax, float ay, float az, float degrees)
        {
            double half = degrees * Math.PI / 360;
            float s = (float)Math.Sin(half);
            return new Quaternion(ax * s, ay * s, az * s, (float)Math.Cos(half));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * new Quaternion(-q.x, -q.y, -q.z, q.w);
            return new Vector3(r.x, r.y, r.z);
        }
    }

    public struct Bounds
    {
        public Vector3 size;
    }

    public class Mesh
    {
        public Bounds bounds;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// Returns the shared mesh itself, unlike Unity, whose mesh getter hands out a copy for
        /// this filter.
        /// </summary>
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class Texture
    {
    }

    public class Material
    {
        public Texture mainTexture;
    }

    public class Renderer : Behaviour
    {
        public Material material = new Material();
    }

    public class Rigidbody : Component
    {
        public bool useGravity = true;
        public bool isKinematic;
        public bool detectCollisions = true;
        public Vector3 velocity;
        public Vector3 angularVelocity;
    }

    public class Collision
    {
        public Collision(GameObject gameObject) => this.gameObject = gameObject;
        public GameObject gameObject { get; }
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// There is no clip or Stop: isPlaying stays true once Play is called, while Unity's drops
        /// when playback stops or a non-looping clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public class WaitForSeconds
    {
        public readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        internal static readonly HashSet<string> keys = new HashSet<string>();

        public static bool GetKeyDown(string name) => keys.Contains(name);

        // The host's side: the key goes down in the next frame.
        public static void Press(string name) => keys.Add(name);
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static void InitState(int seed) => random = new System.Random(seed);
        /// <summary>
        /// Never returns 1 here, while Unity's Random.value can.
        /// </summary>
        public static float value => (float)random.NextDouble();
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        // Set by the host: the folder for the game's save file.
        public static string persistentDataPath { get; set; }

        public static void CaptureScreenshot(string filename) => Debug.Log("Screenshot " + filename + " not taken: no renderer");
    }

    // Unity's serializer for [Serializable] public fields.
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// System.Text.Json also writes public properties, which Unity's JsonUtility leaves out.
        /// </summary>
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }
}

namespace UnityEngine.Advertisements
{
    // Only here so that the namespace exists for PlayerMovement's using: nothing in it is called.
    public static class Advertisement
    {
    }
}

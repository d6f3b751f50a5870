// A stand-in for the Unity engine, not the engine: objects and components, the frame loop, messages,
// coroutines, scene loads, simple rigidbody motion, input and the few services the scripts call. There is
// no renderer and no collision detection: the host registers the scenes, presses the keys and makes the
// contacts (see example/).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

#pragma warning disable CS0660, CS0661
namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        static bool Dead(Object o) => o is null || o.destroyed;
        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || Dead(a) && Dead(b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj) => Engine.destroyQueue.Add(obj);
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;

        /// <summary>Copies the object and its components with their field values; references to the
        /// original's own parts are pointed at the copy's, and the copy gets Awake.</summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            var copy = new GameObject(original.name + "(Clone)") { tag = original.tag };
            var parts = new Dictionary<object, object> { [original] = copy, [original.transform] = copy.transform };
            foreach (var c in original.components.Skip(1))
            {
                var k = c.Copy();
                k.gameObject = copy;
                copy.components.Add(k);
                parts[c] = k;
            }
            foreach (var k in copy.components.Skip(1))
                foreach (var f in k.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (f.GetValue(k) is object v && parts.TryGetValue(v, out var part)) f.SetValue(k, part);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.transform.parent = parent;
            foreach (var k in copy.components.Skip(1).ToArray()) Engine.Send(k, "Awake");
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;

        /// <summary>A new object is part of the scene being played.</summary>
        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            Engine.objects.Add(this);
        }

        /// <summary>An object outside the scene, for Instantiate to copy.</summary>
        public static GameObject Prefab(string name)
        {
            var prefab = new GameObject(name);
            Engine.objects.Remove(prefab);
            return prefab;
        }

        public Transform transform => (Transform)components[0];
        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => activeSelf = value;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            Engine.Send(c, "Awake");
            return c;
        }

        public void SendMessage(string methodName, params object[] value)
        {
            foreach (var c in components.ToArray()) Engine.Send(c, methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public bool CompareTag(string tag) => gameObject.tag == tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal Component Copy() => (Component)MemberwiseClone();
    }

    /// <summary>Position and rotation are in world space; parent only groups objects.</summary>
    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Transform parent;

        public Vector3 localEulerAngles => rotation.eulerAngles;
        public Vector3 forward => rotation * new Vector3(0, 0, 1);
        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
        public void Translate(Vector3 translation) => position += rotation * translation;
        public void Rotate(Vector3 axis, float angle) => rotation *= Quaternion.AngleAxis(angle, axis);

        /// <summary>Turns forward toward worldPosition, keeping the world's up.</summary>
        public void LookAt(Vector3 worldPosition)
        {
            var d = (worldPosition - position).normalized;
            if (d.magnitude > 0)
                rotation = Quaternion.Euler(new Vector3(-MathF.Asin(d.y) * Mathf.Rad2Deg, MathF.Atan2(d.x, d.z) * Mathf.Rad2Deg, 0));
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        /// <summary>Runs the routine at once up to its first yield; null when it has already finished.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this, routine = routine };
            if (!c.Step()) return null;
            Engine.coroutines.Add(c);
            return c;
        }

        public void StopCoroutine(Coroutine routine) => Engine.coroutines.Remove(routine);
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
        internal float wakeAt;

        internal bool Step()
        {
            if (!routine.MoveNext()) return false;
            frame = Engine.frameCount;
            wakeAt = Time.time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0);
            return true;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>The frame loop that the host calls, and the scenes it registers.</summary>
    public static class Engine
    {
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static readonly List<GameObject> objects = new List<GameObject>();
        public static string scene;
        internal static string sceneToLoad;
        internal static int frameCount;
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();

        /// <summary>One frame of Time.fixedDeltaTime; true when a scene was loaded at its end.</summary>
        public static bool Frame()
        {
            frameCount++;
            Time.deltaTime = Time.fixedDeltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            foreach (var b in Behaviours().Where(b => !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            if (Time.timeScale > 0)
            {
                Broadcast("FixedUpdate");
                foreach (var r in objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Rigidbody>()).ToArray()) r.Step();
            }
            Broadcast("Update");
            foreach (var c in coroutines.ToArray())
            {
                if (c.owner.destroyed) coroutines.Remove(c);
                else if (coroutines.Contains(c) && c.frame < frameCount && Time.time >= c.wakeAt && !c.Step()) coroutines.Remove(c);
            }
            Broadcast("LateUpdate");
            Flush();
            var load = sceneToLoad != null;
            if (load)
            {
                scene = sceneToLoad;
                sceneToLoad = null;
                destroyQueue.AddRange(objects.Where(o => !o.kept));
                Flush();
                scenes[scene]();
                Flush();
            }
            Input.down.Clear();
            return load;
        }

        /// <summary>Ends everything that is running, kept objects too, and sets time, gravity and input back.</summary>
        public static void Reset()
        {
            destroyQueue.AddRange(objects);
            Flush();
            coroutines.Clear();
            scene = sceneToLoad = null;
            Time.time = 0;
            Time.timeScale = 1;
            Physics.gravity = new Vector3(0, -9.81f, 0);
            Input.held.Clear();
            Input.down.Clear();
            Application.quitRequested = false;
        }

        static MonoBehaviour[] Behaviours() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToArray();

        static void Broadcast(string message)
        {
            foreach (var b in Behaviours().Where(b => b.started)) Send(b, message);
        }

        /// <summary>Calls the method of that name, private or public, unless the object is inactive or destroyed.
        /// As in Unity, an exception is logged and the frame goes on.</summary>
        internal static void Send(Component c, string message, params object[] args)
        {
            try
            {
                if (c is MonoBehaviour && !c.destroyed && c.gameObject.activeInHierarchy)
                    c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        ?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"{e.GetType().Name} in {c.GetType().Name}.{message}: {e.Message}");
            }
        }

        static void Flush()
        {
            foreach (var o in destroyQueue)
            {
                if (o is GameObject g)
                {
                    objects.Remove(g);
                    g.components.ForEach(c => c.destroyed = true);
                }
                else if (o is Component c) c.gameObject.components.Remove(c);
                o.destroyed = true;
            }
            destroyQueue.Clear();
        }
    }

    public static class Time
    {
        public static float time, deltaTime, timeScale = 1;
        public static float fixedDeltaTime => 0.02f;
    }

    public enum KeyCode { R, F5, LeftArrow, RightArrow }

    /// <summary>The host presses and releases the keys; "Horizontal" is the arrow keys.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        public static void Press(KeyCode key)
        {
            held.Add(key);
            down.Add(key);
        }
        public static void Release(KeyCode key) => held.Remove(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetButtonDown(string buttonName) => down.Contains(KeyCode.LeftArrow) || down.Contains(KeyCode.RightArrow);
        public static float GetAxisRaw(string axisName) =>
            (held.Contains(KeyCode.RightArrow) ? 1 : 0) - (held.Contains(KeyCode.LeftArrow) ? 1 : 0);
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
    }

    public enum ForceMode { Impulse }

    /// <summary>A mass of 1; each fixed step adds gravity, then moves the object by its velocity.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
        public void AddForce(Vector3 force, ForceMode mode) => velocity += force;

        internal void Step()
        {
            if (useGravity) velocity += Physics.gravity * Time.fixedDeltaTime;
            transform.position += velocity * Time.fixedDeltaTime;
        }
    }

    public class Collider : Component { }

    public struct ContactPoint
    {
        public Vector3 point, normal;
    }

    /// <summary>A contact that the host makes.</summary>
    public class Collision
    {
        readonly ContactPoint[] contacts;
        public Collision(Collider collider, params ContactPoint[] contacts)
        {
            this.collider = collider;
            this.contacts = contacts;
        }
        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;
        public int contactCount => contacts.Length;
        public ContactPoint GetContact(int index) => contacts[index];
    }

    public static class Resources
    {
        /// <summary>A file Resources/PATH.* beside the program gives a prefab of that name; null when there is none.</summary>
        public static Object Load(string path)
        {
            var folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            var name = Path.GetFileName(path);
            return Directory.Exists(folder) && Directory.EnumerateFiles(folder, name + ".*").Any() ? GameObject.Prefab(name) : null;
        }
    }

    public static class Application
    {
        /// <summary>Where the game keeps its data: the program's folder unless the host sets another.</summary>
        public static string dataPath = Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory);
        public static bool quitRequested;
        public static void Quit() => quitRequested = true;
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    /// <summary>Straight lines between the keys, flat outside them.</summary>
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) => this.keys = keys;

        public float Evaluate(float time)
        {
            for (int i = 1; i < keys.Length; i++)
                if (time < keys[i].time)
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
            return keys[keys.Length - 1].value;
        }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class HideInInspector : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Takes effect at the end of the frame: every object not kept is destroyed, then the scene is built.</summary>
        public static void LoadScene(string sceneName) => Engine.sceneToLoad = sceneName;
    }
}

// Stand-in for the Unity engine, which can't be had here: only the members that src/ and the
// example call. Nothing is drawn, heard or simulated; objects and components, the frame loop with
// Awake/Start/Update, Invoke, coroutines, scene loading and PlayerPrefs work as the scripts
// expect of Unity. Engine, at the end, is not Unity's: it is what the host calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        internal bool destroyed;

        // As in Unity, a destroyed object equals null and is false.
        public static implicit operator bool(Object obj) => !(obj is null) && !obj.destroyed;

        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (!a && !b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Copy(original, null);
            copy.name = original.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        private static GameObject Copy(GameObject original, Transform parent)
        {
            GameObject copy = new GameObject(original.name);
            copy.SetActive(original.activeSelf);
            copy.transform.SetParent(parent);
            copy.transform.position = original.transform.position;
            copy.transform.rotation = original.transform.rotation;
            foreach (Component component in original.components.Skip(1))
            {
                copy.components.Add(component.CopyTo(copy));
            }
            foreach (Transform child in original.transform.children)
            {
                Copy(child.gameObject, copy.transform);
            }
            return copy;
        }

        // Removed at the end of the frame.
        public static void Destroy(Object obj)
        {
            // Only GameObjects are handled here: passing a Component throws InvalidCastException,
            // unlike Unity, which destroys just that component.
            Engine.destroyQueue.Add((GameObject)obj);
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.Objects.Add(this);
        }

        public Transform transform => (Transform)components[0];

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Nothing runs on activation here: no OnEnable, and Awake waits for the next frame's
        /// start. The same goes for AddComponent. This is unlike Unity, which calls Awake inside
        /// SetActive or AddComponent on an active object.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        // As in Unity, this object first, then its children, skipping inactive objects.
        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            if (!activeSelf)
                return new T[0];
            return components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
        }

        /// <summary>
        /// A message that no script on the object has is silently ignored, unlike Unity, whose
        /// SendMessage logs an error when there is no receiver.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                behaviour.Call(methodName, value);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default;
        }

        internal virtual Component CopyTo(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        // World values, kept as set: no hierarchy maths.
        public Vector3 position;

        public Quaternion rotation;

        public Transform parent { get; private set; }

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        /// <summary>
        /// This adds axis times angle to the Euler angles, unlike Unity, which composes a real
        /// rotation about the axis in local space. The two agree for turns about one unit axis on
        /// an otherwise unrotated object: turning Y by 30 twice gives (0, 60, 0).
        /// </summary>
        public void Rotate(Vector3 axis, float angle)
        {
            rotation = Quaternion.Euler(rotation.eulerAngles + axis * angle);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;

        internal bool started;

        // Method names with the scaled time they are due at.
        private List<KeyValuePair<string, double>> invokes = new List<KeyValuePair<string, double>>();

        public void Invoke(string methodName, float time)
        {
            invokes.Add(new KeyValuePair<string, double>(methodName, Time.now + time));
        }

        public bool IsInvoking(string methodName)
        {
            return invokes.Any(i => i.Key == methodName);
        }

        public void CancelInvoke()
        {
            invokes.Clear();
        }

        internal void RunDueInvokes()
        {
            foreach (KeyValuePair<string, double> due in invokes.Where(i => i.Value <= Time.now).ToList())
            {
                // One that an earlier call cancelled does not run.
                if (invokes.Remove(due))
                    Call(due.Key);
            }
        }

        // Calls a message such as Start or OnTriggerEnter where the script has it, private or not.
        internal object Call(string methodName, params object[] args)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        internal override Component CopyTo(GameObject owner)
        {
            MonoBehaviour copy = (MonoBehaviour)base.CopyTo(owner);
            copy.awoken = copy.started = false;
            copy.invokes = new List<KeyValuePair<string, double>>();
            return copy;
        }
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

        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 right => new Vector3(1f, 0f, 0f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:0.#}, {1:0.#}, {2:0.#})", x, y, z);
    }

    // Plain: kept as Euler angles in degrees, no rotation maths.
    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion Euler(Vector3 euler)
        {
            return new Quaternion { eulerAngles = new Vector3(Wrap(euler.x), Wrap(euler.y), Wrap(euler.z)) };
        }

        private static float Wrap(float degrees) => (degrees % 360f + 360f) % 360f;
    }

    public static class Time
    {
        public static float timeScale = 1f;

        // The frame's length times timeScale.
        public static float deltaTime { get; internal set; }

        // Scaled seconds since the start, for Invoke and WaitForSeconds.
        internal static double now;
    }

    public static class Mathf
    {
        public static int FloorToInt(float f) => (int)Math.Floor(f);

        public static int RoundToInt(float f) => (int)Math.Round(f);

        public static float Max(float a, float b) => Math.Max(a, b);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Application
    {
        // No browser here: the address is printed.
        public static void OpenURL(string url) => Console.WriteLine("Open URL: " + url);
    }

    public class AudioSource : Behaviour
    {
    }

    public static class AudioListener
    {
        public static bool pause;
    }

    public class Collider : Component
    {
    }

    public class HideInInspector : Attribute
    {
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class SerializeField : Attribute
    {
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class AsyncOperation
    {
        public float progress { get; internal set; }

        public bool isDone { get; internal set; }
    }

    // Kept in a text file of KEY=VALUE lines in the working folder, so that progress survives a
    // restart as on a device.
    public static class PlayerPrefs
    {
        private const string FileName = "playerprefs.txt";

        private static Dictionary<string, int> values;

        /// <summary>
        /// The file is read once, on first use, and written only by Save or DeleteAll. Unity also
        /// writes its preferences to disk when the application quits, but here an unsaved SetInt is
        /// lost on exit.
        /// </summary>
        private static Dictionary<string, int> Values => values ??= File.Exists(FileName)
            ? File.ReadAllLines(FileName).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static int GetInt(string key) => Values.TryGetValue(key, out int value) ? value : 0;

        public static void SetInt(string key, int value) => Values[key] = value;

        public static void Save() => File.WriteAllLines(FileName, Values.Select(p => p.Key + "=" + p.Value));

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }
    }

    /// <summary>
    /// Not Unity's: what its host calls. A scene's objects come from the builder registered under
    /// the scene's name; RunFrame runs one frame the way Unity's player loop does.
    /// </summary>
    public static class Engine
    {
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

        // Every object of the loaded scene, in the order it was made.
        public static readonly List<GameObject> Objects = new List<GameObject>();

        internal static readonly List<GameObject> destroyQueue = new List<GameObject>();

        private static readonly List<Routine> routines = new List<Routine>();

        // Pending Awakes and Starts, Updates, due Invokes, coroutines, then destroys and a pending
        // scene switch.
        public static void RunFrame(float seconds)
        {
            Time.deltaTime = seconds * Time.timeScale;
            Time.now += Time.deltaTime;
            StartPending();
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (behaviour.started && Live(behaviour))
                    behaviour.Call("Update");
            }
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (!behaviour.destroyed)
                    behaviour.RunDueInvokes();
            }
            foreach (Routine routine in routines.ToList())
            {
                if (!Live(routine.owner))
                    routines.Remove(routine);
                else if (routine.Ready)
                    routine.Step();
            }
            DestroyQueued();

            AsyncOperation loading = SceneManager.loading;
            // Progress takes fixed steps of 0.3, 0.6 and 0.9 over three frames, and the scene
            // switches on the fourth, unlike Unity, where the steps follow the real loading work.
            if (loading != null && loading.progress < 0.9f)
                loading.progress = Math.Min(0.9f, loading.progress + 0.3f);
            else if (SceneManager.next != null)
                SwitchScene(loading);
        }

        private static List<MonoBehaviour> Behaviours()
        {
            return Objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
        }

        private static bool Live(MonoBehaviour behaviour)
        {
            return !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        // Awake when an object is first active; Start before the first Update, a Start that
        // returns IEnumerator running as a coroutine.
        private static void StartPending()
        {
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (!behaviour.awoken && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.awoken = true;
                    behaviour.Call("Awake");
                }
            }
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (!behaviour.started && Live(behaviour))
                {
                    behaviour.started = true;
                    if (behaviour.Call("Start") is IEnumerator body)
                    {
                        Routine routine = new Routine { owner = behaviour, body = body };
                        routines.Add(routine);
                        routine.Step();
                    }
                }
            }
        }

        private static void SwitchScene(AsyncOperation loading)
        {
            foreach (GameObject obj in Objects.ToList())
            {
                Remove(obj);
            }
            routines.Clear();
            destroyQueue.Clear();
            SceneManager.active = SceneManager.next;
            SceneManager.next = null;
            SceneManager.loading = null;
            // A name with no registered builder throws KeyNotFoundException here, unlike Unity,
            // which logs that the scene cannot be loaded.
            Scenes[SceneManager.active]();
            if (loading != null)
                loading.isDone = true;
            StartPending();
            DestroyQueued();
        }

        private static void DestroyQueued()
        {
            foreach (GameObject obj in destroyQueue.ToList())
            {
                obj.transform.SetParent(null);
                Remove(obj);
            }
            destroyQueue.Clear();
        }

        private static void Remove(GameObject obj)
        {
            obj.destroyed = true;
            foreach (Component component in obj.components)
            {
                component.destroyed = true;
            }
            foreach (Transform child in obj.transform.children)
            {
                Remove(child.gameObject);
            }
            Objects.Remove(obj);
        }

        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            private double due;

            // yield return null waits a frame, WaitForSeconds scaled time, an AsyncOperation its end.
            public bool Ready => Time.now >= due && !(body.Current is AsyncOperation operation && !operation.isDone);

            public void Step()
            {
                if (!body.MoveNext())
                    routines.Remove(this);
                else
                    due = body.Current is WaitForSeconds wait ? Time.now + wait.seconds : 0;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    // Scenes switch at the end of the frame (Engine.RunFrame).
    public static class SceneManager
    {
        internal static string active;
        internal static string next;
        internal static AsyncOperation loading;

        public static Scene GetActiveScene() => new Scene { name = active };

        public static void LoadScene(string sceneName)
        {
            next = sceneName;
            loading = null;
        }

        // Its progress rises by 0.3 a frame to 0.9; isDone turns true when the scene has switched.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            next = sceneName;
            return loading = new AsyncOperation();
        }
    }
}

// Stand-in for the Unity engine, which is not rebuilt here: only the members the game's scripts call, behaving
// as Unity does where the scripts rely on it, plus Host, which does the Unity player's part (the frame loop).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // As in Unity, a destroyed object counts as null.
        public static implicit operator bool(Object obj) => obj != null && !obj.destroyed;

        public static void Destroy(Object obj)
        {
            obj.destroyed = true;
            if (obj is GameObject go)
                foreach (var each in go.Tree())
                {
                    each.destroyed = true;
                    each.components.ForEach(c => c.destroyed = true);
                }
        }

        public static Object Instantiate(Object original)
        {
            var copy = ((GameObject)original).Copy(null);
            copy.name = original.name + "(Clone)";
            copy.Wake();
            return copy;
        }

        // Scenes are not written here, so loading one unloads nothing: every object is kept.
        public static void DontDestroyOnLoad(Object target) { }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            transform = Add(new Transform());
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // As a scene load does: the component comes with its serialized fields (public ones and private
        // [SerializeField] ones, named by the properties of 'fields') set before Awake and OnEnable run.
        public T AddComponent<T>(object fields = null) where T : Component, new()
        {
            var component = Add(new T());
            foreach (var field in fields?.GetType().GetProperties() ?? new PropertyInfo[0])
                typeof(T).GetField(field.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .SetValue(component, field.GetValue(fields));
            if (activeInHierarchy && component is MonoBehaviour script)
                script.Enable();
            return component;
        }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelf = value;
            if (!was && activeInHierarchy)
                Wake();
        }

        T Add<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            Host.components.Add(component);
            return component;
        }

        internal IEnumerable<GameObject> Tree() => transform.children.SelectMany(c => c.gameObject.Tree()).Prepend(this);

        // Awake the first time, then OnEnable, for every script that has just become active.
        internal void Wake()
        {
            foreach (var script in Tree().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList())
                script.Enable();
        }

        internal GameObject Copy(Transform parent)
        {
            var copy = new GameObject(name) { activeSelf = activeSelf };
            copy.transform.SetParent(parent);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            foreach (var component in components.Skip(1))
                copy.Add(component.Copy());
            foreach (var child in transform.children)
                child.gameObject.Copy(copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal Component Copy() => (Component)MemberwiseClone();
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Transform root => parent == null ? this : parent.root;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        public Transform FindChild(string childName) => children.FirstOrDefault(c => c.gameObject.name == childName);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        bool awake, started;

        internal void Enable()
        {
            if (!awake)
            {
                awake = true;
                Call("Awake");
            }
            Call("OnEnable");
        }

        internal void Frame()
        {
            if (!started)
            {
                started = true;
                Call("Start");
            }
            Call("Update");
        }

        // The scripts' messages are private methods: found by name, as Unity finds them.
        void Call(string message) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);

        // Runs to its first yield at once, then on the frames; it ends with its object.
        public void StartCoroutine(IEnumerator routine)
        {
            float wakeAt = 0;
            Func<bool> step = () =>
            {
                if (!this || !gameObject.activeInHierarchy || !routine.MoveNext())
                    return true;
                wakeAt = routine.Current is WaitForSeconds wait ? Host.time + wait.seconds : 0;
                return false;
            };
            if (!step())
                Host.Each(() => Host.time + Host.frameTime / 2 < wakeAt ? false : step());
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
    }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
        // No sound device here: the clip is logged.
        public void PlayOneShot(AudioClip clip) => Debug.Log("Sound: " + clip.name);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        // The host registers what the editor would have put under a Resources folder.
        public static void Register(string path, Object asset) => assets[path] = asset;

        public static Object Load(string path) => assets.TryGetValue(path, out var asset) ? asset : null;

        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(Sprite) && Load(path) == null)
                Register(path, new Sprite { name = path });   // missing art: a blank placeholder
            return Load(path) as T;
        }
    }

    // Kept in memory for the run.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public static bool HasKey(string key) => ints.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => ints.TryGetValue(key, out var value) ? value : defaultValue;
        public static void SetInt(string key, int value) => ints[key] = value;
        public static void DeleteAll() => ints.Clear();
    }

    public enum RuntimePlatform { OSXPlayer, WindowsPlayer, IPhonePlayer, LinuxPlayer }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    // This machine's; a test, or the example's "offline", may set them.
    public static class Application
    {
        public static RuntimePlatform platform = OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer
            : OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer;
        public static NetworkReachability internetReachability = NetworkInterface.GetIsNetworkAvailable()
            ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
    }

    // The Unity player's part: the host builds the objects, then runs the frames on one clock.
    // Each frame: Start (once) and Update for every active script, then coroutines, tweens and the store's answers.
    public static class Host
    {
        public const float frameTime = 0.02f;
        public static float time { get; private set; }
        internal static readonly List<Component> components = new List<Component>();
        static readonly List<Func<bool>> running = new List<Func<bool>>();

        public static IEnumerable<T> All<T>() where T : Component => components.OfType<T>().Where(c => c);

        // Runs step on each frame from the next on, until it answers true.
        public static void Each(Func<bool> step) => running.Add(step);

        public static void Run(float seconds)
        {
            for (int frame = (int)Math.Round(seconds / frameTime); frame > 0; frame--)
            {
                time += frameTime;
                foreach (var script in All<MonoBehaviour>().Where(s => s.enabled && s.gameObject.activeInHierarchy).ToList())
                    script.Frame();
                foreach (var step in running.ToList())
                    if (step())
                        running.Remove(step);
            }
        }

        // For tests, which share this state: every object ends, and the clock, the saved values and the scene start over.
        public static void Reset()
        {
            components.ForEach(c => c.destroyed = c.gameObject.destroyed = true);
            components.Clear();
            running.Clear();
            time = 0;
            PlayerPrefs.DeleteAll();
            Resources.assets.Clear();
            SceneManagement.SceneManager.active = default;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { parameters[name] = value; return true; }
        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current = new EventSystem();
        public GameObject currentSelectedGameObject;   // the button being clicked: set by the host
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    // Scenes are not written here: loading one logs it and records it as the active scene.
    public static class SceneManager
    {
        internal static Scene active;

        public static void LoadScene(int sceneBuildIndex)
        {
            Debug.Log("Scene " + sceneBuildIndex + " loaded");
            active.buildIndex = sceneBuildIndex;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            LoadScene(sceneBuildIndex);
            return new AsyncOperation { isDone = true };
        }

        public static Scene GetActiveScene() => active;
    }
}

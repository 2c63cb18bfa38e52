// Stand-in for the Unity engine (UnityEngine), not the real thing: only the members that the game, its
// example and its tests call, written from those calls. Engine plays the engine's part: scenes built in
// code, a fixed 1/60 s frame step with Awake, Start, Update, OnDestroy and coroutines, typed input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static T[] FindObjectsOfType<T>()
        {
            return Engine.Live().OfType<T>().ToArray();
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class Component : Object
    {
        internal bool awoken;
        internal bool started;

        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            // Searches every registered object, inactive ones included, in creation order, and
            // counts the component's own object too; Unity's default call skips inactive children.
            return Engine.Objects().Where(o => o.IsUnder(transform)).SelectMany(o => o.Components()).OfType<T>().ToArray();
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines()
        {
            Engine.routines.RemoveAll(r => r.Key == this);
        }
    }

    public sealed class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();
        private bool _activeSelf = true;
        internal string scene = Engine.loadingScene;
        internal bool destroyed;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.Add(this);
        }

        public Transform transform { get; private set; }

        public bool activeInHierarchy
        {
            get { return _activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Activator.CreateInstance(typeof(T), true);
            component.gameObject = this;
            component.name = name;
            _components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return _components.OfType<T>().FirstOrDefault();
        }

        public void SetActive(bool value)
        {
            _activeSelf = value;
            if (value && Engine.loadingScene == null)
            {
                Engine.Wake(this);
            }
        }

        internal List<Component> Components()
        {
            return _components;
        }

        internal bool IsUnder(Transform root)
        {
            return transform == root || (transform.parent != null && transform.parent.gameObject.IsUnder(root));
        }
    }

    public class Transform : Component
    {
        /// <summary>
        /// A field here, so position.x and position.y can be changed in place, as
        /// Rigidbody2D.Update does; Unity's Transform.position is a property that returns a copy.
        /// </summary>
        public Vector3 position;
        public Transform parent;
    }

    public class RectTransform : Transform
    {
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float sqrMagnitude
        {
            get { return x * x + y * y; }
        }

        public static Vector2 operator -(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x - b.x, a.y - b.y);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;

        public Vector3(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }
    }

    public static class Mathf
    {
        public static float Abs(float value)
        {
            return Math.Abs(value);
        }
    }

    public static class Random
    {
        private static readonly System.Random _random = new System.Random();

        public static int Range(int min, int max)
        {
            return _random.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            // NextDouble stays below 1, so max is never returned, while Unity's float Range
            // includes max; Range(4, 8) lies between 4 and just under 8.
            return min + (float)_random.NextDouble() * (max - min);
        }
    }

    public enum KeyCode
    {
        None,
        Escape
    }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    public static class Input
    {
        internal static KeyCode key;
        internal static Touch[] touches = new Touch[0];

        public static int touchCount
        {
            get { return touches.Length; }
        }

        public static bool GetKeyDown(KeyCode code)
        {
            // Only one key per step is set by Engine.Step; it reads true for that whole step and
            // resets to None after it.
            return key == code;
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }
    }

    /// <summary>
    /// Kept in a file of the working folder, so that values last from one start to the next.
    /// </summary>
    public static class PlayerPrefs
    {
        private const string FileName = "playerprefs.txt";
        private static Dictionary<string, int> _values;

        private static Dictionary<string, int> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = File.Exists(FileName)
                        ? File.ReadAllLines(FileName).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
                        : new Dictionary<string, int>();
                }
                return _values;
            }
        }

        public static int GetInt(string key)
        {
            int value;
            Values.TryGetValue(key, out value);
            return value;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            // Every SetInt rewrites the whole file as key=value lines at once, whereas Unity keeps
            // changes in memory until PlayerPrefs.Save or quit.
            File.WriteAllLines(FileName, Values.Select(p => p.Key + "=" + p.Value));
        }

        public static void DeleteAll()
        {
            Values.Clear();
            File.Delete(FileName);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("ERROR: " + message);
        }
    }

    public enum RuntimePlatform
    {
        Android,
        IPhonePlayer,
        OSXPlayer
    }

    public static class Application
    {
        public static string version = "1.0";
        public static RuntimePlatform platform = RuntimePlatform.Android;

        public static void Quit()
        {
            Console.WriteLine("Application.Quit: the game ends");
            // Only prints and sets Engine.HasQuit; nothing stops, so the caller must check
            // HasQuit.
            Engine.HasQuit = true;
        }

        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL " + url);
        }

        public static AsyncOperation LoadLevelAdditiveAsync(string name)
        {
            // The scene is built and woken before this returns, and the operation is already done,
            // unlike Unity's load over later frames; an unregistered name makes the lookup throw
            // KeyNotFoundException.
            Engine.Load(name, Engine.scenes[name]);
            return new AsyncOperation { isDone = true };
        }

        public static void UnloadLevel(string name)
        {
            Engine.Unload(name);
        }
    }

    public class AsyncOperation
    {
        public bool isDone;
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Time
    {
        public const float deltaTime = 1f / 60f;
    }

    public static class Resources
    {
        /// <summary>
        /// Reads Resources/NAME.json of the build output; its "m_Script" names the class, as an asset's does.
        /// </summary>
        public static Object Load(string path)
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file))
            {
                return null;
            }
            var json = File.ReadAllText(file);
            var className = JsonDocument.Parse(json).RootElement.GetProperty("m_Script").GetString();
            var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).First(t => t != null);
            return JsonSerializer.Deserialize(json, type, JsonUtility.Options) as Object;
        }
    }

    public static class JsonUtility
    {
        internal static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, Options);
        }
    }

    public class Animator : Behaviour
    {
        public void Play(string state)
        {
            Console.WriteLine("Animation " + name + ": " + state);
        }
    }

    public class AudioSource : Behaviour
    {
        public void Play()
        {
            Console.WriteLine("Sound " + name + " plays");
        }

        public void Stop()
        {
            Console.WriteLine("Sound " + name + " stops");
        }
    }

    public class Rigidbody2D : Component
    {
        public bool isKinematic = true;
        public Vector2 velocity;

        public void AddForce(Vector2 force)
        {
            // The force goes straight into velocity, with no mass or time step, unlike Unity's
            // ForceMode2D.Force: a force of (2, 6) gives a body at rest a velocity of (2, 6).
            velocity = new Vector2(velocity.x + force.x, velocity.y + force.y);
        }

        private void Update()
        {
            if (!isKinematic)
            {
                velocity.y -= 9.81f * Time.deltaTime;
                transform.position.x += velocity.x * Time.deltaTime;
                transform.position.y += velocity.y * Time.deltaTime;
            }
        }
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

    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height)
        {
        }
    }

    /// <summary>
    /// Forwards to the platform that PlayGamesPlatform.Activate sets.
    /// </summary>
    public static class Social
    {
        /// <summary>
        /// Typed as PlayGamesPlatform, where Unity's Social.Active is an ISocialPlatform; it is
        /// null until Activate, and the forwarders below then throw NullReferenceException.
        /// </summary>
        public static GooglePlayGames.PlayGamesPlatform Active;

        public static GooglePlayGames.PlayGamesPlatform localUser
        {
            get { return Active; }
        }

        public static void ShowLeaderboardUI()
        {
            Active.ShowLeaderboardUI();
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        public static void ShowAchievementsUI()
        {
            Active.ShowAchievementsUI();
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }
    }

    /// <summary>
    /// The engine's part, for the example and the tests: scenes built in code, frames and input.
    /// </summary>
    public static class Engine
    {
        internal static string loadingScene;
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly List<GameObject> _objects = new List<GameObject>();
        internal static readonly List<KeyValuePair<MonoBehaviour, IEnumerator>> routines = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();

        public static bool HasQuit { get; internal set; }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        /// <summary>
        /// Builds a scene: its objects and fields are set before any Awake, then the active ones wake.
        /// </summary>
        public static void Load(string name, Action build)
        {
            loadingScene = name;
            build();
            loadingScene = null;
            Wake();
        }

        public static void Unload(string name)
        {
            Destroy(Objects().Where(o => o.scene == name));
        }

        /// <summary>
        /// Destroys every object, as when the game ends, and forgets scenes and the quit.
        /// </summary>
        public static void Reset()
        {
            Destroy(Objects());
            scenes.Clear();
            HasQuit = false;
        }

        /// <summary>
        /// One frame of 1/60 s with the input given for it: Start, Update, then the coroutines that were
        /// running before it.
        /// </summary>
        public static void Step(KeyCode key = KeyCode.None, params Touch[] touches)
        {
            Input.key = key;
            Input.touches = touches;
            var running = routines.ToArray();
            Wake();
            foreach (var component in Live().Where(c => !c.started))
            {
                component.started = true;
                Call(component, "Start");
            }
            foreach (var component in Live())
            {
                if (component.gameObject.activeInHierarchy)
                {
                    Call(component, "Update");
                }
            }
            foreach (var routine in running)
            {
                var wait = routine.Value.Current as WaitForSeconds;
                var operation = routine.Value.Current as AsyncOperation;
                if (!routine.Key.gameObject.activeInHierarchy)
                {
                    routines.Remove(routine);
                }
                else if ((wait == null || (wait.seconds -= Time.deltaTime) <= 0.0001f) && (operation == null || operation.isDone))
                {
                    Advance(routine);
                }
            }
            Input.key = KeyCode.None;
            Input.touches = new Touch[0];
        }

        internal static void Wake(GameObject root = null)
        {
            foreach (var component in Live().Where(c => !c.awoken && (root == null || c.gameObject.IsUnder(root.transform))))
            {
                component.awoken = true;
                Call(component, "Awake");
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var entry = new KeyValuePair<MonoBehaviour, IEnumerator>(owner, routine);
            routines.Add(entry);
            Advance(entry);
        }

        internal static void Add(GameObject gameObject)
        {
            _objects.Add(gameObject);
        }

        internal static GameObject[] Objects()
        {
            return _objects.ToArray();
        }

        internal static Component[] Live()
        {
            return Objects().Where(o => o.activeInHierarchy).SelectMany(o => o.Components()).ToArray();
        }

        private static void Advance(KeyValuePair<MonoBehaviour, IEnumerator> routine)
        {
            if (!routine.Value.MoveNext())
            {
                routines.Remove(routine);
            }
        }

        private static void Destroy(IEnumerable<GameObject> gameObjects)
        {
            foreach (var gameObject in gameObjects.ToArray())
            {
                _objects.Remove(gameObject);
                foreach (var component in gameObject.Components().Where(c => c.awoken))
                {
                    Call(component, "OnDestroy");
                }
                gameObject.destroyed = true;
            }
            routines.RemoveAll(r => r.Key.gameObject.destroyed);
        }

        private static void Call(Component component, string method)
        {
            var info = component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info != null && !component.gameObject.destroyed)
            {
                info.Invoke(component, null);
            }
        }
    }
}

// Stand-in for the Unity engine: only the members the game calls, doing their work in plain .NET.
// What Unity's engine does each frame is Time.Advance, the stand-in's player loop; what the Unity
// editor keeps as prefabs the host hands to Resources.Register.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static GameObject Instantiate(GameObject original)
        {
            return original.build != null ? original.build() : new GameObject(original.name);
        }

        public static void Destroy(Object obj, float t = 0)
        {
            ((GameObject)obj).destroyAt = Time.time + t;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).keep = true;
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        {
            return GameObject.all.Where(o => includeInactive || o.activeSelf)
                .SelectMany(o => o.components.Prepend<Object>(o)).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        internal Func<GameObject> build;
        internal bool keep;
        internal bool destroyed;
        internal float destroyAt = float.MaxValue;
        public Transform transform;

        public bool activeSelf { get; private set; } = true;

        public GameObject(string name = "New Game Object") : this(name, null)
        {
            all.Add(this);
        }

        /// <summary>
        /// An asset: a prefab outside the scene, which Instantiate builds with build.
        /// </summary>
        internal GameObject(string name, Func<GameObject> build)
        {
            this.name = name;
            this.build = build;
            transform = AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            Component component = (Component)Activator.CreateInstance(componentType);
            component.gameObject = this;
            components.Add(component);
            component.Call("Awake");
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        internal void DestroyNow()
        {
            destroyed = true;
            all.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        /// <summary>
        /// Runs a message such as Awake, Start or Update, as Unity does, when the script has one.
        /// </summary>
        internal void Call(string message)
        {
            GetType().GetMethod(message, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                | System.Reflection.BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(this, null);
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        /// <summary>
        /// Runs the routine up to its first yield now; the player loop resumes it when its wait is over.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = this, routine = routine };
            if (coroutine.Step())
            {
                Coroutine.running.Add(coroutine);
            }
        }
    }

    internal class Coroutine
    {
        internal static List<Coroutine> running = new List<Coroutine>();
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal double resumeAt;

        /// <summary>
        /// Runs to the next yield; null waits a frame, WaitForSeconds its seconds. False when the routine ends.
        /// </summary>
        internal bool Step()
        {
            if (!routine.MoveNext())
            {
                return false;
            }
            resumeAt = Time.now + (routine.Current is WaitForSeconds wait ? wait.seconds : 0);
            return true;
        }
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
        internal static double now;

        public static float time
        {
            get { return (float)now; }
        }

        /// <summary>
        /// Stand-in only, the player loop: lets seconds of game time pass in frames of 0.02 s. A frame
        /// runs Start once and Update of each active behaviour, resumes the coroutines whose wait is
        /// over, advances the tweens and carries out the delayed Destroys.
        /// </summary>
        public static void Advance(float seconds)
        {
            for (double end = now + seconds - 1e-6; now < end;)
            {
                now += 0.02;
                foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
                {
                    if (!behaviour.started)
                    {
                        behaviour.started = true;
                        behaviour.Call("Start");
                    }
                    behaviour.Call("Update");
                }
                foreach (Coroutine coroutine in Coroutine.running.ToArray())
                {
                    if (coroutine.owner.gameObject.destroyed || (now > coroutine.resumeAt && !coroutine.Step()))
                    {
                        Coroutine.running.Remove(coroutine);
                    }
                }
                DG.Tweening.Tweener.TickAll(0.02f);
                foreach (GameObject gameObject in GameObject.all.Where(o => now >= o.destroyAt).ToArray())
                {
                    gameObject.DestroyNow();
                }
            }
        }
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static void InitState(int seed)
        {
            random = new System.Random(seed);
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            return random.Next(minInclusive, maxExclusive);
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + random.Next(16777217) / 16777216f * (maxInclusive - minInclusive);
        }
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
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero
        {
            get { return new Vector3(0, 0, 0); }
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0);
        }

        public static implicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
    }

    /// <summary>
    /// There is no screen here: screen and world points are the same.
    /// </summary>
    public class Camera
    {
        public static Camera main = new Camera();

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return position;
        }
    }

    public class Sprite : Object
    {
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class AudioClip : Object
    {
    }

    /// <summary>
    /// There is no sound device: a one-shot ends at once, and a clip plays until Stop.
    /// </summary>
    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip)
        {
        }
    }

    /// <summary>
    /// Kept in a file beside the program, so a save outlives it.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
        static Dictionary<string, string> prefs = File.Exists(file)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();

        public static bool HasKey(string key)
        {
            return prefs.ContainsKey(key);
        }

        public static string GetString(string key)
        {
            return prefs.TryGetValue(key, out string value) ? value : "";
        }

        public static void SetString(string key, string value)
        {
            prefs[key] = value;
            File.WriteAllText(file, JsonSerializer.Serialize(prefs));
        }

        public static void DeleteAll()
        {
            prefs.Clear();
            File.Delete(file);
        }
    }

    public static class Resources
    {
        static Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();

        /// <summary>
        /// Stand-in only: the host registers what the Unity editor keeps as a prefab at that path.
        /// </summary>
        public static void Register(string path, Func<GameObject> build)
        {
            prefabs[path] = build;
        }

        /// <summary>
        /// A TextAsset is the file under Resources (copied beside the program). A GameObject is the
        /// registered prefab, else a blank placeholder; an AudioClip is only its name (no art here).
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            string name = Path.GetFileName(path);
            Object asset;
            if (typeof(T) == typeof(TextAsset))
            {
                string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
                asset = new TextAsset { text = File.ReadAllText(Directory.GetFiles(folder, name + ".*")[0]) };
            }
            else if (typeof(T) == typeof(GameObject))
            {
                prefabs.TryGetValue(path, out Func<GameObject> build);
                asset = new GameObject(name, build);
            }
            else
            {
                asset = new AudioClip();
            }
            asset.name = name;
            return (T)asset;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// There are no scene files: loading one destroys every object not kept by DontDestroyOnLoad.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            foreach (GameObject gameObject in GameObject.all.Where(o => !o.keep).ToArray())
            {
                gameObject.DestroyNow();
            }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }

    public class Image : Component
    {
        public float fillAmount = 1;
        public Sprite sprite;
    }

    public class InputField : Component
    {
        public string text = "";
    }
}

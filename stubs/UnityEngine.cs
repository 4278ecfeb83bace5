// Stand-in for the Unity engine (UnityEngine): not Unity itself, only the members that the shop's
// scripts, the example host and the tests call, doing the plainest work that lets the scripts run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Gives false only for a null reference; Unity also gives false for an object that has
        /// been destroyed.
        /// </summary>
        public static implicit operator bool(Object obj) => !ReferenceEquals(obj, null);

        /// <summary>
        /// Clones the object with its children and components. References inside the clone that
        /// point at the original's parts point at the clone's own parts.
        /// </summary>
        public static GameObject Instantiate(GameObject original)
        {
            var clones = new Dictionary<Object, Object>();
            GameObject copy = original.Clone(clones);
            foreach (Component component in clones.Values.OfType<Component>())
            {
                foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (field.GetValue(component) is Object value && clones.TryGetValue(value, out Object clone))
                    {
                        field.SetValue(component, clone);
                    }
                }
            }
            return copy;
        }

        internal virtual Object Copy() => (Object) MemberwiseClone();
    }

    public sealed class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            // Every object here starts with a RectTransform as its first component, which the
            // transform property relies on; Unity gives a plain Transform unless the object is a
            // UI element.
            AddComponent<RectTransform>();
        }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject gameObject => this;

        public Transform transform => (Transform) components[0];

        /// <summary>
        /// Only sets the flag; Unity also calls OnEnable or OnDisable on the object's scripts.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        /// <summary>
        /// Creates the component and attaches it; unlike Unity, it runs no Awake or OnEnable.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Searches inactive children as well; Unity skips inactive objects unless it is asked to
        /// include them.
        /// </summary>
        public T GetComponentInChildren<T>() where T : Component =>
            GetComponent<T>() ?? transform.children.Select(child => child.gameObject.GetComponentInChildren<T>()).FirstOrDefault(found => found != null);

        /// <summary>Calls the named method, public or not, on every MonoBehaviour of the object.</summary>
        public void SendMessage(string methodName)
        {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
            }
        }

        internal GameObject Clone(Dictionary<Object, Object> clones)
        {
            var copy = new GameObject(name) { activeSelf = activeSelf };
            clones[this] = copy;
            copy.components.Clear();
            foreach (Component component in components)
            {
                var componentCopy = (Component) component.Copy();
                componentCopy.gameObject = copy;
                copy.components.Add(componentCopy);
                clones[component] = componentCopy;
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Clone(clones).transform.parent = copy.transform;
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class Transform : Component
    {
        private Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localScale = new Vector3(1f, 1f, 1f);

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                parentTransform?.children.Add(this);
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        internal override Object Copy()
        {
            var copy = (Transform) base.Copy();
            copy.parentTransform = null;
            copy.children = new List<Transform>();
            return copy;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin, anchorMax, offsetMin, offsetMax, sizeDelta;
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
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
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1f);
    }

    public class Sprite : Object
    {
    }

    public class Animator : Behaviour
    {
    }

    public class AudioClip : Object
    {
    }

    /// <summary>There is no sound device: playing a clip is logged.</summary>
    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) => Debug.Log("sound: " + clip.name);
    }

    /// <summary>Integer preferences, kept in a plain file in the working folder.</summary>
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.txt";
        private static readonly Dictionary<string, int> values = Load();

        /// <summary>Reads "key=value" lines; where a key stands twice, as after a hand edit, the later line wins.</summary>
        private static Dictionary<string, int> Load()
        {
            var loaded = new Dictionary<string, int>();
            foreach (string line in File.Exists(FileName) ? File.ReadLines(FileName) : Enumerable.Empty<string>())
            {
                string[] pair = line.Split('=');
                if (pair.Length == 2)
                {
                    loaded[pair[0].Trim()] = int.Parse(pair[1]);
                }
            }
            return loaded;
        }

        public static int GetInt(string key) => GetInt(key, 0);

        public static int GetInt(string key, int defaultValue) => values.TryGetValue(key, out int value) ? value : defaultValue;

        public static void SetInt(string key, int value) => values[key] = value;

        public static void Save() => File.WriteAllLines(FileName, values.Select(pair => pair.Key + "=" + pair.Value));

        public static void DeleteAll() => values.Clear();
    }

    public static class Resources
    {
        /// <summary>A Sprite when Resources/&lt;path&gt;.png ships beside the program, else null.</summary>
        public static T Load<T>(string path) where T : Object, new() =>
            File.Exists(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png")) ? new T { name = Path.GetFileName(path) } : null;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Mathf
    {
        public static int CeilToInt(float f) => (int) Math.Ceiling(f);
    }

    /// <summary>One fixed stand-in screen.</summary>
    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080; Unity reports the size of the real screen or window.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }
}

// Stand-in for Unity's engine (UnityEngine): only the members that src/ and example/ call.
// It draws and plays nothing; Host.cs does what the Unity player does between the calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        /// <summary>
        /// As in Unity, a destroyed object counts as null.
        /// </summary>
        public static implicit operator bool(Object _obj) => !(_obj is null) && !_obj.destroyed;

        /// <summary>
        /// Clones a GameObject with its children and components, at a world position, with no parent.
        /// </summary>
        public static Object Instantiate(Object _original, Vector3 _position, Quaternion _rotation)
        {
            GameObject copy = ((GameObject)_original).Clone();
            copy.transform.position = _position;
            copy.Wake();
            return copy;
        }

        /// <summary>
        /// The object goes at once, while Unity destroys at the end of the frame, and only a
        /// GameObject can be passed here.
        /// </summary>
        public static void Destroy(Object _obj)
        {
            GameObject gameObject = (GameObject)_obj;
            gameObject.transform.SetParent(null);
            gameObject.Remove();
        }
    }

    public class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();

        public GameObject(string _name)
        {
            name = _name;
            transform = new Transform { gameObject = this };
            _components.Add(transform);
            Host.objects.Add(this);
        }

        public string tag { get; set; } = "Untagged";

        public Transform transform { get; }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal IEnumerable<Component> components => _components;

        public void SetActive(bool _value)
        {
            activeSelf = _value;
            Wake();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            _components.Add(component);
            Wake();
            return component;
        }

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        public bool CompareTag(string _tag) => tag == _tag;

        public static GameObject Find(string _name) => Host.objects.FirstOrDefault(o => o.name == _name && o.activeInHierarchy);

        public static GameObject FindWithTag(string _tag) => Host.objects.FirstOrDefault(o => o.tag == _tag && o.activeInHierarchy);

        /// <summary>
        /// Sends Awake, once, to each behaviour of this object and its children that is now active.
        /// </summary>
        internal void Wake()
        {
            if (!activeInHierarchy)
            {
                return;
            }

            // Only Awake is sent here; unlike Unity, no OnEnable, OnDisable or Start reaches a
            // behaviour.
            foreach (Component component in _components.ToArray())
            {
                if (component is MonoBehaviour && !component.awake)
                {
                    component.awake = true;
                    Host.Send(component, "Awake");
                }
            }

            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.Wake();
            }
        }

        internal GameObject Clone()
        {
            GameObject copy = new GameObject(name) { tag = tag, activeSelf = activeSelf };
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;

            foreach (Component component in _components.Where(c => !(c is Transform)))
            {
                // A shallow copy: unlike Unity, which remaps the clone's references to its own
                // objects, fields still point at the original's children and components.
                Component part = component.Copy();
                part.gameObject = copy;
                copy._components.Add(part);
            }

            foreach (Transform child in transform.children)
            {
                Transform part = child.gameObject.Clone().transform;
                part.SetParent(copy.transform);
                part.localPosition = child.localPosition;
            }

            return copy;
        }

        internal void Remove()
        {
            destroyed = true;
            Host.objects.Remove(this);

            foreach (Transform child in transform.children)
            {
                child.gameObject.Remove();
            }
        }
    }

    public class Component : Object
    {
        internal bool awake;

        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public bool CompareTag(string _tag) => gameObject.CompareTag(_tag);

        internal Component Copy()
        {
            Component copy = (Component)MemberwiseClone();
            copy.awake = false;
            return copy;
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Runs the routine up to its first yield at once; Host resumes it when its wait is over.
        /// </summary>
        public void StartCoroutine(IEnumerator _routine) => Host.Resume(this, _routine);

        public void StopAllCoroutines() => Host.Stop(this);
    }

    public class Transform : Component
    {
        private Transform _parent;

        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);

        /// <summary>
        /// Only the parent's position is added, while Unity also applies the parents' rotation and
        /// scale.
        /// </summary>
        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + localPosition; }
            set { localPosition = _parent == null ? value : value - _parent.position; }
        }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value); }
        }

        public int childCount => children.Count;

        /// <summary>
        /// Keeps the world position, as Unity does by default.
        /// </summary>
        public void SetParent(Transform _newParent)
        {
            Vector3 world = position;
            _parent?.children.Remove(this);
            _parent = _newParent;
            _parent?.children.Add(this);
            position = world;
        }

        public Transform GetChild(int _index) => children[_index];

        public void Translate(float _x, float _y, float _z) => position += new Vector3(_x, _y, _z);
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float _x, float _y)
        {
            x = _x;
            y = _y;
        }

        public static Vector2 up => new Vector2(0f, 1f);

        public float magnitude => (float)Math.Sqrt(x * x + y * y);

        public static Vector2 operator +(Vector2 _a, Vector2 _b) => new Vector2(_a.x + _b.x, _a.y + _b.y);

        public static Vector2 operator -(Vector2 _a, Vector2 _b) => new Vector2(_a.x - _b.x, _a.y - _b.y);

        public static Vector2 operator -(Vector2 _a) => new Vector2(-_a.x, -_a.y);

        public static Vector2 operator *(Vector2 _a, float _d) => new Vector2(_a.x * _d, _a.y * _d);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float _x, float _y, float _z)
        {
            x = _x;
            y = _y;
            z = _z;
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);

        public static Vector3 operator +(Vector3 _a, Vector3 _b) => new Vector3(_a.x + _b.x, _a.y + _b.y, _a.z + _b.z);

        public static Vector3 operator -(Vector3 _a, Vector3 _b) => new Vector3(_a.x - _b.x, _a.y - _b.y, _a.z - _b.z);

        public static implicit operator Vector2(Vector3 _v) => new Vector2(_v.x, _v.y);
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type _type)
        {
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float _seconds)
        {
            seconds = _seconds;
        }
    }

    public static class Time
    {
        public static float timeScale { get; set; } = 1f;

        public static float deltaTime { get; internal set; }

        /// <summary>
        /// The frames' scaled time, smoothed; in FixedUpdate too. Every frame here lasts 1/60 s, so
        /// smoothing leaves it as it is.
        /// </summary>
        public static float smoothDeltaTime { get; internal set; }
    }

    public static class Mathf
    {
        public static int Abs(int _value) => Math.Abs(_value);
    }

    public static class Random
    {
        private static readonly System.Random _random = new System.Random();

        /// <summary>
        /// The max is excluded.
        /// </summary>
        public static int Range(int _min, int _max) => _random.Next(_min, _max);
    }

    public static class Debug
    {
        public static void Log(object _message) => Console.WriteLine(_message);

        public static void LogException(Exception _exception, Object _context) => Console.Error.WriteLine(_exception);
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; }

        /// <summary>
        /// Sent by Quit; the host ends the program on it.
        /// </summary>
        public static event Action quitting;

        /// <summary>
        /// Unity ends the player after raising quitting; here only the event is raised.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    /// <summary>
    /// Keeps its values in a small file of key=value lines, so they outlive the program.
    /// </summary>
    public static class PlayerPrefs
    {
        public static string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");

        private static Dictionary<string, string> Read() => File.Exists(path)
            ? File.ReadAllLines(path).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        public static int GetInt(string _key, int _default) => Read().TryGetValue(_key, out string value) ? int.Parse(value) : _default;

        public static void SetInt(string _key, int _value)
        {
            Dictionary<string, string> values = Read();
            values[_key] = _value.ToString();
            File.WriteAllLines(path, values.Select(p => p.Key + "=" + p.Value));
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public enum KeyCode
    {
        UpArrow = 273,
        DownArrow = 274
    }

    public struct Touch
    {
        public int fingerId { get; set; }

        public Vector2 position { get; set; }

        public TouchPhase phase { get; set; }
    }

    /// <summary>
    /// Fed by the host before each frame and cleared after it.
    /// </summary>
    public static class Input
    {
        public static Touch[] touches { get; set; } = new Touch[0];

        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static int touchCount => touches.Length;

        public static bool GetKeyDown(KeyCode _key) => keysDown.Contains(_key);
    }

    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }

        /// <summary>
        /// Fixed at 16:9 here; Unity derives it from the screen.
        /// </summary>
        public float aspect { get; set; } = 16f / 9f;

        public float orthographicSize { get; set; } = 5f;
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Nothing is heard, and isPlaying stays true, unlike Unity, where it turns false when the
        /// clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    /// <summary>
    /// Alive until its duration has run, counted in scaled time from its first check.
    /// </summary>
    public class ParticleSystem : Component
    {
        private double? _start;

        public float duration { get; set; } = 1f;

        public bool IsAlive()
        {
            _start = _start ?? Host.time;
            return Host.time - _start < duration;
        }
    }
}

// Stand-in for the Unity engine (namespace UnityEngine): only the members that the game's scripts, its prefabs and
// its start call. It keeps a scene of GameObjects, wakes, starts and updates their scripts frame by frame
// (Application.Frame), runs their coroutines, and clones, messages and destroys objects where the scripts rely on it.
// Nothing is drawn and no sound is heard.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        // as in Unity, a destroyed object compares equal to null
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : (object)a == (object)b;
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return base.Equals(other); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject clone = (GameObject)Instantiate(original);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            return clone;
        }

        // clones the whole hierarchy; a public field that points into it points at the clone's counterpart
        public static Object Instantiate(Object original)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = ((GameObject)original).Clone(null, map);
            clone.name = original.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component))
                foreach (FieldInfo field in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    object value = field.GetValue(pair.Key);
                    field.SetValue(pair.Value, value != null && map.TryGetValue(value, out object mapped) ? mapped : value);
                }
            clone.Wake();
            return clone;
        }

        // takes effect at the end of the frame, or t seconds later
        public static void Destroy(Object obj, float t = 0)
        {
            if (obj != null) Application.doomed.Add((obj, Application.time + t));
        }

        /// <summary>
        /// No OnDisable or OnDestroy is called on the scripts removed here, unlike Unity, which
        /// calls both.
        /// </summary>
        internal void Kill()
        {
            if (destroyed) return;
            destroyed = true;
            if (this is Component c) c.gameObject.components.Remove(c);
            if (!(this is GameObject g)) return;
            Application.scene.Remove(g);
            g.transform.parent?.children.Remove(g.transform);
            foreach (Transform child in g.transform.children.ToArray()) child.gameObject.Kill();
            foreach (Component c2 in g.components.ToArray()) c2.destroyed = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool asset;
        public string tag = "Untagged";
        public Transform transform { get; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Application.scene.Add(this);
        }

        /// <summary>
        /// Only the flag changes and newly active scripts are woken; OnEnable and OnDisable are
        /// never called, unlike Unity.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            Wake();
        }

        public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }
        public T[] GetComponents<T>() where T : Component { return components.OfType<T>().ToArray(); }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            components.Add(c);
            if (activeInHierarchy && !asset && c is MonoBehaviour b) b.Wake();
            return c;
        }

        // calls the method on every component, private ones too; a method without parameters is called without the value
        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy) return;
            // A message that no component answers is dropped silently here; Unity's default
            // SendMessage logs an error when there is no receiver.
            foreach (Component c in components.ToArray()) Application.Call(c, methodName, value);
        }

        public static GameObject Find(string name) { return Application.scene.Find(g => g.activeInHierarchy && g.name == name); }
        public static GameObject FindGameObjectWithTag(string tag) { return Application.scene.Find(g => g.activeInHierarchy && g.tag == tag); }

        internal GameObject Clone(Transform parent, Dictionary<object, object> map)
        {
            var c = new GameObject(name) { tag = tag, activeSelf = activeSelf };
            map[this] = c;
            map[transform] = c.transform;
            c.transform.Attach(parent);
            c.transform.localPosition = transform.localPosition;
            c.transform.localScale = transform.localScale;
            c.transform.rotation = transform.rotation;
            foreach (Component comp in components.Where(x => !(x is Transform)))
            {
                var copy = (Component)Activator.CreateInstance(comp.GetType());
                copy.gameObject = c;
                c.components.Add(copy);
                map[comp] = copy;
            }
            foreach (Transform child in transform.children) child.gameObject.Clone(c.transform, map);
            return c;
        }

        // Awake, for the scripts of a scene object that is now active in the hierarchy and were not woken yet
        internal void Wake()
        {
            if (asset || destroyed || !activeInHierarchy) return;
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray()) b.Wake();
            foreach (Transform child in transform.children.ToArray()) child.gameObject.Wake();
        }

        internal IEnumerable<GameObject> Tree() { return new[] { this }.Concat(transform.children.SelectMany(t => t.gameObject.Tree())); }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
    }

    public class Transform : Component
    {
        Transform up;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion rotation { get; set; }
        public int childCount => children.Count;
        public Transform GetChild(int index) { return children[index]; }

        public Vector3 position
        {
            // World position is the parent's position plus the local one, ignoring the parents'
            // rotation and scale, which Unity applies.
            get => up == null ? localPosition : up.position + localPosition;
            set => localPosition = up == null ? value : value - up.position;
        }

        // keeps the world position, and wakes what is now active
        public Transform parent
        {
            get => up;
            set
            {
                Vector3 p = position;
                up?.children.Remove(this);
                Attach(value);
                position = p;
                gameObject.Wake();
            }
        }

        internal void Attach(Transform parent)
        {
            up = parent;
            parent?.children.Add(this);
        }

        public Transform FindChild(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
                if ((t = t.children.Find(c => c.name == part)) == null) return null;
            return t;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        internal bool started;
    }

    public class MonoBehaviour : Behaviour
    {
        bool awake;

        internal void Wake()
        {
            if (awake) return;
            awake = true;
            Application.Call(this, "Awake");
        }

        // runs to the first yield at once, then on after a WaitForSeconds or at the next frame
        public void StartCoroutine(IEnumerator routine) { Application.Resume((this, routine, 0)); }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        void Update() { if (!loop) isPlaying = false; } // the clips are blank: a sound that doesn't loop is over at once
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static readonly Vector3 zero = new Vector3(0, 0, 0), one = new Vector3(1, 1, 1),
            up = new Vector3(0, 1, 0), left = new Vector3(-1, 0, 0), right = new Vector3(1, 0, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }
    }

    public struct Quaternion
    {
        public Vector3 eulerAngles;
        public static readonly Quaternion identity = new Quaternion();
        public static Quaternion Euler(Vector3 euler) { return new Quaternion { eulerAngles = euler }; }
    }

    public static class Mathf
    {
        public static int RoundToInt(float f) { return (int)Math.Round(f); } // halves to even, as Unity's
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) { return random.Next(min, max); }
    }

    // kept in memory for the run
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public static int GetInt(string key, int defaultValue = 0) { return ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { ints[key] = value; }
        public static void Save() { }
        public static void DeleteAll() { ints.Clear(); }
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        static HashSet<KeyCode> released = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        // stand-in: the start lets go of a key; the game sees it in the next frame
        public static void Release(KeyCode key) { released.Add(key); }
        internal static void NextFrame() { up = released; released = new HashSet<KeyCode>(); }
    }

    // prefabs are assets outside the scene: never updated, found or removed by LoadLevel
    public static class Resources
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        public static Object Load(string path) { return prefabs.GetValueOrDefault(path); }

        // stand-in: registers a prefab built with its root inactive, so that none of its scripts wake
        public static void Add(string path, GameObject prefab)
        {
            foreach (GameObject g in prefab.Tree())
            {
                g.asset = true;
                Application.scene.Remove(g);
            }
            prefab.activeSelf = true;
            prefabs[path] = prefab;
        }
    }

    public static class Time
    {
        /// <summary>
        /// A fixed step here; in Unity, deltaTime is the measured length of the last frame.
        /// </summary>
        public const float deltaTime = 0.02f;
    }

    public static class Application
    {
        // stand-in: what the start registered for each scene number, and whether the game quit
        public static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        public static bool quit;
        internal static double time;
        internal static List<GameObject> scene = new List<GameObject>();
        internal static List<(Object obj, double at)> doomed = new List<(Object, double)>();
        static List<(MonoBehaviour owner, IEnumerator routine, double at)> routines = new List<(MonoBehaviour, IEnumerator, double)>();

        public static void Quit() { quit = true; }

        public static void LoadLevel(int index)
        {
            foreach (GameObject g in scene.ToArray()) g.Kill();
            routines.Clear();
            doomed.Clear();
            scenes[index]();
        }

        // stand-in: one frame of 0.02 s: Start and Update, then the coroutines due, then the destroys due
        public static void Frame()
        {
            time += Time.deltaTime;
            Input.NextFrame();
            foreach (GameObject g in scene.ToArray())
                foreach (Behaviour b in g.components.OfType<Behaviour>().ToArray())
                {
                    if (b.destroyed || !b.enabled || !g.activeInHierarchy) continue;
                    if (!b.started) Call(b, "Start");
                    b.started = true;
                    Call(b, "Update");
                }
            foreach (var r in routines.ToArray())
                if (r.owner.destroyed || r.at <= time)
                {
                    routines.Remove(r);
                    if (!r.owner.destroyed) Resume(r);
                }
            foreach (var d in doomed.ToArray())
                if (d.at <= time + 1e-6)
                {
                    doomed.Remove(d);
                    d.obj.Kill();
                }
        }

        // stand-in: whether a coroutine or a Once tween is still running
        public static bool Busy => routines.Count > 0
            || scene.Any(g => g.activeInHierarchy && g.components.OfType<UITweener>().Any(t => t.enabled && t.style == UITweener.Style.Once));

        internal static void Resume((MonoBehaviour owner, IEnumerator routine, double at) r)
        {
            if (!r.routine.MoveNext()) return;
            r.at = time + (r.routine.Current is WaitForSeconds w ? w.seconds - 1e-6 : Time.deltaTime / 2);
            routines.Add(r);
        }

        internal static void Call(object target, string methodName, object value = null)
        {
            MethodInfo m = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            m?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { value }, null);
        }
    }
}

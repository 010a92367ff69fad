// Stand-in for the Unity engine's object model and frame loop (namespace UnityEngine), written for
// this game's scripts: only the members they call. Unity itself can't be had here; Engine is the
// host's side (what the Unity player does) and is driven by the example and the tests.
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
        public string name { get; set; }

        // As in Unity, a destroyed object compares equal to null.
        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        /// <summary>
        /// Equals is plain reference equality here, while Unity's Equals, like its ==, treats a
        /// destroyed object as equal to null.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        static GameObject SourceOf(Object original) => original as GameObject ?? ((Component)original).gameObject;

        public static T Instantiate<T>(T original) where T : Object =>
            Instantiate(original, SourceOf(original).transform.position, Quaternion.identity);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = SourceOf(original);
            GameObject copy = source.Clone(position);
            if (original is GameObject) return copy as T;
            return copy.components[source.components.IndexOf((Component)(Object)original)] as T;
        }

        /// <summary>
        /// Objects are marked destroyed at once here, while Unity delays the actual destruction
        /// until after the current Update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            GameObject go = obj as GameObject;
            if (go == null) { obj.destroyed = true; return; }
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            Engine.objects.Remove(go);
        }

        // There is one scene and it is never unloaded, so every object already lives on.
        public static void DontDestroyOnLoad(Object target) { }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        readonly bool inScene;
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name) : this(name, true) { }

        GameObject(string name, bool inScene)
        {
            this.name = name;
            this.inScene = inScene;
            Attach(new Transform());
            if (inScene) Engine.objects.Add(this);
        }

        /// <summary>An asset, such as a prefab: it is only cloned by Instantiate, never run.</summary>
        public static GameObject Prefab(string name) => new GameObject(name, false);

        public Transform transform => (Transform)components[0];
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only the flag changes here. Unity also calls OnDisable or OnEnable, and Awake on a first
        /// activation, which this stub never does.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component
        {
            T c = (T)Activator.CreateInstance(typeof(T), true);
            Attach(c);
            if (inScene) Engine.Awake(c);
            return c;
        }

        void Attach(Component c)
        {
            c.gameObject = this;
            // A RectTransform takes the place of the Transform, as in Unity.
            if (c is Transform t && components.Count > 0)
            {
                t.position = transform.position;
                t.parent = transform.parent;
                components[0] = t;
            }
            else components.Add(c);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T found && !c.destroyed) return found;
            return default(T);
        }

        /// <summary>
        /// Inactive objects are found too in this stub, unlike Unity, whose GameObject.Find returns
        /// only active ones.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name);

        /// <summary>
        /// A message that no behaviour answers is dropped silently here, while Unity by default
        /// logs an error when there is no receiver.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
                Engine.Call(b, methodName, value);
        }

        /// <summary>Each component of the clone is a fresh instance with the original's public
        /// fields of value, string or engine-object type; references inside the original are
        /// pointed at the clone's own parts.</summary>
        internal GameObject Clone(Vector3 position)
        {
            GameObject copy = new GameObject(name + "(Clone)", true) { activeSelf = activeSelf };
            copy.components.Clear();
            var map = new Dictionary<Object, Object> { { this, copy } };
            foreach (Component c in components)
            {
                Component fresh = (Component)Activator.CreateInstance(c.GetType(), true);
                fresh.gameObject = copy;
                copy.components.Add(fresh);
                map[c] = fresh;
            }
            foreach (Component c in components)
            {
                // Only public fields are copied, unlike Unity, which also copies private fields
                // marked SerializeField.
                foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    object value = f.GetValue(c);
                    if (value is Object o && map.TryGetValue(o, out Object mine)) value = mine;
                    else if (!f.FieldType.IsValueType && f.FieldType != typeof(string) && !(value is Object)) continue;
                    f.SetValue(map[c], value);
                }
            }
            copy.transform.position = position;
            foreach (Component c in copy.components) Engine.Awake(c);
            return copy;
        }
    }

    public class Component : Object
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
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 eulerAngles;
        public Transform parent { get; set; }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float aspect = 16f / 9f;
        /// <summary>
        /// Any camera counts here, unlike Unity, which returns the first enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => Engine.objects.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    /// <summary>Draws nothing here: a renderer is not rebuilt.</summary>
    public class TrailRenderer : Renderer
    {
        Material own;
        public Material material => own ?? (own = new Material());
        public void Clear() { }
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public sealed class WaitForEndOfFrame { }

    /// <summary>The host's side: one frame at a time, pause, quit, and a fresh start in the same
    /// process (what a new launch of the app would be).</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        public static readonly List<Exception> errors = new List<Exception>();
        static int frameCount;

        class Routine { public MonoBehaviour owner; public IEnumerator steps; public int frame; public bool endOfFrame; }

        public static IEnumerable<T> FindAll<T>() => objects.ToList().SelectMany(o => o.components.OfType<T>());

        internal static void Awake(Component c)
        {
            if (!(c is MonoBehaviour b)) return;
            behaviours.Add(b);
            Call(b, "Awake");
        }

        static bool Runs(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

        public static void Frame()
        {
            // Start, once before the first Update, also for behaviours added during this loop.
            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (b.started || !Runs(b)) continue;
                b.started = true;
                if (Call(b, "Start") is IEnumerator steps) Step(new Routine { owner = b, steps = steps });
            }
            foreach (MonoBehaviour b in behaviours.ToList())
                if (b.started && Runs(b)) Call(b, "Update");
            Resume(r => !r.endOfFrame && r.frame < frameCount);
            Resume(r => r.endOfFrame);
            behaviours.RemoveAll(b => b.destroyed);
            frameCount++;
        }

        static void Resume(Func<Routine, bool> due)
        {
            List<Routine> now = routines.Where(due).ToList();
            routines.RemoveAll(r => now.Contains(r));
            foreach (Routine r in now) Step(r);
        }

        static void Step(Routine r)
        {
            if (r.owner.destroyed) return;
            bool more;
            try { more = r.steps.MoveNext(); }
            catch (Exception e) { Report(e); return; }
            if (!more) return;
            r.frame = frameCount;
            // Every yielded value but WaitForEndOfFrame resumes on the next frame here, while
            // Unity waits longer for values such as WaitForSeconds.
            r.endOfFrame = r.steps.Current is WaitForEndOfFrame;
            routines.Add(r);
        }

        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour b in behaviours.ToList())
                if (Runs(b)) Call(b, "OnApplicationPause", paused);
        }

        public static void Quit()
        {
            foreach (MonoBehaviour b in behaviours.ToList())
                if (Runs(b)) Call(b, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        /// <summary>Ends every object and routine and reads PlayerPrefs from its file again.</summary>
        public static void Reset()
        {
            foreach (GameObject o in objects.ToList()) Object.Destroy(o);
            behaviours.Clear();
            routines.Clear();
            errors.Clear();
            PlayerPrefs.Reload();
        }

        /// <summary>Calls the most derived method of that name, private ones included; an
        /// exception is printed and kept, and the frame goes on, as in Unity.</summary>
        internal static object Call(MonoBehaviour b, string name, params object[] args)
        {
            Type type = b.GetType();
            string key = type.FullName + "." + name;
            if (!methods.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
                methods[key] = m;
            }
            if (m == null) return null;
            try { return m.Invoke(b, args); }
            catch (TargetInvocationException e) { Report(e.InnerException); return null; }
        }

        static void Report(Exception e)
        {
            errors.Add(e);
            Console.WriteLine(e);
        }
    }
}

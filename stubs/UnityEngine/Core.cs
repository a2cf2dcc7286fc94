// Stand-in for the Unity engine, not Unity's code: objects, components and the frame loop that
// the host (the example) drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // As in the engine, a destroyed object compares equal to null.
        static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Unlike Unity, which destroys at the end of the frame, the object compares equal to null
        /// at once; child objects are not destroyed.
        /// </summary>
        public static void Destroy(Object o)
        {
            o.destroyed = true;
            if (o is GameObject g) g.components.ForEach(c => c.destroyed = true);
        }

        // Copies a GameObject and its components into the scene at the given place.
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var source = (GameObject)original;
            var copy = new GameObject(source.name + "(Clone)");
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (var c in source.components)
            {
                var k = (Component)c.MemberwiseClone();
                k.gameObject = copy;
                copy.components.Add(k);
            }
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Host.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool live => !destroyed && activeInHierarchy;
        public void SetActive(bool value) => activeSelf = value;
        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }
        public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
        /// <summary>
        /// Transform is not kept in components, so GetComponent&lt;Transform&gt;() gives null here,
        /// unlike Unity.
        /// </summary>
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public static GameObject Find(string name) => Host.objects.FirstOrDefault(g => g.name == name && g.live);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        /// <summary>
        /// A world position that does not follow the parent, unlike Unity.
        /// </summary>
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        public Transform parent;
        public void Translate(Vector3 v) => position = position + v;
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        readonly List<(float at, string method)> invokes = new List<(float, string)>();
        readonly List<IEnumerator> routines = new List<IEnumerator>();

        public void Invoke(string methodName, float time) => invokes.Add((Time.time + time, methodName));
        // Runs to the first yield now, then one step a frame.
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext()) routines.Add(routine);
        }

        internal void Send(string message) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);

        internal void RunDue()
        {
            foreach (var i in invokes.Where(i => i.at <= Time.time).ToList())
            {
                invokes.Remove(i);
                Send(i.method);
            }
            routines.RemoveAll(r => !r.MoveNext());
        }
    }

    // The host's side: the scene, the frame loop and scene loads.
    public static class Host
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        // Builds a scene by name; true: adds the level layout to the scene as it is.
        public static Action<string, bool> sceneBuilder;
        public static string scene;
        public static int loadsDone;
        static readonly List<(string name, bool additive)> loads = new List<(string, bool)>();

        internal static void Load(string name, bool additive) => loads.Add((name, additive));

        // An asset: kept out of the scene.
        public static GameObject Prefab(string name)
        {
            var g = new GameObject(name);
            objects.Remove(g);
            return g;
        }

        static IEnumerable<MonoBehaviour> Scripts() =>
            objects.ToList().Where(g => g.live).SelectMany(g => g.components.OfType<MonoBehaviour>().ToList()).Where(m => !m.destroyed);

        public static void Frame()
        {
            Time.deltaTime = Time.frameStep * Time.timeScale;
            Time.time += Time.deltaTime;
            foreach (var m in Scripts().Where(m => !m.awoken)) { m.awoken = true; m.Send("Awake"); }
            // Start runs for disabled scripts too, unlike Unity.
            foreach (var m in Scripts().Where(m => !m.started)) { m.started = true; m.Send("Start"); }
            foreach (var m in Scripts().Where(m => m.enabled)) m.Send("Update");
            var camera = Camera.main;
            if (camera != null)
            {
                var p = camera.ScreenToWorldPoint(Input.mousePosition);
                var hits = objects.Where(g => g.live && g.GetComponent<BoxCollider2D>() is BoxCollider2D box && box.enabled
                    && Math.Abs(p.x - g.transform.position.x) <= box.size.x / 2 && Math.Abs(p.y - g.transform.position.y) <= box.size.y / 2);
                foreach (var m in hits.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>().ToList())) m.Send("OnMouseOver");
            }
            foreach (var m in Scripts()) m.RunDue();
            foreach (var body in objects.Where(g => g.live).Select(g => g.GetComponent<Rigidbody2D>()).Where(b => b != null))
            {
                body.velocity = body.velocity + Physics2D.gravity * Time.deltaTime;
                body.transform.Translate(body.velocity.x * Time.deltaTime, body.velocity.y * Time.deltaTime, 0f);
            }
            Input.Clear();
            objects.RemoveAll(g => g.destroyed);
            var todo = loads.ToList();
            loads.Clear();
            foreach (var (name, additive) in todo)
            {
                if (!additive)
                {
                    objects.ForEach(Object.Destroy);
                    objects.Clear();
                    scene = name;
                }
                sceneBuilder(name, additive);
                loadsDone++;
            }
        }

        // A fresh engine: no scene, time at zero, default gravity.
        public static void Reset()
        {
            objects.ForEach(Object.Destroy);
            objects.Clear();
            loads.Clear();
            scene = null;
            Time.time = 0f;
            Time.timeScale = 1f;
            Physics2D.gravity = new Vector2(0f, -9.81f);
            Application.quitRequested = false;
            Input.Clear();
        }
    }
}

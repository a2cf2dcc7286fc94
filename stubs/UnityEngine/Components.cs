// Stand-in for the Unity engine, not Unity's code: camera, 2D physics without collisions,
// rendering, audio and animation placeholders that keep what is set on them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        /// <summary>
        /// Unlike Unity, which returns the enabled camera tagged MainCamera, this returns the
        /// Camera of the first live object, whatever its tag.
        /// </summary>
        public static Camera main => Host.objects.Where(g => g.live).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        // Orthographic: a screen pixel (origin bottom left) around the camera's position.
        float unit => 2f * orthographicSize / Screen.height;
        public Vector3 ScreenToWorldPoint(Vector3 p) => new Vector3(transform.position.x + (p.x - Screen.width / 2f) * unit,
            transform.position.y + (p.y - Screen.height / 2f) * unit, transform.position.z + p.z);
        public Vector3 WorldToScreenPoint(Vector3 p) => new Vector3((p.x - transform.position.x) / unit + Screen.width / 2f,
            (p.y - transform.position.y) / unit + Screen.height / 2f, p.z - transform.position.z);
    }

    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1f;
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
            velocity = velocity + force * ((mode == ForceMode2D.Force ? Time.fixedDeltaTime : 1f) / mass);
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);
        /// <summary>
        /// Unlike Unity, which tests collider shapes, this keeps colliders whose object position
        /// lies within the radius and ignores their size.
        /// </summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) =>
            Host.objects.Where(g => g.live).SelectMany(g => g.components.OfType<Collider2D>())
                .Where(c => c.enabled && new Vector2(c.transform.position.x - point.x, c.transform.position.y - point.y).magnitude <= radius).ToArray();
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class Material : Object { }
    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Unlike Unity, isPlaying never turns false again, since no clip ever ends.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var value) && value;
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current = new EventSystem();
        // What the host says of this frame's click: on a UI element or not.
        public bool IsPointerOverGameObject() => Input.overUI;
    }
}

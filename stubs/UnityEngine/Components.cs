// Stands in for the Unity engine: the camera, 2D colliders and ray casts, particles, and the parts
// that a screen or a speaker would show (renderers, textures, meshes, animators, audio, UI texts
// and images), kept as plain state so that the start can print them. No rendering, no sound.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

        // Orthographic: the screen's height spans twice orthographicSize, around the camera's position.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float scale = 2 * orthographicSize / Screen.height;
            var centre = transform.position;
            return new Vector3(centre.x + (position.x - Screen.width / 2f) * scale,
                               centre.y + (position.y - Screen.height / 2f) * scale, position.z);
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        private Material ownMaterial;

        // Each renderer gets its own material on first use.
        public Material material { get => ownMaterial ??= new Material(); set => ownMaterial = value; }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            triangles = new int[0];
        }
    }

    public class Material : Object
    {
        public Texture mainTexture;
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public void SetTexture(string name, Texture value) => textures[name] = value;
        public Texture GetTexture(string name) => textures.GetValueOrDefault(name);
    }

    public class Texture : Object { }

    // A blank placeholder stands for missing art: new Texture2D(1, 1).
    public class Texture2D : Texture
    {
        readonly int width;
        readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;
        public Color GetPixel(int x, int y) => pixels[y * width + x];
        public void Apply() { }
    }

    public class Animator : Behaviour
    {
        public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && (bool)v;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) ? (float)v : 0;
    }

    // A named blank placeholder for missing music.
    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying;

        public void Play() => isPlaying = clip != null;
    }

    // Its particles travel along the object's forward axis; the active object whose collider holds
    // the point where that line meets z = 0 gets OnParticleCollision with the effect's object.
    public class ParticleSystem : Component
    {
        public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
            var from = transform.position;
            var forward = transform.forward;
            if (forward.z == 0) return;
            var point = from + forward * (-from.z / forward.z);
            foreach (var box in Physics2D.At(point).ToList()) Engine.SendAll(box.gameObject, "OnParticleCollision", gameObject);
        }

        public void Stop() => isPlaying = false;
    }

    public class Collider2D : Behaviour { }

    // A box of size 1, scaled by transform.localScale, around transform.position.
    public class BoxCollider2D : Collider2D { }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        static IEnumerable<BoxCollider2D> Boxes() => Engine.Active().SelectMany(o => o.components).OfType<BoxCollider2D>();

        // The distances along the ray (direction normalized) at which it enters and leaves the box.
        static (float enter, float exit) Cross(BoxCollider2D box, Vector2 origin, Vector2 direction)
        {
            Vector2 centre = box.transform.position, half = (Vector2)box.transform.localScale / 2;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            Slab(origin.x, direction.x, centre.x, half.x, ref enter, ref exit);
            Slab(origin.y, direction.y, centre.y, half.y, ref enter, ref exit);
            return (enter, exit);
        }

        static void Slab(float origin, float direction, float centre, float half, ref float enter, ref float exit)
        {
            if (direction == 0)
            {
                if (Math.Abs(origin - centre) > half) enter = float.PositiveInfinity;
                return;
            }
            float a = (centre - half - origin) / direction, b = (centre + half - origin) / direction;
            enter = Math.Max(enter, Math.Min(a, b));
            exit = Math.Min(exit, Math.Max(a, b));
        }

        // The boxes that hold the point.
        internal static IEnumerable<BoxCollider2D> At(Vector2 point) => Boxes().Where(b => Cross(b, point, Vector2.zero).enter < 0);

        // The closest box along the ray; a box that holds the origin is hit at distance 0.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            var hit = new RaycastHit2D();
            float closest = float.PositiveInfinity;
            foreach (var box in Boxes())
            {
                var (enter, exit) = Cross(box, origin, direction.normalized);
                if (exit >= 0 && enter <= exit && Math.Max(enter, 0) < closest)
                {
                    hit.collider = box;
                    closest = Math.Max(enter, 0);
                }
            }
            return hit;
        }

        // Every box that the segment crosses; one that it only touches at a corner or an end is not.
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance) =>
            Boxes().Select(box => (box, span: Cross(box, origin, direction.normalized)))
                   .Where(h => Math.Min(h.span.exit, distance) - Math.Max(h.span.enter, 0) > 1e-3f)
                   .Select(h => new RaycastHit2D { collider = h.box })
                   .ToArray();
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
        public float fillAmount = 1;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The scene is built at the end of the frame, by the builder that the start registered.
        public static void LoadScene(string sceneName) => Engine.loading = sceneName;
    }
}

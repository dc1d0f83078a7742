// Stand-in for the Unity engine's components the game uses: Camera (perspective math),
// renderers and materials, colliders (hit by the host's pointer), audio (an AudioSource prints
// what it plays), particles, textures and sprites. State only where the engine would draw.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        const float FieldOfView = 60;
        public float farClipPlane = 1000;

        public static Camera main
        {
            get
            {
                return Engine.sceneObjects.Where(g => !g.destroyed && g.activeInHierarchy && g.tag == "MainCamera")
                    .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
            }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }
        float HalfHeight(float z) { return z * (float)Math.Tan(FieldOfView * Mathf.Deg2Rad / 2); }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = HalfHeight(v.z);
            Vector3 local = new Vector3((v.x - 0.5f) * 2 * h * aspect, (v.y - 0.5f) * 2 * h, v.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = HalfHeight(local.z);
            return new Vector3(0.5f + local.x / (2 * h * aspect), 0.5f + local.y / (2 * h), local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z)); }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
    }

    public class Material : Object
    {
        public Material(string name) { this.name = name; }
    }

    public class Renderer : Behaviour
    {
        public Material material;
    }

    public class MeshRenderer : Renderer { }

    public class ParticleSystemRenderer : Renderer { }

    public class ParticleRenderer : Renderer { }

    public class Collider : Behaviour
    {
        /// <summary>
        /// Any collider other than BoxCollider never reports a hit, unlike Unity, where every
        /// collider type can be raycast.
        /// </summary>
        internal virtual bool Raycast(Vector3 origin, Vector3 direction, out float distance) { distance = 0; return false; }

        /// <summary>The nearest enabled collider on an active object that the ray meets.</summary>
        internal static Collider Hit(Vector3 origin, Vector3 direction)
        {
            Collider best = null;
            float bestDistance = float.MaxValue, d;
            foreach (GameObject go in Engine.sceneObjects.ToList())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Collider c in go.components.OfType<Collider>())
                        if (c.enabled && !c.destroyed && c.Raycast(origin, direction, out d) && d < bestDistance) { best = c; bestDistance = d; }
            return best;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        /// <summary>
        /// The box has no center offset and is always centered on the transform, unlike Unity's
        /// BoxCollider, which has a center field.
        /// </summary>
        internal override bool Raycast(Vector3 origin, Vector3 direction, out float distance)
        {
            Vector3 o = transform.InverseTransformPoint(origin);
            Vector3 dir = transform.InverseTransformPoint(origin + direction) - transform.InverseTransformPoint(origin);
            float tMin = float.MinValue, tMax = float.MaxValue;
            float[] os = { o.x, o.y, o.z }, ds = { dir.x, dir.y, dir.z }, half = { size.x / 2, size.y / 2, size.z / 2 };
            distance = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-9)
                {
                    if (os[i] < -half[i] || os[i] > half[i]) return false;
                    continue;
                }
                float t1 = (-half[i] - os[i]) / ds[i], t2 = (half[i] - os[i]) / ds[i];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
            }
            if (tMax < tMin || tMax < 0) return false;
            distance = tMin * direction.magnitude;
            return true;
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    /// <summary>The stand-in speaker: a sound played is printed on standard output.</summary>
    public class AudioSource : Behaviour
    {
        public float volume = 1;
        /// <summary>
        /// Every clip counts as half a second long whatever it holds, unlike Unity, where a clip
        /// has its own length.
        /// </summary>
        const float ClipLength = 0.5f;
        float playingUntil = -1;
        public bool isPlaying { get { return Time.time < playingUntil; } }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null) return;
            Console.WriteLine("sound: " + clip.name);
            playingUntil = Math.Max(playingUntil, Time.time + ClipLength);
        }
    }

    public class AudioListener : Behaviour { }

    public class ParticleSystem : Component
    {
        public float duration = 1;
        float playingUntil = -1;
        public bool isPlaying { get { return Time.time < playingUntil; } }
        public bool isStopped { get { return !isPlaying; } }
        /// <summary>Host-side: the systems played since the host last read them.</summary>
        public static readonly List<string> Played = new List<string>();
        public void Play() { playingUntil = Time.time + duration; Played.Add(name); }
    }

    public class Texture2D : Object
    {
        public int width, height;
        public byte[] data;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        /// <summary>
        /// The rect and pivot are ignored and the sprite only keeps the texture, unlike Unity,
        /// which uses both.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, name = texture.name }; }
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>A curve through its keys; the host gives ease-in-out keys where the game's assets had curves.</summary>
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        /// <summary>
        /// Between two keys the value is smoothstepped and key tangents play no part, unlike Unity,
        /// which interpolates with each key's tangents.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                {
                    Keyframe a = keys[i - 1], b = keys[i];
                    return Mathf.SmoothStep(a.value, b.value, (time - a.time) / (b.time - a.time));
                }
            return keys[keys.Length - 1].value;
        }
    }

    public struct LayerMask
    {
        public int value;
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public string menuItem; public ContextMenu(string itemName) { menuItem = itemName; } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public Type m_Type; public RequireComponent(Type requiredComponent) { m_Type = requiredComponent; } }
}

// Stand-in for Unity's built-in components and assets (animation, audio, camera, colliders, renderers, textures, physics): plain values that callers set and read; nothing is drawn or simulated.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationState
    {
        public string name { get; set; }
        public float length { get; set; }
    }

    // Clips are named states with a length in seconds; a played clip stops once its length has
    // passed (clip events are scene content and are sent by whoever plays that part).
    public class Animation : Behaviour, IEnumerable
    {
        public readonly List<AnimationState> clips = new List<AnimationState>();
        AnimationState playing;
        float playedFor;

        public string clip { get; set; }
        public bool isPlaying
        {
            get
            {
                if (playing != null && Time.time - playedFor >= playing.length) playing = null;
                return playing != null;
            }
        }
        public string playingClip { get { return isPlaying ? playing.name : null; } }

        public AnimationState this[string name] { get { return clips.FirstOrDefault(c => c.name == name); } }
        public void AddClip(string name, float length) { clips.Add(new AnimationState { name = name, length = length }); }
        public int GetClipCount() { return clips.Count; }
        public IEnumerator GetEnumerator() { return clips.GetEnumerator(); }
        public bool Play() { return Play(clip ?? clips.Select(c => c.name).FirstOrDefault()); }
        public bool Play(string name)
        {
            playing = this[name];
            if (playing == null) return false;
            playedFor = Time.time;
            return true;
        }
        public void Rewind() { playedFor = Time.time; }
        public void Sample() { }
        public void Stop() { playing = null; }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip lastPlayed { get; private set; }
        /// <summary>
        /// The volume is ignored and nothing is heard; the clip is only recorded, unlike Unity,
        /// which plays it at that volume.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volume) { lastPlayed = clip; }
    }

    public enum TransparencySortMode { Default, Orthographic }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public TransparencySortMode transparencySortMode { get; set; }
        public static Camera main
        {
            get
            {
                Camera[] all = allCameras;
                // With no enabled camera tagged MainCamera, this falls back to the first enabled
                // camera, unlike Unity, which returns null.
                return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault();
            }
        }
        public static Camera[] allCameras { get { return FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray(); } }
        /// <summary>
        /// The screen point is ignored: the ray always starts at the camera and points along world
        /// forward, whereas Unity casts it through that point of the view.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 p) { return new Ray(transform.position, Vector3.forward); }
        /// <summary>
        /// This is only the offset from the camera, not Unity's projection into pixel coordinates
        /// and depth.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p) { return p - transform.position; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }
        public override Bounds bounds { get { return new Bounds(transform.position + center, Vector3.Scale(size, transform.lossyScale)); } }
    }

    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; mainTexture = source.mainTexture; color = source.color; }
        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 GetTextureOffset(string property) { return offsets.TryGetValue(property, out Vector2 v) ? v : Vector2.zero; }
        public void SetTextureOffset(string property, Vector2 offset) { offsets[property] = offset; }
    }

    public class Renderer : Component
    {
        Material material_;
        public bool enabled { get; set; } = true;
        /// <summary>
        /// The box is sized by the object's scale, not by the mesh's extents as in Unity.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
        public Material sharedMaterial { get; set; }
        public Material material
        {
            get { return material_ ?? (material_ = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null)); }
            set { material_ = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Mesh : Object
    {
        public void Clear() { }
    }

    // The uGUI mesh parts: a UI object's renderer (nothing is drawn) and one vertex of a UI mesh.
    public class CanvasRenderer : Component { }

    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public static readonly UIVertex simpleVert = new UIVertex { color = new Color32(255, 255, 255, 255) };
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    // A texture's pixels are kept (scratch cards paint into them); a blank texture is 4x4 white.
    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D() : this(4, 4) { }
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = Enumerable.Repeat(Color.white, width * height).ToArray();
        }
        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector4 border { get; set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect };
        }
    }

    public class Font : Object { }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Vector3 velocity { get; set; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Clear() { }
    }

    // No physics scene: a ray hits only the collider that the host or a test puts in its way, if
    // that collider's layer is in the mask.
    public static class Physics
    {
        public static Collider arrangedHit;

        /// <summary>
        /// The ray's origin, direction and distance are ignored, unlike Unity, which tests the ray
        /// against the scene's colliders.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask)
        {
            hit = default(RaycastHit);
            if (arrangedHit == null || (layerMask & (1 << arrangedHit.gameObject.layer)) == 0) return false;
            hit.collider = arrangedHit;
            return true;
        }
    }
}

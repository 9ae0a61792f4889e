// Stand-in for the Unity engine API (UnityEngine): rendering, text, audio, collider and canvas components
// as plain state holders, and the assets they hold (Sprite, Texture, Material, Mesh, Font, AudioClip).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Components are plain fields that tests can read and set: nothing is drawn or played, and
    /// colliders give only bounds.
    /// </summary>
    public class Texture : Object
    {
        public int width;
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture = new Texture2D(1, 1);
        public Rect rect = new Rect(0, 0, 1, 1);
        public Rect textureRect { get { return rect; } }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect }; }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Material() { }
        public Material(Material source) { name = source.name; color = source.color; floats = new Dictionary<string, float>(source.floats); }
        public float GetFloat(string name) { float f; floats.TryGetValue(name, out f); return f; }
        public void SetFloat(string name, float value) { floats[name] = value; }
    }

    public sealed class Mesh : Object
    {
        /// <summary>
        /// A new Mesh here starts as a four-vertex unit quad, while Unity's new Mesh has no
        /// vertices.
        /// </summary>
        Vector3[] verts = { new Vector3(-0.5f, -0.5f), new Vector3(0.5f, -0.5f), new Vector3(-0.5f, 0.5f), new Vector3(0.5f, 0.5f) };
        public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }
        public void RecalculateBounds() { }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh
        {
            // Reading mesh returns the shared mesh itself, creating one if absent; Unity's
            // MeshFilter.mesh gives the renderer its own copy of the shared mesh.
            get { if (sharedMesh == null) sharedMesh = new Mesh(); return sharedMesh; }
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true, castShadows, receiveShadows;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        public Material sharedMaterial;
        [NonSerialized] Material own;
        public Material material
        {
            get
            {
                if (own == null) own = sharedMaterial = sharedMaterial == null ? new Material() : new Material(sharedMaterial);
                return own;
            }
            set { own = sharedMaterial = value; }
        }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextAlignment { Left, Center, Right }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public sealed class Font : Object
    {
        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public sealed class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
        public TextAlignment alignment;
        public TextAnchor anchor;
        public float characterSize = 1, lineSpacing = 1, offsetZ;
        public Font font;
        public int fontSize, tabSize = 4;
        public FontStyle fontStyle;
        public bool richText = true;
    }

    public sealed class AudioClip : Object
    {
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, mute;
        public float volume = 1, time;
        public void Play() { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        public override Bounds bounds { get { return Box(transform, center, size); } }
        internal static Bounds Box(Transform t, Vector3 center, Vector3 size)
        {
            var s = Vector3.Scale(t.lossyScale, size);
            return new Bounds(t.TransformPoint(center), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
        }
    }

    public class Collider2D : Behaviour
    {
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 offset, size = Vector2.one;
        public override Bounds bounds { get { return BoxCollider.Box(transform, offset, new Vector3(size.x, size.y, 0)); } }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public bool interactable = true, blocksRaycasts = true, ignoreParentGroups;
    }
}

// Stand-in for Unity's uGUI graphics (Graphic, Image, Text, Mask, VertexHelper, GraphicRaycaster): components that hold what is set on them; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    // A graphic lives on a RectTransform: adding one turns the object's transform into a RectTransform.
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : MonoBehaviour
    {
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public Color color { get; set; } = Color.white;

        // A fade is a drawing effect: nothing is drawn, so it changes nothing (color keeps its value).
        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) { }

        // Called by Unity's canvas when it rebuilds the mesh; no canvas draws here, so only
        // subclasses (which call base) reach it.
        protected virtual void OnPopulateMesh(Mesh m) { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced }

        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public bool preserveAspect { get; set; }
    }

    public class Text : MaskableGraphic
    {
        string value = "";

        public string text { get { return value; } set { this.value = value ?? ""; } }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; }
        public bool supportRichText { get; set; } = true;
    }

    [RequireComponent(typeof(RectTransform))]
    public class Mask : MonoBehaviour
    {
        public bool showMaskGraphic { get; set; } = true;
    }

    public class GraphicRaycaster : MonoBehaviour { }

    // Collects the vertices a graphic builds; FillMesh leaves the mesh as it is (nothing is drawn).
    public class VertexHelper
    {
        readonly List<UIVertex> vertices = new List<UIVertex>();

        public VertexHelper(Mesh m) { }
        public void AddUIVertexQuad(UIVertex[] verts) { vertices.AddRange(verts); }
        public void FillMesh(Mesh mesh) { }
    }
}

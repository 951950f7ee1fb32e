// Stand-in for Unity's uGUI layout (layout groups, LayoutElement, ContentSizeFitter, LayoutUtility): the components hold their settings; nothing is laid out, and a preferred size is estimated from a Text's content.
using System;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : MonoBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
        public TextAnchor childAlignment { get; set; }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
        public bool childForceExpandHeight { get; set; } = true;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
    }

    // A negative value means "not set", as in Unity.
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : MonoBehaviour
    {
        public float minHeight { get; set; } = -1f;
        public float preferredWidth { get; set; } = -1f;
    }

    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : MonoBehaviour
    {
        public enum FitMode { Unconstrained, PreferredSize }

        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }
    }

    // Preferred sizes without a layout engine. A Text measures its content: each character is
    // half the font size wide and each line is one font size high; the preferred width is the
    // longest line unwrapped, the preferred height counts the lines wrapped at the rect's width
    // (an empty text is one line). An object without a Text prefers its sizeDelta. A set
    // LayoutElement.preferredWidth replaces the measured width, and LayoutElement.minHeight is
    // a floor for the height.
    public static class LayoutUtility
    {
        public static float GetPreferredWidth(RectTransform rect)
        {
            LayoutElement le = rect.GetComponent<LayoutElement>();
            if (le != null && le.preferredWidth >= 0f) return le.preferredWidth;
            Text text = rect.GetComponent<Text>();
            if (text == null) return rect.sizeDelta.x;
            float width = 0f;
            foreach (string line in Lines(text)) width = Math.Max(width, line.Length * CharWidth(text));
            return width;
        }

        public static float GetPreferredHeight(RectTransform rect)
        {
            LayoutElement le = rect.GetComponent<LayoutElement>();
            float min = le != null ? le.minHeight : 0f;
            Text text = rect.GetComponent<Text>();
            if (text == null) return Math.Max(min, rect.sizeDelta.y);
            float wrapWidth = rect.rect.width;
            int lines = 0;
            foreach (string line in Lines(text))
            {
                float width = line.Length * CharWidth(text);
                lines += wrapWidth > 0f && width > wrapWidth ? (int)Math.Ceiling(width / wrapWidth) : 1;
            }
            return Math.Max(min, lines * (float)text.fontSize);
        }

        static float CharWidth(Text text) { return text.fontSize * 0.5f; }
        static string[] Lines(Text text) { return text.text.Split('\n'); }
    }
}

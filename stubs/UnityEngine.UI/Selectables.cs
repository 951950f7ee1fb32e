// Stand-in for Unity's uGUI controls (Button, Toggle, InputField, Scrollbar, ScrollRect): they hold their settings and state; a click is onClick.Invoke().
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        public enum Transition { None, ColorTint, SpriteSwap }

        public Graphic targetGraphic { get; set; }
        public Transition transition { get; set; } = Transition.ColorTint;
        public SpriteState spriteState { get; set; }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        readonly ButtonClickedEvent clicked = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return clicked; } }
    }

    public class Toggle : Selectable
    {
        public bool isOn { get; set; } = true;
        public Graphic graphic { get; set; }
    }

    // Setting text also shows it on textComponent (as asterisks for a password) and hides the
    // placeholder while there is text, as the real field does when it updates its label.
    public class InputField : Selectable
    {
        public enum CharacterValidation { None }
        public enum InputType { Standard, Password }

        string value = "";

        public Text textComponent { get; set; }
        public Graphic placeholder { get; set; }
        public CharacterValidation characterValidation { get; set; }
        public TouchScreenKeyboardType keyboardType { get; set; }
        public InputType inputType { get; set; }
        public string text { get { return value; } set { this.value = value ?? ""; UpdateLabel(); } }

        void UpdateLabel()
        {
            if (textComponent != null) textComponent.text = inputType == InputType.Password ? new string('*', value.Length) : value;
            if (placeholder != null) placeholder.enabled = value.Length == 0;
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Scrollbar : Selectable
    {
        public enum Direction { LeftToRight, BottomToTop }

        public RectTransform handleRect { get; set; }
        public Direction direction { get; set; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content { get; set; }
        public bool horizontal { get; set; } = true;
        public Scrollbar verticalScrollbar { get; set; }
    }
}

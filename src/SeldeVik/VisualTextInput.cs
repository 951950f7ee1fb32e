/*
 * Builds a Unity UI text field, either from a text-input element or from explicit values, and
 * registers it with the popup context alongside the other inputs. Both constructors end in
 * realise. realise builds a transparent holder with a horizontal layout, a sliced panel carrying
 * the InputField, a label Text and a placeholder Text nested under the label. init first merges
 * the element's settings over the defaults (full width, 48 px high, 5 px side margins), because
 * realise reads those fields when it pads the panel and sizes the text.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;
namespace SeldeVik {
    public class VisualTextInput : VisualInput {
        Image holder;
        Text txt;
        InputField inputField;
        /// <summary>
        /// Used for both the typed text and the placeholder; a non-zero fontSize on the element
        /// replaces it.
        /// </summary>
        int textFontSize = 20; 
        string placeholder = string.Empty;
        string value = string.Empty;
        string contentType = string.Empty;
        float margin;
        MarginSpec marginSpec;
        /// <summary>
        /// Margins become the inner padding of the field's panel; left and right start at 5 and top
        /// and bottom at 0 until init replaces them.
        /// </summary>
        public float marginLeft = 5;
        public float marginRight = 5;
        public float  marginTop;
        public float marginBottom;
        /// <summary>
        /// Read from the static popup resources when each instance is created, so
        /// VisualObject.popupResources must be set before any text input is built or this
        /// initializer throws.
        /// </summary>
        Color placeholderColor  = VisualObject.popupResources.m_textFieldPlaceholderColor;
        public VisualTextInput(TextInputElement tie) {
             init(tie);
        }

        /// <summary>
        /// Builds straight from values without an element, so no margin, font size or placeholder
        /// color settings apply and realise runs with the field defaults.
        /// </summary>
        public VisualTextInput(string _name, Dimension _width, Dimension _height, string _id, string _placeholder, string _value, string _contentType) {
            targetWidth = _width;
            targetHeight = _height;
            id = _id;
            placeholder = _placeholder;
            value = _value;
            contentType = _contentType;
            realise();
        }

        /// <summary>
        /// Must finish before realise, because every setting it copies is read while the widgets
        /// are built, and changing the fields afterwards does not touch the built field.
        /// </summary>
        public VisualTextInput init(TextInputElement tie) {
            base.init(tie);
            if(targetWidth == null)
                targetWidth = new Dimension(100, Unit.PCT);
            if(targetHeight == null)
                targetHeight = new Dimension(48, Unit.PX);
             // Zero means unset here, so a font size of 0 can't be requested.
             if(tie.fontSize != 0)
                textFontSize = tie.fontSize;
            if(tie.placeholder != null)
                placeholder = tie.placeholder;
             // Only red, green and blue are taken; the placeholder is always fully opaque.
             if(tie.placeholderColor != null)
                placeholderColor = new Color(tie.placeholderColor.r, tie.placeholderColor.g, tie.placeholderColor.b, 1);
            if(tie.value != null)
                value = tie.value;
            // A margins block takes precedence over a single margin value, and within it the
            // per-side entries are applied after "all", so all "8" with top "2" gives top 2 and
            // the other three sides 8.
            if(tie.margins != null)
            {
                marginSpec = tie.margins;
                if(marginSpec.all != null)
                {
                    // Double.Parse throws on a non-numeric string, which ends init before realise
                    // runs.
                    float margin = (float)(Double.Parse(marginSpec.all));
                    marginTop = margin;
                    marginBottom = margin;
                    marginLeft = margin;
                    marginRight = margin;
                }
                if(marginSpec.top != null)
                    marginTop = (float)(Double.Parse(marginSpec.top));
                if(marginSpec.bottom != null)
                    marginBottom = (float)(Double.Parse(marginSpec.bottom));
                if(marginSpec.left != null)
                    marginLeft = (float)(Double.Parse(marginSpec.left));
                if(marginSpec.right != null)
                    marginRight = (float)(Double.Parse(marginSpec.right));
            }
            else if(tie.margin != null)
            {
                margin = (float)(Double.Parse(tie.margin));
                marginLeft = margin;
                marginRight = margin;
                marginTop = margin;
                marginBottom = margin;
            }
            // Copied even when null; realise then makes a standard field.
            contentType = tie.contentType;
            realise();
            return this;
        }
        
        /// <summary>
        /// Builds the widget tree once per instance in the order holder, panel with InputField,
        /// Label, then Placeholder under the Label, and sets the starting text before registering
        /// the input.
        /// </summary>
        void realise() {
            int fieldHeight = 48;
            int portraitWidth = 500;
            int landscapeWidth = 700;
            int windowWidth = portraitWidth;
            holder = new GameObject(id, typeof(CanvasRenderer)).AddComponent<Image>();
            HorizontalLayoutGroup holderLayout = holder.gameObject.AddComponent<HorizontalLayoutGroup>();
            holder.color = Color.clear;
            // Starting size of 500 by 48 before any parent layout resizes the holder.
            holder.rectTransform.sizeDelta = new Vector2(windowWidth, fieldHeight);

            Image mainPanel = new GameObject(id, typeof(CanvasRenderer)).AddComponent<Image>();
            mainPanel.sprite = popupResources.m_textFieldNormal;
            mainPanel.rectTransform.SetParent(holder.transform);
            inputField = mainPanel.gameObject.AddComponent<InputField>();
            inputField.transform.SetParent(holder.rectTransform);


            mainPanel.type = Image.Type.Sliced;
            // With SpriteSwap, the focused sprite shows while the field is pressed or highlighted;
            // otherwise the panel keeps its normal sliced sprite.
            inputField.spriteState = new SpriteState() {pressedSprite = popupResources.m_textFieldFocused, highlightedSprite =  popupResources.m_textFieldFocused };
            inputField.targetGraphic = mainPanel;
            inputField.transition = Selectable.Transition.SpriteSwap;
            HorizontalLayoutGroup panelLayout = mainPanel.gameObject.AddComponent<HorizontalLayoutGroup>();
            
            // The casts truncate, so a margin of 5.7 pads by 5 pixels.
            panelLayout.padding = new RectOffset((int)this.marginLeft, (int)this.marginRight, (int)this.marginTop, (int)this.marginBottom);

            inputField.textComponent = new GameObject("Label").AddComponent<Text>();
            inputField.textComponent.font = VisualObject.popupResources.m_font;
            inputField.textComponent.fontSize = textFontSize;
            // Alignment is assigned three times here; the last assignment, MiddleLeft, is the one
            // that stays.
            inputField.textComponent.alignment = TextAnchor.MiddleCenter;
            inputField.textComponent.rectTransform.SetParent(mainPanel.transform);
            inputField.textComponent.alignment = TextAnchor.UpperLeft;
             // With rich text off, markup the player types is shown as literal characters.
             inputField.textComponent.supportRichText = false;
            inputField.textComponent.color = VisualObject.popupResources.m_textFieldTextColor;
            inputField.textComponent.alignment = TextAnchor.MiddleLeft;
            HorizontalLayoutGroup labelLayout = inputField.textComponent.gameObject.AddComponent<HorizontalLayoutGroup>();
            Text placeholderText = new GameObject("Placeholder").AddComponent<Text>();
            
            inputField.placeholder = placeholderText;

            placeholderText.text = placeholder;
            placeholderText.font = VisualObject.popupResources.m_font;
            placeholderText.fontSize = textFontSize;
            placeholderText.alignment = TextAnchor.MiddleCenter;
            // The placeholder is a child of the label Text, so the label's horizontal layout group
            // positions it.
            placeholderText.rectTransform.SetParent(inputField.textComponent.transform);
            placeholderText.alignment = TextAnchor.UpperLeft;
            placeholderText.supportRichText = false;
            placeholderText.color = placeholderColor;
            placeholderText.alignment = TextAnchor.MiddleLeft;
            inputField.characterValidation = InputField.CharacterValidation.None;
            
            // Only "password" and "email" change the field; any other non-null content type leaves
            // the input type and keyboard as the InputField set them.
            if(contentType != null) {
                if(contentType == "password") {
                    inputField.inputType = InputField.InputType.Password;
                }
                else if(contentType == "email") {
                    inputField.inputType = InputField.InputType.Standard;
                    inputField.keyboardType = TouchScreenKeyboardType.EmailAddress;
                }
            }
            else {
                inputField.inputType = InputField.InputType.Standard;
            }
            setValue(value);
            ((PopupContext2)SeldeVik.VisualObject.popupContext).addInput(this);

        }
  
        public override RectTransform getTransform() {
            return holder.rectTransform;
        }
        
        /// <summary>
        /// Returns the live InputField text, including edits the player made after setValue.
        /// </summary>
        public override string getValue() {
            return inputField.text;
        }

        /// <summary>
        /// Writes both the field and its label Text so the new value shows at once rather than
        /// waiting for the field's own update.
        /// </summary>
        public override void setValue(string v) {
            inputField.text = v;
            inputField.textComponent.text = v;
            inputField.enabled = false; // to repaint the component
            inputField.enabled = true;
        }

    }
    
}

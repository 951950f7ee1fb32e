/*
 * Builds a labelled single-line text field entirely in its constructor and registers it with the
 * popup context cast to `PopupContext2`. A transparent holder with a `HorizontalLayoutGroup` holds
 * a right-aligned description `Text` and an `InputField` drawn on a sliced sprite, splitting the
 * 500 px width 30 to 70. The field's typed text and placeholder are child `Text` objects.
 * `getValue` and `setValue` read and write `inputField.text` directly.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using P31RestKit;
using Jurassic;

namespace SeldeVik
{
  public class VisualLabelledTextInput : VisualInput
  {

    private Image holder;
    private Text descriptionText;
    private InputField inputField;

    public VisualLabelledTextInput(string name, string id, string placeholder, string description, string value, string contentType)  {
      this.id = id;
      int textFieldFontSize = 20;
      int textFieldLabelFontSize = 18;
      // The holder and target size are fixed at 500 by 48 px for every instance.
      int textFieldHeight = 48;
      int textFieldWidth = 500;
      int maxWidth = 700;
      targetWidth = new Dimension(textFieldWidth,Unit.PX);
      targetHeight = new Dimension(textFieldHeight,Unit.PX);
      holder = new GameObject(name,typeof(CanvasRenderer)).AddComponent<Image>();
      HorizontalLayoutGroup hlg = holder.gameObject.AddComponent<HorizontalLayoutGroup>();

      holder.color = Color.clear;
      holder.rectTransform.sizeDelta = new Vector2(textFieldWidth,textFieldHeight);
      descriptionText = new GameObject(name).AddComponent<Text>();
      descriptionText.text = description;
      descriptionText.rectTransform.SetParent(holder.transform);
      descriptionText.fontSize = textFieldLabelFontSize;
      descriptionText.font = popupResources.m_font;
      descriptionText.color = popupResources.m_windowContentColor;
      descriptionText.alignment = TextAnchor.MiddleRight;

      LayoutElement labelLayout = descriptionText.gameObject.AddComponent<LayoutElement>();
      // The label's preferred width is 500 × 0.3 = 150 px.
      labelLayout.preferredWidth = textFieldWidth * 0.3f;

      Image imgField = new GameObject(name,typeof(CanvasRenderer)).AddComponent<Image>();
      imgField.sprite = popupResources.m_textFieldNormal;
      imgField.rectTransform.SetParent(holder.transform);
      inputField = imgField.gameObject.AddComponent<InputField>();
      inputField.transform.SetParent(holder.rectTransform);
      imgField.type = Image.Type.Sliced;
      // Pressed and highlighted states both use the focused sprite.
      inputField.spriteState = new SpriteState {
        pressedSprite = popupResources.m_textFieldFocused,
        highlightedSprite = popupResources.m_textFieldFocused
      };

      inputField.targetGraphic = imgField;
      inputField.transition = Selectable.Transition.SpriteSwap;

      HorizontalLayoutGroup content = imgField.gameObject.AddComponent<HorizontalLayoutGroup>();
      // Insets the text by 5 px left, right and top, and 0 at the bottom.
      content.padding = new RectOffset(5,5,5,0);

      // Of the three alignments set on the text component, the last, `MiddleLeft`, is the one
      // kept; with rich text off, typed markup shows literally.
      inputField.textComponent = new GameObject("Label").AddComponent<Text>();
      inputField.text = value;
      inputField.textComponent.font = popupResources.m_font;
      inputField.textComponent.fontSize = textFieldFontSize;
      inputField.textComponent.alignment = TextAnchor.MiddleCenter;
      inputField.textComponent.rectTransform.SetParent(imgField.transform);
      inputField.textComponent.alignment = TextAnchor.UpperLeft;
      inputField.textComponent.supportRichText = false;
      inputField.textComponent.color = popupResources.m_textFieldTextColor;
      inputField.textComponent.alignment = TextAnchor.MiddleLeft;
      inputField.textComponent.gameObject.AddComponent<HorizontalLayoutGroup>();

      Text placeholderText = new GameObject("Placeholder").AddComponent<Text>();
      inputField.placeholder = placeholderText;
      placeholderText.text = placeholder;
      placeholderText.font = popupResources.m_font;
      placeholderText.fontSize = textFieldFontSize;
      placeholderText.alignment = TextAnchor.MiddleCenter;
      // The placeholder sits under the text component and ends with the placeholder colour and
      // `MiddleLeft`, the last values assigned.
      placeholderText.rectTransform.SetParent(inputField.textComponent.transform);
      placeholderText.alignment = TextAnchor.UpperLeft;
      placeholderText.supportRichText = false;
      placeholderText.color = popupResources.m_textFieldTextColor;
      placeholderText.color = popupResources.m_textFieldPlaceholderColor;
      placeholderText.alignment = TextAnchor.MiddleLeft;

      inputField.characterValidation = InputField.CharacterValidation.None;
      // "password" masks input, "email" keeps standard input with an email keyboard, and null
      // means standard; any other string leaves the `InputField`'s own default type.
      if (contentType != null) {
        if (contentType == "password") {
          inputField.inputType = InputField.InputType.Password;
        } else if (contentType == "email") {
          inputField.inputType = InputField.InputType.Standard;
          inputField.keyboardType = TouchScreenKeyboardType.EmailAddress;
        }
      } else {
          inputField.inputType = InputField.InputType.Standard;
      }

      LayoutElement fieldLayout = inputField.gameObject.AddComponent<LayoutElement>();
      // The field's preferred width is 500 × 0.7 = 350 px, the rest of the row.
      fieldLayout.preferredWidth = textFieldWidth * 0.7f;

      ((PopupContext2)popupContext).addInput(this);

    }

    public override RectTransform getTransform () {
      return holder.transform as RectTransform;
    }

    /// <summary>
    /// Returns the live text, including edits made since construction.
    /// </summary>
    public override string getValue () {
      return inputField.text;
    }

    public override void setValue (string v) {
      inputField.text = v;
    }
  }
}

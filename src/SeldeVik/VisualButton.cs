/*
 * Creates a clickable sprite-swap button with a centred text label. Both the explicit constructor
 * and `init` build an `Image`, `Button` and `VerticalLayoutGroup` on one `GameObject` with a
 * `Text` child. `init` first fills defaults from a `ButtonElement`, then calls `realise`, then
 * starts `FileLoader` texture loads whose callbacks replace the normal or pressed sprite when they
 * finish. Clicks run the caller's `UnityAction` in the explicit constructor, or
 * `performClickAction` once `addOnClick` has registered a listener.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using P31RestKit;
using Jurassic;

namespace SeldeVik
{
  public class VisualButton : VisualObject
  {
    private Button uiButton;
    private Image uiImage;
    private VerticalLayoutGroup layout;
    private string label;
    private int fontSize = 24;
    private Color color = Color.white;

    /// <summary>
    /// Default sprites and font come from `popupResources` in field initialisers, so they are set
    /// before any constructor body runs.
    /// </summary>
    Sprite imageNormal = popupResources.m_buttonNormal;
    Sprite imagePressed = popupResources.m_buttonPressed;
    Font font = popupResources.m_font;

    public VisualButton (ButtonElement be)
    {
      init(be);
    }

    public VisualButton (string id,
                         string label,
                         Dimension width,
                         Dimension height,
                         Sprite imageNormal,
                         Sprite imagePressed,
                         Font font,
                         int fontSize,
		                     UnityAction cb) {
      // The layout rect gets a fixed 200 by 48 size regardless of the width and height passed in;
      // those only become the target size.
      int layoutHeight = 48;
      targetWidth = width;
      targetHeight = height;
      uiImage = new GameObject(id,typeof(CanvasRenderer)).AddComponent<Image>();
      uiImage.sprite = imageNormal;
      uiImage.type = Image.Type.Sliced;

      uiButton = uiImage.gameObject.AddComponent<Button>();
      // With `SpriteSwap`, the image shows `imageNormal` at rest and `pressedSprite` while
      // pressed.
      uiButton.spriteState = new SpriteState { pressedSprite = imagePressed };
      uiButton.targetGraphic = uiImage;
      uiButton.transition = Selectable.Transition.SpriteSwap;
      if (cb != null) uiButton.onClick.AddListener(cb);
      layout = uiImage.gameObject.AddComponent<VerticalLayoutGroup>();
      (layout.transform as RectTransform).sizeDelta = new Vector2(200,layoutHeight);
      layout.childForceExpandHeight = false;
      layout.childAlignment = TextAnchor.MiddleCenter;
      Text labelText = new GameObject(id + "_label").AddComponent<Text>();
      labelText.text = label;
      labelText.font = font;
      labelText.fontSize = fontSize;
      labelText.alignment = TextAnchor.MiddleCenter;
      labelText.rectTransform.SetParent(uiImage.transform);
    }

    public VisualButton init(ButtonElement be) {
      base.init(be);
      // Defaults when the element gives no size: full parent width, 48 px tall.
      if (targetWidth == null) {
        targetWidth = new Dimension(100.0f,Unit.PCT);
      }
      if (targetHeight == null) {
        targetHeight = new Dimension(48.0f,Unit.PX);
      }

      if (be.label != null) {
        label = be.label;
      } else {
        label = string.Empty;
      }

      // When the element names an image URL, the default sprite is cleared, so the button has no
      // sprite until the matching load callback assigns one.
      if (be.imageNormal != null) {
        imageNormal = null;
      }
      if (be.imagePressed != null) {
        imagePressed = null;
      }
      // A font size of 0 counts as unset and keeps 24.
      if (be.fontSize != 0) {
        fontSize = be.fontSize;
      }
      if (be.textColor != null) {
        color = new Color(be.textColor.r,be.textColor.g,be.textColor.b,be.textColor.a);
      }
      // `realise` must run before the loads start, because their callbacks write to `uiImage` and
      // `uiButton`.
      realise();
      if (be.imageNormal != null) {
        FileLoader fl = new FileLoader();
        fl.fileUrl = be.imageNormal;
        // The callback wraps the whole texture in a sprite with a centred pivot and shows it at
        // once; its return value is null.
        fl.run(FileLoader.CbType.TEXTURE,(o) => {
          Texture2D tex = (Texture2D)o;
          imageNormal = Sprite.Create(tex,new Rect(0.0f,0.0f,tex.width,tex.height),new Vector2(0.5f,0.5f));
          uiImage.sprite = imageNormal;
          return null;
        });
      }

      if (be.imagePressed != null) {
        FileLoader fl = new FileLoader();
        fl.fileUrl = be.imagePressed;
        fl.run(FileLoader.CbType.TEXTURE,(o) => {
          Texture2D tex = (Texture2D)o;
          imagePressed = Sprite.Create(tex,new Rect(0.0f,0.0f,tex.width,tex.height),new Vector2(0.5f,0.5f));
          // The pressed sprite is changed by replacing the whole `SpriteState`, since only
          // `pressedSprite` is ever set.
          uiButton.spriteState = new SpriteState { pressedSprite = imagePressed };
          return null;
        });
      }
      return this;
    }

    private void realise() 
    {
      int layoutHeight = 48;
      uiImage = new GameObject(id,typeof(CanvasRenderer)).AddComponent<Image>();
      uiImage.sprite = imageNormal;
      uiImage.type = Image.Type.Sliced;

      uiButton = uiImage.gameObject.AddComponent<Button>();
      uiButton.spriteState = new SpriteState { pressedSprite = imagePressed };
      uiButton.targetGraphic = uiImage;
      uiButton.transition = Selectable.Transition.SpriteSwap;
      layout = uiImage.gameObject.AddComponent<VerticalLayoutGroup>();
      (layout.transform as RectTransform).sizeDelta = new Vector2(200,layoutHeight);
      layout.childForceExpandHeight = false;
      layout.childAlignment = TextAnchor.MiddleCenter;
      Text labelText = new GameObject(id + "_label").AddComponent<Text>();
      labelText.text = label;
      labelText.font = font;
      labelText.fontSize = fontSize;
      labelText.color = color;
      labelText.alignment = TextAnchor.MiddleCenter;
      labelText.rectTransform.SetParent(uiImage.transform);
      // An on-click dictionary already present is wired now that `uiButton` exists to receive the
      // listener.
      if (onClickDict != null) {
        addOnClick(onClickDict);
      }
    }

    public virtual void setParent(VisualContainer parent) {
      uiImage.transform.SetParent(parent.getTransform());
    }

    public override RectTransform getTransform () {
      return (RectTransform)uiImage.transform;
    }

    /// <summary>
    /// Each call stores the dictionary and adds one more listener, so two calls make a single click
    /// run `performClickAction` twice.
    /// </summary>
    public override void addOnClick (Dictionary<string,object> ocd) {
      onClickDict = ocd;
      UnityAction clickAction = () => 
      {
        performClickAction();
      };

      uiButton.onClick.AddListener(clickAction);
    }
  }

}

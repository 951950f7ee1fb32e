/*
 * Displays a text label sized either to its content or to a fixed width. `init` reads alignment,
 * text, font size and colour from a `TextElement`, and `realise` creates a `Text` with a
 * `LayoutElement` and a preferred-size `ContentSizeFitter`. If the element names a font, a
 * `FileLoader` fetches it, copies it under the persistent data path and reapplies the style in its
 * callback. `computeSize` measures the text and replaces the target size with the measured pixel
 * size.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SeldeVik
{
  public class VisualText : VisualObject
  {
    public Text uiText;

    /// <summary>
    /// Defaults: 22 pt, black, and the `popupResources` font.
    /// </summary>
    int fontSize  = 22;
    string text = string.Empty;
    string shownText;

    Font font = popupResources.m_font;
    Color color = Color.black;
    LayoutElement layoutElement;
    ContentSizeFitter fitter;
    /// <summary>
    /// Keeps its default value `UpperLeft` when the element's alignment is missing or unrecognised.
    /// </summary>
    TextAnchor textAlignment;

    public VisualText (TextElement te)
    {
      init(te);
    }

    public VisualText (string name, 
                       string label,
                       Font font, 
                       int fontSize, 
                       Color color, 
                       string alignment,
                       Dimension w,
                       Dimension h) {

      targetWidth = w;
      targetHeight = h;
      uiText = new GameObject(name).AddComponent<Text>();
      uiText.text = label;
      shownText = label;
      uiText.font = font;
      uiText.fontSize = fontSize;
      uiText.color = color;
      uiText.alignment = TextAnchor.UpperLeft;
      // Any alignment string other than the three below keeps `UpperLeft`.
      switch (alignment) {
        case "left":
          uiText.alignment = TextAnchor.UpperLeft;
          break;
        case "center":
          uiText.alignment = TextAnchor.UpperCenter;
          break;
        case "right":
          uiText.alignment = TextAnchor.UpperRight;
          break;
      }
      layoutElement = uiText.gameObject.AddComponent<LayoutElement>();
      fitter = uiText.gameObject.AddComponent<ContentSizeFitter>();
      fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
      fitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
    }

    public VisualText init (TextElement te) {
      base.init(te);
      switch (te.alignment) {
        case "left":
          textAlignment = TextAnchor.UpperLeft;
          break;
        case "center":
          textAlignment = TextAnchor.UpperCenter;
          break;
        case "right":
          textAlignment = TextAnchor.UpperRight;
          break;
      }

      if (te.text != null) {
        text = te.text;
      } else {
        text = string.Empty;
      }
      
      if (te.fontSize != 0) {
        fontSize = te.fontSize;
      } else {
        fontSize = 22;
      }
      if (te.color != null) {
        // Alpha is forced to 1, so the element's alpha is ignored.
        color = new Color(te.color.r,te.color.g,te.color.b,1.0f);
      }
      // `realise` runs before the font load starts, so `uiText` exists when the callback restyles
      // it.
      realise();
      if (te.font != null) {
        // load font
        FileLoader fl = new FileLoader();
        fl.fileUrl = te.font;
        fl.run(FileLoader.CbType.FILENAME,(o) => {

          // The callback gets a local file name and copies it to `fontx.ttf` in the
          // `bratazo/Resources` folder, overwriting any earlier copy, so every loaded font shares
          // one file; a failed directory creation is only logged before the copy runs.
          string persistentFontFolder = Application.persistentDataPath + "/bratazo" + "/Resources";
          if (!System.IO.Directory.Exists(persistentFontFolder)) {
            try {
              System.IO.Directory.CreateDirectory(persistentFontFolder);
            } catch (System.IO.IOException ex) {
              Logger.debug("HttpCache.HttpCache: Cannot create " + persistentFontFolder + ": " + ex);
            }
          }
          string persistentFontFile = persistentFontFolder + "/fontx.ttf";
          System.IO.File.Copy((string)o,persistentFontFile,true);
          Font loadedFont = Resources.Load<Font>(persistentFontFile);
          // A null result is logged but still assigned as the font.
          if (loadedFont == null) {
            Logger.debug("VisualText.init: Loaded font from " + persistentFontFile + ": NULL");
          }
          font = loadedFont;
          uiText.font = font;
          uiText.fontSize = fontSize;
          uiText.color = color;
          uiText.alignment = TextAnchor.UpperLeft;
          uiText.alignment = textAlignment;
          layoutElement = uiText.gameObject.AddComponent<LayoutElement>();
          fitter = uiText.gameObject.AddComponent<ContentSizeFitter>();
          fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
          fitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
          Logger.debug("VisualText.init: Loaded font from " + persistentFontFile + ": " + loadedFont);
          return null;
        });
      }
      return this;
    }

    private void realise() {
      uiText = new GameObject(id).AddComponent<Text>();

      uiText.text = text;
      shownText = text;
      uiText.font = font;
      uiText.fontSize = fontSize;
      uiText.color = color;
      uiText.alignment = TextAnchor.UpperLeft;
      uiText.alignment = textAlignment;
      layoutElement = uiText.gameObject.AddComponent<LayoutElement>();
      fitter = uiText.gameObject.AddComponent<ContentSizeFitter>();
      fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
      fitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
    }

    public virtual void setParent(VisualContainer parent) {
      uiText.rectTransform.transform.SetParent(parent.getTransform());
    }

    public override RectTransform getTransform () {
      return uiText.rectTransform;
    }

    public override void computeSize (Dimension parentWidth, Dimension parentHeight) {
      base.computeSize(parentWidth, parentHeight);
      float sizeX;
      float sizeY;
      // Width 0 means fit to content: the rect is widened to 10000 px so the text does not wrap,
      // then its preferred width is padded by 5 percent (200 measured becomes 210) and used for
      // both the rect and the `LayoutElement`.
      if (targetWidth.value == 0) {
        uiText.rectTransform.sizeDelta = new Vector2(10000,targetHeight.value);
        fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        fitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
        sizeX = LayoutUtility.GetPreferredWidth(uiText.rectTransform) * 1.05f;
        sizeY = LayoutUtility.GetPreferredHeight(uiText.rectTransform);

        uiText.rectTransform.sizeDelta = new Vector2(sizeX,sizeY);

        layoutElement.preferredWidth = sizeX;
      } else {
        // Fixed width: the rect and `LayoutElement` take the target width before the preferred
        // size is read back through `LayoutUtility`.
        uiText.rectTransform.sizeDelta = new Vector2(targetWidth.value,targetHeight.value);
        layoutElement.preferredWidth = targetWidth.value;
        sizeX = LayoutUtility.GetPreferredWidth(uiText.rectTransform);
        sizeY = LayoutUtility.GetPreferredHeight(uiText.rectTransform);   
      }

      // The measured size replaces the target, so a later call sees a nonzero width and takes the
      // fixed-width branch.
      targetWidth = new Dimension(sizeX,Unit.PX);
      targetHeight = new Dimension(sizeY,Unit.PX);
    }
  }

}

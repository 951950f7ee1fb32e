/*
 * Shows a picture fetched from a URL. An aspect-preserving `Image` gets an `ImageLoader` component
 * holding that image, the URL, a target height and `popupResources`, plus a `BoxCollider`. The
 * named constructor uses the given size; `init` copies `url` and `mimeType` from an `ImageElement`
 * and builds the same setup in `realise`.
 */
using UnityEngine;
using UnityEngine.UI;
using P31RestKit;

namespace SeldeVik
{
  public class VisualImage : VisualObject
  {
    public Image uiImage;
    private string url;
    private string mimeType;

    public VisualImage (ImageElement ie)
    {
      init(ie);
    }

    public VisualImage (string name,
                        string url,
                        float width,
                        float height) {

      targetWidth = new Dimension(width,Unit.PX);
      targetHeight = new Dimension(height,Unit.PX);
      uiImage = new GameObject(name,typeof(CanvasRenderer)).AddComponent<Image>();
      uiImage.rectTransform.sizeDelta = new Vector2(width, height);
      uiImage.preserveAspect = true;
      ImageLoader loader = uiImage.gameObject.AddComponent<ImageLoader>();
      loader.uiImage = uiImage;
      loader.imageURL = url;
      loader.targetHeight = height;
      loader.square = false;
      loader.popupResources = popupResources;
      uiImage.gameObject.AddComponent<BoxCollider>();
    }

    public VisualImage init (ImageElement ie) {
      base.init(ie);
      // A null `url` or `mimeType` in the element leaves the field as it was.
      if (ie.url != null) url = ie.url;
      if (ie.mimeType != null) mimeType = ie.mimeType;
      realise();
      return this;
    }

    void realise () {
      // The element path uses a fixed 100 by 100 px image and passes 100 as the loader's target
      // height, whatever the element specified.
      float width = 100.0f;
      float height = 100.0f;
      uiImage = new GameObject(id,typeof(CanvasRenderer)).AddComponent<Image>();
      uiImage.rectTransform.sizeDelta = new Vector2(width, height);
      uiImage.preserveAspect = true;
      ImageLoader loader = uiImage.gameObject.AddComponent<ImageLoader>();
      loader.uiImage = uiImage;
      loader.imageURL = url;
      loader.targetHeight = height;
      loader.square = false;
      loader.popupResources = popupResources;
      uiImage.gameObject.AddComponent<BoxCollider>();
    }

    public virtual void setParent(VisualContainer parent) {
      uiImage.rectTransform.transform.SetParent(parent.getTransform());
    }
    public override RectTransform getTransform () {
      return uiImage.rectTransform;
    }
  }

}

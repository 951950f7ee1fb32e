/*
 * Supplies an `Image` object named "fill" whose target width and height are zero, both when built
 * directly and after `init` from a `FillElement`.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SeldeVik
{
  public class VisualFill : VisualObject
  {
    public Image image;

    public VisualFill (FillElement fe) : this()
    {
      init(fe);
    }

    public VisualFill ()
    {
      image = new GameObject("fill").AddComponent<Image>();
      targetWidth = new Dimension(0, Unit.PX);
      targetHeight = new Dimension(0, Unit.PX);
    }
    /// <summary>
    /// Any size the element set through `base.init` is overwritten with 0 by 0 px.
    /// </summary>
    public VisualFill init(FillElement fe) {
      base.init(fe);
      targetWidth = new Dimension(0, Unit.PX);
      targetHeight = new Dimension(0, Unit.PX);
      return this;
    }
    public override RectTransform getTransform ()
    {
      return image.rectTransform;
    }

    public override void setParent (VisualContainer parent)
    {
      image.rectTransform.transform.SetParent(parent.getTransform());
    }
  }

}

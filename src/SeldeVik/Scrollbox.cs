/*
 * Builds a vertically scrolling panel. `init` reads alignment, padding, margin, border and child
 * elements from a `ScrollboxElement`, then `realise` creates the `GameObject` with `Border` and
 * `ScrollRect` components. It wraps every child that `VisualFactory` returns into one `Vbox`,
 * which becomes this container's only child. `computeSize` sizes that `Vbox` to the target width
 * minus both margins and fixes the scroll and border rects to the target size. `setGeometry` then
 * makes the `Vbox` the `ScrollRect` content, adds a mask and builds a gray vertical scrollbar on
 * the right edge, reading `children[0]`, so `realise` must have added the `Vbox` first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SeldeVik
{
  public class Scrollbox : VisualContainer
  {
    string name;
    GameObject go;
    ScrollRect scroll;
    Border border;
    Image background;

    // layout properties
    List<DocElement> childrenList = new List<DocElement>();
    /// <summary>
    /// Vertical alignment as a fraction of the height: 0 for top or no value, 0.5 for center, 1 for
    /// bottom; any other string leaves the previous value.
    /// </summary>
    float alignmentPoint = 0.0f;
    float margin = 0;
    float padding = 0;
    BorderSpec borderSpec;
    MarginSpec marginSpec;

    public Scrollbox (ScrollboxElement sbe)
    {
      init(sbe);
    }

    /// <summary>
    /// Only `id` and the target size are set here, so `realise` runs with the default layout
    /// fields: no border spec and an empty child list, giving an empty `Vbox`.
    /// </summary>
    public Scrollbox (string _name, Dimension width, Dimension height) {
      id = _name;
      targetWidth = width;
      targetHeight = height;
      realise();
    }

    public Scrollbox (string _name, float width, float height) {
      name = _name;
      id = _name;
      targetWidth = new Dimension(width,Unit.PX);
      targetHeight = new Dimension(height,Unit.PX);
      realise();
    }
    /// <summary>
    /// Width falls back to 100 percent, and height to 300 px when the element gives no height.
    /// </summary>
    public Scrollbox init(ScrollboxElement sbe) {
      base.init(sbe);
      if (targetWidth == null) {
        targetWidth = new Dimension(100.0f,Unit.PCT);
      }
      if (sbe.height == null) {
        targetHeight = new Dimension(300f,Unit.PX);
      }

      switch (sbe.alignment) {
        case null: 
          alignmentPoint = 0.0f; 
          break;
        case "top": 
          alignmentPoint = 0.0f; 
          break;
        case "center": 
          alignmentPoint = 0.5f; 
          break;
        case "bottom": 
          alignmentPoint = 1.0f; 
          break;
      }

      // Padding and margin arrive as strings and go through `Double.Parse`, so a non-numeric value
      // throws a `FormatException` before anything is built.
      if (sbe.padding != null)  { 
        padding = (float) Double.Parse(sbe.padding); 
      }
      if (sbe.margin != null) { 
        margin = (float) Double.Parse(sbe.margin); 
      }

      borderSpec = sbe.border;
      marginSpec = sbe.margins;
      // A null child list becomes an empty list, so the loop in `realise` runs zero times instead
      // of failing.
      if (sbe.children != null) {
        childrenList = sbe.children;
      } else {
        childrenList = new List<DocElement>();
      }

      realise();
      return this;
    }

    private void realise() {
      go = new GameObject(id);
      border = go.AddComponent<Border>();
      border.setBorderSpec(borderSpec);
      scroll = go.AddComponent<ScrollRect>();
      // All children share one full-width `Vbox` that starts at zero height; elements for which
      // the factory returns null are skipped.
      Vbox box = new Vbox("sc",new Dimension(100.0f,Unit.PCT),new Dimension(0,Unit.PX),"left");
      foreach (DocElement cde in childrenList) {
        VisualObject child = VisualFactory.create(cde);
        if (child != null) {
          box.add(child);
        }
      }
      add(box);
    }
    public virtual void setParent(VisualContainer parent) {
      scroll.transform.SetParent(parent.getTransform());
    }

    public override RectTransform getTransform () {
      return (RectTransform)scroll.transform;
    }

    override public void computeSize (Dimension parentWidth, Dimension parentHeight) {
      base.computeSize(parentWidth, parentHeight);
      // Children get the target width less a margin on each side, used as pixels: 400 wide with
      // margin 10 gives 380.
      Dimension childWidth = new Dimension(targetWidth.value - 2 * margin,Unit.PX);
      foreach (VisualObject child in children) {
        child.computeSize(childWidth, targetHeight);
      }
      (scroll.transform as RectTransform).sizeDelta = new Vector2(targetWidth.value,targetHeight.value);
      (border.transform as RectTransform).sizeDelta = new Vector2(targetWidth.value,targetHeight.value);
    }

    override public void setGeometry(float x, float y, float width, float height) {
      setXY(x,y);
      scroll.horizontal = true;
      scroll.horizontal = false;
      // The `Vbox` transform is the scroll content, so the `ScrollRect` moves it under the masked
      // viewport.
      scroll.content = children[0].getTransform();
      LayoutElement le = go.AddComponent<LayoutElement>();
      le.preferredWidth = width;

      Image img = go.AddComponent<Image>();
      Mask mask = go.AddComponent<Mask>();
      mask.showMaskGraphic = true;
      GameObject barObject = new GameObject("sbh");
      Image bg = barObject.AddComponent<Image>();
      bg.rectTransform.SetParent(scroll.transform);
      bg.color = Color.gray;
      // Puts the 10 px track against the right edge: its centre is offset by half the scroll width
      // minus 5, so a 400 px panel gives +195.
      bg.transform.position = scroll.transform.position + new Vector3((scroll.transform as RectTransform).sizeDelta.x * 0.5f - 5,0,0);
      bg.rectTransform.sizeDelta = new Vector2(10,(scroll.transform as RectTransform).sizeDelta.y);

      GameObject handleObject = new GameObject("sbh");
      Image fg = handleObject.AddComponent<Image>();
      fg.rectTransform.SetParent(bg.transform);
      fg.transform.position = bg.transform.position;
      fg.color = new Color(0.75f,0.75f,0.75f);
      // The handle starts at zero size; the `Scrollbar` sizes and places it through `handleRect`.
      fg.rectTransform.sizeDelta = Vector2.zero;

      Scrollbar sbVert = bg.gameObject.AddComponent<Scrollbar>();
      sbVert.targetGraphic = fg;
      sbVert.handleRect = fg.rectTransform;
      sbVert.direction = Scrollbar.Direction.BottomToTop;
      scroll.verticalScrollbar = sbVert;

      // The `Vbox` is placed at the left edge plus the margin and lowered by the margin, with its
      // width and height each reduced by twice the margin.
      children[0].setGeometry(-1.0f * targetWidth.value / 2.0f + margin,-1.0f * margin,children[0].targetWidth.value - 2 * margin,children[0].targetHeight.value - 2 * margin);
    }
  }

}

using UnityEngine;
using UnityEngine.UI;

namespace SeldeVik
{
	public class Hbox : VisualContainer
	{
		private float margin;
		private float padding = 10;
		UnityEngine.Color backgroundColor = Color.clear;
		public float marginLeft, marginRight, marginTop, marginBottom;
		private float alignmentPoint; // vertical alignment point -- for vboxes, this is horizontal!
		private Border holder; // the visual object
		private Border border;
		private BorderSpec borderSpec;
		private MarginSpec marginSpec;
		private string name;

		public Hbox(HboxElement he) {
			init (he);
		}

		public Hbox(string _name, float width, float height, string alignment) : 
			this (_name, new Dimension(width, Unit.PX), new Dimension(height, Unit.PX), alignment) {
		}

		public Hbox(string _name, Dimension width, Dimension height, string alignment) {
			name = _name;
			this.targetWidth = width;
			this.targetHeight = height;
			GameObject go = new GameObject (_name);
			holder = go.AddComponent<Border> (); 
			holder.color = backgroundColor;
			switch (alignment) {
			case "top":
				alignmentPoint = 0;
				break;
			case "center":
				alignmentPoint = 0.5f;
				break;
			case "bottom":
				alignmentPoint = 1f;
				break;
			}
		}

		public Hbox init (HboxElement he) {
			base.init (he);
			switch (he.alignment) {
			case null:
				alignmentPoint = 0;
				break;
			case "top":
				alignmentPoint = 0;
				break;
			case "center":
				alignmentPoint = 0.5f;
				break;
			case "bottom":
				alignmentPoint = 1f;
				break;
			}

			if (he.padding != null) {
				padding = (float)(double.Parse (he.padding));
			}
			if (he.backgroundColor != null) {
				backgroundColor = new Color (he.backgroundColor.r, he.backgroundColor.g, he.backgroundColor.b, he.backgroundColor.a);
			}

			if (he.margins != null) { // then we have multi-margins.
				marginSpec = he.margins;
				if (marginSpec.all != null) {
					float allMargin = (float)(double.Parse (marginSpec.all));
					marginTop = allMargin;
					marginBottom = allMargin;
					marginLeft = allMargin;
					marginRight = allMargin;
				}
				if (marginSpec.top != null) {
					marginTop = (float)(double.Parse (marginSpec.top));
				}
				if (marginSpec.bottom != null) {
					marginBottom = (float)(double.Parse (marginSpec.bottom));
				}
				if (marginSpec.left != null) {
					marginLeft = (float)(double.Parse (marginSpec.left));
				}
				if (marginSpec.right != null) {
					marginRight = (float)(double.Parse (marginSpec.right));
				}
			} else if (he.margin != null) { // otherwise we have a single margin
				this.margin = (float)(double.Parse (he.margin));
				marginLeft = margin;
				marginRight = margin;
				marginTop = margin;
				marginBottom = margin;
			}
			borderSpec = he.border;
			realise ();
			if (he.children != null) {
				foreach (DocElement de in he.children) {
					VisualObject visualChild = VisualFactory.create (de);
					if (visualChild != null) {
						this.add (visualChild);
					}
				}
			}
			return this;
		}

		private void realise () {
			GameObject go = new GameObject (id);
			holder = go.AddComponent<Border> ();
			holder.setBorderSpec (borderSpec);
			holder.color = backgroundColor;
			if (onClickDict != null) {
				addOnClick (onClickDict);
			}
		}

		public virtual void setParent(VisualContainer parent) {
			this.holder.transform.SetParent (parent.getTransform ());
		}

		public override RectTransform getTransform () {
			return holder.transform as RectTransform;
		}

		public override void computeSize(Dimension parentWidth, Dimension parentHeight) {
			base.computeSize (parentWidth, parentHeight);
			// our own width and height are set given our parent.

			float width = 0;
			float height = 0;

			foreach (VisualObject o in children) {
				o.computeSize (targetWidth, targetHeight);
				width += o.targetWidth.value;
				if (o.targetHeight.value > height) {
					height = o.targetHeight.value;
				}
			}
			width += marginLeft + marginRight;

			if (children.Count > 1) {
				width += (children.Count - 1) * padding; // add the padding between each item.
			}
			height += marginTop + marginBottom;
			if (targetWidth.value == 0) {
				targetWidth.value = width;
			}
			if (targetHeight.value == 0) {
				targetHeight.value = height;
			}

			// Do this so that if backgrounds are assigned, they will fill the size of the object. 
			// Otherwise, they only show the area with non-zero size..
			(holder.transform as RectTransform).sizeDelta = new Vector2 (targetWidth.value, targetHeight.value);
		}

		public override void setGeometry (float x, float y, float width, float height) {
			setXY (x, y);
			float posX;

			float minwidth = 0;
			foreach (VisualObject o in children) {
				// children are adjusted to their minimum size. They don't get squeezed.
				float deltaWidth = o.targetWidth.value; 
				float deltaHeight = o.targetHeight.value; // The children simply stay their minimum height.
				minwidth += deltaWidth;
			}
			minwidth += marginLeft + marginRight;
			minwidth += (children.Count - 1) * (padding);

			// set the #fills
			int countFills = 0;
			foreach (VisualObject o in children) {
				if ((o is VisualFill) || (o.targetWidth.unit == Unit.FILL)) {
					countFills++;
				}
			}
			float multipliedWidth = 0;
			if (countFills > 0) {
				multipliedWidth = (width - minwidth) / countFills;
			}
			if (multipliedWidth < 0) {
				multipliedWidth = 0;
			}

			foreach (VisualObject o in children) {
				if ((o is VisualFill) || (o.targetWidth.unit == Unit.FILL)) {
					o.targetWidth.unit = Unit.PX;
					o.targetWidth.value = multipliedWidth;
				}
			}
				
			posX = -targetWidth.value / 2; // starting posX
			posX += marginLeft;
			// positions are done relative to the center of the Hbox; as such,
			// the first element in the list starts at the left edge, and goes rightwards..
			foreach (VisualObject o in children) {
				
				// The target width is what the object internally wants; we then offset things by our alignment, 
				// of course. similar with height.
				float deltaWidth = o.targetWidth.value; // children are adjusted to their minimum size. They don't get squeezed.
				float deltaHeight = o.targetHeight.value; // The children simply stay their minimum height.

				float posY = targetHeight.value / 2 - marginTop - alignmentPoint * (targetHeight.value - marginTop - marginBottom - deltaHeight);

				o.setGeometry (posX, posY, deltaWidth, deltaHeight);
				posX += deltaWidth;
				posX += padding;
			}
		}
	}
}

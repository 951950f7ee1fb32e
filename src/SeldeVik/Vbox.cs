using UnityEngine;
using UnityEngine.UI;

namespace SeldeVik
{
	/// <summary>
	/// GameObject hierarchy for a VBOX:
	/// The "holder" (a Border) has the area, border and background options.
	/// </summary>
	public class Vbox : VisualContainer
	{
		public float padding = 10;
		private Border holder; // the visual object
		UnityEngine.Color backgroundColor = Color.clear;
		public float margin;
		public float marginLeft, marginRight, marginTop, marginBottom;
		private float alignmentPoint;
		public BorderSpec borderSpec;
		public MarginSpec marginSpec;
		private string name;
		private GameObject go;

		public Vbox(VboxElement ve) {
			init (ve);
		}

		public Vbox(string _name, Dimension width, Dimension height, string alignment) {
			name = _name;
			this.targetWidth = width;
			this.targetHeight = height;
			go = new GameObject (_name);
			holder = go.AddComponent<Border> ();
			holder.color = backgroundColor;
			switch (alignment) {
			case "left":
				alignmentPoint = 0;
				break;
			case "center":
				alignmentPoint = 0.5f;
				break;
			case "right":
				alignmentPoint = 1f;
				break;
			}
		}

		public Vbox(string _name, float width, float height, string alignment) : 
			this (_name, new Dimension(width, Unit.PX), new Dimension(height, Unit.PX), alignment) {
		}

		public Vbox init (VboxElement ve) {
			base.init (ve);

			switch (ve.alignment) {
			case null:
				alignmentPoint = 0;
				break;
			case "left":
				alignmentPoint = 0;
				break;
			case "center":
				alignmentPoint = 0.5f;
				break;
			case "right":
				alignmentPoint = 1f;
				break;
			}

			if (ve.padding != null) {
				padding = (float)(double.Parse (ve.padding));
			}

			if (ve.margins != null) { // then we have multi-margins.
				marginSpec = ve.margins;
				if (marginSpec.all != null) {
					float allMargin = (float)(double.Parse (marginSpec.all));
					marginTop = allMargin;
					marginBottom = allMargin;
					marginLeft = allMargin;
					marginRight = allMargin;
				}
				if (marginSpec.top != null) {
					this.marginTop = (float)(double.Parse (marginSpec.top));
				}
				if (marginSpec.bottom != null) {
					this.marginBottom = (float)(double.Parse (marginSpec.bottom));
				}
				if (marginSpec.left != null) {
					this.marginLeft = (float)(double.Parse (marginSpec.left));
				}
				if (marginSpec.right != null) {
					this.marginRight = (float)(double.Parse (marginSpec.right));
				}
			} else
			if (ve.margin != null) { // otherwise we have a single margin
				this.margin = (float)(double.Parse (ve.margin));
				this.marginLeft = margin;
				this.marginRight = margin;
				this.marginTop = margin;
				this.marginBottom = margin;
			}

			if (ve.backgroundColor != null) {
				backgroundColor = new Color (ve.backgroundColor.r, 
					ve.backgroundColor.g, 
					ve.backgroundColor.b, ve.backgroundColor.a);
			} 
			borderSpec = ve.border;
			realise ();

			if (ve.children != null) {
				foreach (DocElement de in ve.children) {
					VisualObject visualChild = VisualFactory.create (de);
					if (visualChild != null) {
						add (visualChild);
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

		/// Computes the naturally desired width and height of the Vbox --
		/// taking into account the method, padding, and margin settings.
		public override void computeSize(Dimension parentWidth, Dimension parentHeight) {
			
			base.computeSize (parentWidth, parentHeight);

			float width = 0, height = 0;// target width and height.
			Dimension childWidth = new Dimension (targetWidth.value - marginLeft - marginRight, Unit.PX);
			foreach (VisualObject o in children) {
				o.computeSize (childWidth, targetHeight);
				height += o.targetHeight.value;
				if (o.targetWidth.value > width) {
					width = o.targetWidth.value;
				}
			}

			// add margins;
			width += marginLeft + marginRight;
			height += marginTop + marginBottom;

			if (children.Count > 1) {
				height += (children.Count - 1) * padding; // add the padding between each item.
			}

			if (targetHeight.value == 0) {
				targetHeight.value = height;
			}

			if (targetWidth.value == 0) {
				targetWidth.value = width;
			}

			// Do this so that if backgrounds are assigned, they will fill the size of the object. 
			// Otherwise, they only show the area with non-zero size..
			(holder.transform as RectTransform).sizeDelta = new Vector2 (targetWidth.value, targetHeight.value);
		}

		public override void setGeometry (float x, float y, float width, float height) {
			float posY = targetHeight.value / 2; // starting posY

			setXY (x, y);

			posY -= marginTop;

			// positions are done relative to the center of the Vbox; as such,
			// the first element in the list starts at half the height, and goes downwards..
			foreach (VisualObject o in children) {

				// The target width is what the object internally wants; we then offset things by our alignment, 
				// of course. similar with height.
				float deltaWidth = o.targetWidth.value; // children are adjusted to their minimum size. They don't get squeezed.
				float deltaHeight = o.targetHeight.value; // The children simply stay their minimum height.

				// The posX is centred in the middle interior of the object..
				float posX = -targetWidth.value / 2 + marginLeft + alignmentPoint * (targetWidth.value - marginLeft - marginRight - deltaWidth);

				o.setGeometry (posX, posY, deltaWidth, deltaHeight);
				posY -= deltaHeight;
				posY -= padding;
			}
		}
	}
}

/*
 * Draws a frame of four solid strips along the inside edges of a UI element's RectTransform.
 * setBorderSpec copies the color and per-side widths from a BorderSpec into fields, and
 * OnPopulateMesh reads those fields each time Unity rebuilds the graphic's mesh.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SeldeVik
{
	[ExecuteInEditMode]
	public class Border : MaskableGraphic
	{
		public Color borderColor = Color.black;
		private BorderSpec borderSpec;
		private float allWidth, topWidth, bottomWidth, leftWidth, rightWidth;

		public Border () {
		}

		/// <summary>
		/// A null spec leaves the earlier color and widths unchanged. A non-null `all` sets every
		/// side and the individual sides are then ignored. Otherwise only sides with a non-null
		/// string change; the rest keep their old width, which starts at zero, so that strip has no
		/// area.
		/// </summary>
		public void setBorderSpec (BorderSpec bs) {
			borderSpec = bs;
			if (borderSpec == null) {
				return;
			}
			if (borderSpec.color != null) {
				borderColor = new Color(borderSpec.color.r, borderSpec.color.g, borderSpec.color.b, borderSpec.color.a);
			}
			if (borderSpec.all != null) {
				// For example, "3.5" gives every side a width of 3.5.
				allWidth = (float)(double.Parse (borderSpec.all));
				topWidth = allWidth;
				bottomWidth = allWidth;
				leftWidth = allWidth;
				rightWidth = allWidth;
			} else {
				if (borderSpec.top != null) {
					topWidth = (float)(double.Parse (borderSpec.top));
				}
				if (borderSpec.bottom != null) {
					bottomWidth = (float)(double.Parse (borderSpec.bottom));
				}
				if (borderSpec.left != null) {
					leftWidth = (float)(double.Parse (borderSpec.left));
				}
				if (borderSpec.right != null) {
					rightWidth = (float)(double.Parse (borderSpec.right));
				}
			}
		}

		// Bottom left, top left, top right, bottom right
		UIVertex[] makeQuad (Color c, float x1, float y1, float x2, float y2) {
			// (x1,y1) and (x2,y2) are opposite corners, and the four vertices walk around the
			// rectangle in turn so that AddUIVertexQuad can split it into two triangles.
			UIVertex[] quad = new UIVertex[4];
			quad[0] = UIVertex.simpleVert;
			quad[0].position = new Vector2 (x1, y1);
			quad[0].color = c;

			quad[1] = UIVertex.simpleVert;
			quad[1].position = new Vector2 (x2, y1);
			quad[1].color = c;

			quad[2] = UIVertex.simpleVert;
			quad[2].position = new Vector2 (x2, y2);
			quad[2].color = c;

			quad[3] = UIVertex.simpleVert;
			quad[3].position = new Vector2 (x1, y2);
			quad[3].color = c;

			return quad;
		}

		protected override void OnPopulateMesh (Mesh toFill)
		{
			base.OnPopulateMesh (toFill);

			// The base call fills the whole rect. Clearing the mesh discards that, so only the
			// four strips added below are drawn.
			toFill.Clear ();
			VertexHelper vh = new VertexHelper (toFill);

			// well, we can be smart going out, but we cant be smart coming in.
			// i.e. we cant inset.
			float leftSide = (0 - rectTransform.pivot.x) * rectTransform.rect.width;
			// Edges are measured from the pivot. For a width of 200, pivot x 0.5 gives left -100
			// and right 100, and pivot x 0 gives 0 and 200.
			float bottomSide = (0 - rectTransform.pivot.y) * rectTransform.rect.height;
			float rightSide = (1 - rectTransform.pivot.x) * rectTransform.rect.width;
			float topSide = (1-rectTransform.pivot.y) * rectTransform.rect.height;

			// Each strip runs inward from its edge. The side strips cover the full height, so the
			// corners are drawn twice where they meet the top and bottom strips.
			UIVertex[] quad = makeQuad (borderColor, leftSide, bottomSide, leftSide + leftWidth, topSide);
			vh.AddUIVertexQuad (quad);
			quad = makeQuad (borderColor, rightSide-rightWidth, bottomSide, rightSide, topSide);
			vh.AddUIVertexQuad (quad);
			quad = makeQuad (borderColor, leftSide, bottomSide, rightSide, bottomSide + bottomWidth);
			vh.AddUIVertexQuad (quad);
			quad = makeQuad (borderColor, leftSide, topSide-topWidth, rightSide, topSide);
			vh.AddUIVertexQuad (quad);

			vh.FillMesh (toFill);
		}
	}
}

/*
 * VisualContainer keeps children in insertion order and hangs each child's transform under its
 * own. VisualRoot is the top container: its transform is a sliced window Image, and it can add a
 * close button offset from its top-right corner.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using SeldeVik.MiniJSON;
using SeldeVik.Popups;

namespace SeldeVik
{
	/// A container has children.
	public class VisualContainer : VisualObject {
		
		public List<VisualObject> children;

		public VisualContainer() {
			children = new List<VisualObject>();
		}

		/// <summary>
		/// Children are reset before the base init, so any children added earlier are dropped.
		/// </summary>
		public VisualContainer init(DocElement de) {
			this.children = new List<VisualObject> ();
			base.init (de);
			return this;
		}

		/// <summary>
		/// The base setParent reparents the child's RectTransform under getTransform(), so this
		/// container's transform must already exist.
		/// </summary>
		public VisualContainer add (VisualObject child) {
			children.Add (child);
			child.setParent (this);
			return this;
		}

	}

	public class VisualRoot : VisualContainer {
		public Image root; // Image for now!
		private RootElement rootElement;

		/// <summary>
		/// rootElement is stored so that addCloseButton can read its settings later. The Image
		/// constructor leaves it null.
		/// </summary>
		public VisualRoot (RootElement re) {
			rootElement = re;
			init (re);
		}

		public VisualRoot(Image r, Dimension w, Dimension h) {
			targetWidth = w;
			targetHeight = h;
			root = r;
		}

		public VisualRoot init (RootElement de) {
			base.init (de);
			realise ();
			return this;
		}

		void realise () {
			// popupResources must be assigned before any root is built, since the sprite is read
			// from it.
			root = (new GameObject ("Window", typeof (CanvasRenderer))).AddComponent<Image> ();
			root.sprite = VisualObject.popupResources.m_windowBackground;

			Vector4 v = root.sprite.border;
			root.rectTransform.anchoredPosition = Vector2.zero;
			root.type = Image.Type.Sliced;
		}

		public override RectTransform getTransform () {
			return root.rectTransform;
		}

		/// <summary>
		/// A root has no container parent. It is attached with the Image overload instead.
		/// </summary>
		public virtual void setParent(VisualContainer parent) {

		}

		public virtual void setParent(Image parent) {
			this.root.rectTransform.SetParent (parent.rectTransform);
		}

		public void addCloseButton (UnityAction cb) {
			float offsetX = System.Convert.ToSingle (rootElement.closeButtonOffsetX);
			float offsetY = System.Convert.ToSingle (rootElement.closeButtonOffsetY);
			float closeWidth = System.Convert.ToSingle (rootElement.closeButtonWidth);
			float closeHeight = System.Convert.ToSingle (rootElement.closeButtonHeight);
			// When both width and height convert to zero, the button falls back to 50 by 50.
			if ((closeWidth == 0) && (closeHeight == 0)) {
				closeWidth = 50;
				closeHeight = 50;
			}
			Image closeButton = (new GameObject ("CloseButton", typeof (CanvasRenderer))).AddComponent<Image> ();
			closeButton.rectTransform.SetParent (root.transform);
			closeButton.sprite = VisualObject.popupResources.m_closeButtonNormal;
			closeButton.type = Image.Type.Sliced;
			Button button = closeButton.gameObject.AddComponent<Button> ();
			button.spriteState = new SpriteState () { pressedSprite = VisualObject.popupResources.m_closeButtonPressed};
			button.targetGraphic = closeButton;
			button.onClick.AddListener (cb);
			button.transition = Selectable.Transition.SpriteSwap;
			// Places the button's centre at the root's top-right corner plus the offsets. A
			// 400x300 root with offsets -10,-10 gives (190,140). targetWidth and targetHeight must
			// already hold pixel values.
			button.transform.localPosition = new Vector2 ((targetWidth.value * 0.5f) + offsetX, (targetHeight.value * 0.5f) + offsetY);
			closeButton.rectTransform.sizeDelta = new Vector2 (closeWidth, closeHeight);
		}
	}
}

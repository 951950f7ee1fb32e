/*
 * Base of the popup's visual tree. init applies the stylesheet to a DocElement and copies its id,
 * click action and size. computeSize turns percentages into pixels against the parent's size, and
 * setGeometry then sizes and places the transform. The static popupContext and popupResources are
 * shared by every object and must be set before objects are built.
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
	public class VisualObject {
		public VisualObject parent;
		public VisualRoot root; // a direct pointer to the root for convenience.
		public static PopupContext popupContext;
		protected Dictionary<string,object> onClickDict; // when this element is clicked.
		public float posX;
		public float posY;
		// target width, height
		public Dimension targetWidth;
		public Dimension targetHeight;
		public float refPosX;
		public float refPosY;
		public string id;

		public static PopupResources popupResources;

		public VisualObject() {
		}

		/// <summary>
		/// popupContext must be a PopupContext2 with a stylesheet, or the cast yields null. The
		/// stylesheet runs first so that values it writes onto de are read below. Without an id,
		/// the full type name becomes the id, for example "SeldeVik.Vbox".
		/// </summary>
		public VisualObject init(DocElement de) {
			((popupContext as PopupContext2).stylesheet).setValues (de);
			if (de.id != null) {
				id = de.id;
			} else {
				id = this.GetType ().ToString ();
			}
			if (de.onClick != null) {
				this.onClickDict = de.onClick;
			}
			if (de.width != null) {
				targetWidth = new Dimension (de.width);
			}
			if (de.height != null) {
				targetHeight = new Dimension (de.height);
			}
			return this;
		}

		// This can't be abstract because TextElements and stuff don't have a parent
		public virtual RectTransform getTransform() {
			// Types that keep this null cannot use setParent, setXY or addOnClick.
			return null;
		}

		public virtual void setParent(VisualContainer _parent) {
			parent = _parent;
			this.getTransform ().SetParent (parent.getTransform ());
		}

		public virtual void setXY(float x, float y) {
			RectTransform parentRT = (RectTransform)getTransform ().parent;

			// x and y give the top-left corner in the parent's space, with y pointing up. For x 0,
			// y 0 and a 100x40 size, the position is (50,-20).
			float relX = x + targetWidth.value / 2;
			float relY = y - targetHeight.value / 2;

			RectTransform rt = getTransform();
			rt.localPosition = new Vector2 (relX, relY);
		}

		public virtual void setGeometry (float x, float y, float width, float height) {
			RectTransform rt = getTransform ();
			rt.sizeDelta = new Vector2 (width, height);
			setXY (x, y);
		}


		// pass down the desired size of the parent, so we can percentage it.
		public virtual void computeSize(Dimension parentWidth, Dimension parentHeight) {
			// A missing width means 100% of the parent. A missing height means 0, which Hbox and
			// Vbox replace with their content height.
			if (targetWidth == null) {
				targetWidth = new Dimension (100, Unit.PCT);
			}
			if (targetHeight == null) {
				targetHeight = new Dimension (0, Unit.PCT);
			}

			if (targetWidth.unit == Unit.PCT) {
				// For example, a parent of 400 and 25% gives 100. Because the unit becomes PX, a
				// second call does not scale the value again.
				targetWidth.value = (parentWidth.value * targetWidth.value) / 100;
				targetWidth.unit = Unit.PX;
			}

			if (targetHeight.unit == Unit.PCT) {
				targetHeight.value = (parentHeight.value * targetHeight.value) / 100;
				targetHeight.unit = Unit.PX;
			}
		}

		// get things that were under the cursor -- clicked options.
		public virtual void getClickedObjects (float x, float y, List<VisualObject> res) {
		}

		public void setInputValue (string inputId, string value) {
			List<VisualInput> inputs = (popupContext as PopupContext2).getInputs ();
			foreach (VisualInput vi in inputs) {
				// Every input with this id is set, duplicates included.
				if (vi.id == inputId) {
					vi.setValue (value);
				}	
			}
		}

		public void performClickAction () {
			Dictionary<string,object> vars = new Dictionary<string,object> ();
			Dictionary<string,object> inputValues = (popupContext as PopupContext2).getInputValues ();
			Func<Dictionary<string,object>,object> callback = (popupContext as PopupContext2).callback;
			// Input values are copied into onClickDict under their ids, overwriting keys of the
			// same name. onClickDict must hold "action", because it is read by direct indexing.
			foreach (string s in inputValues.Keys) {
				onClickDict [s] = inputValues [s];
			}
			vars ["type"] = "buttonClicked";
			vars ["action"] = onClickDict ["action"];
			if (callback != null) {
				callback (onClickDict);
			}
		}

		public virtual void addOnClick (Dictionary<string,object> ocd) {
			GameObject go = this.getTransform ().gameObject;
			// An Image is preferred as the button's target graphic, with Border as the fallback.
			// If neither exists, no Button is added and only a debug line is logged, though
			// onClickDict is still stored.
			UnityEngine.UI.Graphic img = go.GetComponent<Image> ();
			if (img == null) {
				img = go.GetComponent<Border> ();
			}
			onClickDict = ocd;
			UnityAction cb = delegate() {
				this.performClickAction();
			};

			if (img != null) {
				Button button = go.AddComponent<Button> ();
				button.targetGraphic = img; // allows the highlight effects when the object is highlighted.
				button.onClick.AddListener (cb);
			} else {
				Logger.debug ("VisualObject.addOnClick: No targetImage found");
			}
		}

		public void objectClicked () {
		}
	}
}

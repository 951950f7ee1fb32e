/*
 * Hosts SDK popups. enterPopupSequence shows the modal background, and ShowMessage replaces any
 * current window with a new BratazoWindow2 built from the message and both stylesheets. The
 * waiting methods toggle a spinner, and exitPopupSequence removes the window and spinner and hides
 * the background.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SeldeVik
{
	// The popup host on the SDK's popup canvas: shows one message window at a time over the modal
	// background, and a spinner while a reply is awaited.
	public class BratazoPopupManager : MonoBehaviour
	{
		public static BratazoPopupManager instance;

		public PopupResources popupResources;
		public Image modalBackground;
		public float popupWidth = 500;

		static Stylesheet2 stylesheet2 = new Stylesheet2();
		Dictionary<string, object> stylesheet;
		BratazoWindow2 currentPopup;
		Image spinner;

		void Awake()
		{
			// The last instance to wake becomes the static instance.
			instance = this;
			modalBackground.gameObject.SetActive(false);
		}

		// stylesheet: { "<ElementType>": { "<cls>": { <fields of the element> } } }
		public static void setStylesheet2(object stylesheet)
		{
			Stylesheet2 s = new Stylesheet2();
			// Each top-level key names an element type in the SeldeVik namespace, and each class
			// under it is deserialized into that type and stored under the type's full name. The
			// shared sheet is replaced only after every entry is read.
			foreach (KeyValuePair<string, object> elt in (Dictionary<string, object>)stylesheet)
			{
				Type type = Type.GetType("SeldeVik." + elt.Key);
				foreach (KeyValuePair<string, object> cls in (Dictionary<string, object>)elt.Value)
				{
					s.setStyle(type.ToString(), cls.Key, (DocElement)Deserializer.instantiateFromData(type, cls.Value));
				}
			}
			stylesheet2 = s;
		}

		public void setStylesheet(Dictionary<string, object> stylesheet)
		{
			this.stylesheet = stylesheet;
		}

		public void ShowMessage(BratazoMessage msg, Func<Dictionary<string, object>, object> cb)
		{
			// Destroying the current window first keeps at most one window.
			destroyWindow();
			GameObject go = new GameObject("BratazoWindow2");
			go.transform.SetParent(modalBackground.transform);
			currentPopup = go.AddComponent<BratazoWindow2>();
			// The raw sheet goes to the window only if one was set; the typed sheet always travels
			// in the context.
			if (stylesheet != null)
			{
				currentPopup.setStylesheet(stylesheet);
			}
			PopupContext2 pc = new PopupContext2();
			pc.availablePopupWidth = popupWidth;
			pc.stylesheet = stylesheet2;
			currentPopup.BuildMessage(pc, popupResources, modalBackground, msg, cb);
		}

		public BratazoWindow2 getCurrentPopup()
		{
			return currentPopup;
		}

		public void destroyWindow()
		{
			if (currentPopup != null)
			{
				// Cleanup runs before the object is destroyed; clearing the field makes repeat
				// calls do nothing.
				currentPopup.Cleanup();
				Destroy(currentPopup.gameObject);
			}
			currentPopup = null;
		}

		public void enterPopupSequence()
		{
			Color c = modalBackground.color;
			// Keeps the background's color and takes only the alpha from the resources.
			modalBackground.color = new Color(c.r, c.g, c.b, popupResources.modalBackgroundAlpha);
			modalBackground.gameObject.SetActive(true);
		}

		public void exitPopupSequence()
		{
			destroyWindow();
			stopWaitingAnimation();
			modalBackground.gameObject.SetActive(false);
		}

		public void startWaitingAnimation()
		{
			if (spinner == null)
			{
				// Created once on first use under the background, then reused.
				spinner = new GameObject("Spinner", typeof(CanvasRenderer)).AddComponent<Image>();
				spinner.rectTransform.SetParent(modalBackground.transform);
				spinner.sprite = popupResources.m_spinnerSprite;
			}
			spinner.gameObject.SetActive(true);
		}

		public void stopWaitingAnimation()
		{
			if (spinner != null)
			{
				spinner.gameObject.SetActive(false);
			}
		}
	}
}

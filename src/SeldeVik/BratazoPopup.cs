/*
 * Abstract base for SDK popup windows: a subclass builds a message, given as raw data or as a
 * BratazoMessage, under a parent image with the callback cb, and reports its final size.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SeldeVik
{
	// A popup window: builds a message's visuals under the given parent image.
	public abstract class BratazoPopup : MonoBehaviour
	{
		public abstract void BuildMessage(PopupContext pc, PopupResources pr, Image parent, Dictionary<string, object> msg, Func<Dictionary<string, object>, object> cb);

		public abstract void BuildMessage(PopupContext pc, PopupResources pr, Image parent, BratazoMessage msg, Func<Dictionary<string, object>, object> cb);

		public abstract Vector2 finalSize();

		protected T AddLayout<T>(GameObject go) where T : Component
		{
			return go.AddComponent<T>();
		}
	}
}

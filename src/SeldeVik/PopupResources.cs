/*
 * Holds the sprites, colours, font, click sound and backdrop alpha that popup windows draw with,
 * as public fields set on a Unity component. The colours and alpha have defaults in code, while
 * every sprite, the font and the clip stay null until assigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SeldeVik
{
	public class PopupResources : MonoBehaviour {
		public AudioClip buttonClick;

		public Color m_buttonLabelColor = UnityEngine.Color.white;

		public Sprite m_windowBackground;

		public Sprite m_contentBackground;

		public Sprite m_scrollBackground;

		public Sprite m_transparentSprite;

		public Sprite m_solidWhiteSprite;

		public Sprite m_buttonNormal;

		public Sprite m_buttonPressed;

		public Sprite m_closeButtonNormal;

		public Sprite m_closeButtonPressed;

		public Sprite m_toggleOn;

		public Sprite m_toggleOff;

		public Color m_textFieldTextColor = UnityEngine.Color.black;

		public Color m_textFieldPlaceholderColor = UnityEngine.Color.gray;

		public Sprite m_textFieldNormal;
		
		public Sprite m_textFieldFocused;
		
		public Sprite m_placeholderImage;

		public Sprite m_logoFrame;

		public Sprite m_spinnerSprite;

		public Font m_font;

		public Color m_windowTitleColor = UnityEngine.Color.white;

		public Color m_windowContentColor = UnityEngine.Color.black;

		/// <summary>
		/// Defaults to 0.5; as a Unity alpha it would run from 0 (clear) to 1 (opaque).
		/// </summary>
		public float modalBackgroundAlpha = 0.5f;
	}

}

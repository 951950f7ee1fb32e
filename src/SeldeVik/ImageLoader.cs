/*
 * Shows a placeholder sprite when the image has none, downloads imageURL and shows the whole
 * texture as a centred sprite. An empty URL or a failed download leaves the placeholder and only
 * logs. A positive targetHeight resizes the RectTransform to that height.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace SeldeVik
{
	// Loads imageURL into uiImage; the placeholder image shows until it has arrived.
	public class ImageLoader : MonoBehaviour
	{
		public Image uiImage;
		public string imageURL;
		public float targetHeight;
		public bool square;
		public PopupResources popupResources;

		void Start()
		{
			StartCoroutine(load());
		}

		IEnumerator load()
		{
			if (popupResources != null && uiImage.sprite == null)
			{
				uiImage.sprite = popupResources.m_placeholderImage;
			}
			if (string.IsNullOrEmpty(imageURL))
			{
				yield break;
			}
			WWW www = new WWW(imageURL);
			yield return www;
			if (www.error != null)
			{
				Logger.debug("ImageLoader: " + imageURL + ": " + www.error);
				yield break;
			}
			Texture2D tex = www.texture;
			uiImage.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
			if (targetHeight > 0)
			{
				// The width keeps the texture's aspect ratio unless square is set: a 200×100
				// texture at targetHeight 50 gets width 100.
				float width = square ? targetHeight : targetHeight * tex.width / tex.height;
				uiImage.rectTransform.sizeDelta = new Vector2(width, targetHeight);
			}
		}
	}
}

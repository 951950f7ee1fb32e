/*
 * Shows the localized text for Key on the sibling UILabel, rewritten on enable and on language
 * change.
 */
using UnityEngine;

public class LocalizeUILabel : MonoBehaviour
{
	public string Key;

	private UILabel myUILabel;

	private void Awake()
	{
		myUILabel = GetComponent<UILabel>();
		myUILabel.vDShrinkToFit = true;
	}

	private void OnEnable()
	{
		UpdateLabel();
	}

	private void ChangedLanguage(LanguageCode code)
	{
		UpdateLabel();
	}

	public void UpdateLabel()
	{
		// Fetches the label again if the cached reference is empty, such as when this is called
		// before Awake.
		if (myUILabel == null)
		{
			myUILabel = GetComponent<UILabel>();
		}
		if (myUILabel != null)
		{
			myUILabel.text = Language.Get(Key);
			return;
		}
		Debug.LogError("No UILabel found Object Name:" + base.gameObject.name + " Key:" + Key);
	}
}

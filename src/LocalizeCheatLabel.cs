/*
 * Fills the sibling UILabel with the localized text for Key, refreshing it on enable and on
 * language change.
 */
using UnityEngine;

public class LocalizeCheatLabel : MonoBehaviour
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
		if (myUILabel == null)
		{
			myUILabel = GetComponent<UILabel>();
		}
		if (myUILabel != null)
		{
			// For example, text "ID: _PLAYERID_" with DatabaseID "42" shows "ID: 42", and an unset
			// preference leaves an empty string.
			myUILabel.text = Language.Get(Key).Replace("_PLAYERID_", PlayerPrefs.GetString("DatabaseID"));
			return;
		}
		Debug.LogError("No UILabel found Object Name:" + base.gameObject.name + " Key:" + Key);
	}
}

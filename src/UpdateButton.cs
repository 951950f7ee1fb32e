/*
 * Holds an App Store ID and a market package name, set in the inspector.
 */
using UnityEngine;

public class UpdateButton : MonoBehaviour
{
	public string AppStoreID;
	public string MarketPackageName;

	void OnClick()
	{
	}
}

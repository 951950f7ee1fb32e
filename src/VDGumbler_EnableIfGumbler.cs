using UnityEngine;

/// <summary>
/// This script is for disabling/enabling GUI_Elements etc in Gumbler
/// </summary>
public class VDGumbler_EnableIfGumbler : MonoBehaviour {

	void OnEnable() {
		if (Gumbler.isGumblerGame())
			gameObject.SetActive(false);
		else
			gameObject.SetActive(true);
	}

}

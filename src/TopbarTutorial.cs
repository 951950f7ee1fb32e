using UnityEngine;
using System.Collections.Generic;

public class TopbarTutorial : MonoBehaviour {
	// Script that reaches all the button that will be disabled during the tutorial
	// and will remove this script at the end of the tutorial.
	public List<BoxCollider> myButtons;

	void OnEnable () {
		if (NordeRen.UserPrefs.GetBool("StartIntroLevel", false)) {
			for (int i = 0; i < myButtons.Count; i++) {
				myButtons[i].enabled = false;
			}
		} else {
			for (int i = 0; i < myButtons.Count; i++) {
				myButtons[i].enabled = true;
			}
			Destroy(this);
		}
	}
}

/*
 * Each time the bar is enabled, it reads the saved StartIntroLevel flag and disables every listed
 * button collider while the flag is set, re-enabling them otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

public class BottombarRoot : MonoBehaviour {

	public List<BoxCollider> myButtons;

	void  OnEnable(){
		
		if(NordeRen.UserPrefs.GetBool("StartIntroLevel")) {
			for(int i=0;i<myButtons.Count;i++){
				myButtons[i].enabled = false;
			}
		}
		else {
			for(int i=0;i<myButtons.Count;i++){
				myButtons[i].enabled = true;
			}
		}
		
	}
}

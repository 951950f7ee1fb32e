/*
 * On every enable, records ShopSelection as the last tracked screen.
 */
using UnityEngine;
using SeldeVik;

public class Screen_ShopSelection : MonoBehaviour {
	private bool once = false;

	void Start () {
	
	}

	void Update () {
	
	}

	void OnEnable () {
		BratazoScreenTracker.SetLastScreen(BratazoScreenTracker.TrackScreen.ShopSelection);
	}
}

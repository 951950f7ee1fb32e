/*
 * Each time this object is enabled, records CurrencyShop as the last Bratazo-tracked screen.
 */
using SeldeVik;
using UnityEngine;

public class Bratazo_AddCurrencyScreen : MonoBehaviour {

	void Start () {
	
	}

    void OnEnable()
    {
        BratazoScreenTracker.SetLastScreen(BratazoScreenTracker.TrackScreen.CurrencyShop);
    }
}

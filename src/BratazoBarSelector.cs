/*
 * Each time it is enabled, it shows barWithBratazo only when the engine's bratazoMode is
 * "visible", and otherwise shows barWithoutBratazo instead.
 */
using UnityEngine;

public class BratazoBarSelector : MonoBehaviour {

	public GameObject barWithoutBratazo;
	public GameObject barWithBratazo;

	void OnEnable(){


		if(SeldeVik.BratazoEngine.instance.bratazoMode == "visible"){

			barWithBratazo.SetActive(true);
			barWithoutBratazo.SetActive(false);
			
		}else{
			
			barWithBratazo.SetActive(false);
			barWithoutBratazo.SetActive(true);
		
		}



	}

}

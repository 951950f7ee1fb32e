/*
 * Each frame, enables the button's collider only while the Bratazo engine is ready, and sets the
 * UILabel on this object to the user's kps value, or to "Offline".
 */
using UnityEngine;

public class BratazoUpdatePointDisplay : MonoBehaviour {

    public BoxCollider enableButton;

	// Use this for initialization
	void Start () {
	}

    // Update is called once per frame
    void Update()
    {
        enableButton.enabled = SeldeVik.BratazoEngine.instance.ready;

        if (SeldeVik.BratazoEngine.instance.ready)
        {
            GetComponent<UILabel>().text = SeldeVik.BratazoEngine.instance.userManager.getUserStatus().kps.ToString();
        }
        else
        {
            GetComponent<UILabel>().text = "Offline";
        }
    }
}

/*
 * Map element that opens the Gumbler screen on click, is clickable only while StartIntroLevel is
 * 0, and forwards presses and drags to the scene's MapSwitcher.
 */
using UnityEngine;

public class VDGumbler_InfoScreen : MonoBehaviour {

	private MapSwitcher myMapSwitcher = null;
	private BoxCollider myBoxCollider = null;  

    void Awake()
	{
		myBoxCollider = GetComponent<BoxCollider>();
		myMapSwitcher = (MapSwitcher)GameObject.FindObjectOfType(typeof(MapSwitcher));
		if(myMapSwitcher == null)
		{
			Debug.LogError("MapSwitcher not found in Scene");
			return;
		}
    }

	void OnEnable() {
		if (NordeRen.UserPrefs.GetInt("StartIntroLevel", 0) == 0) {
			myBoxCollider.enabled = true;
		}
		else {
			myBoxCollider.enabled = false;
		}
	}

	void OnClick()
	{        
		// Clicks are ignored while the map camera moves; otherwise the main flow FSM gets
		// GlobalToGumblerScreen.
		if(myMapSwitcher.CameraIsMoving)
		{
			return;
		}            
		RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_MAIN).SendEvent("GlobalToGumblerScreen");
    }
	
    /// <summary>
    /// Forwarding keeps the MapSwitcher responding to touches that land on this collider.
    /// </summary>
    void OnPress(bool isPressed)
    {
        if (myMapSwitcher != null)
        {
            myMapSwitcher.OnPress(isPressed);
        }
    }

    void OnDrag(Vector2 delta)
    {
        if (myMapSwitcher != null)
        {
            myMapSwitcher.OnDrag(delta);
        }
    }
}

/*
 * Adds CustomUtility.CurrentFOV to the camera's field of view once at Awake and, while forceFov is
 * set, reapplies that result every frame.
 */
using UnityEngine;

public class CameraFOVChanger : MonoBehaviour {

    public bool forceFov = false;
    float myFov;
	// Use this for initialization
	void Awake ()
    {
        GetComponent<Camera>().fieldOfView += CustomUtility.CurrentFOV;
        myFov = GetComponent<Camera>().fieldOfView;
	}
	
	// Update is called once per frame
    void Update ()
    {
        if (forceFov)
            GetComponent<Camera>().fieldOfView = myFov;
	}
}

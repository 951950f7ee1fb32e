/*
 * Sets a box collider's size from the screen size in pixels, rescaled so the screen height used
 * falls between 640 and 768, then adds a fixed offset.
 */
using UnityEngine;

public class AdjustColliderSizeWithScreenRes : MonoBehaviour 
{
	public GameObject myObject;
	public Vector2 myOffset;
	public BoxCollider myCollider;

	// Use this for initialization
	void Start () 
	{
		Vector3 newScale = myObject.transform.localScale;
		newScale.x = Screen.width;
		newScale.z = Screen.height;

		float screenHeight = Screen.height;
		float minHeight = 640.0f;
		float maxHeight = 768.0f; 

		// Example: a 720x480 screen scales by 640/480 and becomes 960x640, and a 1536-high screen
		// scales by 0.5.
		if(screenHeight < minHeight)
		{
			newScale *= minHeight / screenHeight; 
		}
		if(screenHeight > maxHeight)
		{
			newScale *= maxHeight / screenHeight; 
		}

		myCollider.size = new Vector3(newScale.x + myOffset.x, newScale.z + myOffset.y, 1.0f);
	}
}

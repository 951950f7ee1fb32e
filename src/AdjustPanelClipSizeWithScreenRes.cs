/*
 * Sets a UI panel's clip height from the screen height, rescaled to between 640 and 768, plus an
 * offset; the clip centre is kept.
 */
using UnityEngine;

public class AdjustPanelClipSizeWithScreenRes : MonoBehaviour 
{
	public GameObject myObject;
	public Vector2 myOffset;
	public UIPanel myPanel;

	// Use this for initialization
	void Start () 
	{
		Vector3 newScale = myObject.transform.localScale;
		newScale.x = Screen.width;
		newScale.z = Screen.height;

		float screenHeight = Screen.height;
		float minHeight = 640.0f;
		float maxHeight = 768.0f; 

		if(screenHeight < minHeight)
		{
			newScale *= minHeight / screenHeight; 
		}
		if(screenHeight > maxHeight)
		{
			newScale *= maxHeight / screenHeight; 
		}

		// Only the height follows the screen; the clip width is always 1400 whatever the screen
		// width, e.g. 640 + myOffset.y on a 480-high screen.
		myPanel.clipRange = new Vector4(myPanel.clipRange.x, myPanel.clipRange.y, 1400, newScale.z + myOffset.y);
	}
}

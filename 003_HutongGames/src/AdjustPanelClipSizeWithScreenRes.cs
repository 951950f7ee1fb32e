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

		float tmpHeight = Screen.height;
		float min = 640.0f;
		float max = 768.0f; 

		if(tmpHeight < min)
		{
			newScale *= min / tmpHeight; 
		}
		if(tmpHeight > max)
		{
			newScale *= max / tmpHeight; 
		}

		myPanel.clipRange = new Vector4(myPanel.clipRange.x, myPanel.clipRange.y, 1400, newScale.z + myOffset.y);
	}
}

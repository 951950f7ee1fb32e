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

		myCollider.size = new Vector3(newScale.x + myOffset.x, newScale.z + myOffset.y, 1.0f);
	}
}

/*
 * Gives animation events a Disable hook that deactivates this GameObject.
 */
using UnityEngine;

public class Animation_Disable : MonoBehaviour {
	public Animation_Disable()
	{
	}
	
	void Disable()
	{
		gameObject.SetActive(false);
	}
}

/*
 * Holds an index for a scrollable ball; its OnPress handler is empty.
 */
using UnityEngine;

public class ScrollableBallObject : MonoBehaviour 
{
	public int myIndex;
	
	void OnPress()
	{
	}
}

/*
 * Acts as a background drag surface for the carousel: a drag stops the spring and cancels
 * snapping, and a release starts the delayed snap.
 */
using UnityEngine;

public class DraggableArea : MonoBehaviour 
{
	public CenterOnClosestObject myClosestObjManager;
	private bool myDrag = false;
	
	private void OnDrag (Vector2 delta)
	{
		myClosestObjManager.DisableCurrentSpring();
		myDrag = true;
		myClosestObjManager.myCDActive = false;
	}
	
	private void OnPress (bool isPressed)
	{
		if (myDrag == true && !isPressed)
		{
			myClosestObjManager.OnDragRelease();
			myDrag = false;
		}
	}
}

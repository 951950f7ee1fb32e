/*
 * Snaps a swipeable carousel to its nearest item. Releasing a drag starts a 0.2-second countdown,
 * and Update then centers the item with the smallest GetDist. Any new drag, whether on the
 * carousel, an item or the DraggableArea, stops the current item's spring and cancels the
 * countdown. Items get their index from their position in the list when added through AddObject.
 */
using UnityEngine;
using System.Collections.Generic;

public class CenterOnClosestObject : MonoBehaviour 
{
	public List<CenterOnObject> myObjects;
	private bool myDrag = false;
	public bool myCDActive = false;
	/// <summary>
	/// This is the delay between releasing a drag and snapping; each release restarts the countdown
	/// from this value.
	/// </summary>
	private float myCD = 0.2f;
	private float myCDTimer = 0.2f;
	private int myCurrentIndex = 0;
	
	public void OnDragRelease()
	{
		myCDActive = true;
		myCDTimer = myCD;
	}
	
	public void CenterClosestObj()
	{
		int closestIndex = 0;
		// The search starts at 10000, so index 0 stays chosen unless an item is closer. Example:
		// distances 3.2, 0.4 and 1.1 give index 1.
		float closestDist = 10000.0f;
		for (int i = 0; i < myObjects.Count; ++i)
		{
			float dist = myObjects[i].GetDist();
			if (dist < closestDist)
			{
				closestDist = dist;
				closestIndex = i;
			}	
		}
		
		// The index is kept so a later drag can stop this item's spring through
		// DisableCurrentSpring.
		myCurrentIndex = closestIndex;
		myObjects[closestIndex].Center();
	}
	
	private void Update()
	{
		if (myCDActive == true)
		{
			myCDTimer -= Time.deltaTime;
			if (myCDTimer <= 0.0f)
			{
				myCDActive = false;
				myCDTimer = myCD;
				CenterClosestObj();			
			}
		}
	}
	
	public void DisableCurrentSpring()
	{
		if (myCurrentIndex >= 0 && myCurrentIndex < myObjects.Count)
		{
			myObjects[myCurrentIndex].DisableSpring();	
		}
	}
	
	private void OnPress (bool isPressed)
	{
		if (myDrag == true && !isPressed)
		{
			myDrag = false;
			OnDragRelease();
		}
	}
	
	private void OnDrag (Vector2 delta)
	{
		DisableCurrentSpring();
		myDrag = true;
		myCDActive = false;
	}
	
	public void CenterFirstObject()
	{
		if (myObjects.Count > 0)
		{
			myObjects[0].Center();
		}
	}
	
	public void UnloadBalls(int anIndex)
	{
		for (int i = 0; i < myObjects.Count; ++i)
		{
			// This keeps a window of five textures loaded around the centered item. Example:
			// anIndex 5 keeps 3 to 7 and unloads the rest; anIndex 0 keeps 0 to 2.
			if (i < anIndex - 2 || i > anIndex + 2)
			{
				myObjects[i].UnloadMaterial();	
			}
		}
	}
	
	public void CenterOnSpecificObject(int anIndex)
	{
		if (anIndex < myObjects.Count)
		{
			myObjects[anIndex].Center();	
		}
	}
	
	public void SetLockLabelOnSpecificObject(int anIndex, string aString)
	{
		if (anIndex < myObjects.Count)
		{
			myObjects[anIndex].SetLockLabel(aString);	
		}
	}
	
	public void SetStateOnSpecificObject(int anIndex, SerializableData.ShopLevelState aState)
	{
		if (anIndex < myObjects.Count)
		{
			myObjects[anIndex].SetState(aState);	
		}
	}
	
	public void SetMaterialOnSpecificObject(int anIndex, string aMaterial)
	{
		if (anIndex < myObjects.Count)
		{
			myObjects[anIndex].SetMaterial(aMaterial);	
		}
	}
	
	public void AddObject(CenterOnObject anObject)
	{
		// The index equals the list position because it is read before Add.
		anObject.myIndex = myObjects.Count;
		myObjects.Add(anObject);
	}
}

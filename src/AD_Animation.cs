/*
 * Plays a start clip on activation and an end clip on deactivation, hiding the object only after
 * playback stops. Animation events set flags that Update acts on: one hides the object, the other
 * hard-deactivates every linked popup. HardDeactivate skips the end clip.
 */
using SerializableData;
using UnityEngine;
using System.Collections.Generic;

public class AD_Animation : AD_Base
{
	public string myStartAnimation;
	public string myEndAnimation;
	private bool mySetInactive = false;

	private bool myDeactivateLinkedObjectsFlag = false;

	public List<AD_Animation> myLinkedObjects = null;

	/// <summary>
	/// Play, rewind, sample and stop applies the first frame, so a popup reopened after its end
	/// clip starts from its initial pose.
	/// </summary>
	private void ResetAnimation(Animation anAnimation)
	{
		anAnimation.Play();
		anAnimation.Rewind();
		anAnimation.Sample();
		anAnimation.Stop();
	}

	public override void Activate ()
	{
		myIsActive = true;
		gameObject.SetActive(true);
		Animation aAnimation = gameObject.GetComponent<Animation>();
		ResetAnimation(aAnimation);
		aAnimation.Play(myStartAnimation);
	}
	
	public override void Deactivate ()
	{
		gameObject.GetComponent<Animation>().Play(myEndAnimation);
	}

	//Called by animations on the gameobject
	public void EndAnimationCallback()
	{
		mySetInactive = true;
	}

	//Called by animations
	private void DeactivateMyLinkedObjects()
	{
		myDeactivateLinkedObjectsFlag = true;
	}

	private void Update()
	{
		if(mySetInactive && GetComponent<Animation>().isPlaying == false)
		{
			myIsActive = false;
			mySetInactive = false;
			gameObject.SetActive(false);
		}

		if(myDeactivateLinkedObjectsFlag == true)
		{
			for(int i = 0; i < myLinkedObjects.Count; ++i)
			{
				myLinkedObjects[i].HardDeactivate();
			}
			myDeactivateLinkedObjectsFlag = false;
		}
	}

	public void HardDeactivate()
	{
		Reset();
		gameObject.SetActive(false);
	}

	public void Reset()
	{
		myIsActive = false;
		mySetInactive = false;
		gameObject.GetComponent<Animation>().Stop();
	}
}

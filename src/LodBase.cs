/*
 * A base component that calls the subclass's Lod on Awake and on every PM_LOD_CHANGED message,
 * whenever its myLodLevel is at or below LodManager's global level.
 */
using UnityEngine;

public abstract class LodBase : MonoBehaviour 
{
	public LodLevel myLodLevel;
	
	// Use this for initialization
	void Awake () 
	{
		CheckLod();
		
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_LOD_CHANGED);
	}

	void CheckLod()
	{
		if (myLodLevel <= LodManager.myLodLevel)
		{
			Lod();
		}
	}
	
	protected abstract void Lod();
	
	void OnDestroy()
	{
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_LOD_CHANGED);
	}
	
	void ReceiveMessage(EventMessage aMessage)
	{
		CheckLod();
	}
}

/*
 * Forwards an animation event's message type to the Postmaster as a message without user data.
 */
using UnityEngine;



public class Animation_PM_Message : MonoBehaviour {
	
	public Animation_PM_Message()
	{
	}
	
	void OnEvent(PMMessageType aMessageType)
	{
		Postmaster.GetInstance().SendMessage(aMessageType);
	}
}

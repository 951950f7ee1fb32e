/*
 * A base popup that only shows or hides its object and tracks myIsActive; subclasses override
 * SendADMessage to take their data.
 */
using SerializableData;
using UnityEngine;

public class AD_Base : MonoBehaviour
{
	public bool myIsActive = false;

	public virtual void Activate ()
	{
		myIsActive = true;
		gameObject.SetActive(true);
	}
	
	public virtual void Deactivate ()
	{
		myIsActive = false;
		gameObject.SetActive(false);
	}

	public virtual void SendADMessage(PopupMessage aMessage)
	{
		
	}
}

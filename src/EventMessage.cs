/*
 * Carries one Postmaster message: a type that selects the subscriber list, plus optional user
 * data. Send delivers it at once, while SendOnLoad queues it until Postmaster.SendLoadMessages
 * runs.
 */
using UnityEngine;

public class EventMessage
{
	
	private PMMessageType myType;
	private object myUserData;
	
	public EventMessage()
	{
		myUserData = null;
		myType = PMMessageType.NR_OF_MESSAGE_TYPES;
	}
	
	~EventMessage()
	{
		
	}
	
	public PMMessageType PMMessageType {
        
		get
		{
			return myType;
		}
		set
		{
			
			myType = value;
		}
    }

    public void Send()
    {
        Postmaster.GetInstance().DistributeMessage(this);
    }
    
    public void SendOnLoad()
    {
        Postmaster.GetInstance().DistributeMessageOnLoad(this);
    }

    public object UserData {
        get
        {
            return myUserData;
        }
        set
        {
            myUserData = value;
        }
    }
	
}

/*
 * Publish-subscribe hub that keeps one list of subscriber callbacks per PMMessageType, indexed by
 * the enum's integer value. A single instance lives in a static field, set by OnEnable or created
 * on first use by GetInstance. A message is either delivered at once to every subscriber of its
 * type, or queued by DistributeMessageOnLoad and delivered in order by SendLoadMessages, which
 * then empties the queue.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class Postmaster : ScriptableObject
{
    private List<List<Action<EventMessage>>> myDistributionList;
    private List<EventMessage> myMessagesToSendOnLoad;

    private static Postmaster myInstance = null;

    void OnEnable()
    {
        DebugUtils.Assert(myInstance == null, "Postmaster already created");
        if(myInstance == null)
        {
            myInstance = this;
        }
        myMessagesToSendOnLoad = new List<EventMessage>(10);
        // Creates one list for each type from 0 up to NR_OF_MESSAGE_TYPES, so every real type
        // value indexes a list; the sentinel value itself has none.
        myDistributionList = new List<List<Action<EventMessage>>>((int)PMMessageType.NR_OF_MESSAGE_TYPES);
        for (int i = 0; i < (int)PMMessageType.NR_OF_MESSAGE_TYPES; i++)
        {
            List<Action<EventMessage>> subscribers = new List<Action<EventMessage>>(5);
            myDistributionList.Add(subscribers);
        }
    }

    void OnDestroy()
    {
    }

    public static Postmaster GetInstance()
    {
        if( myInstance == null )
        {
			CustomUtility.Log("Postmaster created in GetInstance()");
            myInstance = ScriptableObject.CreateInstance("Postmaster") as Postmaster;
        }
        return myInstance;
    }
    
    public void AddSubsriber(Action<EventMessage> aSubscriberFunction, PMMessageType aMessageType)
    {
        // Delegates compare equal when their target and method match, so adding the same handler
        // twice for one type is ignored.
        if( myDistributionList[(int)aMessageType].Contains(aSubscriberFunction) == false )
        {
            myDistributionList[(int)aMessageType].Add(aSubscriberFunction);
        }
        else
        {
			CustomUtility.Log("Postmaster: Subscriber already added:" + aMessageType.ToString());
        }
    }

    public void RemoveSubscriber(Action<EventMessage> aSubscriberFunction, PMMessageType aMessageType)
    {
        myDistributionList[(int)aMessageType].Remove(aSubscriberFunction);
    }

    public void DistributeMessage(EventMessage aMessage)
    {
        int idx = (int)aMessage.PMMessageType;

        // A subscriber may remove itself while it is being called, so the count is tracked. When
        // the list shrinks and the current subscriber has left its slot, i steps back so that the
        // entry which slid into the current slot still runs. Example: with three subscribers, the
        // first removes itself at i=0, the count drops from 3 to 2, i returns to 0, and the old
        // second subscriber runs next. A later subscriber removed leaves i where it is.
        int knownCount = myDistributionList[idx].Count;
        for (int i = 0; i < myDistributionList[idx].Count; i++)
        {
            Action<EventMessage> current = myDistributionList[idx][i];
            current(aMessage);

            if (knownCount > myDistributionList[idx].Count)
            {
                if (i >= myDistributionList[idx].Count || myDistributionList[idx][i] != current)
                    i--;

                knownCount = myDistributionList[idx].Count;
            }
            else if (knownCount < myDistributionList[idx].Count)
            {
                knownCount = myDistributionList[idx].Count;
            }
        }
    }

    public void SendMessage(PMMessageType aMessageType)
    {
        EventMessage message = new EventMessage();
        message.PMMessageType = aMessageType;
        message.Send();
    }

    public void SendMessage(PMMessageType aMessageType, object someUserData)
    {
        EventMessage message = new EventMessage();
        message.PMMessageType = aMessageType;
        message.UserData = someUserData;
        message.Send();
    }

    public void DistributeMessageOnLoad(EventMessage aMessage)
    {
        myMessagesToSendOnLoad.Add(aMessage);
    }
    public void SendLoadMessages()
    {
        for (int i = 0; i < myMessagesToSendOnLoad.Count; ++i)
        {
            DistributeMessage(myMessagesToSendOnLoad[i]);
        }
        myMessagesToSendOnLoad.Clear();
    }
}

/*
 * Shows and hides popup screens through a PlayMaker state machine, driven by Postmaster messages.
 * Each screen is the myPopUps entry at its PopUpScreen value; a show or hide sets an FSM
 * game-object variable to that entry and sends an FSM event. myPopupCounter counts open popups and
 * chooses Show or Replace, and Hide or HideLast. Requests arriving while the FSM is outside its
 * idle states are stored, and each PM_POPUPQUEUE message handles the oldest one.
 */
using UnityEngine;
using System.Collections.Generic;
using HutongGames.PlayMaker;

public class PopUpStruct
{
	public PopUpScreen myScreen;
	public string myUniqueID;
	public SerializableData.PopupMessage myMessage;
	/// <summary>
	/// When false, a show while popups are open stacks the new one and increments the counter
	/// instead of replacing.
	/// </summary>
	public bool myClosePrevious = true;

	public PopUpStruct()
	{
			
	}

	public PopUpStruct(PopUpScreen aPopUpScreen) 
	{
		myScreen = aPopUpScreen;
	}
}


public class PopUpManager : MonoBehaviour 
{
	/// <summary>
	/// Indexed by casting PopUpScreen to int, so list order must match the enum.
	/// </summary>
	public List<AD_Base> myPopUps;
	/// <summary>
	/// Read by other components, e.g. RateManager, to decide whether to queue a popup instead of
	/// showing it.
	/// </summary>
	[HideInInspector] public int myPopupCounter = 0;

	private PlayMakerFSM myFsm;
	private List<PopupQueueData> myPopupQueue = new List<PopupQueueData>();

	/// <summary>
	/// When false, direct show messages are dropped; hides and queued entries still run.
	/// </summary>
	public bool myIsActive = true;

	void Awake()
	{
		myFsm = GetComponent<PlayMakerFSM>();

		// Registers itself on RootSingleton so other code, e.g. RateManager, can reach it.
		RootSingleton.instance.myPopupManager = this;
	}

	void OnEnable()
   	{
   		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_GUI_SHOW_POP_UP);
   		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_GUI_HIDE_POP_UP);
   		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_GUI_QUEUE_MAP_POP_UP);
   		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_GUI_UNQUEUE_MAP_POP_UP);
   		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_GUI_HIDE_ALL_POPUPS);
   		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_GUI_POPUPMANAGER_TOGGLE);
   		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_POPUPQUEUE);
   	}

   	private void OnDisable()
   	{
   		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_GUI_SHOW_POP_UP);
   		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_GUI_HIDE_POP_UP);
   		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_GUI_QUEUE_MAP_POP_UP);
   		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_GUI_UNQUEUE_MAP_POP_UP);
   		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_GUI_HIDE_ALL_POPUPS);
   		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_GUI_POPUPMANAGER_TOGGLE);
   		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_POPUPQUEUE);
   	}

   	public void AddPopupToQueue(PopupQueueData someData)
   	{
   		myPopupQueue.Add(someData);
   	}

   	private void ShowPopup(PopUpStruct aPopup)
   	{
		if(myPopUps[(int)aPopup.myScreen].gameObject.activeSelf == false)
		{
			// Replace swaps the open popup for the new one, so the counter is unchanged; with one
			// open, showing another keeps the count at 1.
			if(myPopupCounter > 0 && aPopup.myClosePrevious)
			{
				myPopUps[(int)aPopup.myScreen].SendADMessage(aPopup.myMessage);

				FsmGameObject tmpFSMObject = myFsm.FsmVariables.GetFsmGameObject("ReplacePopupTransform");
				tmpFSMObject.Value = myPopUps[(int)aPopup.myScreen].gameObject;

				myFsm.SendEvent("Replace");

				CustomUtility.Log("REPLACE.. NEW POPUPCOUNT: " + myPopupCounter.ToString());

			}
			else
			{
				++myPopupCounter;
				myPopUps[(int)aPopup.myScreen].SendADMessage(aPopup.myMessage);

				FsmGameObject tmpFSMObject = myFsm.FsmVariables.GetFsmGameObject("PopUpTransform");
				tmpFSMObject.Value = myPopUps[(int)aPopup.myScreen].gameObject;

				myFsm.SendEvent("Show");

				CustomUtility.Log("SHOW." + aPopup.myScreen.ToString() + ". NEW POPUPCOUNT: " + myPopupCounter.ToString());
			}
		}
	}
	/// <summary>
	/// Unlike the struct overload, no message is sent to the popup and any open popup is always
	/// replaced.
	/// </summary>
	private void ShowPopup(PopUpScreen aPopup)
	{
		if(myPopUps[(int)aPopup].gameObject.activeSelf == false)
		{
			if(myPopupCounter > 0)
			{
				FsmGameObject tmpFSMObject = myFsm.FsmVariables.GetFsmGameObject("ReplacePopupTransform");
				tmpFSMObject.Value = myPopUps[(int)aPopup].gameObject;

				myFsm.SendEvent("Replace");
				CustomUtility.Log("REPLACE.. NEW POPUPCOUNT: " + myPopupCounter.ToString());
			}
			else
			{
				++myPopupCounter;

				FsmGameObject tmpFSMObject = myFsm.FsmVariables.GetFsmGameObject("PopUpTransform");
				tmpFSMObject.Value = myPopUps[(int)aPopup].gameObject;

				myFsm.SendEvent("Show");
				CustomUtility.Log("SHOW.. NEW POPUPCOUNT: " + myPopupCounter.ToString());
			}
		}
	}

   	private void ReceiveMessage(EventMessage aMessage)
   	{
   		if(aMessage.PMMessageType == PMMessageType.PM_GUI_SHOW_POP_UP)
		{
			if(myIsActive == false)
				return;


			// Only these two FSM states accept requests at once; otherwise the request waits until
			// PM_POPUPQUEUE messages drain it.
			if(myFsm.ActiveStateName == "Idle" || myFsm.ActiveStateName == "ShowIdle")
			{
				// Exact type comparison: a payload of any other type is ignored.
				if(aMessage.UserData.GetType() == typeof(PopUpStruct))
				{
					PopUpStruct popUp = (PopUpStruct)aMessage.UserData;
					ShowPopup(popUp);
				}
				else if (aMessage.UserData.GetType() == typeof(PopUpScreen))
				{
					PopUpScreen popUp = (PopUpScreen)(int)aMessage.UserData;
					ShowPopup(popUp);
				}
			}
			else
			{
				PopupQueueData data;
				data.myIsShow = true;
				data.myObject = aMessage.UserData;
				myPopupQueue.Add(data);
			}
		}
		else if(aMessage.PMMessageType == PMMessageType.PM_GUI_HIDE_POP_UP)
   		{
			// With nothing counted open, hide requests are dropped, not queued.
			if(myPopupCounter <= 0)
				return;

			PopUpScreen popUp = (PopUpScreen)(int)aMessage.UserData;

			if(myFsm.ActiveStateName == "Idle" || myFsm.ActiveStateName == "ShowIdle")
			{
				if(myPopUps[(int)popUp].gameObject.activeSelf == true)
				{
					--myPopupCounter;

					FsmGameObject tmpFSMObject = myFsm.FsmVariables.GetFsmGameObject("PopUpTransform");
					tmpFSMObject.Value = myPopUps[(int)popUp].gameObject;

					// HideLast is sent when this hide brings the count to zero, e.g. 1 to 0;
					// otherwise Hide.
					if(myPopupCounter > 0)
					{
						myFsm.SendEvent("Hide");
					}
					else
					{
						myFsm.SendEvent("HideLast");
					}
				}
			}
			else
			{
				PopupQueueData data;
				data.myIsShow = false;
				data.myObject = aMessage.UserData;
				myPopupQueue.Add(data);
			}
   		}
   		else if(aMessage.PMMessageType == PMMessageType.PM_GUI_HIDE_ALL_POPUPS)
   		{

   		}
   		else if(aMessage.PMMessageType == PMMessageType.PM_GUI_POPUPMANAGER_TOGGLE)
   		{
   			myIsActive = (bool)aMessage.UserData;
   		}
   		else if(aMessage.PMMessageType == PMMessageType.PM_POPUPQUEUE)
   		{
   			// Handles only the oldest entry per message, and checks neither the FSM state nor
   			// myIsActive.
   			if(myPopupQueue.Count > 0)
			{
				if(myPopupQueue[0].myIsShow)
				{
					if(myPopupQueue[0].myObject.GetType() == typeof(PopUpStruct))
					{
						PopUpStruct popUp = (PopUpStruct)myPopupQueue[0].myObject;
						ShowPopup(popUp);
					}
					else if (myPopupQueue[0].myObject.GetType() == typeof(PopUpScreen))
					{
						PopUpScreen popUp = (PopUpScreen)(int)myPopupQueue[0].myObject;
						ShowPopup(popUp);
					}
				}
				else
				{
					PopUpScreen popUp = (PopUpScreen)(int)myPopupQueue[0].myObject;

					if(myPopUps[(int)popUp].gameObject.activeSelf == true && myPopupCounter > 0)
					{
						--myPopupCounter;

						FsmGameObject tmpFSMObject = myFsm.FsmVariables.GetFsmGameObject("PopUpTransform");
						tmpFSMObject.Value = myPopUps[(int)popUp].gameObject;

						if(myPopupCounter > 0)
						{
							myFsm.SendEvent("Hide");
						}
						else
						{
							myFsm.SendEvent("HideLast");
						}
					}
				}

				// The entry is removed even when it changed nothing, e.g. the screen was already
				// visible.
				myPopupQueue.RemoveAt(0); 
			}
   		}
   	}

   	/// <summary>
   	/// Indexes by enum value; a value beyond the list throws ArgumentOutOfRangeException.
   	/// </summary>
   	public AD_Base GetPopup(PopUpScreen aScreenID)
   	{
   		return myPopUps[(int)aScreenID];
   	}
}

/*
 * Shows the challenge notification count on a child label and hides the object when the count is
 * zero; Setup runs at Awake and on every count notification from the Postmaster, which is
 * unsubscribed in OnDestroy.
 */
using UnityEngine;

public class ActivateOnChallenge : MonoBehaviour 
{
	private UILabel myLabel;

	void Awake()
	{
		myLabel = GetComponentInChildren<UILabel>();
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_CHALLENGE_COUNT_NOTIFICATION);

		Setup();
	}

	void OnDestroy()
	{
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_CHALLENGE_COUNT_NOTIFICATION);
	}

	void ReceiveMessage(EventMessage aMessage)
	{
		if (aMessage.PMMessageType == PMMessageType.PM_CHALLENGE_COUNT_NOTIFICATION)
		{
			Setup();
		}
	}

	void Setup()
	{
		if (RootSingleton.instance.myChallengeNotificationCount == 0)
		{
			// The subscription survives deactivation, so a later nonzero count shows the object
			// again.
			gameObject.SetActive(false);
		}
		else
		{
			myLabel.text = RootSingleton.instance.myChallengeNotificationCount.ToString();
			gameObject.SetActive(true);
		}
	}
}

/*
 * Hides its GameObject when a game starts and shows it again when a game exits or ends, or when an
 * in-game disable override message is posted.
 */
using UnityEngine;

public class DisableIngame : MonoBehaviour
{
	/// <summary>
	/// Subscriptions last from Start until OnDestroy, not enable to disable, so the object keeps
	/// receiving messages while inactive and can turn itself back on.
	/// </summary>
	void Start()
	{
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_OVERRIDE_INGAME_DISABLE);
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_GAME_START);
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_GAME_EXIT);
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_GAME_END);
	}

	private void OnDestroy()
	{
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_OVERRIDE_INGAME_DISABLE);
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_GAME_START);
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_GAME_EXIT);
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_GAME_END);
	}

    private void ReceiveMessage(EventMessage aMessage)
    {
        if (aMessage.PMMessageType == PMMessageType.PM_GAME_START)
        {
            gameObject.SetActive(false);
            return;
        }

        // Every subscribed type except PM_GAME_START reaches this line and reactivates the object.
        gameObject.SetActive(true);
    }
}

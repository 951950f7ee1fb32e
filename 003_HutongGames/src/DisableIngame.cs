using UnityEngine;

public class DisableIngame : MonoBehaviour
{
	void Start()
	{
		Postmaster.GetInstance().AddSubsriber(RecieveMessage, PMMessageType.PM_OVERRIDE_INGAME_DISABLE);
		Postmaster.GetInstance().AddSubsriber(RecieveMessage, PMMessageType.PM_GAME_START);
		Postmaster.GetInstance().AddSubsriber(RecieveMessage, PMMessageType.PM_GAME_EXIT);
		Postmaster.GetInstance().AddSubsriber(RecieveMessage, PMMessageType.PM_GAME_END);
	}

	private void OnDestroy()
	{
		Postmaster.GetInstance().RemoveSubscriber(RecieveMessage, PMMessageType.PM_OVERRIDE_INGAME_DISABLE);
		Postmaster.GetInstance().RemoveSubscriber(RecieveMessage, PMMessageType.PM_GAME_START);
		Postmaster.GetInstance().RemoveSubscriber(RecieveMessage, PMMessageType.PM_GAME_EXIT);
		Postmaster.GetInstance().RemoveSubscriber(RecieveMessage, PMMessageType.PM_GAME_END);
	}

    private void RecieveMessage(EventMessage aMessage)
    {
        if (aMessage.PMMessageType == PMMessageType.PM_GAME_START)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);
    }
}

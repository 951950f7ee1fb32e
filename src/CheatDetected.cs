/*
 * Shows its GameObject only while the stored "Banned" user preference is exactly "true", checking
 * on Awake and on each banned message.
 */
using UnityEngine;

public class CheatDetected : MonoBehaviour {

	// Use this for initialization
	void Awake ()
	{
	    // Subscribed from Awake until OnDestroy, so it still hears the message while inactive.
	    Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_BANNED);

        CheckBan();
	}

    void OnDestroy()
    {
        Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_BANNED);
    }

    void ReceiveMessage(EventMessage aMsg)
    {
        CheckBan();
    }

    void CheckBan()
    {
        bool isBanned = (NordeRen.UserPrefs.GetString("Banned", "false") == "true");

        gameObject.SetActive(isBanned);
    }
}

/*
 * Shows the blocker object while the current player has no Facebook login and hides it once they
 * do. The check runs in Awake and on every OnEnable, and a PM_FACEBOOK_LOGGED_IN message hides the
 * blocker immediately.
 */
using UnityEngine;

public class GUI_FB_Blocker : MonoBehaviour
{

    public GameObject myBlocker;

    private void Awake()
    {
        if (RootSingleton.instance.CurrentPlayer.myUser.myIsFacebookID)
        {
            myBlocker.SetActive(false);
        }
        else
        {
            myBlocker.SetActive(true);
        }
        // Subscribed from Awake to OnDestroy, so the login message is received even while the
        // component is disabled.
        Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_FACEBOOK_LOGGED_IN);
    }

    private void OnDestroy()
    {
        Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_FACEBOOK_LOGGED_IN);
    }
    
    private void OnEnable()
    {
        if (RootSingleton.instance.CurrentPlayer.myUser.myIsFacebookID)
        {
            myBlocker.SetActive(false);
        }
        else
        {
            myBlocker.SetActive(true);
        }
    }

    private void ReceiveMessage(EventMessage msg)
    {
        if (msg.PMMessageType == PMMessageType.PM_FACEBOOK_LOGGED_IN)
        {
            // Hides without re-reading the user flag; only the next OnEnable can show the blocker
            // again.
            myBlocker.SetActive(false);
        }
    }    
}

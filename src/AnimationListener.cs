/*
 * Plays a named clip when a PM_GUI_PLAY_ANIMATION message carries a name listed in myAnimations.
 * The subscription made in Awake is removed in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimationListener : MonoBehaviour
{
    public List<string> myAnimations;

    private void Awake()
    {
        Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_GUI_PLAY_ANIMATION);
    }

    private void OnDestroy()
    {
        Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_GUI_PLAY_ANIMATION);
    }

    private void ReceiveMessage(EventMessage aMsg)
    {
        if (aMsg.PMMessageType == PMMessageType.PM_GUI_PLAY_ANIMATION)
        {
            // UserData must be a string or the cast throws; only the first matching name is
            // played.
            string anAnimation = (string)aMsg.UserData;
            for (int i = 0; i < myAnimations.Count; ++i)
            {
                if (myAnimations[i] == anAnimation)
                {
                    GetComponent<Animation>().Play(myAnimations[i]);
                    return;
                }
            }
        }
    }
}

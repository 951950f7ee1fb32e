/*
 * On click, raises this button's string event with its own message, or, when redirected, raises
 * another button's event with that button's message. Nothing happens if the chosen event has no
 * subscribers or the other button is unset.
 */
using System;
using UnityEngine;

public class GUI_Action_Button : MonoBehaviour
{
    [HideInInspector]
    public event Action<string> myAction;

    public bool myUseAnotherAction = false;
    public GUI_Action_Button myAnotherButton;
    [HideInInspector]
    public string myMessage = string.Empty;

    private void OnClick()
    {
        if (!myUseAnotherAction)
        {
            if (myAction != null)
            {
                myAction(myMessage);
            }
        }
        else
        {
            if (myAnotherButton != null
            && myAnotherButton.myAction != null)
            {
                myAnotherButton.myAction(myAnotherButton.myMessage);
            }
        }
    }
}

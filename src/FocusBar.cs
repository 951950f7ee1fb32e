/*
 * Drives the in-game focus meter from Postmaster messages. It subscribes in Awake and unsubscribes
 * in OnDestroy. PM_GAME_FOCUSBAR sets the slider from a float, PM_GUI_FOCUS_TOGGLE plays the start
 * or end animation from a bool, and PM_GAME_TIMES_UP resets the slider to zero. A paused GoKit
 * tween that scales the background's x to 0 is built once and kept.
 */
using UnityEngine;

public class FocusBar : MonoBehaviour
{
	public UISlider myProgressBar = null;
    public Animation myFocusAnimation;
    public string myStartAnimation;
    public string myEndAnimation;
	private bool myIsInvisible = false;

    private GoTween myStartTween;

    public Transform myBackgroundTransform;
    public GameObject myFocusEffect;

    private void Awake()
    {
        Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_GAME_FOCUSBAR);
        Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_GUI_FOCUS_TOGGLE);
        Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_GAME_TIMES_UP);

        myProgressBar.sliderValue = 0.0f;

        // The tween is built paused, so it does nothing until played. It squashes x to 0 over 0.3
        // seconds.
        myStartTween = Go.to(myBackgroundTransform, 0.3f, new GoTweenConfig()
            .scale(new Vector3(0.0f, 1.0f, 1.0f))
            .startPaused()
            );

        // The tween survives completion so it can be replayed; because it is never removed
        // automatically, OnDestroy destroys it.
        myStartTween.autoRemoveOnComplete = false;
    }
    private void OnDestroy()
    { 
        myStartTween.destroy();

        Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_GAME_FOCUSBAR);
        Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_GUI_FOCUS_TOGGLE);
        Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_GAME_TIMES_UP);
    }

    private void OnEnable()
    {
        // Play, Rewind, Sample and Stop apply the first frame of the default clip and then halt
        // it, so the bar starts in its initial pose on every enable.
        myFocusAnimation.Play();
        myFocusAnimation.Rewind();
        myFocusAnimation.Sample();
        myFocusAnimation.Stop();
    }

    private void ReceiveMessage(EventMessage aMessage)
    {
        if (aMessage.PMMessageType == PMMessageType.PM_GAME_FOCUSBAR)
        {
            // UserData must be a boxed float; unboxing any other type throws InvalidCastException.
            myProgressBar.sliderValue = (float)aMessage.UserData;
        }
        else if (aMessage.PMMessageType == PMMessageType.PM_GUI_FOCUS_TOGGLE)
        {
			// UserData must be a boxed bool. True turns on the effect object and plays the start
			// clip; false plays the end clip.
			if((bool)aMessage.UserData)
			{
                myFocusEffect.SetActive(true);
				myFocusAnimation.Play(myStartAnimation);
			}
			else
			{
				myFocusAnimation.Play(myEndAnimation);
			}
            
        }
        else if (aMessage.PMMessageType == PMMessageType.PM_GAME_TIMES_UP)
        {
            myProgressBar.sliderValue = 0.0f;
        }
    }
}

/*
 * Drives a tutorial focus bar: two backgrounds tween between their own scale and zero X scale, a
 * slider shows progress, and an Animation plays fever clips. The tweens start paused and are kept
 * after completion so ActivateBar and DeactivateBar can replay them either way.
 */
using UnityEngine;

public class TutorialFocusBar : MonoBehaviour {
	public UISlider myProgressBar;
	public Animation myFocusAnimation;
	public string myStartAnimation;
	public string myEndAnimation;
	private GoTween myStartTween;
	private GoTween myStartTween2;
	public Transform myBackgroundTransform;
	public Transform myBackgroundTransform2;
	public GameObject myFocusEffect;

	void Awake () {
		myProgressBar.sliderValue = 0f;
		// With the relative flag false the target is the absolute scale (0,1,1); forward collapses
		// X in 0.3 s and backwards restores it.
		myStartTween = Go.to(myBackgroundTransform, 0.3f, new GoTweenConfig().scale(new Vector3(0f, 1f, 1f), false).startPaused());
		myStartTween.autoRemoveOnComplete = false;
		myStartTween2 = Go.to(myBackgroundTransform2, 0.3f, new GoTweenConfig().scale(new Vector3(0f, 1f, 1f), false).startPaused());
		myStartTween2.autoRemoveOnComplete = false;
		DeactivateBar();
	}

	void OnDestroy () {
		myStartTween.destroy();
		myStartTween2.destroy();
	}

	void OnEnable () {
		// Play, Rewind, Sample and Stop pose the object at the start of the default clip without
		// leaving it playing.
		myFocusAnimation.Play();
		myFocusAnimation.Rewind();
		myFocusAnimation.Sample();
		myFocusAnimation.Stop();
	}

	public void ActivateBar () {
		myStartTween.playBackwards();
		myStartTween2.playBackwards();
	}

	public void DeactivateBar () {
		myProgressBar.sliderValue = 0f;
		myStartTween.playForward();
		myStartTween2.playForward();
	}

	public void ActivateFever () {
		myFocusAnimation.Play(myStartAnimation);
		myFocusEffect.SetActive(true);
		Postmaster.GetInstance().SendMessage(PMMessageType.PM_GAME_AIMING_LINE, true);
		MasterAudio.PlaySound("FeverActivated");
		MasterAudio.PlaySound("InFeverMode");
	}

	public void DeactivateFever () {
		myFocusAnimation.Play(myEndAnimation);
	}

	public void SetScore (float aPercent) {
		myProgressBar.sliderValue = aPercent;
	}
}

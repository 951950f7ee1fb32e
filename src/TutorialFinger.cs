/*
 * Repeats a tutorial hint: when the timer reaches myMaxTimer, a tween chain fades the finger in,
 * taps it three times and fades it out. The chain tweens myAlpha, which Update copies to the
 * sprite while myIsFadeing is set; the chain's completion resets the timer so the hint repeats.
 */
using UnityEngine;

public class TutorialFinger : MonoBehaviour
{
	public Transform myFinger;
	public UISprite myFingerSprite;
	public bool myDirectStart;
	public GoUpdateType myUpdateType;
	public float myMaxTimer = 5f;
	public float myStartDelay = 0.5f;
	private Vector3 myStartScale = new Vector3(1f, 1f, 1f);
	private GoTweenChain myTweenChain;
	private float myTimer;
	private bool myIsFadeing;

	public float myAlpha { get; set; }

	public bool myStartTimer { get; set; }

	private void Awake()
	{
		myAlpha = 0f;
		myFinger.localScale = myStartScale;
		// A tap is 0.1 s down to 0.85 scale and 0.1 s back; both tweens are appended three times.
		GoTween aScaleUpTween = new GoTween(myFinger, 0.1f, new GoTweenConfig().scale(new Vector3(0.85f, 0.85f, 0.85f)).setUpdateType(myUpdateType));
		aScaleUpTween.setOnCompleteHandler(OnTweenComplete);
		GoTween aScaleDownTween = new GoTween(myFinger, 0.1f, new GoTweenConfig().scale(myStartScale).setUpdateType(myUpdateType));
		aScaleDownTween.setOnCompleteHandler(OnTweenComplete);
		// floatProp finds myAlpha by name, so the property must keep that name and stay writable.
		GoTween aFadeInTween = new GoTween(this, 0.2f, new GoTweenConfig().floatProp("myAlpha", 1f).setUpdateType(myUpdateType).onComplete(OnTweenComplete));
		aFadeInTween.id = 0;
		aFadeInTween.setOnCompleteHandler(OnTweenComplete);
		// The fade-out calls the handler when it starts, so per-frame copying resumes for the
		// falling alpha.
		GoTween aFadeOutTween = new GoTween(this, 0.2f, new GoTweenConfig().floatProp("myAlpha", 0f).setUpdateType(myUpdateType).onStart(OnTweenComplete));
		aFadeOutTween.id = 1;
		aFadeOutTween.setOnCompleteHandler(OnTweenComplete);
		myTweenChain = new GoTweenChain();
		myTweenChain.append(aFadeInTween).appendDelay(0.1f);
		myTweenChain.append(aScaleUpTween).append(aScaleDownTween).appendDelay(0.5f);
		myTweenChain.append(aScaleUpTween).append(aScaleDownTween).appendDelay(0.5f);
		myTweenChain.append(aScaleUpTween).append(aScaleDownTween);
		myTweenChain.appendDelay(0.1f).append(aFadeOutTween);
		myTweenChain.autoRemoveOnComplete = false;
		myTweenChain.setOnCompleteHandler(OnTweenComplete);
		myTweenChain.id = 2;
	}

	private void OnDestroy()
	{
		myTweenChain.destroy();
	}

	private void OnTweenComplete(AbstractGoTween aTween)
	{
		// On id 0 the current alpha is copied once and per-frame copying stops; id 1 turns it back
		// on.
		if (aTween.id == 0)
		{
			myIsFadeing = false;
			myFingerSprite.alpha = myAlpha;
		}
		else
		{
			if (aTween.id == 1)
			{
				myIsFadeing = true;
			}
			else
			{
				if (aTween.id == 2)
				{
					ResetFingerTimer();
				}
			}
		}
	}

	private void OnEnable()
	{
		ResetFingerTimer();
		// The first hint comes myStartDelay (0.5 s by default) after enabling, or on the next
		// frame with myDirectStart.
		myTimer = myMaxTimer - myStartDelay;
		if (myDirectStart)
		{
			myTimer = myMaxTimer;
		}
	}

	public void ResetFingerTimer()
	{
		myIsFadeing = false;
		myTimer = 0f;
		myStartTimer = true;
		myAlpha = 0f;
		myFingerSprite.alpha = myAlpha;
		myFinger.localScale = myStartScale;
		myTweenChain.rewind();
	}

	private void Update()
	{
		if (myStartTimer)
		{
			myTimer += Time.deltaTime;
			if (myTimer >= myMaxTimer)
			{
				myStartTimer = false;
				myIsFadeing = true;
				myTweenChain.restart(true);
			}
		}
		if (myIsFadeing)
		{
			myFingerSprite.alpha = myAlpha;
		}
	}
}

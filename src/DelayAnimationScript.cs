/*
 * Holds an Animation at its first frame on enable, then plays a named state after a delay.
 */
using UnityEngine;

public class DelayAnimationScript : MonoBehaviour
{
    //Just play a simple animation after a certain delay...
    public float myDelayTime = 0.3f;
    public string myAnimationState;

    private float myDelayTimer;
    private Animation myAnimation;

	private void Awake()
	{
        myAnimation = GetComponent<Animation>();
    }

    private void OnEnable()
    {
        myDelayTimer = 0.0f;
        // Play, Rewind, Sample then Stop pose the object at the clip's first frame and leave it
        // stopped while the delay runs.
        myAnimation.Play();
        myAnimation.Rewind();
        myAnimation.Sample();
        myAnimation.Stop();
    }

	void Update ()
    {
        myDelayTimer += Time.deltaTime;

        if (myDelayTimer >= myDelayTime)
        {
            myAnimation.Play(myAnimationState);
            myDelayTimer = 0.0f;
        }
    }
}

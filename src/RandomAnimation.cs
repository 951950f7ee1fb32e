/*
 * On each enable, plays one clip chosen at random from the Animation component's states.
 */
using UnityEngine;

public class RandomAnimation : MonoBehaviour {

    void OnEnable()
    {
        Animation anim = GetComponent<Animation>();
        // The int overload excludes the maximum, so rnd lies in 0 to count-1.
        int rnd = Random.Range(0, anim.GetClipCount());
        int cntr = 0;
        foreach (AnimationState state in anim)
        {
            if(cntr == rnd)
            {
                anim.Play(state.name);
            }
            cntr++;
        }
    }


}

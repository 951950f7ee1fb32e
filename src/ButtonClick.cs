/*
 * Plays the ButtonClick sound through Master Audio whenever OnClick runs.
 */
using UnityEngine;

public class ButtonClick : MonoBehaviour 
{
    void OnClick ()
    {
        MasterAudio.PlaySound ("ButtonClick");
    }
}

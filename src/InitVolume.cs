/*
 * Applies the saved music and sound volumes from PlayerPrefs to Master Audio once at startup.
 */
using UnityEngine;

public class InitVolume : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
        MasterAudio.PlaylistMasterVolume = PlayerPrefs.GetFloat("PlayerMusicVolume");
        MasterAudio.MasterVolumeLevel = PlayerPrefs.GetFloat("PlayerSoundVolume");
   	}
}

/*
 * Switches the assigned mySpinner object on and off; mySpinner must be set before either call.
 */
using UnityEngine;

public class AdLoadingSpinnerScript : MonoBehaviour
{
    public GameObject mySpinner;

    public void StartSpinner()
    {
        mySpinner.SetActive(true);
    }

    public void StopSpinner()
    {
        mySpinner.SetActive(false);
    }
}

/*
 * Declares a click handler with an empty body, so clicking does nothing.
 */
using UnityEngine;

public class NewsButton : MonoBehaviour {
    void OnClick ()
    {
    }
}

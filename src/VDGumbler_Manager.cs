using UnityEngine;

/// <summary>
/// Gumbler Manager.
/// </summary>
public class VDGumbler_Manager : MonoBehaviour {

}

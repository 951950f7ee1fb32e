/*
 * Records the push device token in PlayerPrefs under DeviceToken, and resets it to NoToken when
 * the failure callback runs.
 */
using UnityEngine;

public class UrbanRemoteNotification : MonoBehaviour
{
	#region Private Variables
	private string myToken = "NoToken";
	#endregion

	private void Awake()
	{
	}

	private void RemotePushToken(string deviceToken)
	{
		myToken = deviceToken;
		PlayerPrefs.SetString("DeviceToken", myToken);
	}
	
	private void RemotePushTokenFail(string error)
	{
		myToken = "NoToken";
		PlayerPrefs.SetString("DeviceToken", myToken);
	}
}

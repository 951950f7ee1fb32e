/*
 * On click, asks the Facebook organizer singleton to cancel its post-login share.
 */
using UnityEngine;

public class CancelPrepareShareFacebook : MonoBehaviour
{
	
	private void OnClick()
	{
		FacebookOrganizer.GetInstance().CancelShowShareAfterFBLogin();
	}
}

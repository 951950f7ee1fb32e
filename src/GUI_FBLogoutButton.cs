/*
 * Logs out through the shared FacebookOrganizer instance whenever OnClick runs.
 */
using UnityEngine;

public class GUI_FBLogoutButton : MonoBehaviour
{
    public SetupAccountPopup myOptions;

    private void OnClick()
    {
        FacebookOrganizer.GetInstance().Logout(false);
    }
}

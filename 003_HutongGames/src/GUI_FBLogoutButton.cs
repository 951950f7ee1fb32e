using UnityEngine;

public class GUI_FBLogoutButton : MonoBehaviour
{
    public Options myOptions;

    private void OnClick()
    {
        FacebookOrganizer.GetInstance().Logout(false);
    }
}

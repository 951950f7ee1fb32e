/*
 * When NGUI sends OnClick, posts a Bratazo event of kind "bratazoSettings" to open settings.
 */
using UnityEngine;
using System.Collections.Generic;
using SeldeVik;

public class BratazoSettingsClick : MonoBehaviour {

    void OnClick()
    {
        Debug.Log("Opening Bratazo Settings");
        BratazoHelper.SendBratazoEvent(new Dictionary<string, object>() { { "kind", "bratazoSettings" } });
    }
}

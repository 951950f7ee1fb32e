/*
 * When NGUI sends OnClick, posts a Bratazo event of kind "bratazoMenu" to open its menu.
 */
using UnityEngine;
using System.Collections.Generic;
using SeldeVik;

public class BratazoMenuClick : MonoBehaviour {


    void OnClick()
    {
        Debug.Log("Opening Bratazo Menu");
        BratazoHelper.SendBratazoEvent(new Dictionary<string, object>() { { "kind", "bratazoMenu" } });
    }
}

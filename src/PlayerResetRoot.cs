/*
 * Lets the player reset their account. Clicking hides the button, shows a loading view, calls
 * CheatReset on the current user, then posts the user ID, the stored preferences JSON and device
 * data to a backend script. If the reply holds a reset marker, a banned message goes out through
 * the Postmaster; on an error or any other reply the button returns.
 */
using UnityEngine;
using System.Collections;
using System;

public class PlayerResetRoot : MonoBehaviour
{
    public GameObject myResetButton;
    public GameObject myLoading;

    public void ClickButton()
    {
        this.myResetButton.SetActive (false);

        this.myLoading.SetActive (true);

        RootSingleton.instance.CurrentPlayer.myUser.CheatReset();

        // Started by name, so renaming ConnectToServer would break this call without a compile
        // error.
        StartCoroutine ("ConnectToServer");
    }

    void OnEnable()
    {
        this.myResetButton.SetActive (true);
        this.myLoading.SetActive (false);
    }

    /// <summary>
    /// Puts the view back so the player can retry. Unity also calls a method named Reset in the
    /// editor.
    /// </summary>
    void Reset()
    {
        this.myResetButton.SetActive (true);
        this.myLoading.SetActive (false);
    }

    IEnumerator ConnectToServer()
    {
        var user = RootSingleton.instance.CurrentPlayer.myUser;

        string deviceID = SystemInfo.deviceUniqueIdentifier;

        string json = NordeRen.UserPrefs.GetJson ();

        string deviceToken = PlayerPrefs.GetString ("DeviceToken", "notoken");

        string requestHash = "notimplemented";

        WWWForm form = new WWWForm();

        form.AddField ("FBID", user.myUserID);

        form.AddField ("JSON", json);

        var userData = new System.Collections.Generic.Dictionary<string, object>();

        userData ["DEVICEID"] = deviceID;

        userData ["DEVICETOKEN"] = deviceToken;

        userData ["USERAVG"] = RootSingleton.instance.CurrentPlayer.myAverage.GetAverage();


        form.AddField ("userData", userData.toJson ());

        WWW request = new WWW(InitHandler.backendAdress + "ResetPlayerOnBan.php?dummy=9", form);

        yield return request;

        if (!string.IsNullOrEmpty(request.error))
        {
            CustomUtility.Log("error:  " + request.error);
            Reset();
            yield break;
        }

        CustomUtility.Log(request.text);

        RequestCheck(request, ref json);
    }

    void RequestCheck(WWW aRequest, ref string aJson)
    {
        // Any other reply, including empty text, restores the button.
        if (aRequest.text.Contains("RESETED_SERVER_DATA:"))
        {
            Postmaster.GetInstance().SendMessage (PMMessageType.PM_BANNED);
            return;
        }
        Reset ();

    }


}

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

        StartCoroutine ("ConnectToServer");
    }

    void OnEnable()
    {
        this.myResetButton.SetActive (true);
        this.myLoading.SetActive (false);
    }

    void Reset()
    {
        this.myResetButton.SetActive (true);
        this.myLoading.SetActive (false);
    }

    IEnumerator ConnectToServer()
    {
        var user = RootSingleton.instance.CurrentPlayer.myUser;

        string deviceID = SystemInfo.deviceUniqueIdentifier;

        string jason = NordeRen.UserPrefs.GetJson ();

        string deviceToken = PlayerPrefs.GetString ("DeviceToken", "notoken");

        string requestHash = "notimplemented";

        WWWForm form = new WWWForm();

        form.AddField ("FBID", user.myUserID);

        form.AddField ("JSON", jason);

        var dic = new System.Collections.Generic.Dictionary<string, object>();

        dic ["DEVICEID"] = deviceID;

        dic ["DEVICETOKEN"] = deviceToken;

        dic ["USERAVG"] = RootSingleton.instance.CurrentPlayer.myAverage.GetAverage();


        form.AddField ("userData", dic.toJson ());

        WWW myRequest = new WWW(InitHandler.backendAdress + "ResetPlayerOnBan.php?dummy=9", form);

        yield return myRequest;

        if (!string.IsNullOrEmpty(myRequest.error))
        {
            CustomUtility.Log("error:  " + myRequest.error);
            Reset();
            yield break;
        }

        CustomUtility.Log(myRequest.text);

        RequestCheck(myRequest, ref jason);
    }

    void RequestCheck(WWW aRequest, ref string aJson)
    {
        if (aRequest.text.Contains("RESETED_SERVER_DATA:"))
        {
            Postmaster.GetInstance().SendMessage (PMMessageType.PM_BANNED);
            return;
        }
        Reset ();

    }


}

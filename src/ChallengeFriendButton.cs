/*
 * Starts a friend-challenge match from a map button. Init builds the level key and points the
 * child map button's callback at OnClick. OnClick records the key and level type in MatchData,
 * shows the loading screen and runs the GetFriend coroutine through a Task. GetFriend posts to the
 * backend and parses the opponent JSON; on success it charges the fee and fires the
 * start-challenge FSM event. Each failure path hides the loading screen and re-arms the button.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Collections.Generic;
using System;

public class ChallengeFriendButton : GUI_BaseItem
{
    public GameObject myActiveObject;
    public GameObject myLockedObject;
    public GUI_BaseItem myChildItem;

    private LevelType myLevelType;
    private Animation myAnimation;
    bool myIsPlayAnimation = false;
    string myKey;
    Task myTask;
    private bool hasClicked;

    public override void Init(int aMapIndex)
    {
        base.Init(aMapIndex);
        myLevelType = LevelType.LT_CHALLENGE_FRIEND;
        // For map index 0 this gives "COURT_1_LT_CHALLENGE_FRIEND", because the enum's ToString
        // yields the member name.
        myKey = "COURT_" + (myMapIndex + 1).ToString() + "_" + myLevelType.ToString();
        myAnimation = GetComponent<Animation>();
        myChildItem.Init(myMapIndex);
        myChildItem.GetComponent<GUI_MapButton>().myCallBack = OnClick;

        // Creating the Task here means myTask is already set by the time OnDestroy calls Stop on
        // it.
        myTask = new Task(GetFriend(), false);
    }

    private void OnDestroy()
    {
        myTask.Stop();
    }

    public override void Setup()
    {
        myChildItem.myFsmTransition = myFsmTransition;
        myChildItem.Setup();

    }

    protected virtual void OnEnable()
    {
        UnlockImmediate();
    }
    public virtual void UnlockImmediate()
    {
        myActiveObject.SetActive(true);
        if (myLockedObject)
        {
            myLockedObject.SetActive(false);
        }
    }


    void OnClick()
    {
        // Blocks repeat clicks while a request is in flight. GetFriend clears the flag on each
        // failure path but leaves it set once a match starts.
        if (hasClicked)
        {
            return;
        }
        hasClicked = true;
        MatchData.myCurrentLevelKey = myKey;
        MatchData.myCurrentLevelType = myLevelType;

        myTask = new Task(GetFriend(), true);

        Postmaster.GetInstance().SendMessage(PMMessageType.PM_LOADING_SCREEN, true);
    }

    IEnumerator GetFriend()
    {
        WWWForm form = new WWWForm();
        form.AddField("FBID", "123456789");

        WWW request = new WWW(InitHandler.backendAdress + "Challenge/GetOpponentData.php", form);

        yield return request;

        if (!string.IsNullOrEmpty(request.error))
        {
            CustomUtility.Log("ERROR, GetFriend " + "");
            hasClicked = false;
            Postmaster.GetInstance().SendMessage(PMMessageType.PM_LOADING_SCREEN, false);
            yield break;
        }
        CustomUtility.Log(request.text);
        if (request.text.Contains("<FOUND_PLAYER>"))
        {
            // The JSON follows the marker: for "x<FOUND_PLAYER>{...}", element 1 is "{...}". If
            // the marker appears twice, only the text between the first two markers is kept.
            string jsonString = request.text.Split(new string[] { "<FOUND_PLAYER>" }, StringSplitOptions.None)[1];
            Dictionary<string, object> opponentData = (Dictionary<string, object>)PelvoViaNew.jsonDecode(jsonString);
            if (opponentData != null)
            {
                MatchInfo info = RootSingleton.instance.CurrentMatchInfo;
                info.myOpponentData = opponentData;
                MatchData.myChallengeFee = 500;
                // The pot holds both players' fees: 2 × 500 = 1000.
                info.myPot = 2 * MatchData.myChallengeFee;
                RootSingleton.instance.CurrentPlayer.RequestCoinTransaction(MatchData.myChallengeFee);

                FacebookOrganizer.GetInstance().LoadUserData(opponentData);
            }
            else
            {
                hasClicked = false;
                Postmaster.GetInstance().SendMessage(PMMessageType.PM_LOADING_SCREEN, false);
                yield break;
            }
            CustomUtility.Log("USER_FOUND");
            CustomUtility.Log(jsonString);
            // On this success path the loading screen is left showing; only the failure paths hide
            // it.
            RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_MAIN).SendEvent("GlobalToStartChallenge");
        }
        else
        {
            hasClicked = false;
            Postmaster.GetInstance().SendMessage(PMMessageType.PM_LOADING_SCREEN, false);
        }
    }
}

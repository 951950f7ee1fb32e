/*
 * On click, sets the match type to friend challenge, then fires "ChallengeSetup" on the
 * challenge-friend flow FSM, so that flow already sees the new type.
 */
using UnityEngine;

public class GUI_EndScreen_ChallengeAgain : MonoBehaviour
{
    private void OnClick()
    {
        MatchData.myCurrentLevelType = LevelType.LT_CHALLENGE_FRIEND;
        RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_CHALLENGE_FRIEND).SendEvent("ChallengeSetup");
    }
}

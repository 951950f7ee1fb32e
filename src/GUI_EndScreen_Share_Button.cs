/*
 * PrepareShareButton picks a Facebook title, description and tracking reference from the finished
 * match, and must be called before a click, or the shared strings are null. A click shares
 * straight away for a Facebook-linked player. Otherwise it stores the prepared share with the
 * organizer and shows the need-Facebook popup.
 */
using HutongGames.PlayMaker;
using UnityEngine;

public class GUI_EndScreen_Share_Button : MonoBehaviour
{
    private string myName, myDescription, myReference;
    /// <summary>
    /// Fixed caption sent with every share, also used as the title in the regular case.
    /// </summary>
    private string myCaption = "Slam Dunk Basketball 2";
    
    public void PrepareShareButton(MatchInfo aInfo, string aScore, string anAmount, string aOpponentName)
    {
        // Counts as a tournament win only in the final and only when the player won; earlier
        // rounds and a lost final fall through to the regular text.
        if (MatchData.myCurrentLevelType == LevelType.LT_TOURNAMENT &&
            aInfo.myIsInTournamentFinal &&
            aInfo.myPlayerWonFlag)
        {
            // Tournament Won!
            myName = Language.Get("SHARE_TOURNAMENT_WIN_TITLE");
            // Fills the placeholders, e.g. "_SCORE_" becomes aScore and "_AMOUNT_" becomes
            // anAmount.
            myDescription = Language.Get("SHARE_TOURNAMENT_WIN").Replace("_SCORE_", aScore).Replace("_AMOUNT_", anAmount);
            myReference = "sd_tournamentwon";
        }
        else if (MatchData.myCurrentLevelType == LevelType.LT_LEADERBOARD_FRIENDLY &&
            aInfo.myPlayerWonFlag)
        {
            // won a duel
            myName = Language.Get("SHARE_HEADTOHEAD_WIN_TITLE");
            myDescription = Language.Get("SHARE_HEADTOHEAD_WIN").Replace("_SCORE_", aScore).Replace("_AMOUNT_", anAmount);
            myReference = "sd_headtoheadwon";
        }
        else
        {
            // something else
            myName = myCaption;
            // The regular text fills only "_SCORE_"; anAmount and aOpponentName are not used.
            myDescription = Language.Get("SHARE_REGULAR").Replace("_SCORE_", aScore);
            myReference = "sd_regular";
        }
    }

    private void OnClick()
    {
        if (RootSingleton.instance.CurrentPlayer.myUser.myIsFacebookID)
        {
            FacebookOrganizer.GetInstance().ShareToFacebook(myDescription, myCaption, myName, myReference);
        }
        else
        {
            // facebook isnt logged in, so the prepared share is stored for later
            FacebookOrganizer.GetInstance().PreShareToFacebook(myDescription, myCaption, myName, myReference, null, false);
            
            PopUpStruct lPopUp = new PopUpStruct();
            lPopUp.myScreen = PopUpScreen.PUS_NEED_FACEBOOK;
            Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, lPopUp);
        }
    }
}

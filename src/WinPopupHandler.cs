/*
 * Shows a mini-game win popup for one LotteryPrize and pays the prize out when the collect button
 * is pressed. SetupWithPrize must run first: it stores the prize, turns on the icon matching its
 * ticket type, fills the amount label and builds the share text. The collect handler, hooked up in
 * Awake, credits the prize according to its ticket type and uses up a spin or scratcher according
 * to its lottery type. It then logs the prize, clears it and asks the postmaster to hide the
 * popup. Disabling the popup hides all four icons.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class WinPopupHandler : MonoBehaviour 
{
    public GameObject myCoinObject;
    public GameObject myFreeSpinObject;
    public GameObject myLuckyBallObject;
    public GameObject myScratcherObject;
    
    public GUI_Action_Button myCollectPrizeButton;
    
    public UILabel myAmountLabel;  
    
    public GUI_FB_Share_Button myFacebookShareButton;
    
    private LotteryPrize myCurrentPrize;
    
    
    ////////////////////////////////////////////////////////////////////////

    private void Awake()
    {
        // Subscribed once here, so the handler stays attached across enable and disable; it reads
        // myCurrentPrize, which only SetupWithPrize sets.
        myCollectPrizeButton.myAction += OnCollectPrizeButtonClick;
    }
    
    private void OnEnable()
    {
        MasterAudio.PlaySound( "MiniGameWinner" );
    }
    
    private void OnDisable()
    {
        myCoinObject.SetActive( false );
        myFreeSpinObject.SetActive( false );
        myLuckyBallObject.SetActive( false );
        myScratcherObject.SetActive( false );
    }
    
    ////////////////////////////////////////////////////////////////////////

    public void SetupWithPrize( LotteryPrize aPrize )
    {
        // Every icon is reset first, so a popup reused for a different prize shows only the new
        // icon; a ticket type outside the four cases leaves all icons hidden and adds no item
        // name.
        myCoinObject.SetActive( false );
        myFreeSpinObject.SetActive( false );
        myLuckyBallObject.SetActive( false );
        myScratcherObject.SetActive( false );
        
        myCurrentPrize = aPrize;
        
        myAmountLabel.text = GetPrizeAmount( myCurrentPrize.Amount );
        
        string fShareText = Language.Get("SHARE_MINIGAME_WIN");
        // The template's _ITEM_ placeholder becomes the amount plus the item name, e.g. 3 free
        // spins give "3 x " followed by the localized free-spin text.
        string itemText = myCurrentPrize.Amount.ToString() + " x ";
                
        if( myCurrentPrize.TicketType == LOTTERY_TICKET_TYPE.COIN )
        {
            myCoinObject.SetActive( true );
            itemText += Language.Get( "MINIGAMEWIN_COIN" );
        }
        else if( myCurrentPrize.TicketType == LOTTERY_TICKET_TYPE.FREE_SPIN )
        {
            myFreeSpinObject.SetActive( true );
            itemText += Language.Get( "MINIGAMEWIN_FREESPIN" );
        }
        else if( myCurrentPrize.TicketType == LOTTERY_TICKET_TYPE.SCRATCHER )
        {
            myScratcherObject.SetActive( true );
            itemText += Language.Get( "MINIGAMEWIN_SCRATCHER" );
        }
        else if( myCurrentPrize.TicketType == LOTTERY_TICKET_TYPE.BALL )
        {
            myLuckyBallObject.SetActive( true );
            itemText += Language.Get( "MINIGAMEWIN_BALL" );
        }
        
        fShareText = fShareText.Replace( "_ITEM_", itemText );
        
        myFacebookShareButton.myCaption = Language.Get("APPLICATION_NAME");
        myFacebookShareButton.myDescription = fShareText;
    }
    
    ////////////////////////////////////////////////////////////////////////

    private void OnCollectPrizeButtonClick( string aMessage )
    {
        // Coins are added straight to the player, while free spins and scratchers are requested
        // through the lottery manager with the prize amount.
        if( myCurrentPrize.TicketType == LOTTERY_TICKET_TYPE.COIN )
        {
            RootSingleton.instance.CurrentPlayer.AddCoins( myCurrentPrize.Amount );
        }
        else if( myCurrentPrize.TicketType == LOTTERY_TICKET_TYPE.FREE_SPIN )
        {
            RootSingleton.instance.myLotteryManager.GetSpinsFromServerCoroutine( myCurrentPrize.Amount );
        }
        else if( myCurrentPrize.TicketType == LOTTERY_TICKET_TYPE.SCRATCHER )
        {
            RootSingleton.instance.myLotteryManager.GetScratchersFromServerCoroutine( myCurrentPrize.Amount );
        }
        else if( myCurrentPrize.TicketType == LOTTERY_TICKET_TYPE.BALL )
        {
            // The ball prize ignores the amount: it adds AVIAN_LUCKY8 with 5.0 only when that key
            // is absent, so a repeat win leaves the stored value as it was, and the dictionary is
            // saved back in either case.
            Dictionary<string, object> fBallData = NordeRen.UserPrefs.GetDictionary( "PlayerBallStates" );
      
            if( fBallData != null )
            {
                if( !fBallData.ContainsKey( Balls.AVIAN_LUCKY8.ToString() ))
                    fBallData.Add( Balls.AVIAN_LUCKY8.ToString() , 5.0 );
                
                NordeRen.UserPrefs.SetDictionary( "PlayerBallStates", fBallData );   
                NordeRen.UserPrefs.Save();
            }
            else
            {
                // When the stored ball states can't be loaded no ball is granted, but the ticket
                // is still consumed below.
                CustomUtility.Log( "couldnt load ballstates (WinPopupHandler)" );   
            }
        }
        
        // Which ticket is consumed depends on the prize's lottery type, not its ticket type, and
        // the prize's tier selects it.
        if( myCurrentPrize.LotteryType == LOTTERY_TYPE.WHEEL )
        {
            RootSingleton.instance.myLotteryManager.RemoveUsedSpin( myCurrentPrize.Tier );
        }
        else if( myCurrentPrize.LotteryType == LOTTERY_TYPE.SCRATCHER )
        {
            RootSingleton.instance.myLotteryManager.RemoveUsedScratcher( myCurrentPrize.Tier );
        }
        
        MixPanelHelper.LogLotteryPrize( myCurrentPrize );
        
        // Cleared once paid out, so the next collect needs a fresh SetupWithPrize.
        myCurrentPrize = null;
        
        Postmaster.GetInstance().SendMessage( PMMessageType.PM_GUI_HIDE_POP_UP, PopUpScreen.PUS_MINI_GAME_SPINNER_WIN );
    }
    
    ////////////////////////////////////////////////////////////////////////

    private string GetPrizeAmount( int aAmount )
    {
        string text = aAmount.ToString();
        
        // Only amounts of 1000 and up go through the spaced formatting; smaller amounts keep the
        // plain ToString text.
        if ( aAmount >= 1000 )
        {
            text = CustomUtility.IntToSpacedString( aAmount );
        }
        
        return text;
    }
}

/*
 * Most methods build an event dictionary tagged with a "kind" string from game objects such as
 * purchasable items, ball levels, challenges and match info, and pass it through SendBratazoEvent
 * to BratazoEngine's shared instance. Nothing is sent while the engine's bratazoMode is
 * "disabled". A few methods act on the engine directly instead: they set its allowed priority or
 * register a Facebook identity. Some methods also read or write PlayerPrefs. notificationMessages
 * is a static cache that CacheNotificationMessages fills and GetNotificationMessage reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

using SeldeVik.MiniJSON;
using FyberPlugin;

using Prime31;

namespace SeldeVik
{
	public static class BratazoHelper
	{

		//Cached notification messages
		public static Dictionary<string, object> notificationMessages = null;

		/// <summary>
		/// Wraps the given dictionary in a BratazoEvent and hands it to the engine; any bratazoMode
		/// other than "disabled", such as "visible", lets it through.
		/// </summary>
		public static void SendBratazoEvent(Dictionary<string,object> evt){

			string evtStr = Json.Serialize(evt);

			BratazoEvent bratazoEvent = new BratazoEvent();

			bratazoEvent.dict=evt;

			if(BratazoEngine.instance.bratazoMode != "disabled")
			{
				BratazoEngine.instance.sendEvent(bratazoEvent);
			}

		}

		/// <summary>
		/// Sets the engine's allowed priority to 0, the opposite end of the range from the 255 that
		/// BlockBratazo sets.
		/// </summary>
		public static void UnblockBratazo(){
			
			Debug.Log("Unblocking Bratazo...");
			
			BratazoEngine.instance.setAllowedPriority(0);
			
		}
		
		public static void BlockBratazo(){
			
			Debug.Log("Blocking Bratazo...");
			
			BratazoEngine.instance.setAllowedPriority(255);
			
		}

		/// <summary>
		/// Refund and monetary purchase events carry the same item fields and receipt; only
		/// PurchaseMonetary adds the validated flag.
		/// </summary>
		public static void PurchaseRefunded(PurchasableItem item){

			Dictionary<string,object> evt = new Dictionary<string, object>();
			evt.Add("kind", "shopPurchaseRefunded");
			evt.Add("itemId",item.Id);
			evt.Add("itemName",item.name);
			evt.Add("priceAmount",item.priceInLocalCurrency);
			evt.Add("priceCurrency",item.isoCurrencySymbol);

			evt.Add("purchaseId","CHECK RECEIPT");
			evt.Add("receipt", item.receipt);

			SendBratazoEvent(evt);

		}

		public static void PurchaseMonetary(PurchasableItem item, bool validated){
			
			Dictionary<string,object> evt = new Dictionary<string, object>();
			evt.Add("kind", "shopPurchaseMonetary");
			evt.Add("itemId",item.Id);
			evt.Add("itemName",item.name);
			evt.Add("priceAmount",item.priceInLocalCurrency);
			evt.Add("priceCurrency",item.isoCurrencySymbol);

			evt.Add("purchaseId","CHECK RECEIPT");
			evt.Add("receipt",item.receipt);
			evt.Add("validated",validated);
			
			SendBratazoEvent(evt);
			
		}


		/// <summary>
		/// msg must hold a "reference" entry that is a string, or the lookup or cast throws after
		/// the share event has already been sent; that reference is then persisted as fb_lastref.
		/// </summary>
		public static void FacebookShare(Dictionary<string,object> msg){

			Dictionary<string,object> evt = new Dictionary<string, object>();
			evt.Add("kind", "shareClicked");
			evt.Add("message", msg);

			SendBratazoEvent(evt);

			PlayerPrefs.SetString("fb_lastref",(string)msg["reference"]);
			PlayerPrefs.Save();

		}

		/// <summary>
		/// Keeps the caller's dictionary itself, so later changes to it show through
		/// GetNotificationMessage.
		/// </summary>
		public static void CacheNotificationMessages(Dictionary<string, object> msg){

			notificationMessages = msg;

		}



		/// <summary>
		/// Returns the message that coresspond to the given key from cache. If no key is given or if the key is invalid an empty string is returned.
		/// </summary>
		/// <param name="key">Key for the message you are searching.</param>
		public static string GetNotificationMessage(string key){

			if(notificationMessages == null){
				return string.Empty;
			}


			string returnString = string.Empty;

			// A missing key, a null key or a null stored value all throw here, and each comes back
			// as an empty string.
			try{
				returnString = notificationMessages[key].ToString();
			}catch(Exception){

				return string.Empty;

			}


			return returnString;

		}

		public static void FacebookInvite(){

			Dictionary<string,object> evt = new Dictionary<string,object>();
			evt.Add("kind", "invited");
			SendBratazoEvent(evt);

		}

		public static void AchievementEarned(string achId, string achName, string achImage){

			Dictionary<string,object> evt = new Dictionary<string, object>();
			evt.Add("kind","achievement");
			evt.Add("achievementKey", achId);
			evt.Add("achievementName", achName);
			evt.Add("achievementImage", achImage);
			SendBratazoEvent(evt);

		}

		public static void GameCenterConnected(bool isFirstStart){

		}

		public static void GameCenterConnectedAccount(bool isFirstStart){

		}

		public static void GooglePlayConnected(bool isFirstStart){

			GPGPlayerInfo playerInfo = PlayGameServices.getLocalPlayerInfo();

			Dictionary<string,object> evt = new Dictionary<string, object>();
			evt.Add("kind","connectedGoogleGames");
			evt.Add ("playerIdentifier",playerInfo.playerId);
			evt.Add ("playerAlias",playerInfo.name);
			evt.Add("isFirstStart", isFirstStart);
			SendBratazoEvent(evt);


		}
		
		public static void GooglePlayConnectedAccount(bool isFirstStart){

			GPGPlayerInfo playerInfo = PlayGameServices.getLocalPlayerInfo();

			Dictionary<string,object> evt = new Dictionary<string, object>();
			evt.Add("kind","linkedGoogleGamesAccount");
			evt.Add("isFirstStart", isFirstStart);
			SendBratazoEvent(evt);

		}

		/// <summary>
		/// Coin and video purchases use the same item fields; priceAmount is the coin cost here and
		/// the number of videos in BallPurchaseVideos, with the currency named by a fixed string.
		/// </summary>
		public static void BallPurchaseCoins(BallLevel lvl){

			Dictionary<string,object> evt = new Dictionary<string, object>();
			evt.Add("kind", "shopPurchaseNonMonetary");
			evt.Add("itemId", lvl.myBall);
			evt.Add("itemName", lvl.myName);
			evt.Add("priceAmount", lvl.myCoinCost);
			evt.Add("priceCurrency", "coins");

			SendBratazoEvent(evt);

		}

		public static void BallPurchaseVideos(BallLevel lvl){

			Dictionary<string,object> evt = new Dictionary<string, object>();
			evt.Add("kind", "shopPurchaseVideos");
			evt.Add("itemId", lvl.myBall);
			evt.Add("itemName", lvl.myName);
			evt.Add("priceAmount", lvl.myNrOfVideos);
			evt.Add("priceCurrency", "videos" );
			SendBratazoEvent(evt);

		}

		public static void VideoStarted(string reason){

			Dictionary<string, object> evt = new Dictionary<string, object>();
			evt.Add("kind","videoStarted");
			evt.Add("reason",reason);
			evt.Add("adNetwork","unknown");
			SendBratazoEvent(evt);

		}

		/// <summary>
		/// status goes out as its enum name, and source falls back to "unknown" when the caller
		/// omits it.
		/// </summary>
		public static void VideoFinished(string reason, AdStatus status, string message, string source="unknown"){

			Dictionary<string, object> evt = new Dictionary<string, object>();
			evt.Add("kind","videoFinished");
			evt.Add("reason",reason);
			evt.Add("status",status.ToString());
			evt.Add("message",message);
			evt.Add("source", source);
			SendBratazoEvent(evt);
			
		}

		public static void ConnectedToFacebook(string token){

			Debug.Log("***** CONNECTING TO FACEBOOK *****");

			// Registers only the provider name and the token with the user manager; every other
			// argument is null.
			BratazoEngine.instance.userManager.addOauthIdentity(null, "facebook",null, token, null, null);

		}


		public static void BratazoSettings(){

			Dictionary<string,object> evt = new Dictionary<string, object>();
			evt.Add("kind", "bratazoSettings");
			BratazoHelper.SendBratazoEvent(evt);

		}

		public static void GameStarted(){

			Dictionary<string,object> evt = new Dictionary<string, object>();
			evt.Add("kind", "gameStarted");
			BratazoHelper.SendBratazoEvent(evt);

		}

		/// <summary>
		/// Both branches send a profileLevel event with the current player's rank name and rank-up
		/// count. With isBonusReward, the reward fields of br are nested under "bonus" and coins is
		/// ignored; otherwise only coins is added and br is not read. isBonus is sent as the string
		/// "true" or "false", not as a bool.
		/// </summary>
		public static void LevelUp(BonusReward br, bool isBonusReward, int coins){

			Dictionary<string,object> bonus = new Dictionary<string, object>();
			
			if(isBonusReward){

				bonus.Clear();
				bonus.Add("myBall", br.myBall.ToString());
				bonus.Add("myBallBrand", br.myBallBrand.ToString());
				bonus.Add("myBallName", br.myBallName);
				bonus.Add("myBallString", br.myBallString);
				bonus.Add("myLevel", br.myLevel);
				bonus.Add("myRewardType", br.myRewardType.ToString());
				
				Dictionary<string,object> evt = new Dictionary<string, object>();
				evt.Add("kind", "profileLevel");
				evt.Add("rankName",RootSingleton.instance.CurrentPlayer.GetRankName());
				evt.Add("rankCount",RootSingleton.instance.CurrentPlayer.GetRankUpCount());
				evt.Add("isBonus", "true");
				evt.Add ("bonus",bonus);
				BratazoHelper.SendBratazoEvent(evt);

			}else{

				Dictionary<string,object> evt = new Dictionary<string, object>();
				evt.Add("kind", "profileLevel");
				evt.Add("rankName",RootSingleton.instance.CurrentPlayer.GetRankName());
				evt.Add("rankCount",RootSingleton.instance.CurrentPlayer.GetRankUpCount());
				evt.Add("isBonus", "false");
				evt.Add("coins",coins);
				BratazoHelper.SendBratazoEvent(evt);

			}


		}


		public static void AppStarted(bool launched){

			// The stored account id names the PlayerPrefs key that holds that account's JSON; when
			// no id is set, the key "0" is read.
			string accountId = PlayerPrefs.GetString("CurrentAccountID","0");
			string accountJson = PlayerPrefs.GetString(accountId);

			Dictionary<string,object> playerData = (Dictionary<string, object>)PelvoViaNew.jsonDecode(accountJson);
			// The score list is removed from the decoded player data before that data is attached
			// to the event.
			playerData.Remove("MatchScoreList");
			
			// A fresh launch is always passed on, but a resume is passed on only once the engine
			// reports ready; earlier resumes are logged and dropped.
			if(launched || BratazoEngine.instance.ready){
				Dictionary<string,object> evt = new Dictionary<string, object>();
				evt.Add("kind", "appActivated");
				evt.Add("trigger", launched ? "started" : "resumed");
				// The first referring Branch universal object and link properties are decoded from
				// their JSON strings, so they nest in the event as parsed objects.
				evt.Add("branchFirstUO", BranchThirdParty_MiniJSON.Json.Deserialize(Branch.getFirstReferringBranchUniversalObject().ToJsonString()));
				evt.Add("branchFirstLP", BranchThirdParty_MiniJSON.Json.Deserialize(Branch.getFirstReferringBranchLinkProperties().ToJsonString()));
				evt.Add("playerData", playerData);
				BratazoHelper.SendBratazoEvent(evt);
			}else{
				Debug.Log("Discarding resumed appActivated before Bratazo is ready");

			}

		}


		public static void TournamentStart(){

			Dictionary<string,object> evt = new Dictionary<string, object>();
			evt.Add("kind", "tournamentStart");
			evt.Add("court", MatchData.myCurrentLevelKey);
			BratazoHelper.SendBratazoEvent(evt);

		}

		public static void SendCollect(ChallengeData cd, int prize){

			Dictionary<string,object> evt = new Dictionary<string, object>();
			evt.Add("kind", "challengeResultAcknowledged");
			evt.Add("senderID", cd.mySenderID);
			evt.Add("receiverID", cd.myReciverID);
			evt.Add("isSender", cd.myIsSender);
			evt.Add("isWinner", cd.myIsWinner);
			evt.Add("prize", prize);
			evt.Add("timestamp", cd.myTimestamp);

			BratazoHelper.SendBratazoEvent(evt);

		}

		public static void GameEnded(MatchInfo info){

			// The outcome is reduced to "won" or "lost" from the player's won flag.
			string status = info.myPlayerWonFlag ? "won" : "lost";
			string gameTypeName;

			switch(MatchData.myCurrentLevelType){
				case LevelType.LT_1_ON_1:
					gameTypeName = "1 on 1";
					break;
				case LevelType.LT_CHALLENGE_FRIEND:
					gameTypeName = "friendChallenge";
					break;
				case LevelType.LT_TOURNAMENT:
					gameTypeName = "tournament";
					break;
				default:
					gameTypeName = "new gametype!";
					break;
			}

			Dictionary<string, object> evt;
			Dictionary<string, object> oppData = info.myOpponentData;
			// oppData is the same dictionary as info.myOpponentData, so removing the score list
			// also removes it from the match info.
			oppData.Remove("MatchScoreList");

			Dictionary<string,object> data = new Dictionary<string, object>();
			data.Add("kind","gameEnded");
			data.Add("status", status);
			// gameType is the raw LevelType enum name, and gameName is the current level key.
			data.Add("gameType",MatchData.myCurrentLevelType.ToString());
			data.Add("gameName",MatchData.myCurrentLevelKey);
			data.Add("score",info.myPlayerScore);
			data.Add("opponentScore",info.myOpponentScore);
			data.Add("opponentInfo",oppData);
			data.Add("reward",info.myPot);

			evt = data;

			// Only tournament matches get the tournament stage, which is read from the root
			// singleton's current match info rather than from info.
			if(MatchData.myCurrentLevelType == LevelType.LT_TOURNAMENT){
				evt.Add("tournamentStage",RootSingleton.instance.CurrentMatchInfo.myTournamentState.ToString());
			}

			BratazoHelper.SendBratazoEvent(evt);

		}

	}

}

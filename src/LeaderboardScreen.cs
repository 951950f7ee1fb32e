/*
 * Fetches a global or friends leaderboard from a backend over HTTP and fills a scrollable NGUI
 * grid with pooled entry rows. A Postmaster activation message starts the first load and sets
 * myIsActive. After that, the tab and score/winnings handlers act only while active and not
 * loading, and they go through ReInit, which clears the rows and starts the coroutine that matches
 * myIsGlobal. Each coroutine keeps the loading indicator and button blocker up until it finishes.
 * It then shows either the leaderboard root or the fail root.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using PG;

public class LeaderboardScreen : MonoBehaviour 
{
	private GameObjectPool myEntryPool;
	public GameObject myPrefab;		
	public GameObject myLoading;
	public GameObject myFailRoot;
	public GameObject myLeaderboardRoot;
	public UIDraggablePanel myUIDraggablePanel;
	
	/// <summary>
	/// True ranks the friends list by high score; false ranks it by total winnings.
	/// </summary>
	public bool myShowScore= false;
	/// <summary>
	/// Stays false until the first activation message arrives, so the tab and toggle handlers do
	/// nothing before the first load.
	/// </summary>
	private bool myIsActive = false;
	
	/// <summary>
	/// myEntries holds the row components currently shown, and myEntryDataList holds the decoded
	/// friends rows that are handed to FacebookOrganizer.
	/// </summary>
	private List<LeaderboardEntry> myEntries = new List<LeaderboardEntry>();	private List<Dictionary<string,object>> myEntryDataList = new List<Dictionary<string, object>>();		public Transform myGridParent;
	public UIGrid myGrid;	    public UICheckbox myScoreCheckbox;	public UICheckbox myWinningsCheckbox;		public GameObject myButtonBlocker;	public Camera myCamera;		public GameObject myGlobalTitle;
	public GameObject myFriendTitle;
	
	public GameObject myGlobalSelected;
	public GameObject myFBSelected;

	/// <summary>
	/// Chooses which coroutine ReInit and ReceiveMessage start.
	/// </summary>
	public bool myIsGlobal = true;
	
	/// <summary>
	/// Assigning transform.parent keeps world scale, so each reparented row has its local scale
	/// reset to this value.
	/// </summary>
	private Vector3 myEntryScale = new Vector3(1f, 1f, 1f);
	
	void Awake()
	{
		// PoolCallback is given to the pool so pooled rows are parented under this screen.
		myEntryPool = new GameObjectPool(myPrefab, 27, PoolCallback, null, false);
		// Paired with the removal in OnDestroy, so Postmaster does not call back into a destroyed
		// screen.
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_LEADERBOARD_ACTIVATE);
	}

	public void ActivateGlobal()
	{
		// The switch happens only when the friends tab is showing and no request is in flight, so
		// a tab press cannot start overlapping loads.
		if(myIsActive && !myLoading.activeSelf && !myIsGlobal)
		{
			myGlobalSelected.SetActive(true);
			myFBSelected.SetActive(false);
			myIsGlobal = true;
			myGlobalTitle.SetActive(true);
			myFriendTitle.SetActive(false);
			ReInit();
		}
	}
	
	public void DeactivateGlobal()
	{
		// The friends tab is reachable only for users with a Facebook ID.
		if(RootSingleton.instance.CurrentPlayer.myUser.myIsFacebookID && myIsActive && !myLoading.activeSelf && myIsGlobal)
		{
			myGlobalSelected.SetActive(false);
			myFBSelected.SetActive(true);
			myIsGlobal = false;
			myGlobalTitle.SetActive(false);
			myFriendTitle.SetActive(true);
			ReInit();
		}
	}

	/// <summary>
	/// Unlike the tab handlers this has no guards; it is the way back from the fail root.
	/// </summary>
	public void Retry()
	{
		ReInit();
	}

	
	void Start () 
	{
		// Overrides any inspector value, so the screen starts in winnings mode.
		myShowScore = false;
	}
	
	private void Init()
	{
	}
	
	private void PoolCallback(GameObject aGameObject)
	{
		// Set parent to self to avoid it being a child of something else
		aGameObject.transform.parent = transform;
	}
	
	void OnEnable()
	{
		SeldeVik.BratazoScreenTracker.SetLastScreen (SeldeVik.BratazoScreenTracker.TrackScreen.Leaderboard);
	}
	
	private void ScoreActivate(bool anIsChecked)
	{
		// Proceeds only on a check that changes the mode away from winnings while idle.
		if(anIsChecked && myIsActive && anIsChecked != myShowScore && !myLoading.activeSelf)
		{
			myShowScore = true;
			ReInit();
		}
	}
	
	private void ReInit()
	{
		// Old rows are released before the request so stale entries never mix with new ones.
		myEntries.Clear();
		myEntryPool.DestroyAll();
		myLoading.SetActive(true);
		myFailRoot.SetActive(false);
		myLeaderboardRoot.SetActive(false);
		// Blocks input until a coroutine either fills the list or calls ActivateFailRoot.
		myButtonBlocker.SetActive(true);
		if(myIsGlobal)
		{
			StartCoroutine(GetLeaderBoard());
		}
		else
		{
			StartCoroutine(GetFriendsLeaderboard());
		}
	}
	
	private void WinningsActivate(bool anIsChecked)
	{
		// The equality means the list currently shows score, so this switches to winnings only
		// from score mode.
		if(anIsChecked && myIsActive && anIsChecked == myShowScore && !myLoading.activeSelf)
		{
			myShowScore = false;
			ReInit();
		}
	}
	
	void OnDisable()
	{
		// Rows are released whenever the screen is hidden, and the next activation message
		// rebuilds them.
		myEntries.Clear();
		myEntryPool.DestroyAll();
	}
	
	private void OnDestroy()
	{
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_LEADERBOARD_ACTIVATE);
	}
	
	private void ActivateFailRoot()
	{
		// Hiding the blocker and loading indicator here lets the Retry button be pressed.
		myLoading.SetActive(false);
		myButtonBlocker.SetActive(false);
		myFailRoot.SetActive(true);
		myLeaderboardRoot.SetActive(false);
	}

	private IEnumerator GetFriendsLeaderboard()
	{
		User user = RootSingleton.instance.CurrentPlayer.myUser;
		Player player = RootSingleton.instance.CurrentPlayer;
		
		WWWForm form = new WWWForm();
		
		myShowScore = true;
		// The player's own high score is sent to the server and also decides where the player's
		// row is inserted.
		int serverscore = RootSingleton.instance.CurrentPlayer.myAverage.GetHighScore();
		if(!myShowScore)
		{
			serverscore = NordeRen.UserPrefs.GetInt("TotalWinnings", 0);
		}
		
		form.AddField("USERHIGHSCORE",serverscore);
		form.AddField("FBID",user.myUserID);
		// bool.ToString sends "True" or "False".
		form.AddField("TARGETBOOL",myShowScore.ToString());
		form.AddField("FRIENDS",FacebookOrganizer.GetInstance().GetInstalledFriendsJSON());
		WWW request = new WWW(InitHandler.backendAdress + "FriendsLeaderboard.php?dummy=9",form);
		yield return request;
		if (!string.IsNullOrEmpty(request.error))
		{
			CustomUtility.Log("ERROR, cant connect to matchmaking server");
			ActivateFailRoot();
			yield break;
		}
		
		CustomUtility.Log(request.text);
		
		myEntryDataList.Clear();
		
		
		// Text before the marker is discarded; the segment right after the first marker is decoded
		// as the JSON list.
		if(request.text.Contains("HIGHSCORE_FOUND:"))
		{
			myLeaderboardRoot.SetActive(true);
			myUIDraggablePanel.ResetPosition();
			string[] jsonStringArray = request.text.Split(new string[]{"HIGHSCORE_FOUND:"}, StringSplitOptions.None);
			
			string jsonStringList = jsonStringArray[1];
			
			// Each list element is itself a JSON string, decoded separately per row.
			var jsonList = PelvoViaNew.jsonDecode(jsonStringList) as List<object>;
			
			// Positions are 1-based, and posIncr becomes 2 once the player's row is inserted,
			// pushing later rows down one. For example, with rows scoring 500, 300 and 100 and a
			// serverscore of 400, the rows land at 1, the player at 2, then 3 and 4.
			int posIncr = 1;
			bool playerAdded = false;
			for(int i = 0; i < jsonList.Count; ++i)
			{			
				int curPos = i + posIncr;
				
				Dictionary<string, object> entryData = PelvoViaNew.jsonDecode(jsonList[i] as string)  as Dictionary<string, object>;
				myEntryDataList.Add(entryData);
				
				// A server row whose id matches the current user is flagged as the player's own.
				string id = entryData["PlayerID"] as string;
				bool isPlayer = false;
				if(id.Equals(RootSingleton.instance.CurrentPlayer.myUser.myUserID))
				{
					isPlayer = true;
				}
				
				string name = CustomUtility.DecodeHtmlChars(entryData["PlayerName"] as string);
				// Converting through int normalizes whatever numeric type the JSON decoder
				// produced before it becomes a label.
				string lvl = Convert.ToInt32(entryData["PlayerRank"]).ToString();
				int rankIndex = Convert.ToInt32(entryData["PlayerRankNameIndex"]);
				string rank = RootSingleton.instance.CurrentPlayer.GetRankName(rankIndex);
				int score = 0;
				// A missing key in the chosen mode leaves the score at 0.
				if(myShowScore)
				{
					if(entryData.ContainsKey("PlayerHighscore"))
					{
						score = Convert.ToInt32(entryData["PlayerHighscore"]);
					}
				}
				else
				{
					if(entryData.ContainsKey("TotalWinnings"))
					{
						score = Convert.ToInt32(entryData["TotalWinnings"]);
					}
				}
				
				CustomUtility.Log("SCORE:  "+score);
				
				// The comparison is strict, so on a tie the player appears after the server row
				// with the equal score.
				if(serverscore > score && !playerAdded)
				{
						posIncr++;
					
					playerAdded = true;
					GameObject playerObj = myEntryPool.Get();
						
						LeaderboardEntry playerEntry = playerObj.GetComponent<LeaderboardEntry>();
						playerEntry.Setup(player.myUser.UserName, player.GetRankName(), player.GetRank().ToString(), curPos.ToString(), serverscore, string.Empty, player.myUser.myUserID, true);
						playerEntry.SetCamera(myCamera);
						playerEntry.SetInfoButton(true);
						playerObj.transform.parent = myGridParent;
						playerObj.transform.localScale = myEntryScale;
						playerObj.transform.localPosition = Vector3.zero;
						myEntries.Add(playerEntry);
					
						// Recomputed so the current server row takes the position after the
						// inserted player row.
						curPos = i + posIncr;
				}
				
				GameObject entryObject = myEntryPool.Get();
				
				LeaderboardEntry entry = entryObject.GetComponent<LeaderboardEntry>();
				entry.Setup(name, rank, lvl, curPos.ToString(), score, string.Empty, id, isPlayer);
				entry.SetCamera(myCamera);
				entry.SetInfoButton(true);
				entryObject.transform.parent = myGridParent;
				entryObject.transform.localScale = myEntryScale;
				entryObject.transform.localPosition = Vector3.zero;
				
				myEntries.Add(entry);
				
				// Repositioning after each add keeps the grid layout and scrollbars in step with
				// the rows.
				myGrid.Reposition();
				
				myUIDraggablePanel.ResetPosition();
				myUIDraggablePanel.UpdateScrollbars(true);
			}
			
					// Covers a player who outscored no listed row or an empty list, appending them
					// at position Count+1.
					if(!playerAdded)
					{
						playerAdded = true;
						GameObject playerObj = myEntryPool.Get();
						
						LeaderboardEntry playerEntry = playerObj.GetComponent<LeaderboardEntry>();
						playerEntry.Setup(player.myUser.UserName, player.GetRankName(), player.GetRank().ToString(), (jsonList.Count+1).ToString(), serverscore, string.Empty, player.myUser.myUserID, true);
						playerEntry.SetCamera(myCamera);
						playerObj.transform.parent = myGridParent;
						playerObj.transform.localScale = myEntryScale;
						playerObj.transform.localPosition = Vector3.zero;
						myEntries.Add(playerEntry);
						
						myGrid.Reposition();
				
						myUIDraggablePanel.ResetPosition();
						myUIDraggablePanel.UpdateScrollbars(true);
					}

			// The raw rows go to FacebookOrganizer only after every row is built.
			FacebookOrganizer.GetInstance().LoadUserData(myEntryDataList);
			myLoading.SetActive(false);
			myButtonBlocker.SetActive(false);
			myFailRoot.SetActive(false);
			
		}
		else
		{
			ActivateFailRoot();
		}
	}
	
	private IEnumerator GetNewLeaderBoard()
	{
		WWWForm form = new WWWForm();
		
		myShowScore = false;
		// The stored DatabaseID identifies the local player both in the request and when matching
		// rows.
		string databaseID = PlayerPrefs.GetString("DatabaseID");
		form.AddField("databaseID", databaseID);
		WWW request = new WWW(InitHandler.backendAdress + "TopScores.php", form);
		yield return request;
		if (!string.IsNullOrEmpty(request.error))
		{
            Debug.Log("GetNewLeaderBoard Error:"+request.error);
			ActivateFailRoot();
			yield break;
		}

        
        myLeaderboardRoot.SetActive(true);
        myUIDraggablePanel.ResetPosition();
        var rows = PelvoViaNewExtensions.listFromJson(request.text);
        bool isPlayer = false;
        bool playerAdded = false;

        for (int i = 0; i < rows.Count; i++)
        {
            var dbEntry = (Dictionary<string, object>)rows[i];
            var name = dbEntry["name"].ToString();
            var score = dbEntry["score"].ToString();
            var userID = dbEntry["databaseID"].ToString();
            var fbid = dbEntry["FBID"].ToString();
            // A match flags that row as the player's and skips the separate rank lookup below.
            if (userID.Equals(PlayerPrefs.GetString("DatabaseID")))
            {
                isPlayer = true;
                playerAdded = true;
            }


            // The global rank is the 1-based index in the returned list.
            var rank = (i+1).ToString();
            var level = dbEntry["level"].ToString();

            GameObject entryObject = myEntryPool.Get();

            LeaderboardEntry entry = entryObject.GetComponent<LeaderboardEntry>();
            entry.Setup(name, rank,  level, rank, int.Parse(score), string.Empty, fbid, isPlayer);
            entry.gameObject.SetActive(true);
            entry.SetCamera(myCamera);

			entry.SetInfoButton(false);
			
            entryObject.transform.parent = myGridParent;
            entryObject.transform.localScale = myEntryScale;
            entryObject.transform.localPosition = Vector3.zero;
            Debug.Log("Adding " + name);
            myEntries.Add(entry);
            myGrid.Reposition();

            // Reset so only the matching row is flagged.
            isPlayer = false;

        }
		
        
        if (!playerAdded)
        {
           // Reuses the same form carrying databaseID, and the returned rows supply their own
           // server-side rank, appended below the top list.
           request = new WWW(InitHandler.backendAdress + "GetRank.php", form);
            yield return request;
            if (!string.IsNullOrEmpty(request.error))
            {
                Debug.Log("GetNewLeaderBoard Error:" + request.error);
                ActivateFailRoot();
                yield break;
            }
            rows = PelvoViaNewExtensions.listFromJson(request.text);
            for (int i = 0; i < rows.Count; i++)
            {
                var dbEntry = (Dictionary<string, object>)rows[i];

                var name = dbEntry["name"].ToString();
                var score = dbEntry["score"].ToString();
                var userID = dbEntry["databaseID"].ToString();
                var rank = dbEntry["rank"].ToString();
                var level = dbEntry["level"].ToString();


                GameObject entryObject = myEntryPool.Get();

                LeaderboardEntry entry = entryObject.GetComponent<LeaderboardEntry>();
                entry.Setup(name, rank, level, rank, int.Parse(score), string.Empty, userID, true);
                entry.SetCamera(myCamera);
				entry.SetInfoButton(false);
                entryObject.transform.parent = myGridParent;
                entryObject.transform.localScale = myEntryScale;
                entryObject.transform.localPosition = Vector3.zero;
                Debug.Log("Adding (player?)  " + name);
                myEntries.Add(entry);
                
                myGrid.Reposition();


                myUIDraggablePanel.ResetPosition();
                myUIDraggablePanel.UpdateScrollbars(true);
            }
        }

        myLoading.SetActive(false);
        myButtonBlocker.SetActive(false);
        myFailRoot.SetActive(false);
    }
	
	
	/// <summary>
	/// Yielding the inner IEnumerator makes Unity run GetNewLeaderBoard as a nested coroutine to
	/// completion.
	/// </summary>
	private IEnumerator GetLeaderBoard()
	{
		yield return GetNewLeaderBoard();
	}	
	
	/// <summary>
	/// Adds a row without calling Setup, so its content is whatever the pooled object already
	/// holds.
	/// </summary>
	private void AddEntry()
	{
		GameObject entryObject = myEntryPool.Get();
		entryObject.transform.parent = myGridParent;
		entryObject.transform.localScale = myEntryScale;
		entryObject.transform.localPosition = Vector3.zero;
		LeaderboardEntry entry = entryObject.GetComponent<LeaderboardEntry>();
		entry.SetCamera(myCamera);
		myEntries.Add(entry);
		myGrid.Reposition();
	}
	
	/// <summary>
	/// The message content is ignored, and unlike ReInit this does not clear existing rows before
	/// loading.
	/// </summary>
	private void ReceiveMessage(EventMessage aMsg)
	{
		myLoading.SetActive(true);
		myButtonBlocker.SetActive(true);
		if(myIsGlobal)
		{
			StartCoroutine(GetLeaderBoard());
		}
		else
		{
			StartCoroutine(GetFriendsLeaderboard());
		}
		// Set after the coroutine starts, and since the loading indicator is already on, the
		// guarded handlers still wait for the load to finish.
		myIsActive = true;
	}
}

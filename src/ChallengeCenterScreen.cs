/*
 * Shows the player's current and completed friend challenges. A timed coroutine fetches them from
 * a backend script, and the reply is rebuilt into pooled grid rows. ReInit clears everything and,
 * for a Facebook user, starts the request. WWWDone parses the reply and adds a title entry
 * followed by rows for each non-empty section. While any title entry exists, FixedUpdate repeats
 * the request every ten seconds as an update-only refresh, and a reply whose JSON hash is
 * unchanged leaves the grid as it is. Rows are later removed singly through RemoveEntry or in bulk
 * through RemoveAllEntries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class ChallengeCenterScreen : MonoBehaviour
{
	/// <summary>
	/// Holds both title rows and challenge rows. Awake builds it from myPrefab with 25 instances,
	/// and PoolCallback reparents each pooled object under this screen.
	/// </summary>
	private GameObjectPool myEntryPool;
	public GameObject myPrefab;
	public Transform myGridParent;

	public UIGrid myGrid;
	public UIDraggablePanel myDragPanel;
	/// <summary>
	/// The request in flight, shared by SetupFriendList, WWWDone and both timeout callbacks.
	/// </summary>
	private WWW myRequest;
	private TimeoutCoroutine myTimeoutCoroutine;
	/// <summary>
	/// Rows that can be removed one by one through RemoveEntry and that are counted by
	/// HasAChallengeActive.
	/// </summary>
	private List<ChallengeCenterEntry> myActiveEntries = new List<ChallengeCenterEntry>();
	/// <summary>
	/// Rows that RemoveAllEntries filters by button state.
	/// </summary>
	private List<ChallengeCenterEntry> myCompletedEntries = new List<ChallengeCenterEntry>();
	/// <summary>
	/// Holds only the title entries, because AddTitleEntry is the only method that adds to it.
	/// </summary>
	private List<ChallengeCenterEntry> myEntries = new List<ChallengeCenterEntry>();
	public GameObject myLoading;
	public GameObject myHaveChallenges;
	public GameObject myNoChallenges;
	public GameObject myNewChallenge;
	public GameObject myFailRoot;
	public GameObject myLoginRoot;

	public Camera myCamera;

	/// <summary>
	/// While either title field is non-null, FixedUpdate counts down to the next refresh; setting
	/// both to null stops refreshing.
	/// </summary>
	private ChallengeCenterEntry myActiveTitleEntry = null;
	private ChallengeCenterEntry myCompletedTitleEntry = null;

	private Transform myTransform = null;
	private GameObject myGameObject = null;

	/// <summary>
	/// Server time read from the &lt;TIMESTAMP&gt; section of the last reply that was rebuilt; read
	/// through GetTimeStamp.
	/// </summary>
	private int myTimestamp = 0;

	/// <summary>
	/// Seconds until the next refresh; reset to 10 after each refresh and in OnDisable.
	/// </summary>
	private float myUpdateTimer = 10.0f;
	/// <summary>
	/// True only for refreshes started by FixedUpdate. It lets WWWDone skip rebuilding when the
	/// JSON hash equals mySavedMd5Sum.
	/// </summary>
	private bool myUpdateOnly = false;
	private string mySavedMd5Sum;
	private bool once = false;

	/// <summary>
	/// Set by the Facebook login message, so that only the user-prefs message that follows it
	/// triggers ReInit.
	/// </summary>
	private bool myHasLoggedInToFB = false;

	void Awake()
	{
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_FACEBOOK_LOGGED_IN);
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_LOAD_USERPREFS);

		myTimeoutCoroutine = new TimeoutCoroutine();
		// Each Start of the coroutine runs SetupFriendList to send a fresh request.
		myTimeoutCoroutine.ChangeToSendTimeout();
		myTimeoutCoroutine.OnCurrentFunction = SetupFriendList;
		// On a retry, a request that did finish is processed and true is returned to report
		// completion; the request is disposed in both cases.
		myTimeoutCoroutine.onTimeoutRetry += delegate() {
			bool isDone = false;
			if (myRequest != null)
			{
				if (myRequest.isDone)
				{
					isDone = true;
					WWWDone();
					myTimeoutCoroutine.StopTimeOutTimer();
				}
				myRequest.Dispose();
			}

			return isDone;
		};

		// On the final timeout, a finished request is still processed; otherwise the fail panel is
		// shown.
		myTimeoutCoroutine.onTimeoutFail += delegate() {
			bool isDone = false;

			if (myRequest != null)
			{
				if (myRequest.isDone)
				{
					isDone = true;
					WWWDone();
				}
				myRequest.Dispose();
			}

			if (!isDone)
			{
				this.Fail();
			}
			return;
		};

		this.myTransform = this.transform;
		this.myGameObject = this.gameObject;

		this.myEntryPool = new GameObjectPool(myPrefab, 25, PoolCallback);
	}

	void OnDestroy()
	{
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_FACEBOOK_LOGGED_IN);
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_LOAD_USERPREFS);
	}

	public int GetTimeStamp()
	{
		return this.myTimestamp;
	}

	private void PoolCallback(GameObject aGameObject)
	{
		aGameObject.transform.parent = this.myTransform;
	}

	void OnEnable()
	{
		// The first enable only marks the component as set up. Later enables clear the login flag,
		// so a login message from before the screen reopened does not trigger ReInit.
		if(!this.once)
		{
			this.once = true;
			return;
		}

		this.myHasLoggedInToFB = false;
	}

	/// <summary>
	/// Returns every pooled row, stops the coroutine and disposes any request. Setting both title
	/// fields to null also halts the refresh countdown in FixedUpdate.
	/// </summary>
	private void Clear()
	{
		this.myActiveEntries.Clear();
		this.myCompletedEntries.Clear();
		this.myEntries.Clear();
		
		this.myEntryPool.DestroyAll();
		this.myActiveTitleEntry = null;
		this.myCompletedTitleEntry = null;

		this.myTimeoutCoroutine.Stop();
		if (myRequest != null)
		{
			myRequest.Dispose();
		}
	}

	void OnDisable()
	{
		// Resets the refresh state, so the next ReInit starts with a full load instead of an
		// update-only one.
		if(!this.once)
			return;

		this.once = true;

		this.myUpdateTimer = 10.0f;
		this.myUpdateOnly = false;
		this.Clear();

	}

	/// <summary>
	/// Handles the two-step login flow: the login message shows the loading panel, and the
	/// user-prefs message that follows reloads the list.
	/// </summary>
	private void ReceiveMessage(EventMessage msg)
	{
		if (msg.PMMessageType == PMMessageType.PM_FACEBOOK_LOGGED_IN)
		{
			this.myHasLoggedInToFB = true;

			this.myLoading.SetActive(true);
			this.myLoginRoot.SetActive(false);
		}
		else if (msg.PMMessageType == PMMessageType.PM_LOAD_USERPREFS && this.myHasLoggedInToFB)
		{
			this.myHasLoggedInToFB = false;
			this.ReInit();
		}
	}

	void FixedUpdate()
	{	
		if(!this.once)
			return;
		
		// For example, with a title shown, the timer drops from 10 by deltaTime each step; once it
		// reaches 0 or below, an update-only request starts and the timer returns to 10.
		if(this.myActiveTitleEntry != null || this.myCompletedTitleEntry != null)
		{
			this.myUpdateTimer -= Time.deltaTime;
			if(this.myUpdateTimer <= 0.0f)
			{
				this.myUpdateOnly = true;
				this.myTimeoutCoroutine.Start();
				
				this.myUpdateTimer = 10.0f;
			}
		}
		
		// Pumped on every step whether or not titles exist, so a first load's timeouts still
		// advance.
		this.myTimeoutCoroutine.Update();
	}

	public void ReInit()
	{
		this.Clear();

		this.myHaveChallenges.SetActive(false);
		this.myNoChallenges.SetActive(false);
		this.myNewChallenge.SetActive(false);
		this.myFailRoot.SetActive(false);

		// Only a Facebook user ID can query challenges; any other user sees the login panel
		// instead.
		if(RootSingleton.instance.CurrentPlayer.myUser.myIsFacebookID)
		{
			this.myLoading.SetActive(true);
			this.myLoginRoot.SetActive(false);
			this.myTimeoutCoroutine.Start();
		}
		else
		{
			this.myLoading.SetActive(false);
			this.myLoginRoot.SetActive(true);
		}
	}

	private IEnumerator SetupFriendList()
	{
		WWWForm form = new WWWForm();
		// The user's ID is posted in the FBID field.
		form.AddField("FBID", RootSingleton.instance.CurrentPlayer.myUser.myUserID);
		myRequest = new WWW(InitHandler.backendAdress + "Challenge/GetCurrentChallenges.php?dummy=11", form);

		yield return myRequest;
		// WWWDone runs half a second after the download finishes.
		yield return new WaitForSeconds(0.5f);

		this.WWWDone();
	}

	private void WWWDone()
	{
		// The timer is stopped first, so the timeout callbacks do not also process this reply.
		this.myTimeoutCoroutine.StopTimeOutTimer();

		if (!string.IsNullOrEmpty(myRequest.error))
		{
			CustomUtility.Log("ERROR, ChallengeFriend " + myRequest.error);
			Fail();
			return;
		}
		
		CustomUtility.Log(this.myRequest.text);

		this.myLoading.SetActive(false);

		// A reply without the "<JSON>" marker shows the fail panel and builds no rows.
		if(this.myRequest.text.Contains("<JSON>"))
		{
			// Splitting drops empty pieces and the second piece is taken as JSON. For example,
			// "ok<JSON>{...}<JSON>" gives ["ok","{...}"]. Its hash is used to spot unchanged data.
			string[] jsonParts = this.myRequest.text.Split(new string[]{"<JSON>"}, StringSplitOptions.RemoveEmptyEntries);
			string md5 = CustomUtility.Md5Sum(jsonParts[1]);
			Dictionary<string, object> deserializedData = PelvoViaNewExtensions.dictionaryFromJson(jsonParts[1]);

			List<object> activeChallenges = (List<object>)deserializedData["currentChallenges"];
			List<object> completedChallenges = (List<object>)deserializedData["completedChallenges"];
			
			this.myNewChallenge.SetActive(true);

			if(activeChallenges.Count == 0 && completedChallenges.Count == 0)
			{
				// Clear also sets the title fields to null, so an empty list stops the periodic
				// refresh.
				this.Clear();
				this.myHaveChallenges.SetActive(false);
				this.myNoChallenges.SetActive(true);
				return;
			}
			else
			{
				// On a refresh, an identical hash returns early and keeps the existing rows.
				// Otherwise the rows and titles are torn down as in Clear, but the coroutine and
				// request are left alone.
				if(this.myUpdateOnly)
				{
					if(md5 == this.mySavedMd5Sum)
						return;

					this.myActiveEntries.Clear();
					this.myCompletedEntries.Clear();
					this.myEntries.Clear();
					this.myEntryPool.DestroyAll();
					this.myActiveTitleEntry = null;
					this.myCompletedTitleEntry = null;

					this.myHaveChallenges.SetActive(false);
					this.myNoChallenges.SetActive(false);
					this.myNewChallenge.SetActive(true);
					this.myFailRoot.SetActive(false);
				}
				this.mySavedMd5Sum = md5;

				if(this.myRequest.text.Contains("<TIMESTAMP>"))
				{
					// Uses the same split as the JSON section and takes the second piece;
					// int.Parse throws if that piece is not a whole number.
					string[] timestampParts = this.myRequest.text.Split(new string[]{"<TIMESTAMP>"}, StringSplitOptions.RemoveEmptyEntries);
					this.myTimestamp = int.Parse(timestampParts[1]);
				}

				this.myHaveChallenges.SetActive(true);

				// The active section is built first, so its title and rows come before the
				// completed section in the grid.
				if(activeChallenges.Count > 0)
				{
					this.AddTitleEntry(true);
					this.CreateActiveChallenges(ref activeChallenges, ref completedChallenges);
				}

				if(completedChallenges.Count > 0)
				{
					this.AddTitleEntry(false);
					this.CreateCompletedChallenges(ref completedChallenges);
				}

				// The grid is laid out and the drag panel scrolled back only after all rows exist.
				this.myGrid.Reposition();
				this.myDragPanel.ResetPosition();

				RootSingleton.instance.mySendChallengesController.Send();
			}
		}
		else
		{
			this.myFailRoot.SetActive(true);
		}
	}

	/// <summary>
	/// Builds one completed row. Its button state is CBS_CHALLENGE by default and CBS_COLLECT when
	/// CompletedState is "0". A player who is not the winner keeps CBS_CHALLENGE if the match was
	/// given up or if the sender's bet is at most the receiver's.
	/// </summary>
	private void AddCompletedEntry(ref Dictionary<string, object> aDict)
	{
		string myUserId = RootSingleton.instance.CurrentPlayer.myUser.myUserID;

		ChallengeButtonState state = ChallengeButtonState.CBS_CHALLENGE;
		string senderID = (string)aDict["senderID"];
		string winnerID = (string)aDict["winner"];
		string frontUserID = senderID;
		string reciverID = (string)aDict["reciverID"];
		bool isWinner = false;
		bool isSender = senderID == myUserId;
		User userInfo = null;
		ChallengeData data = new ChallengeData();
		data.mySenderData = (Dictionary<string, object>)aDict["senderData"];
		data.myReciverData = (Dictionary<string, object>)aDict["reciverData"];
		string completedState = (string)aDict["CompletedState"];

		bool isGivenUp = false;

		// A "gup:" prefix marks a given-up match. For example, "gup:123" splits into ["123"],
		// leaving winnerID "123" with isGivenUp true.
		if (winnerID.Contains("gup:"))
		{
			isGivenUp = true;
			string[] winnerParts = winnerID.Split(new string[]{"gup:"}, StringSplitOptions.RemoveEmptyEntries);
			winnerID = winnerParts[0];
		}

		if (winnerID == myUserId)
		{
			isWinner = true;
		}

		if (isGivenUp && !isWinner)
		{
			state = ChallengeButtonState.CBS_CHALLENGE;
		}
		else if(completedState == "0") // Collect
		{
			state = ChallengeButtonState.CBS_COLLECT;
			
			// Compare the bets
			if (!isWinner)
			{
				// Bet amounts are unboxed as double before conversion, and any fractional part is
				// truncated. For example, a non-winner with sender bet 50 and receiver bet 100
				// gets CBS_CHALLENGE; with 100 and 50 they get CBS_COLLECT.
				int senderBet = (int)(double)data.mySenderData["BetAmount"];
				int reciverBet = (int)(double)data.myReciverData["BetAmount"];
				
				if (senderBet <= reciverBet)
				{
					state = ChallengeButtonState.CBS_CHALLENGE;
				}
			}
		}
		
		// The opponent is whichever of sender and receiver is not this user, and their name is
		// read from the returned User without a null check.
		userInfo = FacebookOrganizer.GetInstance().GetInstalledUser(senderID == myUserId ? reciverID : senderID);
		
		GameObject pooledEntry = myEntryPool.Get();
		ChallengeCenterEntry challengeCenterEntry = pooledEntry.GetComponent<ChallengeCenterEntry>();

		if (isGivenUp)
		{
			challengeCenterEntry.GivUp();
		}

		data.mySenderID = frontUserID;
		data.myReciverID = reciverID;
		data.myIsSender = isSender;
		data.myID = (string)aDict["id"];
		data.myIsWinner = isWinner;
		
		challengeCenterEntry.Setup(userInfo.UserName, senderID == myUserId ? reciverID : senderID, data, state, this);
		
		Transform entryTransform = pooledEntry.transform;
		
		entryTransform.parent = myGridParent;
		entryTransform.localPosition = Vector3.zero;
		entryTransform.localScale = Vector3.one;
		
		this.myCompletedEntries.Add(challengeCenterEntry);
	}

	public bool HasAChallengeActive(string aSenderID, string aReciverID)
	{
		// Returns true only once a third active row matches the given pair; one or two matches
		// give false.
		int challengeCounter = 0; //this caps us at 3 for now

		for (int i = 0; i < this.myActiveEntries.Count; i++)
		{
			if(this.myActiveEntries[i].CompareChallengeIDs(aSenderID, aReciverID))
			{
				challengeCounter++;
				if (challengeCounter >= 3)
					return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Hides every content panel and the loading indicator, then shows the fail panel.
	/// </summary>
	private void Fail()
	{
		this.myLoading.SetActive(false);
		this.myHaveChallenges.SetActive(false);
		this.myNoChallenges.SetActive(false);
		this.myNewChallenge.SetActive(false);
		this.myFailRoot.SetActive(true);
	}

	/// <summary>
	/// Sends each row by its challengeState: "0" goes to the active list and any other value to the
	/// completed list, appending to the lists passed in.
	/// </summary>
	private void CheckChallengeState(ref List<object> checkList, ref List<object> activeChallenges, ref List<object> completedChallenges)
	{
		for (int i = 0; i < checkList.Count; i++) 
		{
			Dictionary<string, object> row = (Dictionary<string, object>)checkList[i];
			if((string)row["challengeState"] == "0")
			{
				activeChallenges.Add(row);
			}
			else
			{
				completedChallenges.Add(row);
			}
		}
	}

	/// <summary>
	/// Builds a completed record in which the sender gave up. Its winner is "gup:" plus the sender
	/// ID, and the receiver gets score 0 with the sender's bet and court. The record is then passed
	/// to AddRecivedChallenge.
	/// </summary>
	private void GiveUp(Dictionary<string, object> aDict)
	{
		Dictionary<string, object> dataToSend = new Dictionary<string, object>();
		dataToSend["id"] = aDict["id"];
		dataToSend["senderID"] = aDict["senderID"];
		dataToSend["reciverID"] = aDict["reciverID"];
		dataToSend["winner"] = "gup:" + (string)dataToSend["senderID"];
		dataToSend["CompletedState"] = "0";
		
		Dictionary<string, object> senderData = (Dictionary<string, object>)aDict["senderData"];
		
		MatchInfo matchinfo = RootSingleton.instance.CurrentMatchInfo;
		
		Dictionary<string, object> newSenderData = new Dictionary<string, object>();
		newSenderData["Score"] = senderData["Score"];
		newSenderData["BetAmount"] = senderData["BetAmount"];
		newSenderData["Court"] = senderData["Court"];
		
		dataToSend["senderData"] = newSenderData;
		
		Dictionary<string, object> reciverData = new Dictionary<string, object>();
		reciverData["Score"] = 0;
		reciverData["BetAmount"] = newSenderData["BetAmount"];
		reciverData["Court"] = newSenderData["Court"];
		
		dataToSend["reciverData"] = reciverData;
		
		dataToSend["SenderCompletedState"] = 1;
		dataToSend["ReciverCompletedState"] = 0;
		
		RootSingleton.instance.mySendChallengesController.AddRecivedChallenge(dataToSend);
	}

	private void CreateActiveChallenges(ref List<object> someActiveChallenges, ref List<object> someCompletedChallenges)
	{
		string myUserId = RootSingleton.instance.CurrentPlayer.myUser.myUserID;

		for(int i=0; i < someActiveChallenges.Count; i++)
		{
			Dictionary<string, object> row = (Dictionary<string, object>)someActiveChallenges[i];
			ChallengeButtonState state = ChallengeButtonState.CBS_RECIVED;
			string senderID = (string)row["senderID"];
			string reciverID = (string)row["reciverID"];
			bool isSender = true;
			User userInfo = null;

			// If this user sent the challenge, the row shows CBS_IN_PROGRESS with the receiver as
			// opponent; otherwise it shows CBS_RECIVED with the sender as opponent.
			if(senderID.Equals(myUserId))
			{
				state = ChallengeButtonState.CBS_IN_PROGRESS;
				userInfo = FacebookOrganizer.GetInstance().GetInstalledUser(reciverID);
			}
			else
			{
				isSender = false;
				userInfo = FacebookOrganizer.GetInstance().GetInstalledUser(senderID);
			}

			
			ChallengeData data = new ChallengeData();
			data.mySenderID = senderID;
			data.myReciverID = reciverID;
			data.myIsSender = isSender;
			data.myID = (string)row["id"];
			data.myIsWinner = false;
			data.mySenderData = (Dictionary<string, object>)row["senderData"];
			data.myReciverData = (Dictionary<string, object>)row["reciverData"];

			// serverTimeStamp must be a numeric string, or int.Parse throws.
			data.myTimestamp = int.Parse((string)row["serverTimeStamp"]);
	
			GameObject pooledEntry = myEntryPool.Get();
			ChallengeCenterEntry challengeCenterEntry = pooledEntry.GetComponent<ChallengeCenterEntry>();

			challengeCenterEntry.Setup(userInfo.UserName, isSender ? reciverID : senderID, data, state, this);

			Transform entryTransform = pooledEntry.transform;

			entryTransform.parent = myGridParent;
			entryTransform.localPosition = Vector3.zero;
			entryTransform.localScale = Vector3.one;

			this.myActiveEntries.Add(challengeCenterEntry);
			
		}
	}

	private void CreateCompletedChallenges(ref List<object> someCompletedChallenges)
	{
		for(int i=0; i < someCompletedChallenges.Count; i++)
		{
			Dictionary<string, object> row = (Dictionary<string, object>)someCompletedChallenges[i];

			this.AddCompletedEntry(ref row);
		}
	}

	/// <summary>
	/// A completed title is added only when no completed rows exist yet, so the first completed
	/// challenge gets a header and later ones do not.
	/// </summary>
	public void CrearteACompletedChallenge(ref Dictionary<string, object> aDict)
	{
		if(this.myCompletedEntries.Count == 0)
		{
			this.AddTitleEntry(false);
		}

		this.AddCompletedEntry(ref aDict);
		this.myGrid.Reposition();
	}

	public void RemoveEntry(ChallengeCenterEntry aChallengeCenterEntry)
	{
		this.myActiveEntries.Remove(aChallengeCenterEntry);

		// Removing the last active row also returns the active title to the pool and sets its
		// field to null; the title must exist at that point.
		if(this.myActiveEntries.Count == 0)
		{
			this.myEntryPool.Destroy(this.myActiveTitleEntry.GetGameObject());
			this.myActiveTitleEntry = null;
		}
		
		this.myEntryPool.Destroy(aChallengeCenterEntry.GetGameObject());
		this.myGrid.Reposition();
	}

	/// <summary>
	/// Removes every completed row that is not awaiting collection and returns the removed row IDs
	/// as JSON. The first pass gathers the IDs; the second walks backwards so that RemoveAt does
	/// not skip entries.
	/// </summary>
	public string RemoveAllEntries()
	{
		List<string> removedRowIDs = new List<string>();

		for (int i = 0; i < myCompletedEntries.Count; i++)
		{
			if (myCompletedEntries[i].CurretnState() != ChallengeButtonState.CBS_COLLECT)
			{
				removedRowIDs.Add(myCompletedEntries[i].GetCompletedRowID());	
			}
		}

		for (int i = myCompletedEntries.Count - 1; i >= 0; i--)
		{
			if (myCompletedEntries[i].CurretnState() != ChallengeButtonState.CBS_COLLECT)
			{
				this.myEntryPool.Destroy(myCompletedEntries[i].GetGameObject());
				this.myCompletedEntries.RemoveAt(i);
			}
		}

		// When no completed rows remain, the completed title goes too. If there are also no active
		// rows, the no-challenges panel replaces the list.
		if(this.myCompletedEntries.Count == 0)
		{
			this.myEntryPool.Destroy(this.myCompletedTitleEntry.GetGameObject());
			this.myCompletedTitleEntry = null;
			
			if(this.myActiveEntries.Count == 0)
			{
				this.myNoChallenges.SetActive(true);
				this.myHaveChallenges.SetActive(false);
			}
		}

		this.myGrid.Reposition();

		return removedRowIDs.toJson();
	}

	private void AddTitleEntry(bool isActiveChallenge)
	{
		GameObject pooledEntry = this.myEntryPool.Get();
		ChallengeCenterEntry challengeCenterEntry = pooledEntry.GetComponent<ChallengeCenterEntry>();

		// Title rows use the bool overload of Setup instead of challenge data.
		challengeCenterEntry.Setup(isActiveChallenge, this);
		
		Transform entryTransform = pooledEntry.transform;
		
		entryTransform.parent = this.myGridParent;
		entryTransform.localPosition = Vector3.zero;
		entryTransform.localScale = Vector3.one;
		
		this.myEntries.Add(challengeCenterEntry);

		if(isActiveChallenge)
		{
			this.myActiveTitleEntry = challengeCenterEntry;
		}
		else
		{
			this.myCompletedTitleEntry = challengeCenterEntry;
		}
	}
}

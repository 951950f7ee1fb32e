/*
 * Fills the pooled friend list in the challenge popup. Each enable after the first clears the list
 * and starts a timeout coroutine that requests the player's active challenges; its retry and fail
 * callbacks process a request that has already finished. WWWDone counts challenges per opponent,
 * then lists playing friends with challenge or in-progress buttons and non-playing friends with
 * invite buttons, each group under a title.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SelectFriendToChallengePopup : MonoBehaviour 
{
	private GameObjectPool myEntryPool;	
	private List<SelectFriendEntry> myEntries = new List<SelectFriendEntry>();
	
	public GameObject myPrefab;
	public Transform myGridParent;
	public UIGrid myGrid;
	public UIDraggablePanel myDragPanel;
	public Camera myCamera;
	public GameObject myLoading;
	
	private WWW myRequest;
	private TimeoutCoroutine myTimeoutCoroutine;
	private Transform myTransform;
	private GameObject myGameObject;	
	
	private Dictionary<string, SelectFriendEntry> myEntriesByID = new Dictionary<string, SelectFriendEntry>();
	
	private bool myOnce = true;

	/// <summary>
	/// The pool's callback parents new entries under this popup before they are moved to the grid.
	/// </summary>
	private void Awake()
	{
		myTransform = transform;
		myGameObject = gameObject;
		
		myEntryPool = new GameObjectPool(myPrefab, 50u, PoolCallback, null, false);
		myTimeoutCoroutine = new TimeoutCoroutine();
		myTimeoutCoroutine.OnCurrentFunction = SetupFriendList;
		// Returning true tells the coroutine a finished request has been processed, so no retry is
		// needed.
		myTimeoutCoroutine.onTimeoutRetry += delegate() 
		{
			bool requestDone = false;
			if(myRequest != null)
			{
				if(myRequest.isDone)
				{
					requestDone = true;
					WWWDone();
					myTimeoutCoroutine.StopTimeOutTimer();
				}

				myRequest.Dispose();
			}

			return requestDone;
		};
		// A request that finished late is still processed; Fail runs only when nothing arrived.
		myTimeoutCoroutine.onTimeoutFail += delegate() 
		{
			bool requestDone = false;
			if(myRequest != null)
			{
				if(myRequest.isDone)
				{
					requestDone = true;
					WWWDone();
				}
				
				myRequest.Dispose();
			}


			if(!requestDone) Fail();
			return;
		};  
	}

	/// <summary>
	/// The timeout coroutine moves only when this is called, so its timing follows the fixed
	/// timestep.
	/// </summary>
	private void FixedUpdate()
	{
		myTimeoutCoroutine.Update();	
	}
	
	private void PoolCallback(GameObject aGameObject)
	{
		aGameObject.transform.parent = myTransform;
	}
	
	/// <summary>
	/// The first enable is skipped; every later one rebuilds the list.
	/// </summary>
	private void OnEnable()
	{
		if(myOnce)
		{
			myOnce = false;
			return;	
		}
		
		ReInit();
	}
	
	private void OnDisable()
	{
		myEntries.Clear();
		myEntryPool.DestroyAll();
	}
	
	private void ReInit()
	{
		myEntries.Clear();
		myEntryPool.DestroyAll();
		
		myLoading.SetActive(true);
		myTimeoutCoroutine.Start();
	}
	
	private IEnumerator SetupFriendList()
	{
		myEntriesByID.Clear();
		
		WWWForm form = new WWWForm();
		form.AddField( "senderID", RootSingleton.instance.CurrentPlayer.myUser.myUserID );	
		myRequest = new WWW( InitHandler.backendAdress + "Challenge/GetActiveChallenges.php", form);
		yield return myRequest;
		// Results are processed half a second after the response arrives.
		yield return new WaitForSeconds(0.5f);
		WWWDone();
	}

	private void WWWDone()
	{
		myTimeoutCoroutine.StopTimeOutTimer();
		if(string.IsNullOrEmpty(myRequest.error))
		{
			CustomUtility.Log(myRequest.text);
			myLoading.SetActive(false);
			if(myRequest.text.Contains("<JSON>"))
			{
				// Takes the second piece of the response split on the marker as a JSON list of
				// opponent ids.
				string[] parts = myRequest.text.Split( new string[] {"<JSON>"}, System.StringSplitOptions.RemoveEmptyEntries);
				List<object> inProgressIDs = parts[1].listFromJson();
				
				// Counts rows per opponent. Example: [a, a, b, a] gives a three and b one.
				Dictionary<string, int> progressCountPerPersonDic = new Dictionary<string, int>(inProgressIDs.Count);
				for(int i = 0; i < inProgressIDs.Count; ++i)
				{
					string userID = (string)inProgressIDs[i];

					CustomUtility.Log("UserID: " + userID.ToString());

					if(!progressCountPerPersonDic.ContainsKey(userID))
					{
						progressCountPerPersonDic.Add(userID, 1);
					}
					else
					{
						progressCountPerPersonDic[userID]++;
					}

				}

				List<User> installedFriends = FacebookOrganizer.GetInstance().GetInstalledFriendsList();
				AddTitleEntry("Friends that are playing");
				for(int i = 0; i < installedFriends.Count; ++i)
				{
					GameObject entryObject = myEntryPool.Get();
					SelectFriendEntry entry = entryObject.GetComponent<SelectFriendEntry>();
					User friend = installedFriends[i];
					entry.Setup(friend.UserName, friend.myUserID);
					entry.SetCamera(myCamera);

					ChallengeButtonState state = ChallengeButtonState.CBS_CHALLENGE;
					if(progressCountPerPersonDic.ContainsKey(friend.myUserID))
					{
						// Three or more challenges marks a friend as in progress; fewer, or none,
						// leaves the challenge button.
						if(progressCountPerPersonDic[friend.myUserID] >= 3)
						{
							state = ChallengeButtonState.CBS_IN_PROGRESS;
						}
					}
					entry.SetupButton(state);
		
					Transform t = entryObject.transform;
					t.parent = myGridParent;
					t.localPosition = Vector3.zero;
					t.localScale = Vector3.one;
					myEntries.Add(entry);
					// Only playing friends are indexed by id.
					myEntriesByID[friend.myUserID] = entry;
				}

				AddTitleEntry("Friend that are not playing");
				installedFriends = FacebookOrganizer.GetInstance().GetFriendsList();			
				for(int i = 0; i < installedFriends.Count; ++i)
				{
					User friend = installedFriends[i];
					// Friends who already have the game are skipped here because the first section
					// lists them.
					if(friend.myFBGameInstalled) continue;
					GameObject entryObject = myEntryPool.Get();
					SelectFriendEntry entry = entryObject.GetComponent<SelectFriendEntry>();

					entry.Setup(friend.UserName, friend.myUserID);
					entry.SetCamera(myCamera);
					entry.SetupButton(ChallengeButtonState.CBS_INVITE);

					Transform t = entryObject.transform;
					t.parent = myGridParent;
					t.localPosition = Vector3.zero;
					t.localScale = Vector3.one;
					myEntries.Add(entry);
				}

				// Runs after all rows are added, so the grid lays them out once and the scroll
				// panel returns to its start.
				myGrid.Reposition();
				myDragPanel.ResetPosition();
			}
		}
		else
		{
			CustomUtility.Log( "ERROR, ChallengeFriend " + myRequest.error);
			Fail();
			return;
		}
	}

	private void Fail()
	{

	}

	/// <summary>
	/// Title rows come from the same pool, so they are reused and cleared with the friend rows.
	/// </summary>
	private void AddTitleEntry(string aTitleText)
	{
		GameObject entryObject = myEntryPool.Get();
		SelectFriendEntry entry = entryObject.GetComponent<SelectFriendEntry>();

		entry.Setup(aTitleText);

		Transform t = entryObject.transform;
		t.parent = myGridParent;
		t.localPosition = Vector3.zero;
		t.localScale = Vector3.one;
		myEntries.Add(entry);
	}
}

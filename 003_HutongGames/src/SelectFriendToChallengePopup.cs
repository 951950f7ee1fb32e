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
	
	private Dictionary<string, SelectFriendEntry> myDicList = new Dictionary<string, SelectFriendEntry>();
	
	private bool myOnce = true;

	private void Awake()
	{
		myTransform = transform;
		myGameObject = gameObject;
		
		myEntryPool = new GameObjectPool(myPrefab, 50u, PoolCallback, null, false);
		myTimeoutCoroutine = new TimeoutCoroutine();
		myTimeoutCoroutine.OnCurrentFunction = SetupFriendList;
		myTimeoutCoroutine.onTimeoutRetry += delegate() 
		{
			bool retry = false;
			if(myRequest != null)
			{
				if(myRequest.isDone)
				{
					retry = true;
					WWWDone();
					myTimeoutCoroutine.StopTimeOutTimer();
				}

				myRequest.Dispose();
			}

			return retry;
		};
		myTimeoutCoroutine.onTimeoutFail += delegate() 
		{
			bool retry = false;
			if(myRequest != null)
			{
				if(myRequest.isDone)
				{
					retry = true;
					WWWDone();
				}
				
				myRequest.Dispose();
			}


			if(!retry) Fail();
			return;
		};  
	}

	private void FixedUpdate()
	{
		myTimeoutCoroutine.Update();	
	}
	
	private void PoolCallback(GameObject aGameObject)
	{
		aGameObject.transform.parent = myTransform;
	}
	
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
		myDicList.Clear();
		
		WWWForm form = new WWWForm();
		form.AddField( "senderID", RootSingleton.instance.CurrentPlayer.myUser.myUserID );	
		myRequest = new WWW( InitHandler.backendAdress + "Challenge/GetActiveChallenges.php", form);
		yield return myRequest;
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
				string[] main = myRequest.text.Split( new string[] {"<JSON>"}, System.StringSplitOptions.RemoveEmptyEntries);
				List<object> InProgessIDs = main[1].listFromJson();
				
				Dictionary<string, int> progressCountPerPersonDic = new Dictionary<string, int>(InProgessIDs.Count);
				for(int i = 0; i < InProgessIDs.Count; ++i)
				{
					string userID = (string)InProgessIDs[i];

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
					GameObject temp = myEntryPool.Get();
					SelectFriendEntry entry = temp.GetComponent<SelectFriendEntry>();
					User u = installedFriends[i];
					entry.Setup(u.UserName, u.myUserID);
					entry.SetCamera(myCamera);

					ChallengeButtonState state = ChallengeButtonState.CBS_CHALLENGE;
					if(progressCountPerPersonDic.ContainsKey(u.myUserID))
					{
						if(progressCountPerPersonDic[u.myUserID] >= 3)
						{
							state = ChallengeButtonState.CBS_IN_PROGRESS;
						}
					}
					entry.SetupButton(state);
		
					Transform t = temp.transform;
					t.parent = myGridParent;
					t.localPosition = Vector3.zero;
					t.localScale = Vector3.one;
					myEntries.Add(entry);
					myDicList[u.myUserID] = entry;
				}

				AddTitleEntry("Friend that are not playing");
				installedFriends = FacebookOrganizer.GetInstance().GetFriendsList();			
				for(int i = 0; i < installedFriends.Count; ++i)
				{
					User u = installedFriends[i];
					if(u.myFBGameInstalled) continue;
					GameObject temp = myEntryPool.Get();
					SelectFriendEntry entry = temp.GetComponent<SelectFriendEntry>();

					entry.Setup(u.UserName, u.myUserID);
					entry.SetCamera(myCamera);
					entry.SetupButton(ChallengeButtonState.CBS_INVITE);

					Transform t = temp.transform;
					t.parent = myGridParent;
					t.localPosition = Vector3.zero;
					t.localScale = Vector3.one;
					myEntries.Add(entry);
				}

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

	private void AddTitleEntry(string aTitleText)
	{
		GameObject temp = myEntryPool.Get();
		SelectFriendEntry entry = temp.GetComponent<SelectFriendEntry>();

		entry.Setup(aTitleText);

		Transform t = temp.transform;
		t.parent = myGridParent;
		t.localPosition = Vector3.zero;
		t.localScale = Vector3.one;
		myEntries.Add(entry);
	}
}

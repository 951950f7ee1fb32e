/*
 * The player-of-the-week tab of the news hub. LoadPOTW asks the backend for this week's player id
 * and shows whether it is the player himself, one of his friends (name and picture) or someone
 * else; a failed request shows the fail root (the retry button calls LoadPOTW again).
 */
using System;
using System.Collections;
using UnityEngine;

public class PlayerOfTheWeekScreen : MonoBehaviour
{
	public GameObject myLoading;
	public GameObject myFailRoot;
	public GameObject myPlayerRoot;
	public GameObject myFriendRoot;
	public GameObject myOtherRoot;
	public UILabel myNameLabel;
	public IngamePicture myPicture;

	[HideInInspector]
	public bool myIsPlayerOfTheWeek;
	[HideInInspector]
	public bool myFriendIsPlayerOfTheWeek;

	public void LoadPOTW()
	{
		StopAllCoroutines();
		myLoading.SetActive(true);
		myFailRoot.SetActive(false);
		ShowRoots(false, false, false);
		StartCoroutine(GetPotw());
	}

	private IEnumerator GetPotw()
	{
		WWW request = new WWW(InitHandler.backendAdress + "GetPotwID.php?dummy=9");
		yield return request;

		myLoading.SetActive(false);
		if (!string.IsNullOrEmpty(request.error) || !request.text.Contains("POTWIDSTART"))
		{
			CustomUtility.Log("ERROR, PlayerOfTheWeek " + request.error);
			myFailRoot.SetActive(true);
			yield break;
		}

		string[] startAndEnd = { "POTWIDSTART:", "POTWIDEND" };
		string potwID = request.text.Split(startAndEnd, StringSplitOptions.None)[1];
		User player = RootSingleton.instance.CurrentPlayer.myUser;

		myIsPlayerOfTheWeek = potwID == player.myUserID;
		myFriendIsPlayerOfTheWeek = !myIsPlayerOfTheWeek && FacebookOrganizer.GetInstance().CheckIfFriend(potwID);
		myNameLabel.text = string.Empty;
		if (myIsPlayerOfTheWeek)
		{
			myNameLabel.text = player.UserName;
		}
		else if (myFriendIsPlayerOfTheWeek)
		{
			myNameLabel.text = FacebookOrganizer.GetInstance().GetUser(potwID).UserName;
			myPicture.LoadPictureTask(potwID, "https://graph.facebook.com/" + potwID + "/picture?type=large");
		}
		ShowRoots(myIsPlayerOfTheWeek, myFriendIsPlayerOfTheWeek, !myIsPlayerOfTheWeek && !myFriendIsPlayerOfTheWeek);
	}

	private void ShowRoots(bool aPlayer, bool aFriend, bool anOther)
	{
		myPlayerRoot.SetActive(aPlayer);
		myFriendRoot.SetActive(aFriend);
		myOtherRoot.SetActive(anOther);
	}
}

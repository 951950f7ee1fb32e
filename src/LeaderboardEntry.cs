/*
 * One leaderboard row: name, rank name, level, position and score; the player's own row is
 * highlighted. The picture keeps the row's id; its info button (friends rows) opens that profile.
 */
using UnityEngine;

public class LeaderboardEntry : MonoBehaviour
{
	public UILabel myName;
	public UILabel myRankName;
	public UILabel myLevel;
	public UILabel myPosition;
	public UILabel myScore;
	public GameObject myPlayerHighlight;
	public IngamePicture myPicture;

	public UIAnchor myLeftUIAnchor;
	public UIAnchor myRightUIAnchor;

	public void Setup(string aName, string aRankName, string aLevel, string aPosition, int aScore, string anUnused, string anID, bool anIsPlayer)
	{
		myName.text = aName;
		myRankName.text = aRankName;
		myLevel.text = aLevel;
		myPosition.text = aPosition;
		myScore.text = CustomUtility.IntToSpacedString(aScore);
		myPlayerHighlight.SetActive(anIsPlayer);
		myPicture.SetID(anID);
	}

	public void SetCamera(Camera aCamera)
	{
		myLeftUIAnchor.uiCamera = aCamera;
		myRightUIAnchor.uiCamera = aCamera;
	}

	public void SetInfoButton(bool aShow)
	{
		myPicture.Toggle(aShow);
	}
}

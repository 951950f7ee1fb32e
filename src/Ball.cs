/*
 * A basketball. Place puts it at a shooting spot, held still; Shoot sets it flying. In flight it
 * falls under gravity, bounces off the floor and the backboard, and scores when it drops through
 * the hoop's ring: the shot's tricks (clean shot or its bounces, hang time, last chance) go out as
 * PM_GAME_ADD_TRICK and into the player's statistics. After myLifeTime seconds in play it goes
 * back to its controller.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class Ball : MonoBehaviour
{
	public BallController myController;
	public Transform myHoop;
	public float myRimRadius = 0.45f;
	public float myRadius = 0.12f;
	public float myBoardDistance = 0.4f;
	public float myBoardWidth = 1.8f;
	public float myBoardHeight = 1.1f;
	public float myGravity = 9.81f;
	public float myBounce = 0.6f;
	public float myLifeTime = 4f;
	public float myHangTime = 1.4f;
	public float myInsaneHangTime = 2f;

	// Points and fever points per trick, indexed by Tricks.
	public int[] myTrickScores = { 100, 50, 75, 50, 75, 100, 50, 200 };
	public int[] myTrickFeverScores = { 20, 10, 15, 10, 15, 20, 10, 0 };

	public bool myLastChanceScore;

	private Rigidbody myBody;
	private bool myIsActive;
	private bool myScored;
	private bool myIsLastChance;
	private bool myIsLastBall;
	private float myTime;
	private List<Tricks> myBounces = new List<Tricks>();

	void Awake()
	{
		myBody = GetComponent<Rigidbody>();
	}

	public void Place(Vector3 aPosition)
	{
		myIsActive = false;
		myScored = false;
		myLastChanceScore = false;
		myIsLastChance = false;
		myIsLastBall = false;
		myBounces.Clear();
		myBody.isKinematic = true;
		myBody.velocity = Vector3.zero;
		myBody.position = aPosition;
	}

	public void Shoot(Vector3 aVelocity)
	{
		myBody.isKinematic = false;
		myBody.velocity = aVelocity;
		myTime = 0f;
		myIsActive = true;
	}

	void Update()
	{
		if (!myIsActive)
			return;

		float dt = Time.deltaTime;
		myTime += dt;
		Vector3 from = myBody.position;
		Vector3 velocity = myBody.velocity;
		velocity.y -= myGravity * dt;
		Vector3 to = from + velocity * dt;
		to.y += myGravity * dt * dt / 2f;
		Vector3 hoop = myHoop.position;

		if (!myScored && from.y >= hoop.y && to.y < hoop.y)
		{
			Vector3 through = Vector3.Lerp(from, to, (from.y - hoop.y) / (from.y - to.y));
			through.y = hoop.y;
			if (Vector3.Distance(through, hoop) < myRimRadius)
			{
				Score();
			}
		}
		if (to.y < myRadius)
		{
			to.y = myRadius;
			velocity = new Vector3(velocity.x * myBounce, -velocity.y * myBounce, velocity.z * myBounce);
			Bounce(Tricks.GROUND_BOUNCE);
		}
		float board = hoop.z + myBoardDistance;
		if (from.z < board && to.z >= board && Mathf.Abs(to.x - hoop.x) < myBoardWidth / 2 && to.y > hoop.y - 0.2f && to.y < hoop.y + myBoardHeight)
		{
			to.z = board;
			velocity.z = -velocity.z * myBounce;
			Bounce(Tricks.BOARD_BOUNCE);
		}

		myBody.velocity = velocity;
		myBody.position = to;

		if (myTime >= myLifeTime)
		{
			myIsActive = false;
			myController.BallDone(this);
		}
	}

	private void Bounce(Tricks aTrick)
	{
		if (!myScored && !myBounces.Contains(aTrick))
		{
			myBounces.Add(aTrick);
		}
	}

	private TrickBase Trick(Tricks aTrick)
	{
		return new TrickBase(aTrick, myTrickScores[(int)aTrick], myTrickFeverScores[(int)aTrick]);
	}

	private void Score()
	{
		myScored = true;
		List<TrickBase> tricks = new List<TrickBase>();
		if (myBounces.Count == 0)
		{
			tricks.Add(Trick(Tricks.CLEAN_SHOT));
		}
		foreach (Tricks bounce in myBounces)
		{
			tricks.Add(Trick(bounce));
		}
		if (myTime >= myHangTime)
		{
			tricks.Add(new HangTime(myTime, myInsaneHangTime, myTrickScores[(int)Tricks.HANG_TIME], myTrickFeverScores[(int)Tricks.HANG_TIME]));
		}
		PlayerStatistics statistics = RootSingleton.instance.CurrentPlayer.myStatistics;
		if (myIsLastChance)
		{
			tricks.Add(Trick(Tricks.LAST_CHANCE));
			myLastChanceScore = true;
			statistics.AddLastChanceBallScored();
		}

		Postmaster.GetInstance().SendMessage(PMMessageType.PM_GAME_ADD_TRICK, tricks);
		statistics.AddBallScored(tricks);
	}

	public bool GetIsActive()
	{
		return myIsActive;
	}

	public void SetIsLastChance()
	{
		myIsLastChance = true;
	}

	public void SetIsLastBall(bool aBool)
	{
		myIsLastBall = aBool;
	}
}

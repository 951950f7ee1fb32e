/*
 * The player's shooting. Between StartGame and EndGame a ball waits at the shooting spot, a new
 * spot in the ball area ("NormalBallArea") for each ball. Pressing, swiping up and releasing
 * shoots it towards the hoop: the swipe's height sets the force (a whole screen height gives
 * myMaxForce), its sideways part the aim; the aiming line follows the swipe. ActivateLastChance
 * gives one shot from the last-chance spot; releasing it without upward force cancels it. Shot
 * balls go back to the pool when their time in play is over.
 */
using System.Collections.Generic;
using UnityEngine;

public class BallController : MonoBehaviour
{
	public GameObject myBallPrefab;
	public Transform myHoop;
	public AimingController myAimingController;
	public Vector3 myStartPosition = new Vector3(0f, 1.5f, -8f);
	public Vector3 myLastChancePosition = new Vector3(0f, 2f, -10f);
	public float myMaxForce = 20f;
	public float myShootAngle = 50f;

	protected GameObjectPool myBallPool;
	protected GameObject myBallArea;
	protected SmoothFollow mySmoothFollow;
	protected bool myIsActive;
	protected bool myLastChance;
	protected Vector3 myPreviousPointerPosition;
	protected Vector3 myCurrentPointerPosition;
	protected Vector3 myDirection;
	protected float myForce;

	private Vector3 myPressPosition;
	private bool myPressed;
	private bool myCanceled;
	private Ball myCurrentBall;
	private Ball myLastBall;
	private List<Ball> myShotBalls = new List<Ball>();

	protected virtual void Start()
	{
		myBallPool = new GameObjectPool(myBallPrefab, 5, BallInitCallback, null, true);
		myBallArea = GameObject.Find("NormalBallArea");
		mySmoothFollow = Camera.main.GetComponent<SmoothFollow>();
	}

	protected virtual void Update()
	{
		if (!myIsActive)
			return;

		myPreviousPointerPosition = myCurrentPointerPosition;

		CheckForNewBall();
		if (Input.GetMouseButtonDown(0))
		{
			myPressed = true;
			myPressPosition = Input.mousePosition;
		}
		if (!myPressed)
			return;

		CalculateDirectionAndForces();
		myAimingController.ShowAimingLine(myLastChance ? myLastChancePosition : myStartPosition, myForce * 2, myDirection.magnitude);
		if (Input.GetMouseButtonUp(0))
		{
			myPressed = false;
			myAimingController.ShowAimingLine(myStartPosition, 0f, 0f);
			if (myForce > 0f)
			{
				ShootBall();
			}
			else if (myLastChance)
			{
				myCanceled = true;
				myIsActive = false;
			}
		}
	}

	protected void BallInitCallback(GameObject aBall)
	{
		aBall.transform.parent = transform;
		Ball ball = aBall.GetComponent<Ball>();
		ball.myController = this;
		ball.myHoop = myHoop;
	}

	protected virtual void CalculateNewBallPos()
	{
		if (myBallArea == null)
			return;

		Bounds area = myBallArea.GetComponent<Collider>().bounds;
		myStartPosition.x = Random.Range(area.min.x, area.max.x);
		myStartPosition.z = Random.Range(area.min.z, area.max.z);
	}

	protected void CheckForNewBall()
	{
		if (myCurrentBall != null)
			return;

		CalculateNewBallPos();
		myCurrentBall = myBallPool.Get().GetComponent<Ball>();
		myCurrentBall.Place(myLastChance ? myLastChancePosition : myStartPosition);
	}

	protected void CalculateDirectionAndForces()
	{
		myCurrentPointerPosition = Input.mousePosition;
		myDirection = myCurrentPointerPosition - myPressPosition;
		myForce = Mathf.Max(myDirection.y, 0f) / Screen.height * myMaxForce;
	}

	protected void ShootBall()
	{
		Vector3 toHoop = myHoop.position - myCurrentBall.transform.position;
		toHoop.y = 0f;
		Vector3 flat = (toHoop.normalized + Vector3.right * (myDirection.x / Screen.width)).normalized;
		float angle = myShootAngle * Mathf.PI / 180f;
		myCurrentBall.Shoot(flat * (myForce * Mathf.Cos(angle)) + Vector3.up * (myForce * Mathf.Sin(angle)));

		myShotBalls.Add(myCurrentBall);
		myLastBall = myCurrentBall;
		myCurrentBall = null;
		if (myLastChance)
		{
			myIsActive = false;
		}
	}

	public void BallDone(Ball aBall)
	{
		myShotBalls.Remove(aBall);
		myBallPool.Unspawn(aBall.gameObject);
	}

	public void StartGame()
	{
		Begin(false, myStartPosition);
	}

	public void EndGame()
	{
		myIsActive = false;
	}

	public void ActivateLastChance()
	{
		Begin(true, myLastChancePosition);
	}

	private void Begin(bool aLastChance, Vector3 aPosition)
	{
		myLastChance = aLastChance;
		myCanceled = false;
		myPressed = false;
		myIsActive = true;
		CheckForNewBall();
		myCurrentBall.Place(aPosition);
	}

	public bool CheckForActiveBalls()
	{
		return myShotBalls.Exists(ball => ball.GetIsActive());
	}

	public bool GetCanceled()
	{
		return myCanceled;
	}

	public Ball GetCurrentBall()
	{
		return myCurrentBall;
	}

	public Ball GetLastBall()
	{
		return myLastBall;
	}
}

/*
 * Runs benchmark mode: each active frame it updates aim, draws the aiming line from the fixed
 * tutorial spot, and fires a ball once the accumulated frame time passes the delay.
 */
using UnityEngine;

class BenchmarkBallController : BallController {
  float myTimer;
  Vector3 myTutorialPosition = new Vector3(-4.6f, 1.5f, -20);
  float myDelay = 3f;

  protected override void Start() {
    myBallPool = new GameObjectPool(myBallPrefab, 15, BallInitCallback, null, true);
    myStartPosition = myTutorialPosition;
    myLastChancePosition = new Vector3(0, 2, -20);
    myBallArea = GameObject.Find("NormalBallArea");
    mySmoothFollow = Camera.main.GetComponent<SmoothFollow>();
  }

  protected override void CalculateNewBallPos() {
    // Only x and y are reset, and z is left unchanged here.
    myStartPosition.x = myTutorialPosition.x;
    myStartPosition.y = myTutorialPosition.y;
  }

  protected override void Update() {
    if (!myIsActive)
      return;

    myPreviousPointerPosition = myCurrentPointerPosition;

    CheckForNewBall();
    CalculateDirectionAndForces();
    myAimingController.ShowAimingLine(myLastChance ? myLastChancePosition : myStartPosition, myForce * 2, myDirection.magnitude);

    // Time beyond the delay is dropped on reset, so shots come slightly more than 3 seconds apart.
    if (myTimer > myDelay) {
      ShootBall();
      myTimer = 0;
    }
    else
      myTimer += Time.deltaTime;
  }
}

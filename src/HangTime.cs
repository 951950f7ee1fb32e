/*
 * The hang-time trick: the ball stayed in the air for myTime seconds before it dropped through the
 * hoop. From myInsaneTime on it is an insane hang time, worth double.
 */
public class HangTime : TrickBase
{
	public float myTime;
	public float myInsaneTime;

	public HangTime(float aTime, float anInsaneTime, int aScore, int aFeverScore)
		: base(Tricks.HANG_TIME, aScore, aFeverScore)
	{
		myTime = aTime;
		myInsaneTime = anInsaneTime;
	}

	public bool GetIsInsane()
	{
		return myTime >= myInsaneTime;
	}

	public override int GetScore()
	{
		return GetIsInsane() ? myScore * 2 : myScore;
	}
}

/*
 * One trick of a scored ball: its kind, its points and the points it adds to the fever meter. A
 * list of them is the payload of PM_GAME_ADD_TRICK.
 */
public class TrickBase
{
	public Tricks myTrick;
	public int myScore;
	public int myFeverScore;

	public TrickBase(Tricks aTrick, int aScore, int aFeverScore)
	{
		myTrick = aTrick;
		myScore = aScore;
		myFeverScore = aFeverScore;
	}

	public virtual int GetScore()
	{
		return myScore;
	}
}

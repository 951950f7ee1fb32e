/*
 * One achievement: its id on the Play Games service, the title and description shown in the
 * achievements list, and the Resources path of its badge. Kinds of achievement override
 * CompletionCheck with their own completion rule.
 */
[System.Serializable]
public class Achievement
{
	public string myGooglePlayID;
	public string myName;
	public string myDescr;
	public string myImage;

	/// <summary>
	/// Tests whether the achievement has been completed. A plain achievement has no rule of its
	/// own and is completed only when the service reports it.
	/// </summary>
	public virtual void CompletionCheck()
	{
	}
}

/// <summary>
/// Holds one untyped payload, null until it is assigned.
/// </summary>
public class AD_Message
{
	private object myUserData;

	public AD_Message()
	{
		myUserData = null;
	}


	public object UserData
	{
		get
		{
			return myUserData;
		}
		set
		{
			myUserData = value;
		}
	}
}

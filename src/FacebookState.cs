/// <summary>
/// Subclasses override the enter/exit hooks and Update, and pass download error text to
/// HandleWWWError, which sets myInternetDown for them to read.
/// </summary>
public abstract class FacebookState
{
	protected bool myReturnFlag = false;
	protected string myName;
	protected string noInternet = "Could not resolve host";
	protected string serverDown = "couldn't connect to host";
	protected bool myInternetDown = true;

	protected FacebookState()
	{
	}

	public virtual void OnEnter()
	{
	}

	public virtual void OnExit()
	{
	}

	/// <summary>
	/// Matching is case-sensitive, and text containing neither phrase leaves myInternetDown at its
	/// previous value, which starts as true.
	/// </summary>
	protected void HandleWWWError(string error)
	{
		if (error.Contains(this.noInternet))
		{
			this.myInternetDown = true;
		}
		else if (error.Contains(this.serverDown))
		{
			this.myInternetDown = false;
		}
	}

	public abstract bool Update();
}

/*
 * Payload of the no-connection popup: what failed and whether the internet itself is down. It is a
 * struct with exactly these two fields, because callers declare it without new and assign both
 * fields before passing it on.
 */
public struct NoConnectionData
{
	public NoConnectionTargetEnum myTarget;
	public bool myInternetDown;
}

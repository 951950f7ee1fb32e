/// <summary>
/// Queue entry that pairs an untyped object, which may be any reference or a boxed value, with a
/// bool flag.
/// </summary>
public struct PopupQueueData
{
	public object myObject;

	public bool myIsShow;
}

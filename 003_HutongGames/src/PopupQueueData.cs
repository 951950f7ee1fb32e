using System.Runtime.CompilerServices;

public struct PopupQueueData
{
	public object myObject;

	public bool myIsShow;
}

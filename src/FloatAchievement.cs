/// <summary>
/// An achievement type that holds a private float target value.
/// </summary>
public class FloatAchievement : Achievement {

	private float myTarget;

	public override void CompletionCheck () 
	{
	}
}

/// <summary>
/// Sample choices, with None at 0, Samples2 through Samples32 at 1 to 5 and RotatedDisc at 6.
/// </summary>
public enum Samples
{
	None,

	Samples2,

	Samples4,

	Samples8,

	Samples16,

	Samples32,

	RotatedDisc
}

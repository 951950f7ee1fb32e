/// <summary>
/// LOD levels numbered 0 to 4, where MAX is an alias of Lod_0 and MIN is an alias of Lod_4, so MAX
/// holds the smaller number.
/// </summary>
public enum LodLevel
{
	Lod_0,

	Lod_1,

	Lod_2,

	Lod_3,

	Lod_4,

	MAX = Lod_0,

	MIN = Lod_4
}

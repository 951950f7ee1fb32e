/// <summary>
/// Field-of-view platform kinds, with FOVP_NONE as the default value 0.
/// </summary>
public enum FOVPlatform
{
	FOVP_NONE,

	FOVP_IPHONE,

	FOVP_IPAD,

	FOVP_IPHONE5
}

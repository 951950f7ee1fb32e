/*
 * The version text of this build. It is sent to the backend as the game version, compared with
 * the store version the backend reports (CustomUtility.CheckIfThereIsAUpdate), and reported to
 * analytics.
 */
public static class CurrentBundleVersion
{
	public static string version = "1.0";
}

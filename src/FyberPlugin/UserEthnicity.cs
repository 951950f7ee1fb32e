/*
 * Ethnicity choices numbered 0 to 8, with asian as the default value and other last.
 */
namespace FyberPlugin
{
	public enum UserEthnicity
	{
		asian,

		black,

		hispanic,

		indian,

		middle_eastern,

		native_american,

		pacific_islander,

		white,

		other
	}
}

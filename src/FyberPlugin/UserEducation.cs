/*
 * Education levels, where other is 0, so a default value reads as other.
 */
namespace FyberPlugin
{
	public enum UserEducation
	{
		other,

		none,

		high_school,

		in_college,

		some_college,

		associates,

		bachelors,

		masters,

		doctorate
	}
}

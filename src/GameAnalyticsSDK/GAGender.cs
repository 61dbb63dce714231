/*
 * Gender values for analytics: Undefined at zero, then male and female.
 */
namespace GameAnalyticsSDK
{
	public enum GAGender
	{
		Undefined = 0,
		male,
		female
	}
}

/*
 * Progression event statuses: Undefined at zero, then Start, Complete and Fail.
 */
namespace GameAnalyticsSDK
{
	public enum GAProgressionStatus
	{
		Undefined = 0,
		Start,
		Complete,
		Fail
	}
}

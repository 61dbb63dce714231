/*
 * Error severity levels for analytics events, from Undefined at zero up to Critical.
 */
namespace GameAnalyticsSDK
{
	public enum GAErrorSeverity
	{
		Undefined=0,
		Debug,
		Info,
		Warning,
		Error,
		Critical
	}
}

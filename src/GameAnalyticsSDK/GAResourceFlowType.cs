/*
 * Resource flow direction, where Source adds resources and Sink removes them, with Undefined at
 * zero.
 */
namespace GameAnalyticsSDK
{
	public enum GAResourceFlowType
	{
		Undefined=0,
		Source,
		Sink,
	}
}

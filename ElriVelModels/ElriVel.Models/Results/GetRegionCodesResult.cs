/*
 * Result type that adds nothing, so it carries only the inherited code and message.
 */
namespace ElriVel.Models.Results
{
	public class GetRegionCodesResult : GenericResult
	{
	}
}

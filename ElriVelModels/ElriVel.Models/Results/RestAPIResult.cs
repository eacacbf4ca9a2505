/*
 * Result that adds the raw response body as an unparsed string.
 */
namespace ElriVel.Models.Results
{
	public class RestAPIResult: GenericResult
	{
        public string Data { get; set; }
	}
}

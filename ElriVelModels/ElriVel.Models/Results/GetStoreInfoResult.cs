/*
 * Result that adds a Store to the inherited code and message.
 */
namespace ElriVel.Models.Results
{
	public class GetStoreInfoResult: GenericResult
	{
       public Store Store { get; set; }
    }
}

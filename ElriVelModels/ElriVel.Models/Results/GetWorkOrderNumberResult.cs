/*
 * Result that adds an integer order number, 0 until set.
 */
namespace ElriVel.Models.Results
{
	public class GetWorkOrderNumberResult: GenericResult
	{
        public int OrderNumber { get; set; }
    }
}

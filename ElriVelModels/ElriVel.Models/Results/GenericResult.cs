/*
 * Base result with a status code and message; ResultCode starts at 0, which names no member.
 */
using ElriVelModels.Enums;

namespace ElriVel.Models.Results
{
	public class GenericResult
	{
        public ResultCodes ResultCode { get; set; }
        public string ResultMessage { get; set; }
    }
}

/*
 * Result that adds a Company, found by name through the enclosing ElriVel.Models namespace.
 */
namespace ElriVel.Models.Results
{
	public class GetCompanyInfoResult: GenericResult
	{
        public Company Company { get; set; }
    }
}

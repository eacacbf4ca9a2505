/*
 * Result whose nullable OrderId stays null unless a Guid is assigned.
 */
using System;
namespace ElriVel.Models.Results
{
	public class SaveWorkOrderResult : GenericResult
	{
        public Guid? OrderId { get; set; }
	}
}

using System.Collections.Generic;

namespace EvneDor.CallToAction.CallToAction
{
	/// <summary>
	/// Asks the server for the current sales; answered with a SalesDataResponse.
	/// </summary>
	public class GetSalesData : EvneDor.FuzzNetRequest
	{
		protected override void SerialiseMembers (Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = "EvneDor.CallToAction.CallToAction.GetSalesData";
		}
		
		public override void Deserialise (Dictionary<string, object> json)
		{
			base.Deserialise(json);
		}
	}
}

/*
 * Carries a list of SalesData entries, each with an item ID, start and end dates kept as strings,
 * a weekly repeat flag and extra data. Deserialise treats repeatWeekly and additionalData as
 * optional, falling back to false and an empty string, while itemID, startDate and endDate must be
 * present or the indexer throws.
 */
using MiniJSON;
using System.Collections.Generic;
using UnityEngine;

namespace EvneDor.CallToAction.CallToAction
{
	public class SalesDataResponse : EvneDor.FuzzNetResponse
	{
	    public SalesData[] sales;
   
		protected override void SerialiseMembers (Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
		    json["$classname"] = "EvneDor.CallToAction.CallToAction.SalesDataResponse";
		    json["sales"] = sales;
		}
		
		public override void Deserialise (Dictionary<string, object> json)
		{
			// ConvertArray builds SalesData objects from entries tagged with "$classname"; a
			// missing "sales" key throws.
			this.sales = EvneDorTools.ConvertArray<SalesData>(((List<object>)json["sales"]).ToArray());
			base.Deserialise(json);
		}
	}
	
	public class SalesData : FuzzNetObject
	{
	    public string itemID;
	    public string startDate;
	    public string endDate;
	    public bool repeatWeekly;
	    public string additionalData = string.Empty; // we dont want null members in json string
		
		protected override void SerialiseMembers (Dictionary<string, object> json)
		{
			base.SerialiseMembers (json);
		    json["$classname"] = "EvneDor.CallToAction.CallToAction.SalesData";
		    json["itemID"] = itemID;
		    json["startDate"] = startDate;
		    json["endDate"] = endDate;
		    json["repeatWeekly"] = repeatWeekly;
		    json["additionalData"] = additionalData;
		}
		
		public override void Deserialise (Dictionary<string, object> json)
		{
			this.itemID = (string)json["itemID"];
			this.startDate = (string)json["startDate"];
			this.endDate = (string)json["endDate"];
			// A missing key falls back to false, matching the field default; a present but
			// non-boolean value throws InvalidCastException.
			this.repeatWeekly = json.ContainsKey("repeatWeekly") ? (bool)json["repeatWeekly"] : false;
			// A JSON null stored under the key still yields null, since casting null to string
			// succeeds.
			this.additionalData = json.ContainsKey("additionalData") ? (string)json["additionalData"] : string.Empty;
			base.Deserialise(json);
		}
	}
}

/*
 * Defines a request that asks the server for ad providers for a platform, the response carrying
 * provider names, named sectors and a video reward, and the sector type that holds its providers
 * in list order. Each type writes its fields and a "$classname" tag into a dictionary in
 * SerialiseMembers and reads them back in Deserialise. Nested arrays come back from MiniJSON as
 * lists and go through EvneDorTools.ConvertArray, which builds AdSector objects from tagged
 * entries. Lookups by name compare with ToLowerInvariant on both sides.
 */
using System;
using MiniJSON;
using System.Collections.Generic;
using UnityEngine;

namespace EvneDor.AdPriority.AdPriority
{
	public class GetAdPriority : EvneDor.FuzzNetRequest
	{
	    public string Platform;
	    
	    public GetAdPriority(string platform)
	    {
		   Platform = platform; 
	    }

		protected override void SerialiseMembers (Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
            // Written after the base call, so this value replaces any "$classname" the base put in
            // the dictionary.
            json["$classname"] = "EvneDor.AdPriority.AdPriority.GetAdPriority";
            json["Platform"] = this.Platform;
		}
		
		public override void Deserialise (Dictionary<string, object> json)
		{
			// The dictionary indexer throws KeyNotFoundException if "Platform" is absent from the
			// reply.
			this.Platform = (string)json["Platform"];
			base.Deserialise(json);
		}
	}
	
	public class GetAdPriorityResponse : EvneDor.FuzzNetResponse
	{
	    public string[] AllProviders = new string[0];
	    public AdSector[] Sectors = new AdSector[0];
	    public int VideoReward;
   
		protected override void SerialiseMembers (Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
		    json["$classname"] = "EvneDor.AdPriority.AdPriority.GetAdPriorityResponse";
		    json["AllProviders"] = AllProviders;
		    json["Sectors"] = Sectors;
		    json["VideoReward"] = VideoReward;
		}
		
		public override void Deserialise (Dictionary<string, object> json)
		{
			this.AllProviders = EvneDorTools.ConvertArray<string>(((List<object>)json["AllProviders"]).ToArray());
			this.Sectors = EvneDorTools.ConvertArray<AdSector>(((List<object>)json["Sectors"]).ToArray());
			// MiniJSON parses whole numbers as long, so the boxed value must be unboxed as long
			// before narrowing, since a direct (int) cast would throw InvalidCastException.
			this.VideoReward = (int)((long) json["VideoReward"]);
			base.Deserialise(json);
		}
	    
	    /// <summary>
	    /// Returns the first sector whose Name matches ignoring case, or null if none does, so a
	    /// reply with no sectors always gives null.
	    /// </summary>
	    public AdSector GetSector(string sectorName)
	    {
			for(int i = 0; i < Sectors.Length; i++)
			{
				if(Sectors[i].Name.ToLowerInvariant() == sectorName.ToLowerInvariant())
				{
					return Sectors[i];
				}
			}
			
			return null;
	    }
	}
	
	public class AdSector : FuzzNetObject
	{
    	public string Name;
    	public string[] _providers;
		
		protected override void SerialiseMembers (Dictionary<string, object> json)
		{
			base.SerialiseMembers (json);
		    json["$classname"] = "EvneDor.AdPriority.AdPriority.AdSector";
		    json["Name"] = Name;
		    json["_providers"] = _providers;
		}
		
		public override void Deserialise (Dictionary<string, object> json)
		{
			this.Name = (string)json["Name"];
			this._providers = EvneDorTools.ConvertArray<string>(((List<object>)json["_providers"]).ToArray());
			base.Deserialise(json);
		}
	    
	    /// <summary>
	    /// The index is a position in _providers: with ["a","b","c"], 1 gives "b", while 3 or -1
	    /// gives null.
	    /// </summary>
	    public string GetProvider(int priorityIndex)
	    {
			//Return null if out of range.
			if(priorityIndex < 0 || priorityIndex >= _providers.Length)
			{
				return null;
			}
			
			return _providers[priorityIndex];
	    }
	    
	    /// <summary>
	    /// Inverse of GetProvider: "B" in ["a","b"] gives 1, a name not present gives -1, and a
	    /// repeated name gives its first position.
	    /// </summary>
	    public int GetPriority(string providerName)
	    {
			for(int i = 0; i < _providers.Length; i++)
			{
				if(_providers[i].ToLowerInvariant() == providerName.ToLowerInvariant())
				{
					return i;
				}
			}
			
			return -1;
	    }
	}
}

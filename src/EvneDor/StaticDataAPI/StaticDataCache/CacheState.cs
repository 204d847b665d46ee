using System.Collections.Generic;
using EvneDor.StaticDataAPI.Core;
using EvneDor.Utility;

namespace EvneDor.StaticDataAPI.StaticDataCache
{
    /// <summary>
    /// A static data document as kept by StaticDataCache: in PlayerPrefs once fetched, or shipped as
    /// the pre-cache under Resources/PreCache/&lt;sector&gt;. ClientVersion is the client release the
    /// data was shipped or checked in with; a cache of another release than the pre-cache is dropped.
    /// </summary>
    public class CacheState : FuzzNetObject
    {
        public string ClientVersion;
        public string ClientBuildType;
        public GetStaticDataResponse StaticDataResponse;

        protected override void SerialiseMembers(Dictionary<string, object> json)
        {
            base.SerialiseMembers(json);

            json["$classname"] = "EvneDor.StaticDataAPI.StaticDataCache.CacheState";

            json["ClientVersion"] = ClientVersion;
            json["ClientBuildType"] = ClientBuildType;
            json["StaticDataResponse"] = StaticDataResponse;
        }

        public override void Deserialise(Dictionary<string, object> json)
        {
            ClientVersion = SafeDeserialisation.GetValueOrDefault<string>(json, "ClientVersion");
            ClientBuildType = SafeDeserialisation.GetValueOrDefault<string>(json, "ClientBuildType");

            // Read as a GetStaticDataResponse whether or not the stored object names its class.
            Dictionary<string, object> lResponse = SafeDeserialisation.GetValueOrDefault<Dictionary<string, object>>(json, "StaticDataResponse");
            StaticDataResponse = null;
            if (lResponse != null)
            {
                StaticDataResponse = new GetStaticDataResponse();
                StaticDataResponse.Deserialise(lResponse);
            }

            base.Deserialise(json);
        }
    }
}

// Stand-in for the game's server: one answer per request object, by its "$classname" (the client's C# type name),
// with the field names the client's request/answer classes read. Cloud documents and network ids live in State;
// static data, ad priorities and sales come from the data folder's files, read at each request.
using System;
using System.Globalization;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
	public class Api
	{
		public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		public static readonly JsonSerializerOptions FileJsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, WriteIndented = true };

		private const string CloudCore = "EvneDor.CloudDocument.Core.";
		private const string StaticCore = "EvneDor.StaticDataAPI.Core.";
		private const string DefaultVariation = "Default";

		private readonly State m_State;
		private readonly string m_DataDir;

		/// <summary>
		/// A request the server can't serve as asked; answered as EvneDor.FuzzNetError with this message.
		/// </summary>
		private class RequestError : Exception
		{
			public RequestError(string message) : base(message) { }
		}

		public Api(State state, string dataDir)
		{
			m_State = state;
			m_DataDir = dataDir;
		}

		public JsonObject Answer(JsonObject req, string sessionId)
		{
			string className = Text(req, "$classname");
			if (className == null)
			{
				return Error("EvneDor.FuzzNetError", "Request has no $classname");
			}

			try
			{
				switch (className)
				{
				case CloudCore + "GetTimestamp":
					return GetTimestamp(req, sessionId);
				case CloudCore + "GetDocument":
					return GetDocument(req, sessionId);
				case CloudCore + "SetDocument":
					return SetDocument(req, sessionId);
				case StaticCore + "GetStaticDataTimeStampRequest":
					return GetStaticDataTimeStamp(req);
				case StaticCore + "GetStaticDataRequest":
					return GetStaticData(req);
				case StaticCore + "GetStaticDataRequestIfNewer":
					return GetStaticDataIfNewer(req);
				case "EvneDor.GamingNetworks.Core.ConnectGameNetworkAccount":
					return ConnectGameNetworkAccount(req, sessionId);
				case "EvneDor.AdPriority.AdPriority.GetAdPriority":
					return GetAdPriority(req);
				case "EvneDor.CallToAction.CallToAction.GetSalesData":
					return GetSalesData();
				default:
					return Error("EvneDor.FuzzNetError", "Unknown request " + className);
				}
			}
			catch (RequestError e)
			{
				return Error("EvneDor.FuzzNetError", e.Message);
			}
			catch (Exception e) when (e is IOException || e is JsonException || e is UnauthorizedAccessException)
			{
				Console.Error.WriteLine("error: " + className + ": " + e);
				return Error("EvneDor.FuzzNetError", className + " failed: " + e.Message);
			}
		}

		#region Cloud documents

		private JsonObject GetTimestamp(JsonObject req, string sessionId)
		{
			JsonObject stored;
			return RefuseDocument(req, sessionId, out stored) ?? TimestampResponse(Number(stored["Document"] as JsonObject, "Timestamp"));
		}

		private JsonObject GetDocument(JsonObject req, string sessionId)
		{
			JsonObject stored;
			return RefuseDocument(req, sessionId, out stored) ?? new JsonObject
			{
				["$classname"] = CloudCore + "GetDocumentResponse",
				["Document"] = stored["Document"].DeepClone()
			};
		}

		/// <summary>
		/// Timestamp is the server timestamp the client last saw: the document is replaced only while it still matches.
		/// </summary>
		private JsonObject SetDocument(JsonObject req, string sessionId)
		{
			string account = NeedAccount(sessionId);
			string name = NeedText(req, "Name");
			long seen = NeedNumber(req, "Timestamp");
			int version = (int)NeedNumber(req, "DataStructureVersion");
			JsonObject content = req["Content"] as JsonObject;
			if (content == null)
			{
				throw new RequestError("SetDocument needs a Content object (the whole CloudDocument)");
			}

			JsonObject stored = m_State.FindDocument(account, name);
			long previous = 0;
			if (stored != null)
			{
				JsonObject incompatible = CheckVersion(stored, name, version);
				if (incompatible != null)
				{
					return incompatible;
				}

				previous = Number(stored["Document"] as JsonObject, "Timestamp");
				if (previous != seen)
				{
					JsonObject conflict = Error(CloudCore + "TimestampMismatchConflictError",
						"Document " + name + " has timestamp " + previous + ", not " + seen);
					conflict["Document"] = stored["Document"].DeepClone();
					return conflict;
				}
			}

			long timestamp = Math.Max(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), previous + 1);
			JsonObject document = (JsonObject)content.DeepClone();
			document["$classname"] ??= CloudCore + "CloudDocument";
			document["Name"] ??= name;
			document["Timestamp"] = timestamp;
			m_State.StoreDocument(account, name, version, document);

			return TimestampResponse(timestamp);
		}

		/// <summary>
		/// Finds the stored entry for the request's Name. Returns the error to answer instead (NoSuchDocumentError, or
		/// IncompatibleClientError when a newer client wrote it: a greater DataStructureVersion), or null.
		/// </summary>
		private JsonObject RefuseDocument(JsonObject req, string sessionId, out JsonObject stored)
		{
			string account = NeedAccount(sessionId);
			string name = NeedText(req, "Name");
			int version = (int)NeedNumber(req, "DataStructureVersion");

			stored = m_State.FindDocument(account, name);
			if (stored == null)
			{
				return Error(CloudCore + "NoSuchDocumentError", "No document " + name);
			}
			return CheckVersion(stored, name, version);
		}

		private static JsonObject CheckVersion(JsonObject stored, string name, int clientVersion)
		{
			long storedVersion = Number(stored, "DataStructureVersion");
			if (storedVersion > clientVersion)
			{
				return Error(CloudCore + "IncompatibleClientError",
					"Document " + name + " has data structure version " + storedVersion + "; this client has " + clientVersion);
			}
			return null;
		}

		private static JsonObject TimestampResponse(long timestamp)
		{
			return new JsonObject
			{
				["$classname"] = CloudCore + "TimestampResponse",
				["Timestamp"] = timestamp
			};
		}

		#endregion

		#region Static data

		private JsonObject GetStaticDataTimeStamp(JsonObject req)
		{
			string path = StaticDataFile(NeedText(req, "DocumentName"));
			return new JsonObject
			{
				["$classname"] = StaticCore + "GetStaticDataTimeStampResponse",
				["TimeStamp"] = FileTimeStamp(path),
				["VariationName"] = DefaultVariation
			};
		}

		private JsonObject GetStaticData(JsonObject req)
		{
			string name = NeedText(req, "DocumentName");
			string path = StaticDataFile(name);
			long timeStamp = FileTimeStamp(path);
			JsonObject staticData = JsonNode.Parse(File.ReadAllText(path)) as JsonObject;
			if (staticData == null)
			{
				throw new RequestError("Static data document " + name + " is not a JSON object");
			}
			return new JsonObject
			{
				["$classname"] = StaticCore + "GetStaticDataResponse",
				["StaticData"] = staticData,
				["VariationName"] = DefaultVariation,
				["TimeStamp"] = timeStamp
			};
		}

		/// <summary>
		/// The whole document when the server's copy is newer than the client's or another variation; otherwise the
		/// server's timestamp (a GetStaticDataTimeStampResponse), which the client takes as "keep your cache".
		/// </summary>
		private JsonObject GetStaticDataIfNewer(JsonObject req)
		{
			string path = StaticDataFile(NeedText(req, "DocumentName"));
			long clientTimeStamp = Number(req, "TimeStamp");
			if (Text(req, "VariationName") != DefaultVariation || FileTimeStamp(path) > clientTimeStamp)
			{
				return GetStaticData(req);
			}
			return GetStaticDataTimeStamp(req);
		}

		private string StaticDataFile(string documentName)
		{
			string path = Path.Combine(m_DataDir, "StaticData", documentName + ".json");
			if (documentName.Length == 0 || Path.GetFileName(documentName) != documentName || documentName.StartsWith(".") || !File.Exists(path))
			{
				throw new RequestError("No static data document " + documentName);
			}
			return path;
		}

		private static long FileTimeStamp(string path)
		{
			return new DateTimeOffset(File.GetLastWriteTimeUtc(path)).ToUnixTimeMilliseconds();
		}

		#endregion

		#region Accounts, adverts, sales

		/// <summary>
		/// The first account to connect a network user id owns it; every connect answers the owner, so another device
		/// connecting the same network user switches to that account.
		/// </summary>
		private JsonObject ConnectGameNetworkAccount(JsonObject req, string sessionId)
		{
			string account = NeedAccount(sessionId);
			string networkKey = NeedText(req, "Network") + "/" + NeedText(req, "NetworkUserIdentifier");

			string owner = m_State.NetworkOwner(networkKey) ?? account;
			m_State.StoreNetworkUser(networkKey, owner, Text(req, "DisplayName"), Text(req, "NetworkImageUrl"));

			return new JsonObject
			{
				["$classname"] = "EvneDor.GamingNetworks.Core.ConnectGameNetworkAccountResponse",
				["ExistingIdentifier"] = owner
			};
		}

		/// <summary>
		/// AdPriority.json: {"<Platform>"|"Default": {AllProviders:[...], VideoReward, Sectors:[{Name, Providers:[...]}]}}.
		/// </summary>
		private JsonObject GetAdPriority(JsonObject req)
		{
			string platform = NeedText(req, "Platform");
			JsonObject file = ReadDataFile("AdPriority.json") as JsonObject;
			JsonObject entry = (file?[platform] ?? file?["Default"]) as JsonObject;
			if (entry == null)
			{
				throw new RequestError("No ad priorities for platform " + platform);
			}

			JsonArray sectors = new JsonArray();
			foreach (JsonNode sector in entry["Sectors"] as JsonArray ?? new JsonArray())
			{
				sectors.Add(new JsonObject
				{
					["$classname"] = "EvneDor.AdPriority.AdPriority.AdSector",
					["Name"] = Text(sector as JsonObject, "Name"),
					["_providers"] = (sector?["Providers"] as JsonArray ?? new JsonArray()).DeepClone()
				});
			}

			return new JsonObject
			{
				["$classname"] = "EvneDor.AdPriority.AdPriority.GetAdPriorityResponse",
				["AllProviders"] = (entry["AllProviders"] as JsonArray ?? new JsonArray()).DeepClone(),
				["Sectors"] = sectors,
				["VideoReward"] = Number(entry, "VideoReward")
			};
		}

		/// <summary>
		/// Sales.json: [{itemID, startDate, endDate, repeatWeekly, additionalData}...].
		/// </summary>
		private JsonObject GetSalesData()
		{
			JsonArray file = ReadDataFile("Sales.json") as JsonArray;
			if (file == null)
			{
				throw new RequestError("Sales.json is not a list");
			}

			JsonArray sales = new JsonArray();
			foreach (JsonNode item in file)
			{
				JsonObject sale = item?.DeepClone() as JsonObject;
				if (sale == null || Text(sale, "itemID") == null || Text(sale, "startDate") == null || Text(sale, "endDate") == null)
				{
					throw new RequestError("Sales.json entries need itemID, startDate and endDate");
				}
				sale["$classname"] = "EvneDor.CallToAction.CallToAction.SalesData";
				sales.Add(sale);
			}

			return new JsonObject
			{
				["$classname"] = "EvneDor.CallToAction.CallToAction.SalesDataResponse",
				["sales"] = sales
			};
		}

		private JsonNode ReadDataFile(string name)
		{
			return JsonNode.Parse(File.ReadAllText(Path.Combine(m_DataDir, name)));
		}

		#endregion

		#region Fields

		public static string Text(JsonObject obj, string key)
		{
			string text;
			return obj?[key] is JsonValue value && value.TryGetValue(out text) ? text : null;
		}

		/// <summary>
		/// A number field as long (a fraction is cut off), or 0 when absent or not a number.
		/// </summary>
		public static long Number(JsonObject obj, string key)
		{
			if (!(obj?[key] is JsonValue value) || value.GetValueKind() != JsonValueKind.Number)
			{
				return 0;
			}
			string raw = value.ToJsonString();
			long whole;
			return long.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out whole)
				? whole
				: (long)double.Parse(raw, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		private static string NeedText(JsonObject req, string key)
		{
			string text = Text(req, key);
			if (text == null)
			{
				throw new RequestError(Text(req, "$classname") + " needs " + key);
			}
			return text;
		}

		private static long NeedNumber(JsonObject req, string key)
		{
			if (!(req[key] is JsonValue value) || value.GetValueKind() != JsonValueKind.Number)
			{
				throw new RequestError(Text(req, "$classname") + " needs a number " + key);
			}
			return Number(req, key);
		}

		private static string NeedAccount(string sessionId)
		{
			if (string.IsNullOrEmpty(sessionId))
			{
				throw new RequestError("No sessionid header: cloud documents and accounts need the user's identifier");
			}
			return sessionId;
		}

		private static JsonObject Error(string className, string message)
		{
			return new JsonObject
			{
				["$classname"] = className,
				["message"] = message
			};
		}

		#endregion
	}
}

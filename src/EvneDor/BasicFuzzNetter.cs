/*
 * Batches FuzzNet requests into one JSON body shaped {"r":[...]}, posts it through
 * FuzzNetWWWSpool.Singleton to the "/api" path of the configured endpoints, and routes the reply.
 * On success, HandleResponses pairs the n-th entry of the reply's "r" array with the n-th request,
 * storing either a response or an error on it and then firing callbacks. On HTTP failure, the
 * chosen Options either give each request a FuzzNetNetworkAccessError or pass the WWW to
 * httpErrorCallback, throwing if that is unset. Options also set the "errormode" header. Send only
 * logs when the spool singleton is null, so the spool must exist before sending.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using MiniJSON;

namespace EvneDor
{
	public class BasicFuzzNetter
	{
		
		/// <summary>
		/// The list is kept by reference, so SafelyAddEndpoint also changes the caller's list;
		/// default Options mean THROW_ERROR and no network-error conversion.
		/// </summary>
		public BasicFuzzNetter(List<string> endPointUrls)
		{
			this.endPointUrls = endPointUrls;
			this.defaultOptions = new BasicFuzzNetter.Options();
		}
		
		/// <summary>
		/// Passing null leaves defaultOptions null, so Send then needs explicit options.
		/// </summary>
		public BasicFuzzNetter(List<string> endPointUrls, BasicFuzzNetter.Options defaultOptions)
			:this(endPointUrls)
		{
			this.defaultOptions = defaultOptions;
		}
		
		public List<string> endPointUrls {get; set;}
		
		public BasicFuzzNetter.Options defaultOptions {get; set;}
		
		public Action<WWW> httpErrorCallback {get;set;}
		
		public Action<FuzzNetRequest> defaultFuzzNetErrorCallback {get;set;}
		
		/// <summary>
		/// Sent as its integer value in the "errormode" header, 0 or 1.
		/// </summary>
		public enum ErrorMode
		{
			THROW_ERROR = 0,
			REPORT_ERROR = 1
		}
		
		public class Options
		{
			public BasicFuzzNetter.ErrorMode errorMode = BasicFuzzNetter.ErrorMode.THROW_ERROR;
			/// <summary>
			/// When set, a failed HTTP request hands each request a FuzzNetNetworkAccessError through its
			/// own callback instead of going to HandleHTTPError.
			/// </summary>
			public bool networkErrorAsFuzzNetError = false;
		}
		
		/// <summary>
		/// Skips the key when an entry already matches ignoring case, e.g. "EndPoint" is not added
		/// when "endpoint" is present.
		/// </summary>
		public void SafelyAddEndpoint(string endpointkey)
		{
			foreach(string existing in endPointUrls)
			{
				if(existing.ToLowerInvariant() == endpointkey.ToLowerInvariant())
				{
					return;
				}
			}
			
			endPointUrls.Add(endpointkey);
		}
		
		public void Send(FuzzNetRequest request)
		{
			// Null options make the batch overload fall back to defaultOptions.
			this.Send(new FuzzNetRequest[1]{request}, null);
		}
		public void Send(FuzzNetRequest request, BasicFuzzNetter.Options options)
		{
			this.Send(new FuzzNetRequest[1]{request}, options);
		}
		public virtual void Send(FuzzNetRequest[] requests, BasicFuzzNetter.Options options)
		{
			if(options == null)
			{
				options = defaultOptions;
			}
			
			Dictionary<string,string> headers = new Dictionary<string, string>();
			
			PopulateRequestHeaders(headers, options);
		    
			StringBuilder requestText = new StringBuilder();
			
			requestText.Append("{\"r\": [");
			
			foreach(FuzzNetRequest request in requests)
			{
				// Compares by reference with requests[0] to decide whether a comma goes before the
				// entry.
				if(request != requests[0])
				{
					requestText.Append(",");
				}
				// The order written here is the order HandleResponses relies on when pairing reply
				// entries with requests.
				requestText.Append(request.Serialise());
			}
			
			requestText.Append("]}");
			
			UTF8Encoding encoding = new UTF8Encoding();
			
			if(FuzzNetWWWSpool.Singleton != null)
			{
				FuzzNetWWWSpool.Singleton.SendRequest(endPointUrls.ToArray(), "/api", encoding.GetBytes(requestText.ToString()), headers, delegate(WWW www)
				{
					if(String.IsNullOrEmpty(www.error))
					{
						HandleResponses(www, requests, options);
					}
					else if(options.networkErrorAsFuzzNetError)
					{
						HandleNetworkErrorAsFuzzNetError(www, requests);
					}
					else
					{
						HandleHTTPError(www);
					}
				});
			}
			else
			{
				// Nothing is sent and no callbacks fire, so the requests keep whatever results
				// they held before.
				Debug.LogError("FuzzNetError: The FuzzNetWWWSpool is not ready yet.");
			}
		}
		
		public virtual void HandleResponses(WWW www, FuzzNetRequest[] requests, Options options)
		{
			Dictionary<string, object> wrappingArray = Json.Deserialize( www.text ) as Dictionary<string, object>;
			
			if(wrappingArray == null)
			{
				throw new UnityException("FuzzNet Fatal Error: Returned data is not JSON parsable. This should never happen. " + www.text);
			}
			
			// A reply lacking "r" throws KeyNotFoundException from the indexer; this check catches
			// an "r" that is not a list.
			List<object> returnValues = wrappingArray["r"] as List<object>;
			if(returnValues == null)
			{
				throw new UnityException("FuzzNet Fatal Error: Returned JSON is not in correct format, must have a root array called r. " + www.text);
			}
			
			int requestCount = 0;
			// Each entry must be a JSON object, and requestCount pairs it with the request at the
			// same index, so more entries than requests throws IndexOutOfRangeException.
			foreach(Dictionary<string,object> responseObject in returnValues)
			{
				FuzzNetResponse response =  (FuzzNetResponse) FuzzNetObjectCreator.CreateObject((string)responseObject["$classname"]);
				
				if(response == null)
				{
					throw new UnityException("FuzzNet Server Error: " + (string) responseObject["$classname"] + " is NOT a valid return type.");
				}
				
				response.Deserialise(responseObject);
				
				// Exactly one of fuzznetError and fuzznetResponse is left non-null, clearing
				// results from an earlier send of the same request.
				if(response is FuzzNetError)
				{
					requests[requestCount].fuzznetError = (FuzzNetError) response;
					requests[requestCount].fuzznetResponse = null;
					Debug.LogError("FuzzNetError: " + requests[requestCount].fuzznetError.message);
				}
				else
				{
					requests[requestCount].fuzznetError = null;
					requests[requestCount].fuzznetResponse = response;
				}

				if(requests[requestCount].fuzznetRequestCompleteCallback != null)
				{
					requests[requestCount].fuzznetRequestCompleteCallback(requests[requestCount]);
				}

				// Runs after the request's own completion callback, so that handler sees the error
				// before defaultFuzzNetErrorCallback does.
				if(response is FuzzNetError)
				{
					if(defaultFuzzNetErrorCallback != null)
					{
						defaultFuzzNetErrorCallback(requests[requestCount]);
					}
				}
				requestCount++;
			}
		}
		
		/// <summary>
		/// Every request in the batch gets its own error carrying the WWW error text, with
		/// callbacks in the same order as HandleResponses.
		/// </summary>
		public virtual void HandleNetworkErrorAsFuzzNetError(WWW www, FuzzNetRequest[] requests)
		{
			foreach(FuzzNetRequest request in requests)
			{
				request.fuzznetError = new FuzzNetNetworkAccessError() { message = www.error };
				request.fuzznetResponse = null;
				Debug.LogError("FuzzNetError: " + request.fuzznetError.message);
				
				if(request.fuzznetRequestCompleteCallback != null)
				{
					request.fuzznetRequestCompleteCallback(request);
				}
				
				if(defaultFuzzNetErrorCallback != null)
				{
					defaultFuzzNetErrorCallback(request);
				}
			}
		}
		
		/// <summary>
		/// With httpErrorCallback set nothing is thrown; otherwise the exception is raised inside
		/// the spool callback.
		/// </summary>
		public virtual void HandleHTTPError(WWW www)
		{
			if(httpErrorCallback != null)
			{
				httpErrorCallback(www);
				return;
			}
			throw new UnityException("Uncaught WWW Error: " + www.error);
		}
		
		public virtual void PopulateRequestHeaders(Dictionary<string, string> headers, BasicFuzzNetter.Options options)
		{
			// REPORT_ERROR, for example, gives the header value "1".
			headers["errormode"] = ((int)options.errorMode).ToString();
		}
	}
}

using System;

namespace EvneDor
{
	/// <summary>
	/// A command for the server. BasicFuzzNetter sets exactly one of fuzznetError and fuzznetResponse
	/// when the answer arrives, then calls fuzznetRequestCompleteCallback.
	/// </summary>
	public class FuzzNetRequest : FuzzNetObject
	{
		public FuzzNetError fuzznetError;
		
		public FuzzNetResponse fuzznetResponse;
		
		public Action<FuzzNetRequest> fuzznetRequestCompleteCallback;
		
		public FuzzNetRequest()
		{
		}
	}
}

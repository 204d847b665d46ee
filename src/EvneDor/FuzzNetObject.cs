using System.Collections.Generic;

namespace EvneDor
{
	/// <summary>
	/// Concrete base of the objects sent and received: requests, answers and the objects nested in
	/// them. It tags itself with its full type name, which subclasses write again after their base
	/// call.
	/// </summary>
	public class FuzzNetObject : FuzzNetSerialisable
	{
		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = GetType().FullName;
		}
		
		public FuzzNetObject()
		{
		}
	}
}

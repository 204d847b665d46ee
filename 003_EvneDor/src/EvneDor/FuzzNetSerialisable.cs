using MiniJSON;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using UnityEngine;

namespace EvneDor
{
	/// <summary>
	/// Subclasses fill a key map in SerialiseMembers; Serialise turns it into one JSON object, and
	/// Deserialise reads the parsed map back.
	/// </summary>
	public abstract class FuzzNetSerialisable
	{
		protected virtual void SerialiseMembers(Dictionary<string, object> json) {}
		public virtual void Deserialise(Dictionary<string, object> json) {}

		protected FuzzNetSerialisable()
		{
		}
		
		protected void ParseJSONValueElement(StringBuilder output, object value)
		{
			if(value == null)
			{
				output.Append("null");
			}
			else if(value is string)
			{
				output.Append(Json.Serialize(value));
			}
			else if(value is float)
			{
				//This needs to be handled as a double. Floats are not properly serialized on all devices.
				output.Append((double)(float)value);
			}
			else if(value.GetType().IsArray)
			{
				output.Append("[");
				
				// string[] and other reference-type arrays pass this cast through array
				// covariance.
				for(int i = 0; i < ((object[])value).Length; i++)
				{
					if(i > 0)
					{
						output.Append(",");
					}
					ParseJSONValueElement(output, ((object[])value)[i]);
				}
				
				output.Append("]");
			}
			else if(value is FuzzNetSerialisable)
			{
				output.Append(((FuzzNetSerialisable)value).Serialise());
			}
			else
			{
				output.Append(Json.Serialize(value));
			}
		}
		
		public string Serialise()
		{
			Dictionary<string, object> json = new Dictionary<string, object>();
			SerialiseMembers(json);
			
			StringBuilder output = new StringBuilder("{");
			// Dictionary Keys and Values enumerate in the same order, so keys[i] pairs with
			// values[i]. Output looks like {"a": 1,\r\n"b": 2}.
			string[] keys   = json.Keys.ToArray();
			object[] values = json.Values.ToArray();
			for(int i = 0; i < json.Count; i++)
			{
				output.Append(((i > 0 ? ",\r\n" : string.Empty) + "\"" + keys[i] + "\": "));	
				ParseJSONValueElement(output, values[i]);
			}
			output.Append("}");
			return output.ToString();
		}
	}
}

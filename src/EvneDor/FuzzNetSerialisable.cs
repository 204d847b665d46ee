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
			else if(value is System.Collections.IDictionary)
			{
				// Entries are written element by element, so serialisable objects inside keep
				// their own format.
				output.Append("{");
				int i = 0;
				foreach(System.Collections.DictionaryEntry entry in (System.Collections.IDictionary)value)
				{
					output.Append((i++ > 0 ? "," : string.Empty) + Json.Serialize(entry.Key.ToString()) + ":");
					ParseJSONValueElement(output, entry.Value);
				}
				output.Append("}");
			}
			else if(value is System.Collections.IList)
			{
				output.Append("[");
				
				// Arrays of any element type and lists are written element by element.
				for(int i = 0; i < ((System.Collections.IList)value).Count; i++)
				{
					if(i > 0)
					{
						output.Append(",");
					}
					ParseJSONValueElement(output, ((System.Collections.IList)value)[i]);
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

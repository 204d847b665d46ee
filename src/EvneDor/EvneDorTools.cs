using MiniJSON;
using System.Collections.Generic;
using UnityEngine;

namespace EvneDor
{
	public static class EvneDorTools
	{
		public static object ConvertObject(object inputDictionary)
		{
		    // Anything that is not a JSON object returns null, letting callers keep plain values.
		    // The object must carry "$classname".
		    if(inputDictionary is Dictionary<string, object>) 
			{
				object replacementObject = null;
				
				Dictionary<string, object> dictInput = (Dictionary<string, object>)inputDictionary;
				
				replacementObject = FuzzNetObjectCreator.CreateObject((string) dictInput["$classname"]);
				
				if(replacementObject == null)
				{
					throw new UnityException("FuzzNet Server Error: " + (string) dictInput["$classname"] + " is NOT a valid return type.");
				}
				
				((FuzzNetSerialisable)replacementObject).Deserialise(dictInput);
				return replacementObject;
			}
			return null;
		}
		
		/// <summary>
		/// Use this to convert any object received from the FuzzNet Webbie to the appropriate c# type.
		/// </summary>
		/// <param name="array">The array received as response for a Webbie request.</param>
		public static TYPE[] ConvertArray<TYPE>(object[] array)
		{
			TYPE[] result = new TYPE[array.Length];
			
			for(int i = 0; i < array.Length; i++)
			{
				result[i] = (TYPE) ConvertObject(array[i]);
				if(result[i] == null)
				{
					// Plain values such as strings come back null from ConvertObject and are cast
					// as they are, e.g. ["a","b"] stays two strings.
					result[i] = (TYPE)array[i];
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Use this to convert a JSON object received from the FuzzNet Webbie whose values are plain
		/// data: objects tagged with "$classname" inside it (at any depth) become their c# types,
		/// everything else is kept as parsed. Null gives null.
		/// </summary>
		public static Dictionary<string, object> ConvertDictionary(Dictionary<string, object> dictionary)
		{
			if(dictionary == null)
			{
				return null;
			}
			
			Dictionary<string, object> result = new Dictionary<string, object>();
			foreach(KeyValuePair<string, object> pair in dictionary)
			{
				result[pair.Key] = ConvertValue(pair.Value);
			}
			return result;
		}
		
		private static object ConvertValue(object value)
		{
			Dictionary<string, object> dictValue = value as Dictionary<string, object>;
			if(dictValue != null)
			{
				return dictValue.ContainsKey("$classname") ? ConvertObject(dictValue) : ConvertDictionary(dictValue);
			}
			
			List<object> listValue = value as List<object>;
			if(listValue != null)
			{
				List<object> result = new List<object>(listValue.Count);
				foreach(object item in listValue)
				{
					result.Add(ConvertValue(item));
				}
				return result;
			}
			
			return value;
		}
	}
}

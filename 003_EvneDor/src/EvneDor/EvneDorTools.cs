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
				
				((FuzzNetObject)replacementObject).Deserialise(dictInput);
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
	}
}

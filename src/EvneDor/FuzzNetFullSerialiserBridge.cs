using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using MiniJSON;
using UnityEngine;

namespace EvneDor
{
	/// <summary>
	/// Turns objects into JSON text and back by their public fields, the way Full Serializer does:
	/// a value whose type differs from its field's declared type carries "$type" (plus "$content"
	/// when it is not an object), so a Dictionary&lt;string, object&gt; of ints, floats, strings and
	/// bools comes back with the same types. Data received from the server (a parsed dictionary) is
	/// handed to the FuzzNetSerialisable's own Deserialise, picked by its "$classname".
	/// </summary>
	public static class FuzzNetFullSerialiserBridge
	{
		private const string TYPE_KEY = "$type";
		private const string CONTENT_KEY = "$content";
		private const string CLASSNAME_KEY = "$classname";
		
		public static string Serialise(object value)
		{
			// A null value is written as JSON null.
			return Serialise(value == null ? typeof(object) : value.GetType(), value);
		}
		
		public static string Serialise(Type storageType, object value)
		{
			return Json.Serialize(ToData(storageType, value));
		}
		
		/// <summary>
		/// Returns null for empty or unreadable text.
		/// </summary>
		public static object Deserialise(Type storageType, string serialisedState)
		{
			if(string.IsNullOrEmpty(serialisedState))
			{
				return null;
			}
			
			object lData = Json.Deserialize(serialisedState);
			if(lData == null)
			{
				Debug.LogError("[FuzzNetFullSerialiserBridge] Cannot read " + storageType.Name + " from: " + serialisedState);
				return null;
			}
			return FromData(storageType, lData);
		}
		
		/// <summary>
		/// Builds the object from a parsed JSON object; null in, null out.
		/// </summary>
		public static object Deserialise(Type storageType, Dictionary<string, object> data)
		{
			if(data == null)
			{
				return null;
			}
			
			// Server data goes to the object's own Deserialise. The class is taken from
			// "$classname" when it names a subtype of storageType, otherwise storageType itself if
			// it is concrete.
			if(typeof(FuzzNetSerialisable).IsAssignableFrom(storageType))
			{
				FuzzNetSerialisable lObject = null;
				object lClassname;
				if(data.TryGetValue(CLASSNAME_KEY, out lClassname))
				{
					lObject = FuzzNetObjectCreator.CreateObject(lClassname as string);
					if(lObject != null && !storageType.IsInstanceOfType(lObject))
					{
						Debug.LogError("[FuzzNetFullSerialiserBridge] " + lClassname + " is not a " + storageType.FullName);
						lObject = null;
					}
				}
				if(lObject == null && !storageType.IsAbstract)
				{
					// Passing true lets this use a non-public parameterless constructor.
					lObject = (FuzzNetSerialisable)Activator.CreateInstance(storageType, true);
				}
				if(lObject == null)
				{
					Debug.LogError("[FuzzNetFullSerialiserBridge] No class to build a " + storageType.FullName + " from " + lClassname);
					return null;
				}
				lObject.Deserialise(data);
				return lObject;
			}
			
			return FromData(storageType, data);
		}
		
		#region Writing
		
		private static object ToData(Type declaredType, object value)
		{
			if(value == null)
			{
				return null;
			}
			
			Type lType = value.GetType();
			
			// JSON holds these as they are; they read back as the same type.
			if(value is string || value is bool)
			{
				return value;
			}
			
			// Enums are written by name, DateTime in round-trip "o" form, and char as a
			// one-character string. These are tagged only when the field's declared type differs,
			// e.g. an int in a Dictionary<string, object> becomes
			// {"$type":"System.Int32","$content":5}.
			if(lType.IsEnum || lType.IsPrimitive || value is decimal || value is DateTime)
			{
				object lContent = value;
				if(lType.IsEnum)
				{
					lContent = value.ToString();
				}
				else if(value is DateTime)
				{
					lContent = ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
				}
				else if(value is char)
				{
					lContent = value.ToString();
				}
				
				// A long reads back as a long, so it needs no tag.
				if(lType == declaredType || lType == typeof(long))
				{
					return lContent;
				}
				return Tagged(lType, lContent);
			}
			
			if(value is IDictionary)
			{
				Type lValueType = ElementType(lType, typeof(IDictionary<,>), 1);
				Dictionary<string, object> lTable = new Dictionary<string, object>();
				foreach(DictionaryEntry lEntry in (IDictionary)value)
				{
					// Keys become invariant strings and are converted back to the key type when
					// read, e.g. Dictionary<int, string> {3:"a"} becomes {"3":"a"}.
					lTable[Convert.ToString(lEntry.Key, CultureInfo.InvariantCulture)] = ToData(lValueType, lEntry.Value);
				}
				// Dictionary<string, object> needs no tag because reading into object builds that
				// type again. The same holds for List<object> below.
				return lType == declaredType || lType == typeof(Dictionary<string, object>) ? (object)lTable : Tagged(lType, lTable);
			}
			
			if(value is IList)
			{
				Type lElementType = lType.IsArray ? lType.GetElementType() : ElementType(lType, typeof(IList<>), 0);
				List<object> lArray = new List<object>();
				foreach(object lItem in (IList)value)
				{
					lArray.Add(ToData(lElementType, lItem));
				}
				return lType == declaredType || lType == typeof(List<object>) ? (object)lArray : Tagged(lType, lArray);
			}
			
			Dictionary<string, object> lObject = new Dictionary<string, object>();
			if(lType != declaredType)
			{
				lObject[TYPE_KEY] = lType.FullName;
			}
			foreach(FieldInfo lField in SerialisedFields(lType))
			{
				lObject[lField.Name] = ToData(lField.FieldType, lField.GetValue(value));
			}
			return lObject;
		}
		
		private static Dictionary<string, object> Tagged(Type type, object content)
		{
			Dictionary<string, object> lTagged = new Dictionary<string, object>();
			lTagged[TYPE_KEY] = type.FullName;
			lTagged[CONTENT_KEY] = content;
			return lTagged;
		}
		
		#endregion
		
		#region Reading
		
		private static object FromData(Type declaredType, object data)
		{
			if(data == null)
			{
				// A missing value type reads as its default, e.g. 0 for int. For a Nullable it
				// reads as null.
				return declaredType.IsValueType ? Activator.CreateInstance(declaredType) : null;
			}
			
			Dictionary<string, object> lTable = data as Dictionary<string, object>;
			if(lTable != null && lTable.ContainsKey(TYPE_KEY))
			{
				Type lTagged = FindType(lTable[TYPE_KEY] as string);
				if(lTagged == null)
				{
					Debug.LogError("[FuzzNetFullSerialiserBridge] Unknown type " + lTable[TYPE_KEY]);
				}
				else if(lTable.ContainsKey(CONTENT_KEY))
				{
					return FromData(lTagged, lTable[CONTENT_KEY]);
				}
				else
				{
					return FromObject(lTagged, lTable);
				}
			}
			
			Type lNullable = Nullable.GetUnderlyingType(declaredType);
			if(lNullable != null)
			{
				// A present Nullable value is read as its underlying type.
				return FromData(lNullable, data);
			}
			
			if(declaredType == typeof(object))
			{
				if(lTable != null)
				{
					Dictionary<string, object> lResult = new Dictionary<string, object>();
					foreach(KeyValuePair<string, object> lPair in lTable)
					{
						// Recursing resolves "$type" tags nested inside untyped data.
						lResult[lPair.Key] = FromData(typeof(object), lPair.Value);
					}
					return lResult;
				}
				List<object> lList = data as List<object>;
				if(lList != null)
				{
					List<object> lResult = new List<object>();
					foreach(object lItem in lList)
					{
						lResult.Add(FromData(typeof(object), lItem));
					}
					return lResult;
				}
				return data;
			}
			
			if(declaredType == typeof(string))
			{
				return data as string ?? Convert.ToString(data, CultureInfo.InvariantCulture);
			}
			if(declaredType.IsEnum)
			{
				// Accepts both the written name and a plain number.
				return data is string ? Enum.Parse(declaredType, (string)data) : Enum.ToObject(declaredType, data);
			}
			if(declaredType == typeof(char))
			{
				string lText = Convert.ToString(data, CultureInfo.InvariantCulture);
				// An empty string reads as '\0'.
				return lText.Length > 0 ? lText[0] : '\0';
			}
			if(declaredType == typeof(DateTime))
			{
				// RoundtripKind keeps the Kind written by the "o" format.
				return DateTime.Parse((string)data, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			}
			if(declaredType.IsPrimitive || declaredType == typeof(decimal))
			{
				// This narrows parsed numbers to the field type, e.g. a long 5 into an int. Values
				// out of range throw.
				return Convert.ChangeType(data, declaredType, CultureInfo.InvariantCulture);
			}
			
			if(declaredType.IsArray)
			{
				List<object> lList = (List<object>)data;
				Type lElementType = declaredType.GetElementType();
				Array lArray = Array.CreateInstance(lElementType, lList.Count);
				for(int i = 0; i < lList.Count; i++)
				{
					lArray.SetValue(FromData(lElementType, lList[i]), i);
				}
				return lArray;
			}
			
			if(typeof(IDictionary).IsAssignableFrom(declaredType) && lTable != null)
			{
				// Dictionary and list fields need a public parameterless constructor.
				IDictionary lDictionary = (IDictionary)Activator.CreateInstance(declaredType);
				Type lKeyType = ElementType(declaredType, typeof(IDictionary<,>), 0);
				Type lValueType = ElementType(declaredType, typeof(IDictionary<,>), 1);
				foreach(KeyValuePair<string, object> lPair in lTable)
				{
					lDictionary[FromData(lKeyType, lPair.Key)] = FromData(lValueType, lPair.Value);
				}
				return lDictionary;
			}
			
			if(typeof(IList).IsAssignableFrom(declaredType) && data is List<object>)
			{
				IList lResult = (IList)Activator.CreateInstance(declaredType);
				Type lElementType = ElementType(declaredType, typeof(IList<>), 0);
				foreach(object lItem in (List<object>)data)
				{
					lResult.Add(FromData(lElementType, lItem));
				}
				return lResult;
			}
			
			if(lTable != null)
			{
				// An object written by the server (not by this bridge) names its class itself.
				if(typeof(FuzzNetSerialisable).IsAssignableFrom(declaredType) && lTable.ContainsKey(CLASSNAME_KEY) && !lTable.ContainsKey(TYPE_KEY))
				{
					return Deserialise(declaredType, lTable);
				}
				return FromObject(declaredType, lTable);
			}
			
			// Data that fits no rule throws instead of returning null.
			throw new FormatException("[FuzzNetFullSerialiserBridge] Cannot read a " + declaredType.FullName + " from " + data);
		}
		
		private static object FromObject(Type type, Dictionary<string, object> table)
		{
			if(type.IsAbstract || type.IsInterface)
			{
				Debug.LogError("[FuzzNetFullSerialiserBridge] Cannot create an instance of " + type.FullName);
				return null;
			}
			
			object lObject = Activator.CreateInstance(type, true);
			foreach(FieldInfo lField in SerialisedFields(type))
			{
				object lValue;
				// Fields absent from the data keep the values set by the constructor.
				if(table.TryGetValue(lField.Name, out lValue))
				{
					lField.SetValue(lObject, FromData(lField.FieldType, lValue));
				}
			}
			return lObject;
		}
		
		#endregion
		
		#region Types
		
		private static IEnumerable<FieldInfo> SerialisedFields(Type type)
		{
			foreach(FieldInfo lField in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				// Readonly, [NonSerialized] and delegate fields are neither written nor read.
				if(lField.IsInitOnly || lField.IsNotSerialized || typeof(Delegate).IsAssignableFrom(lField.FieldType))
				{
					continue;
				}
				yield return lField;
			}
		}
		
		/// <summary>
		/// The index-th type argument of the generic interface the type implements; object if none.
		/// </summary>
		private static Type ElementType(Type type, Type genericInterface, int index)
		{
			// For example, Dictionary<string, int> with IDictionary<,> and index 1 gives int
			// through its interfaces.
			if(type.IsGenericType && type.GetGenericTypeDefinition() == genericInterface)
			{
				return type.GetGenericArguments()[index];
			}
			foreach(Type lInterface in type.GetInterfaces())
			{
				if(lInterface.IsGenericType && lInterface.GetGenericTypeDefinition() == genericInterface)
				{
					return lInterface.GetGenericArguments()[index];
				}
			}
			return typeof(object);
		}
		
		private static Type FindType(string name)
		{
			if(string.IsNullOrEmpty(name))
			{
				return null;
			}
			
			// This looks in the bridge's own assembly first, then by Type.GetType, then in every
			// loaded assembly.
			Type lType = typeof(FuzzNetFullSerialiserBridge).Assembly.GetType(name) ?? Type.GetType(name);
			if(lType != null)
			{
				return lType;
			}
			foreach(Assembly lAssembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				lType = lAssembly.GetType(name);
				if(lType != null)
				{
					return lType;
				}
			}
			return null;
		}
		
		#endregion
	}
}

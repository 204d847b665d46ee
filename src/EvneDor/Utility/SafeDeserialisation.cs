using System;
using System.Collections.Generic;
using System.Globalization;

namespace EvneDor.Utility
{
	/// <summary>
	/// Reads values out of a parsed JSON object without throwing: a missing key, a null or a value
	/// that cannot be turned into the asked type gives the default.
	/// </summary>
	public static class SafeDeserialisation
	{
		/// <summary>
		/// Numbers convert between numeric types (JSON whole numbers arrive as long, others as
		/// double).
		/// </summary>
		public static T GetValueOrDefault<T>(Dictionary<string, object> json, string key)
		{
			object lValue;
			if (json == null || key == null || !json.TryGetValue(key, out lValue) || lValue == null)
			{
				return default(T);
			}

			if (lValue is T)
			{
				return (T)lValue;
			}

			Type lType = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			if (lValue is IConvertible && typeof(IConvertible).IsAssignableFrom(lType))
			{
				try
				{
					if (lType.IsEnum)
					{
						return lValue is string ? (T)Enum.Parse(lType, (string)lValue) : (T)Enum.ToObject(lType, lValue);
					}
					return (T)Convert.ChangeType(lValue, lType, CultureInfo.InvariantCulture);
				}
				catch (Exception)
				{
					// Not convertible: falls through to the default.
				}
			}

			return default(T);
		}

		/// <summary>
		/// A null list gives an empty array.
		/// </summary>
		public static T[] SafelyToArray<T>(List<T> list)
		{
			if (list == null)
			{
				return new T[0];
			}
			return list.ToArray();
		}
	}
}

using System;
using System.Collections.Generic;
using System.Reflection;

namespace EvneDor
{
	/// <summary>
	/// Builds an empty object from the "$classname" the server tags it with: the full name of a
	/// FuzzNetSerialisable class of this assembly that has a parameterless constructor.
	/// </summary>
	public static class FuzzNetObjectCreator
	{
		private static Dictionary<string, Type> s_Types;
		
		/// <summary>
		/// Returns null for an unknown or empty classname; the caller fills it with Deserialise.
		/// </summary>
		public static FuzzNetSerialisable CreateObject(string classname)
		{
			Type lType = GetType(classname);
			if(lType == null)
			{
				return null;
			}
			return (FuzzNetSerialisable)Activator.CreateInstance(lType, true);
		}
		
		public static Type GetType(string classname)
		{
			if(string.IsNullOrEmpty(classname))
			{
				return null;
			}
			
			if(s_Types == null)
			{
				s_Types = FindTypes();
			}
			
			Type lType;
			if(s_Types.TryGetValue(classname, out lType))
			{
				return lType;
			}
			return null;
		}
		
		private static Dictionary<string, Type> FindTypes()
		{
			Dictionary<string, Type> lTypes = new Dictionary<string, Type>();
			Type[] lAllTypes;
			try
			{
				lAllTypes = typeof(FuzzNetObjectCreator).Assembly.GetTypes();
			}
			catch(ReflectionTypeLoadException ex)
			{
				lAllTypes = ex.Types;
			}
			
			foreach(Type lType in lAllTypes)
			{
				if(lType == null || lType.IsAbstract || lType.ContainsGenericParameters || !typeof(FuzzNetSerialisable).IsAssignableFrom(lType))
				{
					continue;
				}
				if(lType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
				{
					continue;
				}
				lTypes[lType.FullName] = lType;
			}
			return lTypes;
		}
	}
}

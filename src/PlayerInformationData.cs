/*
 * Keeps the player's saved values as named entries, with one case-insensitive dictionary per value
 * type. Every SetData overload upper-cases the name and then overwrites or adds the entry, but
 * only while Enabled is set. Getters upper-case the name too. For a missing name they return a
 * fixed fallback: -1, -1L, NaN, false, an empty string or null.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

[System.Serializable]
public class PlayerInformationData
{
	/// <summary>
	/// XML serialization skips this field, so it is never saved. Callers set it after creating or
	/// loading the data, as Player.ReloadData does; otherwise writes are dropped.
	/// </summary>
	[System.Xml.Serialization.XmlIgnore]
	public bool Enabled;
	
	public SerializableDictionary<string, string>   StringData { get; set; }
	public SerializableDictionary<string, int[]>    IntArrayData { get; set; }
	public SerializableDictionary<string, float>    FloatData { get; set; }
	public SerializableDictionary<string, bool>     BoolData { get; set; }
	public SerializableDictionary<string, int>      Ints { get; set; }
	public SerializableDictionary<string, List<int>> DynamicIntData { get; set; }
	public SerializableDictionary<string, long>     LongData { get; set; }
	
	/// <summary>
	/// Every dictionary ignores case (ordinal), so "total_xp" and "TOTAL_XP" are the same key.
	/// </summary>
	public PlayerInformationData()
	{
		Ints            = new SerializableDictionary<string, int>(StringComparer.OrdinalIgnoreCase);
		StringData      = new SerializableDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		IntArrayData    = new SerializableDictionary<string, int[]>(StringComparer.OrdinalIgnoreCase);
		FloatData       = new SerializableDictionary<string, float>(StringComparer.OrdinalIgnoreCase);
		DynamicIntData  = new SerializableDictionary<string, List<int>>(StringComparer.OrdinalIgnoreCase);
		BoolData        = new SerializableDictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
		LongData        = new SerializableDictionary<string, long>(StringComparer.OrdinalIgnoreCase);
	}
	
	/// <summary>
	/// Needs GoalDataController.gameData to be loaded; Player.ReloadData checks it before calling.
	/// </summary>
	public static PlayerInformationData Load()
	{
		return GoalDataController.gameData.playerInfo;
	}
	
	/// <summary>
	/// Loads the file with the expected checksum only to check it. It returns Succeeded when an
	/// object came back with that status, otherwise the loader's own status.
	/// </summary>
	public static GoalDataController.IOStatusCode ValidateFile(string file, string expectedChecksum)
	{
		GoalDataController.IOStatusCode iosc = GoalDataController.IOStatusCode.Succeeded;
		object o = GoalDataController.RSPLoadFile<PlayerInformationData>(file, expectedChecksum, out iosc, null);
		
		if (o != null && iosc == GoalDataController.IOStatusCode.Succeeded)
		{
			PlayerInformationData stats = (PlayerInformationData)o;

			if (stats == null)
			{
				return GoalDataController.IOStatusCode.FailedIntegrity;
			}

			return GoalDataController.IOStatusCode.Succeeded;
		}

		return iosc;
	}
	
	public void SetData(string name, int count)
	{
		if (!Enabled) return;
		
		// Stored keys are upper-case, so the saved data holds TOTAL_XP for Player's "total_xp".
		name = name.ToUpper();
		
		if (Ints.ContainsKey(name))
			Ints[name] = count;
		else
			Ints.Add(name, count);
	}
	
	public void SetData(string name, string value)
	{
		if (!Enabled) return;
		
		name = name.ToUpper();
		
		if (StringData.ContainsKey(name))
			StringData[name] = value;
		else
			StringData.Add(name, value);
	}
	
	public void SetData(string name, bool value)
	{
		if (!Enabled) return;
		
		name = name.ToUpper();
		
		if (BoolData.ContainsKey(name))
			BoolData[name] = value;
		else
			BoolData.Add(name, value);
	}
	
	public void SetData(string name, int[] values)
	{
		if (!Enabled) return;
		
		name = name.ToUpper();
		
		if (IntArrayData.ContainsKey(name))
			IntArrayData[name] = values;
		else
			IntArrayData.Add(name, values);
	}

	public void SetData(string name, List<int> values)
	{
		if (!Enabled) return;
		
		name = name.ToUpper();
		
		if (DynamicIntData.ContainsKey(name))
			DynamicIntData[name] = values;
		else
			DynamicIntData.Add(name, values);
	}
	
	public void SetData(string name, float value)
	{
		if (!Enabled) return;
		
		name = name.ToUpper();
		
		if (FloatData.ContainsKey(name))
			FloatData[name] = value;
		else
			FloatData.Add(name, value);
	}
	
	public void SetData(string name, long value)
	{
		if (!Enabled) return;
		
		name = name.ToUpper();
		
		if (LongData.ContainsKey(name))
			LongData[name] = value;
		else
			LongData.Add(name, value);
	}
	
	public long GetLongData(string name)
	{
		name = name.ToUpper();
		
		if (LongData.ContainsKey(name))
			return LongData[name];

		return -1L;
	}
	
	public float GetFloatData(string name)
	{
		name = name.ToUpper();
		
		if (FloatData.ContainsKey(name))
			return FloatData[name];
		
		// NaN marks a missing entry; test for it with float.IsNaN, since NaN never equals itself.
		return float.NaN;
	}

	public int[] GetIntArray(string name)
	{
		name = name.ToUpper();
		
		if (IntArrayData.ContainsKey(name))
			return IntArrayData[name];

		// Null for a missing name, not an empty array.
		return null;
	}
	
	public bool GetBool(string name)
	{
		name = name.ToUpper();
		
		if (BoolData.ContainsKey(name))
			return BoolData[name];
		
		// A missing flag reads as false, the same as a stored false.
		return false;
	}
	
	public string GetString(string name)
	{
		name = name.ToUpper();
		
		if (StringData.ContainsKey(name))
			return StringData[name];

		return string.Empty;
	}
	
	public int GetInt(string name)
	{
		name = name.ToUpper();
		
		if (Ints.ContainsKey(name))
			return Ints[name];
		
		// -1 means missing, which is why Player.currentXP clamps the value to 0.
		return -1;
	}

	public List<int> GetDynamicInt(string name)
	{
		name = name.ToUpper();
		
		if (DynamicIntData.ContainsKey(name))
			return DynamicIntData[name];

		return null;
	}
	
	public bool ContainsBool(string name)
	{
		// No upper-casing is needed here, as the comparer ignores case.
		return BoolData.ContainsKey(name);
	}
}

/*
 * Adapts the IPlayerPrefsAdaptor interface onto the static ObscuredPrefs store. Every method
 * forwards its arguments unchanged to the ObscuredPrefs call of the same name and returns its
 * result. The adaptor holds no data of its own, so all instances read and write the same store.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class ObscuredPrefsAdaptor : BrivaRo.IPlayerPrefsAdaptor {

	public ObscuredPrefsAdaptor(bool lUnobscuredMode)
	{
		this.unobscuredMode = lUnobscuredMode;
	}
	
	#region IPlayerPrefsAdaptor implementation

	public bool unobscuredMode
	{
		get
		{
			return true;
		}
		set
		{
		}
	}

	public bool HasKey (string key)
	{
		return ObscuredPrefs.HasKey( key );
	}

	public void DeleteKey (string key)
	{
		ObscuredPrefs.DeleteKey( key );
	}

	public void DeleteAll ()
	{
		ObscuredPrefs.DeleteAll();
	}

	public void Save ()
	{
		ObscuredPrefs.Save();
	}

	public void SetInt (string key, int value)
	{
		ObscuredPrefs.SetInt( key, value );
	}

	/// <summary>
	/// The overload without a default leaves the missing-key value to ObscuredPrefs. Use the
	/// two-argument form when a specific fallback is needed.
	/// </summary>
	public int GetInt (string key)
	{
		return ObscuredPrefs.GetInt( key );
	}

	public int GetInt (string key, int defaultValue)
	{
		return ObscuredPrefs.GetInt( key, defaultValue );
	}

	/// <summary>
	/// PlayerPrefs itself has no unsigned, long, double, color or byte-array setters; these exist
	/// only through ObscuredPrefs.
	/// </summary>
	public void SetUInt (string key, uint value)
	{
		ObscuredPrefs.SetUInt( key, value );
	}

	public uint GetUInt (string key)
	{
		return ObscuredPrefs.GetUInt( key );
	}

	public uint GetUInt (string key, uint defaultValue)
	{
		return ObscuredPrefs.GetUInt( key, defaultValue );
	}

	public void SetString (string key, string value)
	{
		ObscuredPrefs.SetString( key, value );
	}

	public string GetString (string key)
	{
		return ObscuredPrefs.GetString( key );
	}

	public string GetString (string key, string defaultValue)
	{
		return ObscuredPrefs.GetString( key, defaultValue );
	}

	public void SetFloat (string key, float value)
	{
		ObscuredPrefs.SetFloat( key, value );
	}

	public float GetFloat (string key)
	{
		return ObscuredPrefs.GetFloat( key );
	}

	public float GetFloat (string key, float defaultValue)
	{
		return ObscuredPrefs.GetFloat( key, defaultValue );
	}

	public void SetDouble (string key, double value)
	{
		ObscuredPrefs.SetDouble( key, value );
	}

	public double GetDouble (string key)
	{
		return ObscuredPrefs.GetDouble( key );
	}

	public double GetDouble (string key, double defaultValue)
	{
		return ObscuredPrefs.GetDouble( key, defaultValue );
	}

	public void SetBool (string key, bool value)
	{
		ObscuredPrefs.SetBool( key, value );
	}

	public bool GetBool (string key)
	{
		return ObscuredPrefs.GetBool( key );
	}

	public bool GetBool (string key, bool defaultValue)
	{
		return ObscuredPrefs.GetBool( key, defaultValue );
	}

	public void SetLong (string key, long value)
	{
		ObscuredPrefs.SetLong( key, value );
	}

	public long GetLong (string key)
	{
		return ObscuredPrefs.GetLong( key );
	}

	public long GetLong (string key, long defaultValue)
	{
		return ObscuredPrefs.GetLong( key, defaultValue );
	}

	public void SetColor (string key, Color32 value)
	{
		ObscuredPrefs.SetColor( key, value );
	}

	public Color32 GetColor (string key)
	{
		return ObscuredPrefs.GetColor( key );
	}

	public Color32 GetColor (string key, Color32 defaultValue)
	{
		return ObscuredPrefs.GetColor( key, defaultValue );
	}

	public void SetByteArray (string key, byte[] value)
	{
		ObscuredPrefs.SetByteArray( key, value );
	}

	public byte[] GetByteArray (string key)
	{
		return ObscuredPrefs.GetByteArray( key );
	}

	/// <summary>
	/// The fallback here is not an array but a fill byte and a length, which ObscuredPrefs uses to
	/// build the default. For example, 255 and 4 describe four bytes of 255.
	/// </summary>
	public byte[] GetByteArray (string key, byte defaultValue, int defaultLength)
	{
		return ObscuredPrefs.GetByteArray( key, defaultValue, defaultLength );
	}
	#endregion
}

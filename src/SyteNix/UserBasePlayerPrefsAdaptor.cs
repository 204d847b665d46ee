using FFBase;
using BrivaRo;



namespace SyteNix
{
	/// <summary>
	/// User base player prefs adaptor.
	/// This adpaption layer would allow a socket to interace with the User data without
	/// knowledge of the process.
	/// This wraps the User into the player prefs data.
	/// </summary>
	public class UserBasePlayerPrefsAdaptor<T>  : IPlayerPrefsAdaptor where T : UserBase<T>
	{		

		/// <summary>
		/// The singleton instance is captured once, when the adaptor is constructed, so later
		/// replacements of the singleton are not seen by this adaptor.
		/// </summary>
		private T user = SingletonMonoBehaviour<T>.Instance;		
		/// <summary>
		/// Passed straight to TrySaveChanges on every Save call, so it must be set before Save to
		/// take effect.
		/// </summary>
		public bool ForceSave
		{ 
			get;set;
		}			
		/// <summary>
	    /// Deletes all keys
	    /// </summary>
		public void DeleteAll()
		{
		   user.DeleteKeyAll();
		}

	    /// <summary>
	    /// Deletes the given key of the user.
	    /// </summary>
	    /// <param name="key">The key to delete.</param>  
		public void DeleteKey(string key)
		{
		   // Only the named key is removed; other keys of the user are kept.
		   user.DeleteKey(key);
		}		
		
		/// <summary>
	    /// Gets a bool.
	    /// </summary>
	    /// <param name="key">The key to look for.</param>
	 	/// <param name="defaultValue">The default value if not found.</param>
		public bool GetBool(string key, bool defaultValue)
		{
			bool returnVal;
			// The out overload of GetSetting is picked by the local's type, so each getter reads
			// the value as its own type.
			if (user.GetSetting(key, out returnVal)) { return returnVal; } 
			return defaultValue;
		}	
		
		/// <summary>
	    /// Gets a bool.
	    /// When used returns false if value is not found.
	    /// </summary>
	    /// <param name="key">The key to look for.</param>
		public bool GetBool(string key)
		{
			// A missing key reads as false, which cannot be told apart from a stored false; use
			// HasKey to tell them apart.
			return GetBool(key, false);
		}

		/// <summary>
	    /// Gets the double.
	    /// </summary>
	    /// <returns>The double or default if not found.</returns>
	    /// <param name="key">Key to look for.</param>
	 	/// <param name="defaultValue">The default value if not found.</param>
		public double GetDouble(string key, double defaultValue)
		{
			double returnVal;
			if (user.GetSetting(key, out returnVal)) { return returnVal; } 
			return defaultValue;
		}

		/// <summary>
	    /// Gets the double.
	    /// </summary>
	    /// <returns>The double or 0 if not found.</returns>
	    /// <param name="key">Key to look for.</param>
		public double GetDouble(string key)
		{
			// The literal 0 converts to 0.0, so a missing key reads as 0.0.
			return GetDouble(key, 0);
		}
		
		/// <summary>
	    /// Gets the float.
	    /// </summary>
	    /// <returns>The float or default if not found.</returns>
	    /// <param name="key">Key to look for.</param>
	    /// <param name="defaultValue">The default value if not found.</param>
		public float GetFloat(string key, float defaultValue)
		{
			float returnVal;
			if (user.GetSetting(key, out returnVal)) { return returnVal; } 
			return defaultValue;
		}
		
		/// <summary>
	    /// Gets the float.
	    /// </summary>
	    /// <returns>The float or default if not found.</returns>
	    /// <param name="key">Key to look for.</param>
		public float GetFloat(string key)
		{
			// The literal 0 converts to 0f, so a missing key and a stored zero look the same.
			return GetFloat(key, 0);
		}

		/// <summary>
	    /// Gets the int.
	    /// </summary>
	    /// <returns>The int or default if not found.</returns>
	    /// <param name="key">Key to look for.</param>
	 	/// <param name="defaultValue">The default value if not found.</param>
		public int GetInt(string key, int defaultValue)
		{
			int returnVal;
			if (user.GetSetting(key, out returnVal)) { return returnVal; } 
			return defaultValue;
		}

		/// <summary>
	    /// Gets the int.
	    /// </summary>
	    /// <returns>The int or 0 if not found.</returns>
	    /// <param name="key">Key to look for.</param>
		public int GetInt(string key)
		{
			// A missing key reads as 0; use HasKey to tell it apart from a stored 0.
			return GetInt(key, 0);
		}		

		/// <summary>
	    /// Gets the long.
	    /// </summary>
	    /// <returns>The long or default if not found.</returns>
	    /// <param name="key">Key to look for.</param>
	 	/// <param name="defaultValue">The default value if not found.</param>
		public long GetLong(string key, long defaultValue)
		{
			long returnVal;
			if (user.GetSetting(key, out returnVal)) { return returnVal; } 
			return defaultValue;
		}

		/// <summary>
	    /// Gets the long.
	    /// </summary>
	    /// <returns>The long or 0 if not found.</returns>
	    /// <param name="key">Key to look for.</param>
		public long GetLong(string key)
		{
			// The literal 0 converts to 0L, so a missing key and a stored zero look the same.
			return GetLong(key, 0);
		}	

		/// <summary>
	    /// Gets the string.
	    /// </summary>
	    /// <returns>The string or default if not found.</returns>
	    /// <param name="key">Key to look for.</param>
	 	/// <param name="defaultValue">The default value if not found.</param>
		public string GetString(string key, string defaultValue)
		{
			string returnVal;
			if (user.GetSetting(key, out returnVal)) { return returnVal; } 
			return defaultValue;
		}

		/// <summary>
	    /// Gets the string.
	    /// </summary>
	    /// <returns>The string or null if not found.</returns>
	    /// <param name="key">Key to look for.</param>
		public string GetString(string key)
		{
			// A missing key returns null rather than an empty string, so callers must check for
			// null.
			return GetString(key, null);
		}					

		/// <summary>
	    /// Gets if the key exist within the settings or the system
	    /// </summary>
	    /// <returns><c>true</c>, if key is found, <c>false</c> otherwise.</returns>
	    /// <param name="key">Key to check for.</param>
		public bool HasKey(string key)
		{
			// The answer comes from the user object, not from local player prefs.
			return user.HasKey(key);
		}
		
		/// <summary>
	    /// Save this instance.
	    /// </summary>
		public void Save()
		{
			// Save only asks the user to save its changes; the outcome of TrySaveChanges is not
			// returned to the caller.
			user.TrySaveChanges(ForceSave);
		}
		
		
		/// <summary>
	    /// Sets a bool.
	    /// </summary>
	    /// <param name="key">The key to set.</param>
	    /// <param name="value">The value to set.</param>
		public void SetBool(string key, bool value)
		{
			// Each setter calls the SetSetting overload matching its value type; the change is
			// only held until Save is called.
			user.SetSetting(key,value);
		}
		
		/// <summary>
	    /// Sets the double.
	    /// </summary>
	    /// <param name="key">The key to set.</param>
	    /// <param name="value">The value to set.</param>
		public void SetDouble(string key, double value)
		{
			user.SetSetting(key,value);
		}

		/// <summary>
	    /// Sets the float.
	    /// </summary>
	    /// <param name="key">The key to set.</param>
	    /// <param name="value">The value to set.</param>
		public void SetFloat(string key, float value)
		{
			user.SetSetting(key,value);
		}
		
		/// <summary>
	    /// Sets the int.
	    /// </summary>
	    /// <param name="key">The key to set.</param>
	    /// <param name="value">The value to set.</param>
		public void SetInt(string key, int value)
		{
			user.SetSetting(key,value);
		}

		/// <summary>
	    /// Sets the long.
	    /// </summary>
	    /// <param name="key">The key to set.</param>
	    /// <param name="value">The value to set.</param>
		public void SetLong(string key, long value)
		{
			user.SetSetting(key,value);
		}

		/// <summary>
	    /// Sets the string.
	    /// </summary>
	    /// <param name="key">The key to set.</param>
	    /// <param name="value">The value to set.</param>
		public void SetString(string key, string value)
		{
			// A null value is passed through unchanged to the user object.
			user.SetSetting(key,value);
		}
	}

}

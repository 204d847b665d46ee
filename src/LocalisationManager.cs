using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Looks up interface text by key. The table is read from the Resources text file
/// Localisation/English, one "Key&lt;TAB&gt;Text" entry per line; blank lines and lines starting
/// with '#' are skipped, and "\n" in a text stands for a line break. Keys are the LocalisationEnum
/// names, and the string overload reads the same table for keys built at run time
/// ("Rank_Level" + level, species + "_species", "Food_" + name, tutorial tags).
/// </summary>
public class LocalisationManager : SingletonMonoBehaviour<LocalisationManager>
{
	private const string m_RESOURCE_PATH = "Localisation/English";

	private Dictionary<string, string> m_Strings = null;
	private HashSet<string> m_ReportedMissing = new HashSet<string>();

	/// <summary>
	/// Loads the table. Calling it again reloads it.
	/// </summary>
	public void Init()
	{
		m_Strings = new Dictionary<string, string>();

		TextAsset lFile = Resources.Load<TextAsset>(m_RESOURCE_PATH);
		if (lFile == null)
		{
			Debug.LogError("[Localisation] Missing resource " + m_RESOURCE_PATH);
			return;
		}

		string[] lLines = lFile.text.Split('\n');
		for (int i = 0; i < lLines.Length; i++)
		{
			string lLine = lLines[i].TrimEnd('\r');
			if (lLine.Length == 0 || lLine[0] == '#')
			{
				continue;
			}

			int lTab = lLine.IndexOf('\t');
			if (lTab <= 0)
			{
				Debug.LogWarning("[Localisation] Line " + (i + 1) + " has no key and tab: " + lLine);
				continue;
			}

			string lKey = lLine.Substring(0, lTab).Trim();
			string lText = lLine.Substring(lTab + 1).Replace("\\n", "\n");
			m_Strings[lKey] = lText;
		}
	}

	public string GetLocalisation(LocalisationEnum lKey)
	{
		return GetLocalisation(lKey.ToString());
	}

	/// <summary>
	/// A key missing from the table gives the key itself, logged once per key.
	/// </summary>
	public string GetLocalisation(string lKey)
	{
		if (m_Strings == null)
		{
			Init();
		}

		string lText;
		if (lKey != null && m_Strings.TryGetValue(lKey, out lText))
		{
			return lText;
		}

		if (m_ReportedMissing.Add(lKey ?? string.Empty))
		{
			Debug.LogWarning("[Localisation] No text for key: " + lKey);
		}
		return lKey ?? string.Empty;
	}
}

using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Static helpers shared by the framework and the game: logging, debug drawing, screen/viewport
/// conversion, save-file XOR and checksums, and string formatting.
/// </summary>
public static class Util
{
	private static Texture2D _pixel;

	/// <summary>
	/// A 1x1 white texture for drawing flat GUI boxes; tint it with GUI.color.
	/// </summary>
	public static Texture2D pixel
	{
		get
		{
			if (_pixel == null)
			{
				_pixel = new Texture2D(1, 1);
				_pixel.SetPixel(0, 0, Color.white);
				_pixel.Apply();
			}
			return _pixel;
		}
	}

	#region Logging

	public static void Log(string message)
	{
		Debug.Log(message);
	}

	/// <summary>
	/// Logs each element of the list on its own line, prefixed with its index.
	/// </summary>
	public static void LogArray(IEnumerable list)
	{
		if (list == null)
		{
			Debug.Log("null");
			return;
		}

		StringBuilder sb = new StringBuilder();
		int i = 0;
		foreach (object item in list)
		{
			if (i > 0)
			{
				sb.Append('\n');
			}
			sb.Append('[').Append(i).Append("] ").Append(item);
			i++;
		}
		Debug.Log(i == 0 ? "(empty)" : sb.ToString());
	}

	#endregion
	#region Debug drawing

	/// <summary>
	/// Draws a line from start along direction (start to start + direction).
	/// </summary>
	public static void DrawLine(Vector3 start, Vector3 direction, Color colour)
	{
		Debug.DrawLine(start, start + direction, colour);
	}

	/// <summary>
	/// Draws a circle of the given radius in the XZ plane around centre.
	/// </summary>
	public static void DrawCircle(Vector3 centre, float radius, int segments, Color colour)
	{
		DrawCircle(centre, radius, segments, colour, Quaternion.identity);
	}

	/// <summary>
	/// Draws a circle of the given radius around centre, in the XZ plane turned by rotation.
	/// </summary>
	public static void DrawCircle(Vector3 centre, float radius, int segments, Color colour, Quaternion rotation)
	{
		if (segments < 3)
		{
			segments = 3;
		}

		float step = (Mathf.PI * 2f) / segments;
		Vector3 last = centre + rotation * new Vector3(radius, 0f, 0f);
		for (int i = 1; i <= segments; i++)
		{
			float angle = step * i;
			Vector3 next = centre + rotation * new Vector3(Mathf.Cos(angle) * radius, 0f, Mathf.Sin(angle) * radius);
			Debug.DrawLine(last, next, colour);
			last = next;
		}
	}

	/// <summary>
	/// Draws three axis-aligned lines of length 2 * size crossing at position.
	/// </summary>
	public static void DrawCross(Vector3 position, float size, Color colour)
	{
		Debug.DrawLine(position - Vector3.right * size, position + Vector3.right * size, colour);
		Debug.DrawLine(position - Vector3.up * size, position + Vector3.up * size, colour);
		Debug.DrawLine(position - Vector3.forward * size, position + Vector3.forward * size, colour);
	}

	/// <summary>
	/// Set All GUI Tint: the colour every following immediate-mode GUI call is drawn with.
	/// </summary>
	public static void SAGIT(Color tint)
	{
		GUI.color = tint;
	}

	#endregion
	#region Maths

	/// <summary>
	/// Screen pixels to viewport coordinates (0-1 across the screen).
	/// </summary>
	public static Vector2 ScreenToViewport(Vector2 screenPosition)
	{
		return new Vector2(screenPosition.x / Screen.width, screenPosition.y / Screen.height);
	}

	/// <summary>
	/// Screen pixels to viewport coordinates (0-1 across the screen); z is kept.
	/// </summary>
	public static Vector3 ScreenToViewport(Vector3 screenPosition)
	{
		return new Vector3(screenPosition.x / Screen.width, screenPosition.y / Screen.height, screenPosition.z);
	}

	/// <summary>
	/// Viewport coordinates (0-1 across the screen) to screen pixels; z is kept.
	/// </summary>
	public static Vector3 ViewportToScreen(Vector3 viewportPosition)
	{
		return new Vector3(viewportPosition.x * Screen.width, viewportPosition.y * Screen.height, viewportPosition.z);
	}

	/// <summary>
	/// Multiplies the vectors component by component.
	/// </summary>
	public static Vector3 ComponentMultiplication(Vector3 a, Vector3 b)
	{
		return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
	}

	/// <summary>
	/// The opposite colour; alpha is kept.
	/// </summary>
	public static Color InvertColour(Color colour)
	{
		return new Color(1f - colour.r, 1f - colour.g, 1f - colour.b, colour.a);
	}

	#endregion
	#region Device

	/// <summary>
	/// True for high-density screens: the long side is 960 pixels or more.
	/// </summary>
	public static bool IsRetinaDisplay()
	{
		return Mathf.Max(Screen.width, Screen.height) >= 960;
	}

	/// <summary>
	/// Opens the platform's store page for the app with that store ID.
	/// </summary>
	public static void OpenAppStore(string appID)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			Application.OpenURL("itms-apps://itunes.apple.com/app/id" + appID);
		}
		else
		{
			Application.OpenURL("market://details?id=" + appID);
		}
	}

	#endregion
	#region Files

	/// <summary>
	/// XORs every byte with the key's low byte; applying it twice gives the original back.
	/// </summary>
	public static byte[] XORBytes(byte[] data, int key)
	{
		if (data == null)
		{
			return null;
		}

		byte keyByte = (byte)key;
		byte[] result = new byte[data.Length];
		for (int i = 0; i < data.Length; i++)
		{
			result[i] = (byte)(data[i] ^ keyByte);
		}
		return result;
	}

	/// <summary>
	/// XORs the file in place with XORBytes.
	/// </summary>
	public static void XORFile(string path, int key)
	{
		if (!File.Exists(path))
		{
			Debug.LogError("Util.XORFile: no file at " + path);
			return;
		}
		File.WriteAllBytes(path, XORBytes(File.ReadAllBytes(path), key));
	}

	/// <summary>
	/// MD5 of the file's bytes as lowercase hex, or an empty string when there is no file.
	/// </summary>
	public static string GenerateChecksum(string path)
	{
		if (!File.Exists(path))
		{
			return string.Empty;
		}

		using (MD5 md5 = MD5.Create())
		{
			byte[] hash = md5.ComputeHash(File.ReadAllBytes(path));
			StringBuilder sb = new StringBuilder(hash.Length * 2);
			for (int i = 0; i < hash.Length; i++)
			{
				sb.Append(hash[i].ToString("x2"));
			}
			return sb.ToString();
		}
	}

	/// <summary>
	/// The whole text of the file, or an empty string (with an error logged) when it can't be read.
	/// </summary>
	public static string ReadTextFile(string path)
	{
		try
		{
			return File.ReadAllText(path);
		}
		catch (Exception e)
		{
			Debug.LogError("Util.ReadTextFile: unable to read " + path + ": " + e.Message);
			return string.Empty;
		}
	}

	#endregion
	#region Strings

	/// <summary>
	/// Upper-cases the first character: "tarantula" gives "Tarantula".
	/// </summary>
	public static string CapitalizeFirst(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return text;
		}
		return char.ToUpperInvariant(text[0]) + text.Substring(1);
	}

	/// <summary>
	/// Upper-cases the first letter of every word: "mr fluffy legs" gives "Mr Fluffy Legs".
	/// </summary>
	public static string CapitalizeNames(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return text;
		}

		char[] chars = text.ToCharArray();
		bool wordStart = true;
		for (int i = 0; i < chars.Length; i++)
		{
			if (char.IsWhiteSpace(chars[i]))
			{
				wordStart = true;
			}
			else if (wordStart)
			{
				chars[i] = char.ToUpperInvariant(chars[i]);
				wordStart = false;
			}
		}
		return new string(chars);
	}

	/// <summary>
	/// Splits a camel-case name into words: "MexicanRedknee" gives "Mexican Redknee", "TRUSpider"
	/// gives "TRU Spider".
	/// </summary>
	public static string CamelCaseSplitToString(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return text;
		}

		StringBuilder sb = new StringBuilder(text.Length + 8);
		sb.Append(text[0]);
		for (int i = 1; i < text.Length; i++)
		{
			char c = text[i];
			char prev = text[i - 1];
			bool nextIsLower = i + 1 < text.Length && char.IsLower(text[i + 1]);

			if (char.IsUpper(c) && prev != ' ' && (char.IsLower(prev) || char.IsDigit(prev) || (char.IsUpper(prev) && nextIsLower)))
			{
				sb.Append(' ');
			}
			sb.Append(c);
		}
		return sb.ToString();
	}

	#endregion
}

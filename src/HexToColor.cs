/*
 * Converts hex text into a Color after removing every "0x" and "#": digit pairs give red, green
 * and blue, and alpha is 255 unless eight digits remain.
 */
using UnityEngine;
using System.Globalization;


public class HexToColor : MonoBehaviour
{

	public static Color HexConverter(string hex)
	{
		hex = hex.Replace("0x", string.Empty);
		hex = hex.Replace("#", string.Empty);

		byte a = 255;
		byte r = byte.Parse(hex.Substring(0,2), NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2,2), NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4,2), NumberStyles.HexNumber);
		
		if( hex.Length == 8)
		{
			a = byte.Parse(hex.Substring(6,2), NumberStyles.HexNumber);
		}
		
		return new Color32(r, g, b, a); 
	}

}

/*
 * Empty PropertyAttribute subclass that carries no data of its own.
 */
using UnityEngine;

public class FFCurve : PropertyAttribute
{
	public FFCurve()
	{
	}
}

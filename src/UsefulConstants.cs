/*
 * Holds the Rec. 601 luma weights for RGB, which sum to 1.
 */
using UnityEngine;

public static class UsefulConstants
{
	public const float LUMIN_RED = 0.299f;
	public const float LUMIN_GREEN = 0.587f;
	public const float LUMIN_BLUE = 0.114f;

}

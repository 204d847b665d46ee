/*
 * Empty PropertyAttribute marker that Unity editor drawers can match to tagged fields.
 */
using UnityEngine;

public class FFCurve : PropertyAttribute
{
}

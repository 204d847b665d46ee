/*
 * Base class of Player, holding only a file name constant.
 */
using System.Xml.Serialization;
using UnityEngine;

public class PlayerInformation : BaseObject
{
	public const string FILENAME          = "TW-Info.xml";
}

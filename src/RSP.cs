/// <summary>
/// File names of the saves written before the versioned save folders; VersionUpdater moves these
/// into the numbered slot files.
/// </summary>
public static class RSP
{
	public const string OLD_INFO_XML_FILENAME  = PlayerInformation.FILENAME;
	public const string OLD_STATS_XML_FILENAME = Player.PlayerStats.STATS_FILENAME;
}

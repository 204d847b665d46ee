/// <summary>
/// Lists the four target platforms: Android, iOS, PC and web.
/// </summary>
public enum PlatformEnum
{
	ANDROID,
	IOS,
	PC,
	WEB,
}

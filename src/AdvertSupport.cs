using System;

/// <summary>
/// What kinds of advert a plugin can show; combine with |.
/// </summary>
[Flags]
public enum AdvertSupport
{
	None = 0,
	Banners = 1,
	Fullscreen = 2,
	Video = 4,
	RewardingVideo = 8
}

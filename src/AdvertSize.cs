/// <summary>
/// The shape of an advert space (FFAdverts.AdSpaceData.size).
/// </summary>
public enum AdvertSize
{
	BannerTop,
	BannerBottom,
	Fullscreen
}

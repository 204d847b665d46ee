/// <summary>
/// The game's achievements. FFAchievementManager maps each to its platform IDs through its
/// inspector list; NONE and _MAX bound the range and are never reported.
/// </summary>
public enum FFAchievement
{
	NONE = 0,
	RaiseSpider,
	HandFeed,
	StunFlying,
	Backflip_100,
	ForwardRoll_100,
	Info_10,
	Info_25,
	Info_50,
	Spiders_5,
	Spiders_10,
	Spiders_15,
	BuyPremium,
	_MAX
}

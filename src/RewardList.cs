/// <summary>
/// Fixed reward amounts of the Scaleform flow: the store's one-off rewards and the seven days of
/// the daily streak.
/// </summary>
public static class RewardList
{
	/// <summary>
	/// Gold for signing in to Facebook from the store.
	/// </summary>
	public static int facebookConnectReward = 250;

	/// <summary>
	/// Gold for the store's "Rate" item.
	/// </summary>
	public static int newsletterReward = 100;

	/// <summary>
	/// Days 1 to 6 of a streak pay 50 gold per day of the streak; day 7 pays 5 gems.
	/// </summary>
	private static readonly GoalSystem.Reward[] m_StreakRewards = new GoalSystem.Reward[]
	{
		new GoalSystem.Reward { type = GoalSystem.Reward.RewardType.SoftCurrency, amount = 50 },
		new GoalSystem.Reward { type = GoalSystem.Reward.RewardType.SoftCurrency, amount = 100 },
		new GoalSystem.Reward { type = GoalSystem.Reward.RewardType.SoftCurrency, amount = 150 },
		new GoalSystem.Reward { type = GoalSystem.Reward.RewardType.SoftCurrency, amount = 200 },
		new GoalSystem.Reward { type = GoalSystem.Reward.RewardType.SoftCurrency, amount = 250 },
		new GoalSystem.Reward { type = GoalSystem.Reward.RewardType.SoftCurrency, amount = 300 },
		new GoalSystem.Reward { type = GoalSystem.Reward.RewardType.HardCurrency, amount = 5 }
	};

	/// <summary>
	/// The reward of streak day lDay (0 for the first day); days past the seventh pay as the
	/// seventh.
	/// </summary>
	public static GoalSystem.Reward GetStreakReward(int lDay)
	{
		if (lDay < 0)
		{
			lDay = 0;
		}
		return m_StreakRewards[System.Math.Min(lDay, m_StreakRewards.Length - 1)];
	}
}

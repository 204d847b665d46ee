using UnityEngine;

/// <summary>
/// The Scaleform-era wallet: gold (soft currency) and gems (hard currency), kept in
/// Player.instance.data under UserCurrencyPoints and UserHardCurrency. Awards may count toward the
/// player's lifetime totals (Player.Stats).
/// </summary>
public class Tapsad : BaseObject
{
	public const string SOFT_CURRENCY_KEY = "UserCurrencyPoints";
	public const string HARD_CURRENCY_KEY = "UserHardCurrency";
	/// <summary>
	/// Gold one gem converts into.
	/// </summary>
	public const int GOLD_PER_GEM = 50;

	public static Tapsad instance { get; private set; }

	/// <summary>
	/// The conversion last offered by CalculateGemsToGold: gems in x, gold in y.
	/// </summary>
	public static Vector2 activeConversion = Vector2.zero;

	private int m_SoftCurrency;
	private int m_HardCurrency;

	public int softCurrency
	{
		get { return m_SoftCurrency; }
	}

	public int hardCurrency
	{
		get { return m_HardCurrency; }
	}

	protected override void CustomAwake()
	{
		base.CustomAwake();
		instance = this;
	}

	protected override void CustomStart()
	{
		base.CustomStart();
		if (Player.instance != null)
		{
			Init();
		}
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// Reads both balances from the player data; called again after the data is replaced.
	/// </summary>
	public void Init()
	{
		// A balance never saved reads as -1: the wallet starts empty.
		m_SoftCurrency = Mathf.Max(0, Player.instance.data.GetInt(SOFT_CURRENCY_KEY));
		m_HardCurrency = Mathf.Max(0, Player.instance.data.GetInt(HARD_CURRENCY_KEY));
	}

	/// <summary>
	/// Adds gold, doubled when lDoubled is set. Returns the gold added.
	/// </summary>
	public int AwardSoftCurrency(int lAmount, bool lDoubled, bool lCountInStats = true)
	{
		if (lAmount <= 0)
		{
			return 0;
		}
		if (lDoubled)
		{
			lAmount *= 2;
		}
		_SetSoft(m_SoftCurrency + lAmount);
		if (lCountInStats)
		{
			Player.Stats.IncrementGold(lAmount);
		}
		return lAmount;
	}

	public void AwardHardCurrency(int lAmount, bool lCountInStats)
	{
		if (lAmount <= 0)
		{
			return;
		}
		_SetHard(m_HardCurrency + lAmount);
		if (lCountInStats)
		{
			Player.Stats.IncrementGems(lAmount);
		}
	}

	/// <summary>
	/// Takes the gold if the balance covers it; false leaves the balance alone.
	/// </summary>
	public bool SpendSoftCurrency(int lAmount)
	{
		if (lAmount < 0 || m_SoftCurrency < lAmount)
		{
			return false;
		}
		_SetSoft(m_SoftCurrency - lAmount);
		return true;
	}

	public bool SpendHardCurrency(int lAmount)
	{
		if (lAmount < 0 || m_HardCurrency < lAmount)
		{
			return false;
		}
		_SetHard(m_HardCurrency - lAmount);
		return true;
	}

	/// <summary>
	/// Sets both balances outright (debug set-ups).
	/// </summary>
	public void DebugForceValues(int lSoft, int lHard)
	{
		_SetSoft(lSoft);
		_SetHard(lHard);
	}

	/// <summary>
	/// The gems needed to cover the gold missing for lCost (whole gems, at least one) and the gold
	/// they give; kept as the active conversion.
	/// </summary>
	public static Vector2 CalculateGemsToGold(int lCurrentGold, int lCost)
	{
		int lMissing = Mathf.Max(1, lCost - lCurrentGold);
		int lGems = Mathf.CeilToInt(lMissing / (float)GOLD_PER_GEM);
		activeConversion = new Vector2(lGems, lGems * GOLD_PER_GEM);
		return activeConversion;
	}

	public static void ClearActiveConversion()
	{
		activeConversion = Vector2.zero;
	}

	private void _SetSoft(int lValue)
	{
		m_SoftCurrency = lValue;
		Player.instance.data.SetData(SOFT_CURRENCY_KEY, lValue);
	}

	private void _SetHard(int lValue)
	{
		m_HardCurrency = lValue;
		Player.instance.data.SetData(HARD_CURRENCY_KEY, lValue);
	}
}

using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Goals (quests). The pool of goals is read from the Resources XML Goals/GoalPoolData (a GoalPool);
/// the player's state (active and completed goal ids, objective progress) is a GoalDataPack, the
/// object GoalDataController saves under the User key GoalDataXML (or, in the Scaleform flow,
/// GameDataController's goal file). Goals are named by id ("TUT-FeedSpider") or by their
/// description text exactly as the pool holds it. Only active goals count objective progress; a
/// goal completes when every objective reaches its target, pays its rewards, shows its popup and
/// activates the goals listed as its next goals.
/// </summary>
public class GoalSystem : MonoBehaviour
{
	#region Data types
	[Serializable]
	public class Reward
	{
		public enum RewardType
		{
			Experience,
			SoftCurrency,
			HardCurrency
		}

		[XmlAttribute]
		public RewardType type;
		[XmlAttribute]
		public int amount;
	}

	[Serializable]
	public class Objective
	{
		[XmlAttribute]
		public string name;
		[XmlAttribute]
		public int target = 1;
	}

	/// <summary>
	/// One goal of the pool.
	/// </summary>
	[Serializable]
	public class Goal
	{
		[XmlAttribute]
		public string id;
		/// <summary>
		/// Active for a new player.
		/// </summary>
		[XmlAttribute]
		public bool startActive;
		public string description;
		[XmlElement("Objective")]
		public List<Objective> objectives = new List<Objective>();
		[XmlElement("Reward")]
		public List<Reward> rewards = new List<Reward>();
		/// <summary>
		/// Ids of the goals activated when this one completes.
		/// </summary>
		[XmlElement("Next")]
		public List<string> nextGoals = new List<string>();

		public int GetRewardAmount(Reward.RewardType lType)
		{
			int lTotal = 0;
			foreach (Reward lReward in rewards)
			{
				if (lReward.type == lType)
				{
					lTotal += lReward.amount;
				}
			}
			return lTotal;
		}

		public bool HasObjective(string lObjectiveName)
		{
			return GetObjective(lObjectiveName) != null;
		}

		public Objective GetObjective(string lObjectiveName)
		{
			foreach (Objective lObjective in objectives)
			{
				if (lObjective.name == lObjectiveName)
				{
					return lObjective;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Root of the goal pool file.
	/// </summary>
	[XmlRoot("GoalPool")]
	public class GoalPool
	{
		[XmlElement("Goal")]
		public List<Goal> goals = new List<Goal>();
	}

	[Serializable]
	public class ObjectiveProgress
	{
		[XmlAttribute]
		public string goal;
		[XmlAttribute]
		public string objective;
		[XmlAttribute]
		public int value;
	}

	/// <summary>
	/// The player's goal state, saved as XML.
	/// </summary>
	[Serializable]
	public class GoalDataPack
	{
		public List<string> activeGoals = new List<string>();
		public List<string> completedGoals = new List<string>();
		public List<ObjectiveProgress> progress = new List<ObjectiveProgress>();
	}

	private class PendingPopup
	{
		public int xp;
		public int coins;
		public int gems;
		public string description;
	}
	#endregion

	public const string OLD_GOAL_XML_FILENAME = "GoalData.xml";
	private const string m_POOL_RESOURCE = "Goals/GoalPoolData";

	public static GoalSystem instance { get; private set; }

	/// <summary>
	/// Set while the Flash quest panel is open (SendToFlash); goal popups for the Flash movie wait
	/// until the panel reports closing.
	/// </summary>
	public static bool blockNewWindows = false;

	/// <summary>
	/// The goal pool; when null, ReloadData loads Goals/GoalPoolData itself.
	/// </summary>
	public TextAsset goalPoolXml;

	private List<Goal> m_Pool = new List<Goal>();
	private Dictionary<string, Goal> m_PoolById = new Dictionary<string, Goal>();
	private GoalPool m_WebPool = null;
	private GoalDataPack m_Data = null;

	/// <summary>
	/// The goal data, loaded on first use if ReloadData has not run yet.
	/// </summary>
	private GoalDataPack _Data
	{
		get
		{
			_EnsureLoaded();
			return m_Data;
		}
	}

	private void _EnsureLoaded()
	{
		if (m_Data == null)
		{
			ReloadData();
		}
	}

	/// <summary>
	/// Goals completed this session, listed dimmed after the active goals in the quest log.
	/// </summary>
	private List<string> m_CompletedThisSession = new List<string>();
	private Queue<PendingPopup> m_PendingPopups = new Queue<PendingPopup>();

	#region Unity
	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	void Update()
	{
		_ShowPendingPopup();
	}
	#endregion

	#region Loading
	/// <summary>
	/// Reads the pool and takes the current goal data: the Flash save's (GameDataController's) when
	/// the Scaleform launch loaded it, as the Flash save points write it, else GoalDataController's
	/// (loading it first if needed) when the User store exists, else fresh data.
	/// </summary>
	public void ReloadData()
	{
		GoalPool lPool = m_WebPool;
		if (lPool == null)
		{
			if (goalPoolXml == null)
			{
				goalPoolXml = Resources.Load<TextAsset>(m_POOL_RESOURCE);
			}
			lPool = (goalPoolXml != null) ? ParsePool(goalPoolXml.text) : null;
		}

		if (lPool == null)
		{
			Debug.LogError("[GoalSystem] No goal pool could be read.");
			lPool = new GoalPool();
		}
		_SetPool(lPool);

		if (GameDataController.gameData != null && GameDataController.gameData.goalData != null)
		{
			m_Data = GameDataController.gameData.goalData;
		}
		else if (SingletonMonoBehaviour<User>.Instance != null)
		{
			if (GoalDataController.m_GoalData == null)
			{
				GoalDataController.LoadGoalData();
			}
			m_Data = GoalDataController.m_GoalData;
		}
		else
		{
			m_Data = GenerateNewData();
		}

		m_CompletedThisSession.Clear();
		Debug.Log("[GoalSystem] Loaded " + m_Pool.Count + " goals, " + m_Data.activeGoals.Count + " active, " + m_Data.completedGoals.Count + " completed.");
		_UpdateFlashQuestCount();
	}

	/// <summary>
	/// Parses goal pool XML; null if it is not a valid pool.
	/// </summary>
	public static GoalPool ParsePool(string lXml)
	{
		if (string.IsNullOrEmpty(lXml))
		{
			return null;
		}
		return XmlStorage.LoadFromString(lXml.Trim('\uFEFF', ' ', '\r', '\n', '\t'), typeof(GoalPool)) as GoalPool;
	}

	/// <summary>
	/// New player data: the pool's start goals active, nothing completed.
	/// </summary>
	public static GoalDataPack GenerateNewData()
	{
		GoalDataPack lPack = new GoalDataPack();

		TextAsset lAsset = Resources.Load<TextAsset>(m_POOL_RESOURCE);
		GoalPool lPool = (lAsset != null) ? ParsePool(lAsset.text) : null;
		if (lPool == null)
		{
			Debug.LogError("[GoalSystem] No goal pool for new goal data.");
			return lPack;
		}

		foreach (Goal lGoal in lPool.goals)
		{
			if (lGoal.startActive && !lPack.activeGoals.Contains(lGoal.id))
			{
				lPack.activeGoals.Add(lGoal.id);
			}
		}
		return lPack;
	}

	/// <summary>
	/// Same rule as the other ValidateFile methods: Succeeded only for a goal data file that loads
	/// with the expected checksum.
	/// </summary>
	public static GoalDataController.IOStatusCode ValidateFile(string file, string expectedChecksum)
	{
		GoalDataController.IOStatusCode iosc = GoalDataController.IOStatusCode.Unknown;
		object o = GoalDataController.RSPLoadFile<GoalDataPack>(file, expectedChecksum, out iosc, null);

		if (o != null && iosc == GoalDataController.IOStatusCode.Succeeded)
		{
			GoalDataPack pack = (GoalDataPack)o;

			if (pack.activeGoals == null || pack.completedGoals == null || pack.progress == null)
			{
				return GoalDataController.IOStatusCode.FailedIntegrity;
			}

			return GoalDataController.IOStatusCode.Succeeded;
		}

		return iosc;
	}

	public GoalDataPack GetGoalDataPack()
	{
		return _Data;
	}

	/// <summary>
	/// Downloads a goal pool and uses it in place of the built-in one from then on.
	/// </summary>
	public void LoadGoalsFromWeb(string lUrl)
	{
		StartCoroutine(_LoadGoalsFromWeb(lUrl));
	}

	private IEnumerator _LoadGoalsFromWeb(string lUrl)
	{
		WWW lRequest = new WWW(lUrl);
		yield return lRequest;

		if (!string.IsNullOrEmpty(lRequest.error))
		{
			Debug.LogWarning("[GoalSystem] Goal download failed: " + lRequest.error);
			yield break;
		}

		GoalPool lPool = ParsePool(lRequest.text);
		if (lPool == null || lPool.goals.Count == 0)
		{
			Debug.LogWarning("[GoalSystem] Downloaded goal data is not a goal pool.");
			yield break;
		}

		m_WebPool = lPool;
		_SetPool(lPool);
		Debug.Log("[GoalSystem] Loaded " + lPool.goals.Count + " goals from " + lUrl);
		_UpdateFlashQuestCount();
	}

	private void _SetPool(GoalPool lPool)
	{
		m_Pool = lPool.goals;
		m_PoolById.Clear();
		foreach (Goal lGoal in m_Pool)
		{
			if (!string.IsNullOrEmpty(lGoal.id) && !m_PoolById.ContainsKey(lGoal.id))
			{
				m_PoolById.Add(lGoal.id, lGoal);
			}
		}
	}
	#endregion

	#region Queries
	public Goal GetGoalFromID(string lGoalID)
	{
		_EnsureLoaded();
		Goal lGoal;
		if (lGoalID != null && m_PoolById.TryGetValue(lGoalID, out lGoal))
		{
			return lGoal;
		}
		return null;
	}

	/// <summary>
	/// Finds a goal by id, else by its description.
	/// </summary>
	private Goal _FindGoal(string lKey)
	{
		Goal lGoal = GetGoalFromID(lKey);
		if (lGoal != null)
		{
			return lGoal;
		}
		foreach (Goal lPoolGoal in m_Pool)
		{
			if (lPoolGoal.description == lKey)
			{
				return lPoolGoal;
			}
		}
		return null;
	}

	/// <summary>
	/// lKey is a goal id or description; an unknown goal is not complete.
	/// </summary>
	public bool GoalIsComplete(string lKey)
	{
		Goal lGoal = _FindGoal(lKey);
		return lGoal != null && _Data.completedGoals.Contains(lGoal.id);
	}

	public bool GoalIsActiveByGoalID(string lGoalID)
	{
		return _Data.activeGoals.Contains(lGoalID);
	}

	public int NumberOfActiveGoals()
	{
		int lCount = 0;
		foreach (string lID in _Data.activeGoals)
		{
			if (m_PoolById.ContainsKey(lID))
			{
				lCount++;
			}
		}
		return lCount;
	}

	/// <summary>
	/// Progress of one objective of a goal (id or description).
	/// </summary>
	public int GetGoalProgress(string lGoalKey, string lObjectiveName)
	{
		Goal lGoal = _FindGoal(lGoalKey);
		if (lGoal == null)
		{
			return 0;
		}
		if (_Data.completedGoals.Contains(lGoal.id))
		{
			Objective lObjective = lGoal.GetObjective(lObjectiveName);
			return lObjective != null ? lObjective.target : 0;
		}
		ObjectiveProgress lProgress = _FindProgress(lGoal.id, lObjectiveName, false);
		return lProgress != null ? lProgress.value : 0;
	}

	/// <summary>
	/// The quest log: one "description~stars~gold~gems~status" entry per goal, joined by '|'.
	/// Active goals come first with status "active", then the goals completed this session with
	/// status "complete". Empty when there are none.
	/// </summary>
	public string GetActiveGoalString()
	{
		List<string> lEntries = new List<string>();
		foreach (string lID in _Data.activeGoals)
		{
			Goal lGoal = GetGoalFromID(lID);
			if (lGoal != null)
			{
				lEntries.Add(_GoalEntry(lGoal, "active"));
			}
		}
		foreach (string lID in m_CompletedThisSession)
		{
			Goal lGoal = GetGoalFromID(lID);
			if (lGoal != null)
			{
				lEntries.Add(_GoalEntry(lGoal, "complete"));
			}
		}
		return string.Join("|", lEntries.ToArray());
	}

	private string _GoalEntry(Goal lGoal, string lStatus)
	{
		string lDescription = FormatDescription(lGoal.description).Replace("|", "/").Replace("~", "-");
		return lDescription + "~" +
			lGoal.GetRewardAmount(Reward.RewardType.Experience) + "~" +
			lGoal.GetRewardAmount(Reward.RewardType.SoftCurrency) + "~" +
			lGoal.GetRewardAmount(Reward.RewardType.HardCurrency) + "~" +
			lStatus;
	}

	/// <summary>
	/// Replaces "$N1", "$N2"... with the nickname of the player's first, second... spider, or
	/// "your spider" while it has none.
	/// </summary>
	public static string FormatDescription(string lDescription)
	{
		if (string.IsNullOrEmpty(lDescription) || lDescription.IndexOf("$N") < 0)
		{
			return lDescription;
		}

		for (int i = 9; i >= 1; i--)
		{
			string lToken = "$N" + i;
			if (lDescription.Contains(lToken))
			{
				lDescription = lDescription.Replace(lToken, _SpiderNickname(i - 1));
			}
		}
		return lDescription;
	}

	private static string _SpiderNickname(int lIndex)
	{
		SpiderDataController lController = SingletonMonoBehaviour<SpiderDataController>.Instance;
		if (lController != null && lController.m_SpiderDataList != null && lIndex < lController.m_SpiderDataList.Count)
		{
			SpiderData lSpider = lController.m_SpiderDataList[lIndex];
			if (lSpider != null && !string.IsNullOrEmpty(lSpider.m_SpiderNickname))
			{
				return lSpider.m_SpiderNickname;
			}
		}
		return "your spider";
	}
	#endregion

	#region Activation
	/// <summary>
	/// Activates a goal named by its description (or id). A completed or already active goal is
	/// left as it is.
	/// </summary>
	public void ActivateGoal(string lDescription)
	{
		Goal lGoal = _FindGoal(lDescription);
		if (lGoal == null)
		{
			Debug.LogWarning("[GoalSystem] ActivateGoal: no goal \"" + lDescription + "\"");
			return;
		}
		_Activate(lGoal);
	}

	public void ActivateGoalByID(string lGoalID)
	{
		Goal lGoal = GetGoalFromID(lGoalID);
		if (lGoal == null)
		{
			Debug.LogWarning("[GoalSystem] ActivateGoalByID: no goal " + lGoalID);
			return;
		}
		_Activate(lGoal);
	}

	/// <summary>
	/// Activates every goal that has this objective and is not complete.
	/// </summary>
	public void ActivateGoalsWithObjectiveName(string lObjectiveName)
	{
		_EnsureLoaded();
		foreach (Goal lGoal in m_Pool)
		{
			if (lGoal.HasObjective(lObjectiveName))
			{
				_Activate(lGoal);
			}
		}
	}

	/// <summary>
	/// Activates the first goal in pool order with this objective that is not complete, unless one
	/// such goal is already active. A lStartValue of 0 or more sets the goal's progress on that
	/// objective to it.
	/// </summary>
	public void ActivateFirstGoalWithObjectiveName(string lObjectiveName, int lStartValue = -1)
	{
		_EnsureLoaded();
		foreach (Goal lGoal in m_Pool)
		{
			if (!lGoal.HasObjective(lObjectiveName) || _Data.completedGoals.Contains(lGoal.id))
			{
				continue;
			}

			_Activate(lGoal);
			if (lStartValue >= 0)
			{
				_FindProgress(lGoal.id, lObjectiveName, true).value = Mathf.Min(lStartValue, lGoal.GetObjective(lObjectiveName).target);
			}
			return;
		}
	}

	private void _Activate(Goal lGoal)
	{
		if (_Data.completedGoals.Contains(lGoal.id) || _Data.activeGoals.Contains(lGoal.id))
		{
			return;
		}
		_Data.activeGoals.Add(lGoal.id);
		Debug.Log("[GoalSystem] Goal activated: " + lGoal.id);
		_UpdateFlashQuestCount();
	}

	public void RemoveGoalFromCompletedList(string lGoalID)
	{
		_Data.completedGoals.Remove(lGoalID);
		m_CompletedThisSession.Remove(lGoalID);
	}
	#endregion

	#region Progress
	/// <summary>
	/// Adds lValue to the objective of every active goal that has it, completing the goals whose
	/// objectives all reach their targets. SetMaxValue sets the objective straight to its target.
	/// lShowPopup shows the goal-complete popup for goals completed here; lSaveData saves the goal
	/// data afterwards.
	/// </summary>
	public void ModifyObjectiveValue(string lObjectiveName, int lValue = 1, bool lShowPopup = true, bool lSaveData = false, bool SetMaxValue = false)
	{
		_ChangeObjective(lObjectiveName, lValue, false, SetMaxValue, lShowPopup);
		if (lSaveData)
		{
			SaveData();
		}
	}

	/// <summary>
	/// Sets the objective of every active goal that has it to lValue (capped at the target).
	/// </summary>
	public void SetObjectiveValue(string lObjectiveName, int lValue, bool lShowPopup = true, bool lSaveData = false)
	{
		_ChangeObjective(lObjectiveName, lValue, true, false, lShowPopup);
		if (lSaveData)
		{
			SaveData();
		}
	}

	public void DelayedModifyObjectiveValue(string lObjectiveName, int lValue, float lDelaySeconds)
	{
		StartCoroutine(_DelayedModify(lObjectiveName, lValue, lDelaySeconds));
	}

	private IEnumerator _DelayedModify(string lObjectiveName, int lValue, float lDelaySeconds)
	{
		yield return new WaitForSeconds(lDelaySeconds);
		ModifyObjectiveValue(lObjectiveName, lValue);
	}

	private void _ChangeObjective(string lObjectiveName, int lValue, bool lAbsolute, bool lSetMax, bool lShowPopup)
	{
		// Completing a goal changes the active list, so the goals are collected first.
		List<Goal> lGoals = new List<Goal>();
		foreach (string lID in _Data.activeGoals)
		{
			Goal lGoal = GetGoalFromID(lID);
			if (lGoal != null && lGoal.HasObjective(lObjectiveName))
			{
				lGoals.Add(lGoal);
			}
		}

		foreach (Goal lGoal in lGoals)
		{
			int lTarget = lGoal.GetObjective(lObjectiveName).target;
			ObjectiveProgress lProgress = _FindProgress(lGoal.id, lObjectiveName, true);
			int lNewValue = lSetMax ? lTarget : (lAbsolute ? lValue : lProgress.value + lValue);
			lProgress.value = Mathf.Clamp(lNewValue, 0, lTarget);

			if (_AllObjectivesMet(lGoal))
			{
				_CompleteGoal(lGoal, true, lShowPopup);
			}
		}
	}

	private bool _AllObjectivesMet(Goal lGoal)
	{
		foreach (Objective lObjective in lGoal.objectives)
		{
			ObjectiveProgress lProgress = _FindProgress(lGoal.id, lObjective.name, false);
			if (lProgress == null || lProgress.value < lObjective.target)
			{
				return false;
			}
		}
		return true;
	}

	private ObjectiveProgress _FindProgress(string lGoalID, string lObjectiveName, bool lCreate)
	{
		foreach (ObjectiveProgress lProgress in _Data.progress)
		{
			if (lProgress.goal == lGoalID && lProgress.objective == lObjectiveName)
			{
				return lProgress;
			}
		}
		if (!lCreate)
		{
			return null;
		}
		ObjectiveProgress lNew = new ObjectiveProgress { goal = lGoalID, objective = lObjectiveName, value = 0 };
		_Data.progress.Add(lNew);
		return lNew;
	}

	/// <summary>
	/// With no key every goal is reset to new-player data. A goal id or description zeroes that
	/// goal's progress; any other key is taken as an objective name and zeroes it in every goal.
	/// </summary>
	public void ResetGoalProgress(string lKey = null)
	{
		if (lKey == null)
		{
			GoalDataPack lFresh = GenerateNewData();
			_Data.activeGoals = lFresh.activeGoals;
			_Data.completedGoals = lFresh.completedGoals;
			_Data.progress = lFresh.progress;
			m_CompletedThisSession.Clear();
			m_PendingPopups.Clear();
			SaveData();
			_UpdateFlashQuestCount();
			return;
		}

		Goal lGoal = _FindGoal(lKey);
		for (int i = _Data.progress.Count - 1; i >= 0; i--)
		{
			bool lMatch = (lGoal != null) ? _Data.progress[i].goal == lGoal.id : _Data.progress[i].objective == lKey;
			if (lMatch)
			{
				_Data.progress.RemoveAt(i);
			}
		}
	}
	#endregion

	#region Completion
	/// <summary>
	/// Completes a goal (id or description) whether or not it is active. lGiveRewards pays its
	/// rewards and shows its popup; without it the goal just counts as done. lSaveData saves the
	/// goal data afterwards.
	/// </summary>
	public void ForceGoalComplete(string lKey, bool lGiveRewards = true, bool lSaveData = true)
	{
		Goal lGoal = _FindGoal(lKey);
		if (lGoal == null)
		{
			Debug.LogWarning("[GoalSystem] ForceGoalComplete: no goal \"" + lKey + "\"");
			return;
		}
		if (_Data.completedGoals.Contains(lGoal.id))
		{
			return;
		}
		_CompleteGoal(lGoal, lGiveRewards, lGiveRewards);
		if (lSaveData)
		{
			SaveData();
		}
	}

	public void ForceCompleteAllActiveGoals()
	{
		List<string> lActive = new List<string>(_Data.activeGoals);
		foreach (string lID in lActive)
		{
			Goal lGoal = GetGoalFromID(lID);
			if (lGoal != null && !_Data.completedGoals.Contains(lGoal.id))
			{
				_CompleteGoal(lGoal, true, true);
			}
		}
		SaveData();
	}

	private void _CompleteGoal(Goal lGoal, bool lGiveRewards, bool lShowPopup)
	{
		_Data.activeGoals.Remove(lGoal.id);
		if (!_Data.completedGoals.Contains(lGoal.id))
		{
			_Data.completedGoals.Add(lGoal.id);
		}
		for (int i = _Data.progress.Count - 1; i >= 0; i--)
		{
			if (_Data.progress[i].goal == lGoal.id)
			{
				_Data.progress.RemoveAt(i);
			}
		}
		if (!m_CompletedThisSession.Contains(lGoal.id))
		{
			m_CompletedThisSession.Add(lGoal.id);
		}

		Debug.Log("[GoalSystem] Goal complete: " + lGoal.id + " \"" + lGoal.description + "\"");

		int lXP = lGoal.GetRewardAmount(Reward.RewardType.Experience);
		int lCoins = lGoal.GetRewardAmount(Reward.RewardType.SoftCurrency);
		int lGems = lGoal.GetRewardAmount(Reward.RewardType.HardCurrency);

		if (lGiveRewards)
		{
			lCoins = _GiveRewards(lXP, lCoins, lGems, lShowPopup);
		}

		foreach (string lNextID in lGoal.nextGoals)
		{
			ActivateGoalByID(lNextID);
		}

		_UpdateFlashQuestCount();

		if (lShowPopup)
		{
			m_PendingPopups.Enqueue(new PendingPopup { xp = lXP, coins = lCoins, gems = lGems, description = FormatDescription(lGoal.description) });
			_ShowPendingPopup();
		}
	}

	/// <summary>
	/// Pays the rewards through PlayerDataController, which credits the User store or, in the Scaleform
	/// flow (a Flash movie is up), the Player and Tapsad, and counts the goal in the same place.
	/// Returns the gold actually credited (doubled by the gold doubler).
	/// </summary>
	private int _GiveRewards(int lXP, int lCoins, int lGems, bool lPopupWillShow)
	{
		PlayerDataController lPlayerData = SingletonMonoBehaviour<PlayerDataController>.Instance;
		// With a popup the level-up card follows it (GoalCompletePopup.CheckLevel).
		lPlayerData.AddPlayerXP(lXP, !lPopupWillShow);
		if (lCoins > 0)
		{
			lCoins = lPlayerData.AddCoins(lCoins);
		}
		if (lGems > 0)
		{
			lPlayerData.AddGems(lGems);
		}
		if (ScaleformMovie.instance != null)
		{
			Player.Stats.SetGoalsComplete(Player.Stats.goalsComplete + 1);
		}
		else
		{
			SingletonMonoBehaviour<User>.Instance.IncrementSettingCloud(User.m_GoalsCompleted, 1);
		}
		return lCoins;
	}

	/// <summary>
	/// Shows the next queued goal popup: through the Flash popup queue in the Flash scenes when no
	/// quest panel blocks it, or on the NGUI goal card when it is free.
	/// </summary>
	private void _ShowPendingPopup()
	{
		if (m_PendingPopups.Count == 0)
		{
			return;
		}

		if (PopupManager.instance != null)
		{
			if (blockNewWindows)
			{
				return;
			}
			while (m_PendingPopups.Count > 0)
			{
				PendingPopup lPopup = m_PendingPopups.Dequeue();
				PopupManager.instance.TriggerGoalPop(lPopup.description, lPopup.coins, lPopup.gems, lPopup.xp);
			}
			return;
		}

		UI lUI = SingletonMonoBehaviour<UI>.Instance;
		if (lUI != null && lUI.GoalPopup != null)
		{
			if (lUI.GoalPopup.gameObject.activeSelf)
			{
				return;
			}
			PendingPopup lPopup = m_PendingPopups.Dequeue();
			lUI.GoalPopup.StartPopup(lPopup.xp, lPopup.coins, lPopup.gems, lPopup.description);
			return;
		}

		// Nothing can show a popup.
		m_PendingPopups.Clear();
	}
	#endregion

	#region Saving and Flash
	/// <summary>
	/// Saves the goal data through GoalDataController when the User store exists.
	/// </summary>
	public void SaveData()
	{
		if (SingletonMonoBehaviour<User>.Instance != null && GoalDataController.m_GoalData == m_Data)
		{
			GoalDataController.SaveGoalData();
		}
	}

	/// <summary>
	/// Opens the Flash quest panel with the current goals; goal popups wait until it closes.
	/// </summary>
	public void SendToFlash()
	{
		blockNewWindows = true;
		if (ScaleformMovie.instance != null)
		{
			ScaleformMovie.instance.SendGoalData(GetActiveGoalString());
		}
	}

	private void _UpdateFlashQuestCount()
	{
		if (ScaleformMovie.instance != null)
		{
			ScaleformMovie.instance.SetMenuButtonIconNumber("Quest", NumberOfActiveGoals());
		}
	}
	#endregion
}

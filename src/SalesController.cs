using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using EvneDor;
using EvneDor.CallToAction.CallToAction;
using GFxValue = Scaleform.GFx.Value;

/// <summary>
/// Timed sales, fetched from the server (GetSalesData) when the scene starts and again when the
/// store asks (at most every few minutes). A sale names an item (a store item name or a spider
/// species; a leading "Discount" is ignored), runs from its start to its end date (UTC), and may
/// repeat weekly; additionalData holds its percent off. OnSalesUpdated fires when new data arrives
/// and whenever a sale starts or ends. The static members serve the Scaleform store, whose timers
/// are Flash clips updated here once a second.
/// </summary>
public class SalesController : SingletonMonoBehaviour<SalesController>
{
	public class SaleEvent
	{
		private const string m_DISCOUNT_PREFIX = "Discount";

		/// <summary>
		/// The item as the server names it.
		/// </summary>
		public string itemID;
		/// <summary>
		/// The full-price item the sale is for (itemID without "Discount").
		/// </summary>
		public string nonSaleItemID;
		public DateTime startDate;
		public DateTime endDate;
		public bool repeatWeekly;
		/// <summary>
		/// Whole-number percent off.
		/// </summary>
		public string additionalData;

		/// <summary>
		/// The Scaleform store's discounted twin of the item ("Discount" + id), or null.
		/// </summary>
		public StoreHelper.StoreItem saleItem
		{
			get { return StoreHelper.GetItem(m_DISCOUNT_PREFIX + nonSaleItemID); }
		}

		public SaleEvent(SalesData lData, DateTime lStart, DateTime lEnd)
		{
			itemID = lData.itemID;
			nonSaleItemID = itemID.StartsWith(m_DISCOUNT_PREFIX) ? itemID.Substring(m_DISCOUNT_PREFIX.Length) : itemID;
			startDate = lStart;
			endDate = lEnd;
			repeatWeekly = lData.repeatWeekly;
			additionalData = lData.additionalData;
		}

		/// <summary>
		/// End of the current run, or of the most recent one; a weekly sale's run moves on by whole
		/// weeks.
		/// </summary>
		private DateTime _CurrentEnd(DateTime lNow)
		{
			if (!repeatWeekly || lNow < startDate)
			{
				return endDate;
			}
			int lWeeks = (int)Math.Floor((lNow - startDate).TotalDays / 7.0);
			return endDate.AddDays(7 * lWeeks);
		}

		private DateTime _CurrentStart(DateTime lNow)
		{
			if (!repeatWeekly || lNow < startDate)
			{
				return startDate;
			}
			int lWeeks = (int)Math.Floor((lNow - startDate).TotalDays / 7.0);
			return startDate.AddDays(7 * lWeeks);
		}

		public bool IsSaleActive()
		{
			DateTime lNow = DateTime.UtcNow;
			return lNow >= _CurrentStart(lNow) && lNow < _CurrentEnd(lNow);
		}

		/// <summary>
		/// Time left in the current run; zero when the sale is not on.
		/// </summary>
		public TimeSpan GetTimeRemaining()
		{
			if (!IsSaleActive())
			{
				return TimeSpan.Zero;
			}
			DateTime lNow = DateTime.UtcNow;
			return _CurrentEnd(lNow) - lNow;
		}

		/// <summary>
		/// Time left as "1d 02:03:04", or "02:03:04" under a day.
		/// </summary>
		public string GetPrettyRemainingString()
		{
			TimeSpan lLeft = GetTimeRemaining();
			string lClock = string.Format("{0:00}:{1:00}:{2:00}", lLeft.Hours, lLeft.Minutes, lLeft.Seconds);
			return lLeft.Days > 0 ? lLeft.Days + "d " + lClock : lClock;
		}
	}

	/// <summary>
	/// A Flash clip showing a sale's time left.
	/// </summary>
	private class DisplayUpdater
	{
		public string id;
		public GFxValue clip;
		public SaleEvent sale;
	}

	/// <summary>
	/// Minimum time between two requests for sales data, in seconds.
	/// </summary>
	private const float m_POLL_INTERVAL = 300f;

	public static event Action OnSalesUpdated;

	private List<SaleEvent> m_Sales = new List<SaleEvent>();
	private bool m_RequestInFlight = false;
	private float m_LastPollTime = float.MinValue;
	private float m_NextTick = 0f;
	private string m_ActiveSignature = string.Empty;

	private static List<DisplayUpdater> s_DisplayUpdaters = new List<DisplayUpdater>();
	private static int s_NextDisplayId = 0;

	#region Unity
	void Start()
	{
		PollForSalesData();
	}

	void Update()
	{
		if (Time.realtimeSinceStartup < m_NextTick)
		{
			return;
		}
		m_NextTick = Time.realtimeSinceStartup + 1f;

		string lSignature = _ActiveSignature();
		if (lSignature != m_ActiveSignature)
		{
			m_ActiveSignature = lSignature;
			_RaiseSalesUpdated();
		}

		_UpdateDisplays();
	}
	#endregion

	#region Server
	/// <summary>
	/// Requests the sales from the server, unless a request is running or the last one was less
	/// than five minutes ago.
	/// </summary>
	public void PollForSalesData()
	{
		if (m_RequestInFlight || Time.realtimeSinceStartup - m_LastPollTime < m_POLL_INTERVAL)
		{
			return;
		}

		AuthenticatedFuzzNetter lFuzzNetter = _GetFuzzNetter();
		if (lFuzzNetter == null)
		{
			Debug.LogWarning("[Sales] No FuzzNetter to ask for sales.");
			return;
		}

		m_RequestInFlight = true;
		m_LastPollTime = Time.realtimeSinceStartup;

		GetSalesData lRequest = new GetSalesData();
		lRequest.fuzznetRequestCompleteCallback = _OnSalesDataReceived;
		lFuzzNetter.Send(lRequest);
	}

	private static AuthenticatedFuzzNetter _GetFuzzNetter()
	{
		if (SingletonMonoBehaviour<GameController>.Instance != null)
		{
			return SingletonMonoBehaviour<GameController>.Instance.FuzzNetter;
		}
		return FuzzNetterManager.Instance[null];
	}

	private void _OnSalesDataReceived(FuzzNetRequest lRequest)
	{
		m_RequestInFlight = false;

		if (lRequest.fuzznetError != null)
		{
			Debug.LogWarning("[Sales] Sales request failed: " + lRequest.fuzznetError.message);
			return;
		}

		SalesDataResponse lResponse = lRequest.fuzznetResponse as SalesDataResponse;
		if (lResponse == null)
		{
			Debug.LogWarning("[Sales] Unexpected answer to the sales request.");
			return;
		}

		List<SaleEvent> lSales = new List<SaleEvent>();
		if (lResponse.sales != null)
		{
			foreach (SalesData lData in lResponse.sales)
			{
				DateTime lStart;
				DateTime lEnd;
				if (lData == null || string.IsNullOrEmpty(lData.itemID) || !_ParseDate(lData.startDate, out lStart) || !_ParseDate(lData.endDate, out lEnd))
				{
					Debug.LogWarning("[Sales] Ignoring a sale with a missing item or unreadable dates.");
					continue;
				}
				lSales.Add(new SaleEvent(lData, lStart, lEnd));
			}
		}

		m_Sales = lSales;
		m_ActiveSignature = _ActiveSignature();
		Debug.Log("[Sales] " + m_Sales.Count + " sale(s) received, " + GetActiveSaleCount() + " active.");
		_RaiseSalesUpdated();
	}

	private static bool _ParseDate(string lText, out DateTime lDate)
	{
		return DateTime.TryParse(lText, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out lDate);
	}

	private static void _RaiseSalesUpdated()
	{
		if (OnSalesUpdated != null)
		{
			OnSalesUpdated();
		}
	}

	private string _ActiveSignature()
	{
		List<string> lActive = new List<string>();
		foreach (SaleEvent lSale in m_Sales)
		{
			if (lSale.IsSaleActive())
			{
				lActive.Add(lSale.itemID);
			}
		}
		return string.Join("|", lActive.ToArray());
	}
	#endregion

	#region Queries
	/// <summary>
	/// The active sale for an item (store item name or spider species), or null.
	/// </summary>
	public SaleEvent GetItemSale(string lItemName)
	{
		foreach (SaleEvent lSale in m_Sales)
		{
			if (lSale.IsSaleActive() && (lSale.nonSaleItemID == lItemName || lSale.itemID == lItemName))
			{
				return lSale;
			}
		}
		return null;
	}

	/// <summary>
	/// Of the active sales on items of the "MainStore" front, the one with the most time left, or
	/// null.
	/// </summary>
	public SaleEvent LongestStoreSale()
	{
		SpidersStoreManager lStore = SpidersStoreManager.Instance;
		if (lStore == null || lStore.StoreFrontCollection == null)
		{
			return null;
		}

		SaleEvent lLongest = null;
		foreach (SaleEvent lSale in m_Sales)
		{
			if (!lSale.IsSaleActive() || lStore.StoreFrontCollection.GetStoreItem("MainStore", lSale.nonSaleItemID) == null)
			{
				continue;
			}
			if (lLongest == null || lSale.GetTimeRemaining() > lLongest.GetTimeRemaining())
			{
				lLongest = lSale;
			}
		}
		return lLongest;
	}
	#endregion

	#region Scaleform store
	/// <summary>
	/// The active sale for an item of the Scaleform store, or null.
	/// </summary>
	public static SaleEvent GetSaleData(string lItemID)
	{
		return (Instance != null) ? Instance.GetItemSale(lItemID) : null;
	}

	public static int GetActiveSaleCount()
	{
		return GetActiveSaleItemIDS().Count;
	}

	/// <summary>
	/// The full-price item ids of the active sales.
	/// </summary>
	public static List<string> GetActiveSaleItemIDS()
	{
		List<string> lIDs = new List<string>();
		if (Instance != null)
		{
			foreach (SaleEvent lSale in Instance.m_Sales)
			{
				if (lSale.IsSaleActive() && !lIDs.Contains(lSale.nonSaleItemID))
				{
					lIDs.Add(lSale.nonSaleItemID);
				}
			}
		}
		return lIDs;
	}

	/// <summary>
	/// Shows the time left of the currency store's sale (the active non-spider sale with the most
	/// time left) on the clip, or hides the clip when there is none.
	/// </summary>
	public static void SetupCurrencySaleTimer(GFxValue lDisplayObj)
	{
		SaleEvent lLongest = null;
		if (Instance != null)
		{
			foreach (SaleEvent lSale in Instance.m_Sales)
			{
				if (!lSale.IsSaleActive() || SpiderDataController.m_SpiderOrder.Contains(lSale.nonSaleItemID))
				{
					continue;
				}
				if (lLongest == null || lSale.GetTimeRemaining() > lLongest.GetTimeRemaining())
				{
					lLongest = lSale;
				}
			}
		}

		if (lLongest == null)
		{
			lDisplayObj.Invoke("SetVisible", false);
			return;
		}
		CreateNewDisplayUpdater(lDisplayObj, lLongest);
	}

	/// <summary>
	/// Keeps the clip's timer_txt showing the sale's time left, and hides the clip when the sale
	/// ends. The clip is told its timer id (SetTimerID) for DestroySaleTimerDisplayUpdate.
	/// </summary>
	public static void CreateNewDisplayUpdater(GFxValue lClip, SaleEvent lSale)
	{
		DisplayUpdater lUpdater = new DisplayUpdater
		{
			id = "SaleTimer" + (s_NextDisplayId++),
			clip = lClip,
			sale = lSale
		};
		s_DisplayUpdaters.Add(lUpdater);
		lClip.Invoke("SetTimerID", lUpdater.id);
		lClip.GetMember("timer_txt").SetText(lSale.GetPrettyRemainingString());
	}

	public static void DestroySaleTimerDisplayUpdate(string lTimerID)
	{
		s_DisplayUpdaters.RemoveAll(lUpdater => lUpdater.id == lTimerID);
	}

	/// <summary>
	/// Drops every timer clip (the movie's clips go with a scene change).
	/// </summary>
	public static void DestroyAllDisplayUpdaters()
	{
		s_DisplayUpdaters.Clear();
	}

	private static void _UpdateDisplays()
	{
		for (int i = s_DisplayUpdaters.Count - 1; i >= 0; i--)
		{
			DisplayUpdater lUpdater = s_DisplayUpdaters[i];
			if (lUpdater.sale.IsSaleActive())
			{
				lUpdater.clip.GetMember("timer_txt").SetText(lUpdater.sale.GetPrettyRemainingString());
			}
			else
			{
				lUpdater.clip.Invoke("SetVisible", false);
				s_DisplayUpdaters.RemoveAt(i);
			}
		}
	}
	#endregion
}

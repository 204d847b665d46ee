/*
 * Holds an Inspector-set SpiderDataBundle; OnGUI returns at once, and Start and Update are empty.
 * Two private helpers turn hours or minutes into text buckets.
 */
using UnityEngine;

public class TestDataOverrider : MonoBehaviour {

    public SpiderDataBundle testData;

	int i = 0;
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	private void LoadAR()
	{
		GameObject go = Instantiate(Resources.Load("ARPack", typeof(GameObject))) as GameObject;
	}

	#region RANGLGUI

	private void OnGUI ()
	{
		return;
    }
	#endregion

	private string _GetConversionBucketRealTime(int hours)
	{
		// Up to 24 hours gives 1 day, then one-day ranges, e.g. 30 gives 1 - 2 days. Past a week
		// it uses 168-hour weeks, e.g. 200 gives 1 - 2 weeks, and over 672 gives > 4 weeks.
		for(int i = 0; i < 7; i++)
		{
			if(hours <= (i + 1) * 24)
			{
				if(i == 0)
				{
					return "1 day";
				}
				return i + " - " + (i + 1) + ((i == 0) ? " day" : " days");
			}
		}

		for(int i = 1; i < 4; i++)
		{
			if(hours <= (i + 1) * 168)
			{
				return i + " - " + (i + 1) + " weeks";
			}
		}
		
		return "> 4 weeks";
	}

	private string _GetConversionBucketGameTime(int mins)
	{
		if(mins <= 5)
		{
			return "5 mins";
		}

		if(mins <= 10)
		{
			return "5 - 10 mins";
		}

		if(mins <= 15)
		{
			return "10 - 15 mins";
		}

		if(mins <= 30)
		{
			return "15 - 30 mins";
		}

		if(mins <= 60)
		{
			return "30 - 60 mins";
		}

		// Past an hour, buckets are whole hours, e.g. 90 minutes gives 1 - 2 hours; over 300 gives
		// > 5 hours.
		for(int i = 2; i < 6; i++)
		{
			if(mins <= i * 60)
			{
				return ((i - 1) + " - " + i) + " hours";
			}
		}

		return "> 5 hours";
	}
}

using UnityEngine;

/// <summary>
/// All timing state is static, so it is shared across instances and kept across scene loads.
/// </summary>
public class SessionTimer : BaseObject
{
	// GET THE CURRENT LEVEL (USE THIS WHEN CHANGING LEVELS TO KEEP TRACK OF CURRENT LEVEL)
	private static int iLevelOfCurrentLevel = -1;

	// Time at which this game session started
	private static float startTime;

	// Start of the session in the current level
	private static float startTimeOfCurrentSession;

	// Total time spent in each scene (different from being part of a session in several occurances)
	private static float[] totalTimeSpentInEachSession;

	private static bool initOnce = false;
	
	/// <summary>
	/// Instance Implementation as Singleton.
	/// </summary>
	private static SessionTimer _Instance;
	public static SessionTimer Instance
	{
		get
		{
			// Uses Unity's object test, so a destroyed instance also counts as missing and is
			// replaced.
			if (!_Instance)
			{
				_Instance = (SessionTimer) FindObjectOfType( typeof( SessionTimer ) );

				if (!_Instance)
					_Instance = new GameObject( "SessionTimer" ).AddComponent< SessionTimer >();
			}

			return _Instance;
		}
	}
	
	/// <summary>
	/// Awake Override
	/// </summary>
	protected override void CustomAwake()
	{	
		//Setup so that we only run the intialization once for this object.
		if( ! initOnce )
		{
			// initOnce is static, so any later instance, such as a copy placed in a reloaded
			// scene, destroys itself. Only the first instance survives.
			base.CustomAwake();
			
			DontDestroyOnLoad(gameObject);
		
			initOnce = true;	
			
			// One slot per scene in the build, indexed by scene number.
			totalTimeSpentInEachSession = new float[ Application.levelCount ];
			
			for( int i = 0; i < Application.levelCount; ++i ) 
			{
		    	totalTimeSpentInEachSession[i] = 0.0f;
			}

			startTime = Time.time;
		}
		else
		{
			Destroy( gameObject );
		}
	}
	
	/// <summary>
	/// Time in a scene is added to its total only when a different scene loads. The current scene's
	/// time is missing from the totals until then, and reloading the same scene keeps one running
	/// span.
	/// </summary>
	void OnLevelWasLoaded(int iLevel)
	{
		//If it's the first time launching the application, handle logging of data.  There will be no comparison available at this point.
		if( iLevelOfCurrentLevel == -1 )
		{
			// On the first call this only records the start. Time before it is counted in the
			// overall time but in no scene.
			startTimeOfCurrentSession = Time.time;
			
			iLevelOfCurrentLevel = iLevel;
		}
		else
		{
			//Check to see if we are in the same level as from the last instance of this method.
			if( iLevel != iLevelOfCurrentLevel )
			{
				//Add the elapsed time spent in the last session of the previous scene.
				totalTimeSpentInEachSession[ iLevelOfCurrentLevel ] += ( Time.time - startTimeOfCurrentSession );

				startTimeOfCurrentSession = Time.time;

				//Its a brand new level, so set the tracker value to the new value for comparison next that OnLevelWasLoaded is called.
				iLevelOfCurrentLevel = iLevel;
			}
		}
	}

	/// <summary>
	/// Only use this if you load your first scene on some condition other than just the app launching.
	/// 
	/// Example: If the first scene is shown regardless of whether the 
	/// user did or did not do any setup (initial login, course selection, etc) and you don't
	/// use this method within the first scene, your first level will never get recorded.
	/// </summary>
	/// <param name='iLevel'>
	/// Level index.
	/// </param>
	public static void FakeSceneChange( int iLevel )
	{
		// Calls the instance method directly, so the first scene can be recorded without an actual
		// load event.
		Instance.OnLevelWasLoaded( iLevel );
	}

	/// <summary>
	/// Overalls the time elapsed.
	/// </summary>
	/// <returns>The time elapsed.</returns>
	public static float OverallTimeElapsed()
	{
		// Measured with Time.time, so it is in seconds and scaled by Time.timeScale.
		return Time.time - startTime;
	}

	/// <summary>
	/// The total time spent in the given scene.
	/// </summary>
	/// <returns>The time spent in the given scene.</returns>
	public static float TotalTimeSpentInSession( int iLevel )
	{
		// iLevel must be from 0 to levelCount - 1. The array exists only after the first
		// instance's CustomAwake.
		return totalTimeSpentInEachSession[ iLevel ];
	}
	
	public static float[] TimeSpentInEachSession()
	{
		// Returns the live array, so changes made by a caller alter the recorded totals.
		return totalTimeSpentInEachSession;
	}
	
	public static void Log()
	{
		Util.Log( "Total time spent in game is " + OverallTimeElapsed() + " seconds." );
		
		// Log how much time the user spent in each scene.
		for (int i = 0; i < Application.levelCount; ++i) 
		{
			Util.Log("Time spent in scene number " + i + " is " + totalTimeSpentInEachSession[ i ] + " seconds.");	
		}
	}
}

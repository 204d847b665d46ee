/*
 * Holds one achievement as read-only values built from strings. The constructor parses the step
 * counts, state and type as integers and maps state and type to enum values through
 * PlayServiceUtil. The properties only expose the stored fields.
 */
using UnityEngine;

public class GPAchievement {

	//--------------------------------------
	// GET / SET
	//--------------------------------------

	public string id {
		get {
			return _id;
		}
	}


	public string name {
		get {
			return _name;
		}
	}


	public string description {
		get {
			return _description;
		}
	}


	public int currentSteps {
		get {
			return _currentSteps;
		}
	}

	public int totalSteps {
		get {
			return _totalSteps;
		}
	}

	public GPAchievementType type {
		get {
			return _type;
		}
	}

	public GPAchievementState state {
		get {
			return _state;
		}
	}


	//--------------------------------------
	// INITIALIZE
	//--------------------------------------

	public GPAchievement(string aId, string aName, string aDescr, string aCurentSteps, string aTotalSteps, string aState, string aType) {
		_id = aId;
		_name = aName;
		_description = aDescr;
		// Convert.ToInt32 returns 0 for a null string and throws FormatException on non-numeric
		// text, so malformed step text stops construction.
		_currentSteps = System.Convert.ToInt32(aCurentSteps);
		_totalSteps = System.Convert.ToInt32(aTotalSteps);
		// Type and state arrive as numeric strings. They are parsed to int first and then looked
		// up by id.
		_type = PlayServiceUtil.GetAchievementTypeById(System.Convert.ToInt32(aType));
		_state = PlayServiceUtil.GetAchievementStateById(System.Convert.ToInt32(aState));
	}


	//--------------------------------------
	// PRIVATE VARIABLES
	//--------------------------------------

	private string _id;
	private string _name;
	private string _description;
	private int _currentSteps;
	private int _totalSteps;
	private GPAchievementType _type;
	private GPAchievementState _state;
}

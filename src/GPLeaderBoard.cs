/*
 * Represents a leaderboard by its id and name plus a list of score variants, each keyed by a
 * collection and a time span. Variants are appended through addScoreVarian. The three lookup
 * methods scan that list in insertion order and return the first match.
 */
using System.Collections.Generic;
using UnityEngine;



public class GPLeaderBoard  {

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

	public List<LeaderBoardScoreVariant> scores {
		get {
			return _scores;
		}
	}



	//--------------------------------------
	// INITIALIZE
	//--------------------------------------

	public GPLeaderBoard(string lId, string lName) {
		_id = lId;
		_name = lName;
	}

	
	//--------------------------------------
	// PUBLIC METHODS
	//--------------------------------------

	public void addScoreVarian(LeaderBoardScoreVariant varian) {
		// There is no duplicate check. If a second variant has the same collection and time span,
		// lookups still find the earlier one.
		_scores.Add(varian);
	}

	public int GetScore(GPCollectionType collection, GPBoardTimeSpan timeSpan) {
		foreach(LeaderBoardScoreVariant item in _scores) {
			if(item.collection == collection && item.timeSpan == timeSpan) {
				return item.score;
			}
		}
		// -1 means no variant matched, so a stored score of -1 cannot be told apart from a missing
		// one.
		return -1;
	}

	public int GetRank(GPCollectionType collection, GPBoardTimeSpan timeSpan) {
		foreach(LeaderBoardScoreVariant item in _scores) {
			if(item.collection == collection && item.timeSpan == timeSpan) {
				return item.rank;
			}
		}
		return -1;
	}

	public LeaderBoardScoreVariant GetVariant(GPCollectionType collection, GPBoardTimeSpan timeSpan) {
		foreach(LeaderBoardScoreVariant item in _scores) {
			if(item.collection == collection && item.timeSpan == timeSpan) {
				return item;
			}
		}
		// Returns null rather than -1 when nothing matches, so callers must check before reading
		// the variant's fields.
		return null;
	}


	//--------------------------------------
	// PRIVATE VARIABLES
	//--------------------------------------

	private string _id;
	private string _name;

	/// <summary>
	/// Initialised at declaration, so lookups on a freshly built board scan an empty list instead
	/// of hitting null.
	/// </summary>
	private List<LeaderBoardScoreVariant> _scores = new List<LeaderBoardScoreVariant>();
}

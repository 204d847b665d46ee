/*
 * Singleton lookup table for nine food types, each with a cost, a time and a first cleaning-goal
 * text. Every getter scans the list for an exact, case-sensitive name match and returns the first
 * match. An unknown name gives 0, 0F or an empty string.
 */
using UnityEngine;

public class FoodData : SingletonMonoBehaviour<FoodData> {
	private struct FoodStruct {
		public string FoodName;
		public int FoodCost;
		public float FoodTime;
		public string FirstCleanGoal;

		public FoodStruct(string lName, int lCost, float lTime, string lGoal) {
			FoodName = lName;
			FoodCost = lCost;
			FoodTime = lTime;
			FirstCleanGoal = lGoal;
		}
	}

	/// <summary>
	/// The entries are ordered by rising cost and time; a lookup uses only the name, so the order
	/// does not change any result.
	/// </summary>
	private FoodStruct[] m_FoodDataList = new FoodStruct[9] {
		new FoodStruct("Fly", 5, 20F, "Remove the gruesome remains of 10 flies."),
		new FoodStruct("Silkworm", 10, 60F, "Remove the gruesome remains of 10 silkworms."),
		new FoodStruct("Cricket", 15, 120F, "Remove the gruesome remains of 10 crickets."),
		new FoodStruct("Mealworm", 20, 150F, "Remove the gruesome remains of 10 mealworms."),
		new FoodStruct("Moth", 25, 180F, "Remove the gruesome remains of 10 moths."),
		new FoodStruct("Caterpillar", 30, 210F, "Remove the gruesome remains of 10 caterpillars."),
		new FoodStruct("StagBeetle", 35, 240F, "Remove the gruesome remains of 10 stag beetles."),
		new FoodStruct("Locust", 40, 270F, "Remove the gruesome remains of 10 locusts."),
		new FoodStruct("Cockroach", 45, 300F, "Remove the gruesome remains of 10 cockroaches.")
	};

	/// <summary>
	/// GetCost("Cricket") returns 15, while "cricket" returns 0 because the comparison is
	/// case-sensitive.
	/// </summary>
	public int GetCost(string lFoodName) {
		foreach(FoodStruct fs in m_FoodDataList) {
			if(fs.FoodName == lFoodName) {
				return fs.FoodCost;
			}
		}
		return 0;
	}

	/// <summary>
	/// GetTime("Moth") returns 180F. A missing name returns 0F, the same as a food with zero time.
	/// </summary>
	public float GetTime(string lFoodName) {
		foreach(FoodStruct fs in m_FoodDataList) {
			if(fs.FoodName == lFoodName) {
				return fs.FoodTime;
			}
		}
		return 0F;
	}

	/// <summary>
	/// An unknown name gives string.Empty, so callers cannot tell a missing food from a food with
	/// an empty goal.
	/// </summary>
	public string GetFirstGoal(string lFoodName) {
		foreach(FoodStruct fs in m_FoodDataList) {
			if(fs.FoodName == lFoodName) {
				return fs.FirstCleanGoal;
			}
		}
		return string.Empty;
	}
}

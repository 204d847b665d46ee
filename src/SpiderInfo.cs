/*
 * Describes one spider species as serialized data: store price and unlock level, starting life
 * stage, care ranges, and the text and colours shown on its info panels. SetLocalisedStrings
 * replaces the species-specific text fields with strings from LocalisationManager.
 */
using UnityEngine;
using System;

[System.Serializable]
public class SpiderInfo{
	public string species;
	public string localSpecies;
	public string shortName;
	public string displayType;
	public int price;
	public string date;
	public int xpLevel;
	public bool hideIfLocked;
	
	public int initLifeStage;
	public bool isSpecial;
	
	/// <summary>
	/// SpiderAttributeData's decay methods read elements 0 and 1 and use their midpoint, so this
	/// range needs at least two entries.
	/// </summary>
	public int[] temperatureRange;
	public int[] humidityRange;
	
	public string description;
	public string infoColour;
	
	public string latinMain;
	public string latinDetail;
	public string latinColour;
	
	public string originMain;
	public string originText;
	public int[] originDetail;
	public string originColour;
	
	public string habitatMain;
	public string habitatDetail;
	public string habitatColour;
	public string habitatImage;
	
	public string sizeMain;
	public string sizeDetail;
	public string sizeColour;
	
	public string temperamentMain;
	public string temperamentDetail;
	public string temperamentColour;
	public float temperamentSpeed;
	public float temperamentAggro;
	public float temperamentVenom;

	public string FoodUnlocks;

	/// <summary>
	/// Each key is the species string plus a suffix, e.g. species "X" reads "X_species"; the Main
	/// and Colour fields keep their loaded values.
	/// </summary>
	public void SetLocalisedStrings(){
		localSpecies = LocalisationManager.Instance.GetLocalisation(species + "_species");
		shortName = LocalisationManager.Instance.GetLocalisation(species + "_shortName");
		
		latinDetail = LocalisationManager.Instance.GetLocalisation(species + "_latinDetail");
		originText = LocalisationManager.Instance.GetLocalisation(species + "_originText");
		habitatDetail = LocalisationManager.Instance.GetLocalisation(species + "_habitatDetail");
		sizeDetail = LocalisationManager.Instance.GetLocalisation(species + "_sizeDetail");
		temperamentDetail = LocalisationManager.Instance.GetLocalisation(species + "_temperamentDetail");
	}
}

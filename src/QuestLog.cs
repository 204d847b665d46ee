using UnityEngine;
using System.Collections.Generic;
using System;

public class QuestLog : MonoBehaviour 
{
	//SERIALIZED MEMBERS
	[SerializeField]
	protected GameObject m_TileTemplate = null;
	[SerializeField]
	protected UIScrollView m_ScrollView = null;
	[SerializeField]
	protected UIGrid m_Grid = null;
	[SerializeField]
	private UILabel m_Header;
	[SerializeField]
	private GameObject m_Hint;
	
	private string[] m_CurrentQuest;

	public void Init()
	{
		m_Header.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.QuestPopup_QuestLog);
		m_Hint.GetComponent<UILabel>().text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.QuestPopup_Hint);

		if (User.Instance.GetBool("TutorialComplete"))
		{
			m_Hint.SetActive(false);
		}
		else
		{
			m_Hint.SetActive(true);
		}
		
			Populate();
	}

	protected void Populate()
	{
		ClearGrid();
		
		// Goals are split on "|", each into "~" fields: name, stars, gold, gems, status. An empty
		// goal string gives no tiles.
		string[] goals = GoalSystem.instance.GetActiveGoalString().Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

        for (int i = 0; i < goals.Length; i++)
        {
            m_CurrentQuest = goals[i].Split('~');
            
            // The tile reads the fields from m_CurrentQuest, so this must be set before each call.
            CreateTile(m_TileTemplate);	
        }
		
		PopulationComplete();
	}	
	
	protected GameObject CreateTile(GameObject lTile, string lQuestName = null)
	{
		GameObject tile = (GameObject)Instantiate(lTile);
			
		Transform tileTransform = tile.transform;
		tileTransform.parent = m_Grid.transform;
		tileTransform.localScale = Vector3.one;
		tile.layer = LayerMask.NameToLayer("UI");
		
		UIDragScrollView dragScroll = tile.AddComponent<UIDragScrollView>();
		dragScroll.scrollView = m_ScrollView;
		
		
		if (lQuestName != null)
		{
			tile.name = lQuestName;
		}
		
		//Set the name of the quest
		tile.transform.FindChild("Label").GetComponent<UILabel>().text = m_CurrentQuest[0];
	
			//Show how many stars this quest will give
			tile.transform.FindChild("Star").GetComponentInChildren<UILabel>().text = "+" + m_CurrentQuest[1];
		
			//How many gold
			tile.transform.FindChild("Coin").GetComponentInChildren<UILabel>().text = "+" + m_CurrentQuest[2];
		
			//How many gems
			tile.transform.FindChild("Gem").GetComponentInChildren<UILabel>().text = "+" + m_CurrentQuest[3];
		
		
		//If the quest is complete, dim the tile to show that
		if (m_CurrentQuest[4].Equals("complete"))
		{
			tile.GetComponent<UISprite>().alpha = 0.4f;
		}
		else
		{
			if (m_CurrentQuest[1].Equals("0"))
			{
				tile.transform.FindChild("Star").GetComponentInChildren<UILabel>().alpha = 0.4f;
				tile.transform.FindChild("Star").GetComponentInChildren<UISprite>().alpha = 0.4f;
			}
			
			if (m_CurrentQuest[2].Equals("0"))
			{
				tile.transform.FindChild("Coin").GetComponentInChildren<UILabel>().alpha = 0.4f;
				tile.transform.FindChild("Coin").GetComponentInChildren<UISprite>().alpha = 0.4f;
			}
			
			if (m_CurrentQuest[3].Equals("0"))
			{
				tile.transform.FindChild("Gem").GetComponentInChildren<UILabel>().alpha = 0.4f;
				tile.transform.FindChild("Gem").GetComponentInChildren<UISprite>().alpha = 0.4f;
			}
		}
		
		return tile;
	} 
	
	public void ClearGrid()
	{
		int i = 0;
		List<GameObject> tempTiles = new List<GameObject>();
		
		Transform mTransform = m_Grid.transform;
		
		//For all the children of the grid
		if (mTransform.childCount > 0)
		{
			//Add all the tiles to the list of temporary tiles
			for (i = 0; i < mTransform.childCount; i++)
			{
				tempTiles.Add(mTransform.GetChild(i).gameObject);
			}
			
			//Destroy all the temporary tiles
			for (i = 0; i < tempTiles.Count; i++)
			{
				Destroy(tempTiles[i]);
			}
			
			PopulationComplete();
		}
	}
	
	protected void PopulationComplete()
	{
		m_Grid.onReposition = new UIGrid.OnReposition(this._OnGridReposition);
		m_Grid.repositionNow = true;
        m_Grid.Reposition();
	}
	
	private void _OnGridReposition()
	{
        m_ScrollView.ResetPosition();
	}
}

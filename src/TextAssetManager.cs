using UnityEngine;

public class TextAssetManager : MonoBehaviour
{
	//SERIALIZED MEMBERS
	[SerializeField]
	private TextAsset welcomeSheet;
	
	private void Awake()
	{
		if (welcomeSheet == null)
		{
			return;
		}
		
		// Messages must load before anything asks the database for a welcome message.
		MessagesDatabase.InitMessagesFromString(welcomeSheet.text);
		
		//Free the asset once the messages are loaded
		Resources.UnloadAsset(welcomeSheet);
		// The field is cleared so the unloaded asset is not referenced again.
		welcomeSheet = null;
	}
}

using UnityEngine;
using System.Collections;

/// <summary>
/// Two-finger tap toggles recording; while recording it keeps trying to take a thumbnail, and on
/// stop it cycles the pooled thumbnails on the display mesh.
/// </summary>
public class ThumbnailTest : MonoBehaviour {

	public MeshRenderer display; // sets the thumbnail preview mesh that we apply the Everyplay thumbnails to
	private EveryplayThumbnailPool _pool; // stores Everyplay thumbnail textures

	// Use this for initialization
	void Start () 
	{
		_pool = GetComponent<EveryplayThumbnailPool>();
	}

	// Update is called once per frame
	void Update () 
	{
		// Fires once, on the frame the second of two touches lifts.
		if (Input.touchCount == 2 && Input.touches[1].phase == TouchPhase.Ended)
		{
			if (!VideoRecording.instance.recording)
			{
				VideoRecording.instance.StartRecording();
				StartCoroutine("_TakeAtLeastOneScreenshot");
			}
			else
			{
				VideoRecording.instance.StopRecording(false);
				StartCoroutine(_CycleThumbs());
				// Stops the screenshot wait by name, which only works because it was started by
				// name.
				StopCoroutine("_TakeAtLeastOneScreenshot");
			}
		}
	}

	/// <summary>
	/// Loops through the thumbnail images in the preview window pool
	/// </summary>
	IEnumerator _CycleThumbs()
	{
		int i = 0;

		// Runs until the object is destroyed, showing each thumbnail for 2 seconds and wrapping
		// back to index 0.
		while (true)
		{
			display.material.mainTexture = _pool.thumbnailTextures[i];
			i ++;
			if (i == _pool.thumbnailTextures.Length)
			{
				i = 0;
			}
			yield return new WaitForSeconds(2);
		}
	}

	/// <summary>
	/// Polls once per second until Everyplay reports recording, then takes a single thumbnail.
	/// </summary>
	IEnumerator _TakeAtLeastOneScreenshot() 
	{ 
		while (!Everyplay.IsRecording()) 
		{
			yield return new WaitForSeconds(1);
		}
		
		Everyplay.TakeThumbnail(); 
	}
} // End of script

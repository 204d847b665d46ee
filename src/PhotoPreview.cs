using UnityEngine;
using System.Collections;
using EvneDor.Utility;
using System;

/// <summary>
/// Photo preview.
/// Enables the user to confirm they like an image they've taken prior to saving it to an album.
/// </summary>
public class PhotoPreview :  MonoBehaviour
{
	public MeshRenderer display;					/// Screen disply, where the screenshot preview image will go
	public Camera cam;								/// Camera which is used to hide or show this object
	///// CALLBACKS
	
	public Action OnConfirm;
	
	public Action OnCancel;

	/// <summary>
	/// The instance.
	/// Singleton for access to this controller.
	/// </summary>
	public static PhotoPreview 						instance { get; private set; }
	/// Texture 2D of the screenshot preview.
	private Texture2D _previewTexture;              //packed version
	private RenderTexture _previewRenderTexture;	//render texture 
	private Vector3 _initDisplayPos;

	/// <summary>
	/// Awake this instance.
	/// Make sure we use the correct aspect ratio, and assert the starting state to hide this preview object.
	/// </summary>
	private void Awake()
	{
		// The first instance wins. Later copies destroy their whole GameObject.
		if(instance == null)
		{
			instance = this;
			
			if(display != null)
			{
				Debug.LogWarning("aspect = " + cam.aspect);
				
				Vector3 displayScale = display.transform.localScale;
				// Sets y and z to x divided by the camera aspect, so the display matches the
				// camera. An x of 1.6 at aspect 1.6 gives 1.
				displayScale.y = displayScale.z = displayScale.x * (1/cam.aspect);
				
				display.transform.localScale = displayScale;
			}
			// Starts hidden. Visibility is controlled by enabling the camera, not the renderer.
			SetVisible(false);
		}
		else if(this != instance)
		{
			Destroy(gameObject);
		}
	}
	/// <summary>
	/// Sets the visible true to show this preview screen, or false to hide the preview screen (when in the AR target mode).
	/// </summary>
	/// <param name="visible">If set to <c>true</c> visible.</param>
	public void SetVisible(bool visible)
	{
		Debug.LogWarning("PhotoPreview.instance.SetVisible() called");
		cam.enabled = visible; 
	}

	/// <param name="texturePath">Texture path.</param>
	public void SetPhoto(string texturePath )
	{
		Debug.LogWarning("texture path provided: " + texturePath);
		if(_previewTexture == null)
		{
			// A 1x1 placeholder is reused across calls. LoadImageIntoTexture resizes it to the
			// loaded image.
			_previewTexture = new Texture2D(1,1);
		}
		_previewTexture.filterMode = FilterMode.Bilinear;
		_previewTexture.anisoLevel = 3;
		_previewTexture.wrapMode = TextureWrapMode.Clamp;
		this.StartCoroutine(_LoadImageAndroid(texturePath));

	}

	private IEnumerator _LoadImageAndroid(string lURL)
	{
		WWW lRequest = new WWW("file://" + lURL);
		yield return lRequest;
		
		lRequest.LoadImageIntoTexture (_previewTexture);
		
		if (display != null)
		{
			// sharedMaterial changes the material for every renderer that uses it.
			display.sharedMaterial.mainTexture = _previewTexture;
		}
	}
	/// <summary>
	/// Sets the photo based on a 2D texture.
	/// </summary>
	/// <param name="texture">Texture.</param>
	public void SetPhoto( Texture2D texture )
	{
		if(display != null)
		{
			display.sharedMaterial.mainTexture = texture;
			// The texture passed in is destroyed in OnDestroy along with this object.
			_previewTexture = texture;
		}
	}

	/// <summary>
	/// Sets the photo, better on performance than putting the texture into RAM.
	/// </summary>
	/// <param name="texture">Texture.</param>
	public void SetPhoto( RenderTexture texture )
	{
		if(display != null)
		{
			display.sharedMaterial.mainTexture = texture;
			// Render textures are not destroyed here; the caller keeps ownership.
			_previewRenderTexture = texture;
		}
	}

	/// <summary>
	/// Cleanup, make sure we don't leave memory hanging around.
	/// </summary>
	private void OnDestroy()
	{
		if(_previewTexture!=null)
		{
			Destroy(_previewTexture);
		}

		// Only the registered instance clears the singleton, so a destroyed duplicate leaves it in
		// place.
		if(this==instance)
		{
			instance = null;
		}
	}
	/// <summary>
	/// The post confirmed, which is used when the user manually saves a photograph to the photo gallery.
	/// </summary>
	public void PostConfirmed()
	{
		if(OnConfirm != null)
		{
			OnConfirm();
		}
	}
	/// <summary>
	/// Posts the cancelled, which occurs when the screenshot is ready to manually save, but needs discarding, which removes the preview from the screen.
	/// </summary>
	public void PostCancelled()
	{
		if(OnCancel != null)
		{
			OnCancel();
		}
	}

	/// <summary>
	/// Hides the thumbnail, static call for when we've saved a screenshot and need to discard UI elements.
	/// </summary>
	public static void HideThumbnail()
	{
		if(instance != null)
		{
			// Does nothing with no instance. Otherwise it requires display to be assigned.
			instance.display.enabled = false;
		}
	}
	/// <summary>
	/// Shows the thumbnail.
	/// </summary>
	public static void ShowThumbnail()
	{
		if(instance != null)
		{
			instance.display.enabled = true;
		}
	}
}

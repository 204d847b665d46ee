using UnityEngine;
using System;
using System.Collections.Generic;
using Facebook.Unity;

/// <summary>
/// Facebook wrapper on the Facebook SDK. Lives on the "FacebookController" object; the static calls
/// work on the SDK's single session. A successful login is handed to VelreLorFacebook.OnLoginSuccess.
/// </summary>
public class FFFacebook : MonoBehaviour
{
	public static FFFacebook instance { get; private set; }

	private static readonly List<string> PUBLISH_PERMISSIONS = new List<string>() { "publish_actions" };

	private static List<string> _pendingLoginPermissions;
	private static float _timeScaleBeforeHide = 1f;

	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public static void Init()
	{
		if (FB.IsInitialized)
		{
			return;
		}

		FB.Init(_OnInitComplete, _OnHideUnity);
	}

	public static bool IsLoggedIn()
	{
		return FB.IsInitialized && FB.IsLoggedIn;
	}

	/// <summary>
	/// Logs in with a comma-separated permission list ("public_profile,user_friends").
	/// </summary>
	public static void Login(string permissions)
	{
		List<string> list = new List<string>();
		if (!string.IsNullOrEmpty(permissions))
		{
			foreach (string permission in permissions.Split(','))
			{
				string trimmed = permission.Trim();
				if (trimmed.Length > 0)
				{
					list.Add(trimmed);
				}
			}
		}
		Login(list);
	}

	/// <summary>
	/// Logs in, asking for publish permissions when any is in the list and read permissions
	/// otherwise. Before the SDK is initialised the login waits for it.
	/// </summary>
	public static void Login(List<string> permissions)
	{
		if (!FB.IsInitialized)
		{
			_pendingLoginPermissions = permissions;
			Init();
			return;
		}

		if (_HasPublishPermission(permissions))
		{
			FB.LogInWithPublishPermissions(permissions, _OnLoginComplete);
		}
		else
		{
			FB.LogInWithReadPermissions(permissions, _OnLoginComplete);
		}
	}

	public static void Logout()
	{
		_pendingLoginPermissions = null;
		if (FB.IsInitialized && FB.IsLoggedIn)
		{
			FB.LogOut();
		}
	}

	/// <summary>
	/// Asks the logged-in user for the publish permission; callback runs once it is granted.
	/// </summary>
	public static void ReauthWithPublishPermissions(Action callback)
	{
		if (!IsLoggedIn())
		{
			Debug.LogWarning("FFFacebook: ReauthWithPublishPermissions needs a logged-in user.");
			return;
		}

		FB.LogInWithPublishPermissions(PUBLISH_PERMISSIONS, delegate(ILoginResult result)
		{
			if (!string.IsNullOrEmpty(result.Error) || !_HasGranted(PUBLISH_PERMISSIONS))
			{
				Debug.LogWarning("FFFacebook: publish permission not granted: " + result.Error);
				return;
			}

			if (callback != null)
			{
				callback();
			}
		});
	}

	/// <summary>
	/// Shares a link post with the message and picture.
	/// </summary>
	public static void Post(string message, string link, string pictureUrl, FacebookDelegate<IShareResult> callback)
	{
		if (!IsLoggedIn())
		{
			Debug.LogWarning("FFFacebook: Post needs a logged-in user.");
			return;
		}

		FB.ShareLink(_ToUri(link), string.Empty, message, _ToUri(pictureUrl), callback);
	}

	/// <summary>
	/// Uploads a photo to the user's album with a caption (the link is added to the caption).
	/// </summary>
	public static void PostImage(byte[] image, string caption, string link, FacebookDelegate<IGraphResult> callback)
	{
		if (!IsLoggedIn())
		{
			Debug.LogWarning("FFFacebook: PostImage needs a logged-in user.");
			return;
		}

		if (image == null || image.Length == 0)
		{
			Debug.LogWarning("FFFacebook: PostImage called with no image.");
			return;
		}

		WWWForm form = new WWWForm();
		form.AddBinaryData("image", image, "image.png");
		form.AddField("message", string.IsNullOrEmpty(link) ? caption : caption + "\n" + link);

		FB.API("me/photos", HttpMethod.POST, callback, form);
	}

	private static void _OnInitComplete()
	{
		Debug.Log("FFFacebook: SDK initialised, logged in = " + FB.IsLoggedIn);

		if (_pendingLoginPermissions != null)
		{
			List<string> permissions = _pendingLoginPermissions;
			_pendingLoginPermissions = null;
			Login(permissions);
		}
	}

	/// <summary>
	/// The SDK's own screens cover the game: time stops while they are up.
	/// </summary>
	private static void _OnHideUnity(bool isGameShown)
	{
		if (!isGameShown)
		{
			_timeScaleBeforeHide = Time.timeScale;
			Time.timeScale = 0f;
		}
		else
		{
			Time.timeScale = _timeScaleBeforeHide;
		}
	}

	private static void _OnLoginComplete(ILoginResult result)
	{
		if (!string.IsNullOrEmpty(result.Error))
		{
			Debug.LogWarning("FFFacebook: login failed: " + result.Error);
			return;
		}

		if (!FB.IsLoggedIn)
		{
			Debug.Log("FFFacebook: login cancelled.");
			return;
		}

		VelreLorFacebook.OnLoginSuccess();
	}

	private static bool _HasPublishPermission(List<string> permissions)
	{
		if (permissions == null)
		{
			return false;
		}

		foreach (string permission in permissions)
		{
			if (permission.StartsWith("publish_") || permission.StartsWith("manage_") || permission == "photo_upload")
			{
				return true;
			}
		}
		return false;
	}

	private static bool _HasGranted(List<string> permissions)
	{
		AccessToken token = AccessToken.CurrentAccessToken;
		if (token == null)
		{
			return false;
		}

		List<string> granted = new List<string>(token.Permissions);
		foreach (string permission in permissions)
		{
			if (!granted.Contains(permission))
			{
				return false;
			}
		}
		return true;
	}

	private static Uri _ToUri(string url)
	{
		Uri uri;
		if (!string.IsNullOrEmpty(url) && Uri.TryCreate(url, UriKind.Absolute, out uri))
		{
			return uri;
		}
		return null;
	}
}

/*
 * Base MonoBehaviour that forwards Unity's Awake, Start, Update, LateUpdate and FixedUpdate
 * callbacks to protected virtual Custom hooks for subclasses to override. DrawDebug is called
 * after the update hook, and only while debugMode is set. Awake caches the transform, the game
 * object and the starting pose before CustomAwake runs, so overrides can rely on those fields. The
 * class also offers helpers that set one axis of position or Euler rotation, ease the rotation
 * toward a heading and set layers down a hierarchy, plus empty bundling hooks.
 */
using UnityEngine;

public class BaseObject : MonoBehaviour
{
	#region Constructor & Enumerators





	#endregion
	#region Variables

	// Toggles
	public bool debugMode;

	// Elements
	protected Transform				_transform;
	protected GameObject			_gameObject;

	#endregion
	#region Internal

	/// <summary>
	/// World-space pose captured once in Awake; nothing here updates it afterwards.
	/// </summary>
	protected Vector3				_initialPosition;
	protected Quaternion			_initialRotation;

	#endregion
	#region UNITY Runtime

	void Awake()
	{
		endLocal();
	}


	void Start()
	{
		startLocal();
	}


	void Update()
	{
		updateLocal();

		// Debug visuals
		if (debugMode)
		{
			// Runs after CustomUpdate in the same frame, so debug drawing sees this frame's state.
			updateDebugLocal();
		}
	}


	void LateUpdate()
	{
		lateUpdateLocal();
	}


	void FixedUpdate()
	{
		fixedUpdateLocal();
	}

	#endregion
	#region Local

	void endLocal()
	{
		_transform = transform;
		_gameObject = gameObject;
		_initialPosition = _transform.position;
		_initialRotation = _transform.rotation;

		// Local
		CustomAwake();
	}


	void startLocal()
	{
		// Subclassed
		CustomStart();
	}


	void updateLocal()
	{
		// Subclassed
		CustomUpdate();
	}


	void lateUpdateLocal()
	{
		// Subclassed
		CustomLateUpdate();
	}


	void fixedUpdateLocal()
	{
		// Subclassed
		CustomFixedUpdate();
	}


	void updateDebugLocal()
	{
		// Subclassed
		DrawDebug();
	}

	#endregion
	#region Global

	protected virtual void CustomAwake()
	{
	}


	protected virtual void CustomStart()
	{
	}


	protected virtual void CustomUpdate()
	{
	}


	protected virtual void CustomFixedUpdate()
	{

	}


	protected virtual void CustomLateUpdate()
	{

	}


	protected virtual void DrawDebug()
	{
	}

	// These are helper functions for easy of changing a single value in a transform (since the transform setter also has a getter)
	public enum Space { Local, Global };

	/// <summary>
	/// Vector3 is a struct, so C# cannot assign one component of transform.position directly; the
	/// whole vector is read, changed and written back.
	/// </summary>
	public void SetPositionX(float newValue, Space space = Space.Global)	// Shortcute
	{
		Vector3 pos;

		if (space == Space.Global)
		{
			pos = _transform.position;
			pos.x = newValue;
			_transform.position = pos;
		}
		else
		{
			pos = _transform.localPosition;
			pos.x = newValue;
			_transform.localPosition = pos;
		}
	}


	public void SetPositionY(float newValue, Space space = Space.Global)	// Shortcut
	{
		Vector3 pos;

		if (space == Space.Global)
		{
			pos = _transform.position;
			pos.y = newValue;
			_transform.position = pos;
		}
		else
		{
			pos = _transform.localPosition;
			pos.y = newValue;
			_transform.localPosition = pos;
		}
	}


	public void SetPositionZ(float newValue, Space space = Space.Global)	// Shortcut
	{
		Vector3 pos;

		if (space == Space.Global)
		{
			pos = _transform.position;
			pos.z = newValue;
			_transform.position = pos;
		}
		else
		{
			pos = _transform.localPosition;
			pos.z = newValue;
			_transform.localPosition = pos;
		}
	}


	/// <summary>
	/// The other two angles are written back as Unity reports them (0 to 360 degrees), which may
	/// differ from the values last set.
	/// </summary>
	public void SetRotationX(float newValue, Space space = Space.Global)	// Shortcute
	{
		Vector3 euler;

		if (space == Space.Global)
		{
			euler = _transform.eulerAngles;
			euler.x = newValue;
			_transform.eulerAngles = euler;
		}
		else
		{
			euler = _transform.localEulerAngles;
			euler.x = newValue;
			_transform.localEulerAngles = euler;
		}
	}


	public void SetRotationY(float newValue, Space space = Space.Global)	// Shortcute
	{
		Vector3 euler;

		if (space == Space.Global)
		{
			euler = _transform.eulerAngles;
			euler.y = newValue;
			_transform.eulerAngles = euler;
		}
		else
		{
			euler = _transform.localEulerAngles;
			euler.y = newValue;
			_transform.localEulerAngles = euler;
		}
	}


	public void SetRotationZ(float newValue, Space space = Space.Global)	// Shortcute
	{
		Vector3 euler;

		if (space == Space.Global)
		{
			euler = _transform.eulerAngles;
			euler.z = newValue;
			_transform.eulerAngles = euler;
		}
		else
		{
			euler = _transform.localEulerAngles;
			euler.z = newValue;
			_transform.localEulerAngles = euler;
		}
	}

	public void SmartRotateTowardsHeading(Vector3 targetHeading, float strength, Vector3 up)
	{
		Quaternion targetRotation = Quaternion.LookRotation(targetHeading, up);
		// Capped at 1 so a long frame or high strength cannot overshoot the target. For example,
		// strength 5 at deltaTime 0.02 gives 0.1, moving a tenth of the way this frame.
		float strength2 = Mathf.Min(strength * Time.deltaTime, 1);
		_transform.rotation = Quaternion.Lerp(_transform.rotation, targetRotation, strength2);
	}

	/// <summary>
	/// Sets the layer of the gameObject to the layer or children (default)
	/// </summary>
	public void SetLayer(int newLayer, bool recursiveForChildren = true)
	{
		// Falls back to the live references when Awake has not cached them yet.
		if (_transform == null)
		{
			_transform = transform;
		}

		if (_gameObject == null)
		{
			_gameObject = transform.gameObject;
		}

		if (recursiveForChildren)
		{
			RecursiveLayerChange(newLayer, _gameObject);
		}
		else
		{
			_gameObject.layer = newLayer;
		}
	}


	/// <summary>
	/// Recursive the layer change.
	/// </summary>
	/// <param name="newLayer">New layer.</param>
	/// <param name="obj">Object.</param>
	void RecursiveLayerChange(int newLayer, GameObject obj)
	{
		// A null object logs and ends only this branch; otherwise the parent is set, then each
		// direct child is handled depth-first.
		if (obj == null)
		{
			Util.Log("Cannot set layer of null gameObject.");
			return;
		}

		// Assign layer to base gameObject
		obj.layer = newLayer;

		// Iterate all children
		foreach (Transform child in obj.transform)
		{
			if (child == null)
			{
				continue;
			}
			RecursiveLayerChange(newLayer, child.gameObject);
		}
	}

	#endregion
	#region Bundling Methods

	public virtual string GetBundleType()
	{
		return "";
	}


	/// <summary>
	/// The bundle hooks do nothing by default; subclasses override the ones they need.
	/// </summary>
	public virtual void PreBundle()
	{
	}


	public virtual void PostBundle()
	{
	}

	#endregion
}

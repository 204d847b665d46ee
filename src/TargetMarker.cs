/*
 * Shows a pulsing marker. Show moves it to position + offset, resets the timers and unlocks it.
 * After the delay, CustomUpdate shrinks it from its initial scale toward zero over each cycle
 * while driving alpha from a LerpValueControl, for pulseCount cycles. Hide(true) locks it with
 * zero alpha and zero scale at once. Hide(false) makes it hide at the end of the current cycle.
 * CustomAwake hides it, so nothing appears until Show.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class TargetMarker : BaseObject 
{
	public const float CYCLE_TIME = 3.0f;

	[HideInInspector]
	public float				cycleDuration = 0.65f;

	public int					pulseCount = 2;

	public Vector3				offset;

	public float				delay = 0.0f;

	private int					_pulsesLeft = 0;

	/// <summary>
	/// Static, so every marker uses the scale captured by whichever marker woke most recently.
	/// </summary>
	static private Vector3		_initScale;

	private LerpValueControl	_fadeLerp;

	private Material			_mat;

	private float				_animTimer = 0.0f;

	private bool				_needToHide;

	private bool				_locked = false;

	private float				_delayTimer;

	public MeshRenderer renderComponent { get; private set; }

	protected override void CustomAwake()
	{
		base.CustomAwake();

		// A zero scale falls back to (1, 1, 1).
		if ( transform.localScale != Vector3.zero)
			_initScale = transform.localScale;
		else
			_initScale = Vector3.one;
		
		_fadeLerp 		= new LerpValueControl(0.5f);
		renderComponent = GetComponent<MeshRenderer>();
		_mat = renderComponent.material;

		_fadeLerp.ForceValue(0.0f);

		Hide(true);
	}

	protected override void CustomUpdate()
	{
		base.CustomUpdate();

		if (_locked == true)
			return;

		if (_delayTimer > 0.0f)
		{
			_delayTimer -= Time.deltaTime;
		}
		else
		{
			_animTimer += Time.deltaTime;

			// Each finished cycle uses up one pulse; pulseCount 2 gives two cycles and then a
			// hide. With pulseCount 0 the count goes to -1, never equals 0, and pulsing continues
			// until Hide.
			if (_animTimer > cycleDuration)
			{
				if (_needToHide == true)
				{
					Hide(true);
					return;
				}
				else
				{
					_pulsesLeft--;

					if (_pulsesLeft == 0)
					{
						Hide(true);
					}
					else
					{
						_fadeLerp.Trigger(0.0f);
	
						// Subtracting the cycle length instead of zeroing carries any overshoot
						// into the next cycle.
						_animTimer -= cycleDuration;
					}
				}
			}

			_fadeLerp.Update(Time.deltaTime);

			float timerScale = _animTimer / cycleDuration;

			Color matColor = _mat.color;
			matColor.a = _fadeLerp.value;
			_mat.color = matColor;

			// Scale falls linearly; halfway through a 0.65 s cycle it is half the initial scale.
			transform.localScale = _initScale * (1.0f - timerScale);
		}
	}


	public void Show(Vector3 position)
	{

		if (transform != null)
		{
			_pulsesLeft = pulseCount;

			_fadeLerp.Trigger(0.0f);

			transform.position = position + offset;
			transform.localScale = Vector3.zero;

			_animTimer = 0.0f;
			_needToHide = false;

			_locked = false;

			_delayTimer = delay;
		}
	}

	public void Hide(bool immediate)
	{
		if (immediate == true)
		{
			_needToHide = true;

			// Clearing delay means later Show calls start without one.
			delay = 0.0f;
			_animTimer = 0.0f;

			_fadeLerp.ForceValue(0.0f);

			Color matColor = _mat.color;
			matColor.a = 0.0f;
			_mat.color = matColor;
			transform.localScale = Vector3.zero;

			// CustomUpdate returns early while locked, until Show unlocks it.
			_locked = true;
		}
		else
		{
			_needToHide = true;
		}
	}
}

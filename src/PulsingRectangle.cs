/*
 * GUI rectangle whose drawn rect grows and shrinks around the base rect, following a sine of
 * pulseValue that Update advances from 0 toward 1. Continuous mode wraps the value and repeats,
 * Single mode stops after one cycle, and Stop(false) lets the current cycle finish first.
 */
using UnityEngine;

public class PulsingRectangle : GUIRect
{
	public enum Mode
	{
		Continuous,
		Single,
		Idle
	}

	public Mode currentMode;

	public float pulseSpeed;
	public float pulseStrength;
	public float pulseValue{ get; protected set; }

	protected Rect _pulsingRect;
	public Rect pulsingRect
	{
		get{ 
			return _pulsingRect; 
		}
	}

	public bool active
	{
		get{ return currentMode != Mode.Idle; }
	}

	bool _needToStop;

	public PulsingRectangle(Rect initialRect, float strength, float speed, Texture2D texture) : base(initialRect, texture)
	{
		pulseSpeed = speed;
		pulseStrength = strength;
		pulseValue = 0;

		_pulsingRect = initialRect;
		currentMode = Mode.Idle;
	}

	public void Update(float deltaTime)
	{
		if(currentMode != Mode.Idle)
		{

			pulseValue += deltaTime * pulseSpeed;
			
			if(pulseValue >= 1)
			{
				if(_needToStop)
				{
					pulseValue = 0;
					currentMode = Mode.Idle;
					_needToStop = false;
				}
				else
				{
					switch(currentMode)
					{
					case Mode.Continuous:
						// Subtracting 1 rather than resetting to 0 keeps the leftover phase, so
						// the pulse keeps an even speed across frames.
						pulseValue -= 1;
						break;
					case Mode.Single:
						pulseValue = 0;
						currentMode = Mode.Idle;
						break;
					}
				}
			}
		}
		// Strength 10 at pulseValue 0.25 gives 5, which grows each side by 5, so width and height
		// gain 10 while the center stays fixed; when idle the value is 0 and the rect matches the
		// base.
		float pulsefactor = Mathf.Sin(pulseValue * Mathf.PI * 2) * pulseStrength * 0.5f;
		
		_pulsingRect.x = unityRect.x - pulsefactor;
		_pulsingRect.y = unityRect.y - pulsefactor;
		
		_pulsingRect.width = unityRect.width + pulsefactor*2;
		_pulsingRect.height = unityRect.height + pulsefactor*2;
	}

	public override void Draw()
	{
		_prevGUICol = GUI.color;
		GUI.color = color;
		GUI.DrawTextureWithTexCoords(_pulsingRect, texture, _uvs);
		GUI.color = _prevGUICol;
	}

	public void CenterOnRect(Rect rect)
	{
		CenterOn(rect.xMin + rect.width*0.5f, rect.yMin + rect.height*0.5f);
	}

	public void ResetPulse()
	{
		pulseValue = 0;
	}

	public void Pulse(Mode pulseMode)
	{
		pulseValue = 0;
		currentMode = pulseMode;
	}

	public void Stop(bool imediate)
	{
		if(imediate)
		{
			currentMode = Mode.Idle;
			ResetPulse();	
		}
		else
		{
			_needToStop = true;
		}
	}
}

using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;
using System;
using System.Globalization;

/// <summary>
/// Measures time in DateTime ticks (100 ns) from the local clock. It tracks a birth point and a
/// last-reset point, plus an optional countdown.
/// </summary>
[System.Serializable]
public class TickTimer : IXmlSerializable
{
	#region Properties
	string _id;
	public string id { get { return _id; } }
	long _birthTick;
	public long birthTick { get { return _birthTick; } }
	long _updateTick;
	public long updateTick { get { return _updateTick; } }
	/// <summary>
	/// -1 means no countdown has been set. Remaining time then reads 0 and completion reads 0.
	/// </summary>
	long _countdownTicks = -1;
	public long countdownTicks { get { return _countdownTicks; } }
	bool _countdownCompleteOverride = false;
	#endregion

	#region Constructors
	public TickTimer ()
	{
		_birthTick = DateTime.Now.Ticks;
		_Init();
	}
	public TickTimer (TimeSpan futureTimeOffset)
	{
		// Birth can lie in the future, so TicksSinceBirth stays negative until that moment.
		_birthTick = DateTime.Now.Ticks + futureTimeOffset.Ticks;
		_Init();
	}
	void _Init()
	{
		_updateTick = _birthTick;
		_id = Guid.NewGuid().ToString();
	}
	#endregion

	#region Interface
	
	/// <summary>
	/// Returns the number of ticks since 
	/// creation of thie TickTimer instance.
	/// </summary>
	public long TicksSinceBirth()
	{
		return DateTime.Now.Ticks - _birthTick;
	}

	/// <summary>
	/// Returns the number of ticks since the
	/// TickTimer has been reset (or created)
	/// </summary>
	public long TicksSinceLastReset()
	{
		return DateTime.Now.Ticks - _updateTick;
	}


	/// <summary>
	/// Resets the TickTimer.
	/// </summary>
	public void Reset()
	{
		_updateTick = DateTime.Now.Ticks;
	}

	/// <summary>
	/// Moves the reset point of the TickTimer
	/// forward by the specified <shiftSpan> value
	/// </summary>
	/// <param name="shiftSpan"></param>
	public void ShiftStartTimeForward(TimeSpan shiftSpan)
	{
		_updateTick += shiftSpan.Ticks;
	}

	/// <summary>
	/// Moves the reset point of the TickTimer
	/// backward by the specified <shiftSpan> value
	/// </summary>
	/// <param name="shiftSpan"></param>
	public void ShiftStartTimeBackward(TimeSpan shiftSpan)
	{
		_updateTick -= shiftSpan.Ticks;

		// Keeps birth no later than the reset point when the reset point moves back. The forward
		// shift does not adjust birth.
		if (_birthTick > _updateTick)
			_birthTick = _updateTick;
	}


	public void ResetForFuture(TimeSpan futureTime)
	{
		// A future reset point makes TicksSinceLastReset negative, so completion stays 0 until
		// that moment.
		_updateTick = DateTime.Now.Ticks + futureTime.Ticks;
	}
	public void ResetForPast(TimeSpan pastTime)
	{
		_updateTick = DateTime.Now.Ticks - pastTime.Ticks;
	}

	/// <summary>
	/// Forces countdown to be complete (returning full 
	/// completion value of 1.0f)
	/// </summary>
	public void ForceCountdownComplete()
	{
		_countdownCompleteOverride = true;
	}

	/// <summary>
	/// Sets a number of ticks for this TickTimer
	/// to use to calculate a countdown/countup completiion value.
	/// </summary>
	public void SetCountdownFrom(TimeSpan time)
	{
		// Reset first so the countdown runs from now.
		Reset ();

		_countdownTicks = time.Ticks;
		_countdownCompleteOverride = false;
	}

	/// <summary>
	/// Returns the number of ticks remaining 
	/// given the countdown value
	/// </summary>
	public long GetTicksRemaining ()
	{
		// If no timer has been set or the timer
		// has been "forced" complete, return 0 
		// ticks remaining...
		if (_countdownTicks == -1 || _countdownCompleteOverride)
			return 0;

		// Not clamped. This goes negative once the countdown has elapsed.
		return _countdownTicks - this.TicksSinceLastReset();
	}

	/// <summary>
	/// Returns the completion value [0.0f, 1.0f] 
	/// based on the countdown value. Returns
	/// 0.0f if no countdown value is set.
	/// </summary>
	public float GetCountdownCompletion()
	{
		// Countdown value complete override set...
		if (_countdownCompleteOverride)
			return 1.0f;

		if (_countdownTicks == -1)
			return 0f;

		// For example, 30 s elapsed of a 120 s countdown gives 0.25.
		float val = (float)TicksSinceLastReset() / (float)_countdownTicks;

		if (val < 0)
			val = 0f;
		else if (val > 1)
			val = 1.0f;

		return val;
	}


	#endregion

	public XmlSchema GetSchema()
	{
		return null;
	}

	public void ReadXml(XmlReader reader)
	{
		reader.MoveToContent();
		bool isEmpty = reader.IsEmptyElement;
		// An empty element leaves every field as it already was.
		reader.ReadStartElement();

		if (!isEmpty)
		{
			// Elements are read in the exact order WriteXml writes them, so both methods must keep
			// the same order.
			_id = reader.ReadElementString("ID");
			// A failed parse sets the field to 0 (false for the bool) rather than keeping its
			// previous value. For the countdown this means 0, not -1.
			long.TryParse(reader.ReadElementString("BirthTick"), out _birthTick);
			long.TryParse(reader.ReadElementString("UpdateTick"), out _updateTick);
			long.TryParse(reader.ReadElementString("CountdownTick"), out _countdownTicks);
			bool.TryParse(reader.ReadElementString("CountdownOverride"), out _countdownCompleteOverride);
			reader.ReadEndElement();
		}
	}

	public void WriteXml(XmlWriter writer)
	{
		writer.WriteElementString("ID", _id);
		// Invariant culture keeps the tick text parseable regardless of locale.
		writer.WriteElementString("BirthTick", _birthTick.ToString(CultureInfo.InvariantCulture));
		writer.WriteElementString("UpdateTick", _updateTick.ToString(CultureInfo.InvariantCulture));
		writer.WriteElementString("CountdownTick", _countdownTicks.ToString(CultureInfo.InvariantCulture));
		// Writes "True"/"False", which bool.TryParse accepts.
		writer.WriteElementString("CountdownOverride", _countdownCompleteOverride.ToString());
	}
}//END_class TickTimer

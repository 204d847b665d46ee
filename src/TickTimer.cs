/*
 * Measures wall-clock time in DateTime ticks (100 ns each) from two reference points. The birth
 * tick is fixed at creation, and the update tick is moved by Reset and the shift methods. An
 * optional countdown runs from the update tick and reports remaining ticks and a completion from 0
 * to 1; it can also be forced complete. The state is saved as XML with five child elements in a
 * fixed order, which ReadXml reads in the same order.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Globalization;

[System.Serializable]
public class TickTimer : IXmlSerializable
{
	public string					id { get { return _id; } }
	public long						birthTick { get { return _birthTick; } }
	public long						updateTick { get { return _updateTick; } }
	public long						countdownTicks { get { return _countdownTicks; } }

	private string					_id;
	private long					_birthTick;
	private long					_updateTick;

	private bool					_countdownCompleteOverride;
	/// <summary>
	/// -1 means no countdown has been set.
	/// </summary>
	private long					_countdownTicks = -1;

	public TickTimer()
	{
		_birthTick 	= DateTime.Now.Ticks;

		_Init();
	}

	public TickTimer(TimeSpan futureTimeOffset)
	{
		// A positive offset puts birth in the future, so TicksSinceBirth stays negative until
		// then.
		_birthTick 	= DateTime.Now.Ticks + futureTimeOffset.Ticks;

		_Init();
	}

	private void _Init()
	{
		_updateTick = _birthTick;

		_id			= Guid.NewGuid().ToString();
	}

	public long TicksSinceBirth()
	{
		return DateTime.Now.Ticks - _birthTick;
	}

	public long TicksSinceLastReset()
	{
		return DateTime.Now.Ticks - _updateTick;
	}

	public void Reset()
	{
		_updateTick = DateTime.Now.Ticks;
	}

	public void ShiftStartTimeForward(TimeSpan shiftSpan)
	{
		_updateTick += shiftSpan.Ticks;
	}

	public void ShiftStartTimeBackward(TimeSpan shiftSpan)
	{
		_updateTick -= shiftSpan.Ticks;

		// Pulls birth back as well, so birth is never later than the update tick after this call.
		if (_birthTick > _updateTick)
			_birthTick = _updateTick;
	}

	public void ResetForFuture(TimeSpan futureTime)
	{
		_updateTick = DateTime.Now.Ticks + futureTime.Ticks;
	}

	public void ResetForPast(TimeSpan pastTime)
	{
		_updateTick = DateTime.Now.Ticks - pastTime.Ticks;
	}
	
	public void ForceCountdownComplete()
	{
		_countdownCompleteOverride = true;
	}

	public void SetCountdownFrom(TimeSpan time)
	{
		// Reset runs first so the countdown starts from now.
		Reset();

		_countdownTicks = time.Ticks;
		_countdownCompleteOverride = false;
	}

	public long GetTicksRemaining()
	{
		if (_countdownTicks == -1 || _countdownCompleteOverride == true)
		{
			return 0;
		}

		// Goes negative after expiry; a 10 s countdown read 12 s after Reset gives −20,000,000
		// ticks.
		return _countdownTicks - TicksSinceLastReset();
	}

	public float GetCountdownCompletion()
	{
		if (_countdownCompleteOverride == true)
			return 1.0f;
		if (_countdownTicks == -1)
			return 0.0f;

		float percentComplete = (float)TicksSinceLastReset() / (float)_countdownTicks;
		
		// The result is clamped to 0..1; an update tick in the future, as set by ResetForFuture,
		// gives a negative ratio that is reported as 0.
		if (percentComplete < 0.0f)
			percentComplete = 0.0f;
		else if (percentComplete > 1.0f)
			percentComplete = 1.0f;

		return percentComplete;
	}

    public XmlSchema GetSchema()
    {
        return null;
    }

	public void ReadXml(XmlReader reader)
	{
        reader.MoveToContent();

        bool isEmpty = reader.IsEmptyElement;

        reader.ReadStartElement();

        // An empty element leaves the values the constructor set.
        if (isEmpty == false)
		{	
			_id = reader.ReadElementString("ID");

			// TryParse leaves 0, or false for the bool, when the text does not parse;
			// ReadElementString throws if elements are missing or out of order.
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
		writer.WriteElementString("BirthTick", _birthTick.ToString(CultureInfo.InvariantCulture));
		writer.WriteElementString("UpdateTick", _updateTick.ToString(CultureInfo.InvariantCulture));

		writer.WriteElementString("CountdownTick", _countdownTicks.ToString(CultureInfo.InvariantCulture));
		// bool.ToString writes True or False, which bool.TryParse reads back.
		writer.WriteElementString("CountdownOverride", _countdownCompleteOverride.ToString());
	}
}

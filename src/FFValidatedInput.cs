using UnityEngine;
using System.Text;

/// <summary>
/// A text input shown through a label that only keeps text passing its validation rule and
/// character limit. OnSelect is the UI's focus message for the field.
/// </summary>
public class FFValidatedInput : MonoBehaviour
{
	public enum Validation
	{
		None,
		Integer,
		Alphanumeric,
		Name,
		Email
	}

	public UILabel label;
	public Validation validation = Validation.None;
	/// <summary>Most characters kept; 0 for no limit.</summary>
	public int characterLimit = 0;

	private string _value = string.Empty;
	private bool _selected;

	public bool isSelected
	{
		get { return _selected; }
	}

	/// <summary>
	/// The field's text; a new value is validated before it is kept and shown.
	/// </summary>
	public string value
	{
		get { return _value; }
		set
		{
			_value = Validate(value);
			if (label != null)
			{
				label.text = _value;
			}
		}
	}

	private void Awake()
	{
		// The label's starting text is the field's starting value.
		if (label != null && !string.IsNullOrEmpty(label.text))
		{
			_value = Validate(label.text);
		}
	}

	protected virtual void OnSelect(bool isSelected)
	{
		_selected = isSelected;
	}

	/// <summary>
	/// The text with every character the rule rejects dropped, cut to the character limit.
	/// </summary>
	public string Validate(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return string.Empty;
		}

		StringBuilder sb = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; i++)
		{
			if (characterLimit > 0 && sb.Length >= characterLimit)
			{
				break;
			}

			char c = _ValidateChar(sb.ToString(), text[i]);
			if (c != (char)0)
			{
				sb.Append(c);
			}
		}
		return sb.ToString();
	}

	/// <summary>
	/// The character as it may be added after the text so far, or 0 when it is rejected.
	/// </summary>
	private char _ValidateChar(string textSoFar, char c)
	{
		switch (validation)
		{
		case Validation.Integer:
			if (char.IsDigit(c) || (c == '-' && textSoFar.Length == 0))
			{
				return c;
			}
			return (char)0;

		case Validation.Alphanumeric:
			return char.IsLetterOrDigit(c) ? c : (char)0;

		case Validation.Name:
			if (char.IsLetter(c))
			{
				// Each word starts upper case and carries on lower case.
				bool wordStart = textSoFar.Length == 0 || textSoFar[textSoFar.Length - 1] == ' ';
				return wordStart ? char.ToUpperInvariant(c) : char.ToLowerInvariant(c);
			}
			if ((c == ' ' || c == '\'' || c == '-') && textSoFar.Length > 0 && textSoFar[textSoFar.Length - 1] != c)
			{
				return c;
			}
			return (char)0;

		case Validation.Email:
			if (char.IsLetterOrDigit(c) || c == '.' || c == '_' || c == '-' || c == '+')
			{
				return c;
			}
			if (c == '@' && textSoFar.Length > 0 && textSoFar.IndexOf('@') < 0)
			{
				return c;
			}
			return (char)0;
		}
		return c;
	}
}

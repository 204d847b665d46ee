/*
 * Treats the input's starting text as a placeholder: selecting clears it while unchanged, and
 * deselecting with an empty value restores it.
 */
using UnityEngine;

public class FFAutoClearInput : FFValidatedInput {

	string m_ClearText;

    void Start()
    {
		m_ClearText = value;
    }

    protected override void OnSelect( bool isSelected )
    {
		base.OnSelect( isSelected );
		if( isSelected && value.Equals( m_ClearText ) )
		{
			value = string.Empty;
		}
		else if( !isSelected )
		{
			if( string.IsNullOrEmpty( value ) )
			{
				value = m_ClearText;
			}
		}
  	}
}

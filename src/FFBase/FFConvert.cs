using System;
using System.Globalization;

namespace FFBase
{
    /// <summary>
    /// Converts loosely typed values to a wanted type: JSON and saved documents give numbers back
    /// as long or double, and text for anything else.
    /// </summary>
    public static class FFConvert
    {
        /// <summary>
        /// Returns false, with a null result, when the value does not read as the type. A null
        /// value converts only to a reference type (and stays null). Text is read in the invariant
        /// culture; a fractional number converted to an integer type is rounded.
        /// </summary>
        public static bool TryChangeType(object lValue, Type lType, out object lResult)
        {
            lResult = null;
            if (lType == null)
            {
                return false;
            }

            if (lValue == null)
            {
                return !lType.IsValueType;
            }

            if (lType.IsInstanceOfType(lValue))
            {
                lResult = lValue;
                return true;
            }

            try
            {
                lResult = Convert.ChangeType(lValue, lType, CultureInfo.InvariantCulture);
                return true;
            }
            catch (InvalidCastException)
            {
            }
            catch (FormatException)
            {
            }
            catch (OverflowException)
            {
            }

            lResult = null;
            return false;
        }
    }
}

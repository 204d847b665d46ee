using System;
using System.Security.Cryptography;

namespace EvneDor.Store.Core
{
    /// <summary>
    /// Stops scripts on a device being able to 'see' store data it doesnt own, like another store card / loot box, etc.
    /// </summary>
    public abstract class StoreDataEncrypter
    {
        #region Methods

        public static string Encrypt(string lValue, string lKey)
        {
            if ((string.IsNullOrEmpty(lValue)))
                return ("");

            if ((string.IsNullOrEmpty(lKey)))
                lKey = "4441";

            /* cache the key's length and value's length (to avoid computing their value for each loop) */
            int lKeyLength = lKey.Length;
            int lValueLength = lValue.Length;

            /* create a char array with the same length as the value */
            var lResult = new char[lValueLength];

            // XOR value and key
            for (int x = 0; x < lValueLength; x++)
                lResult[x] = (char)(lValue[x] ^ lKey[x % lKeyLength]);

            return new string(lResult);
        }

        public static string Decrypt(string lValue, string lKey)
        {
            // An empty value or key gives null here, not the empty string Encrypt returns.
            if (string.IsNullOrEmpty(lValue) || string.IsNullOrEmpty(lKey))
                return (null);

            // XOR is its own inverse, so running Encrypt again with the same key restores the
            // original text.
            return StoreDataEncrypter.Encrypt(lValue, lKey);
        }

        public static int Encrypt(int lValue, int lKey)
        {
            // XOR with zero would return the value unchanged, so zero is swapped for a fixed key.
            if (lKey == 0)
                lKey = 444444;

             return lValue ^ lKey;
        }

        public static int Decrypt(int lValue, int lKey)
        {
            return StoreDataEncrypter.Encrypt(lValue, lKey);
        }

        public static int RandomKey_Int()
        {
            return NextRandom();
        }

        public static string RandomKey_String(int lLength)
        {
            if (lLength < 1)
                lLength = 16;

            char[] lChars = new char[lLength];

            for (int x = 0; x < lLength; x++)
                lChars[x] = pAllowedChars[NextRandom() % pAllowedChars.Length];

            return new string(lChars);
        }

        #endregion

        #region Internal

        private const string pAllowedChars = "abdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789!\"\u00EF\u00BF\u00BD$%^&*()_+=-\\,.<>[]{}@'#~;:|/";

        private static readonly RandomNumberGenerator pRandom = RandomNumberGenerator.Create();

        private static int NextRandom()
        {
            byte[] lBytes = new byte[4];

            // The single shared generator is locked so concurrent callers never use it at once.
            lock (pRandom)
                pRandom.GetBytes(lBytes);

            // Clearing the sign bit keeps results in 0..int.MaxValue, so the modulo index is never
            // negative; all-ones bytes (-1) become int.MaxValue.
            return BitConverter.ToInt32(lBytes, 0) & int.MaxValue;
        }
        #endregion
    }
}

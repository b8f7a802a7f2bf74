/*
 * Encodes a byte array as a standard Base64 string, and returns null for null input instead of
 * throwing.
 */
using System;

namespace CALBEREL.Atlas.StunTurn.TurnProvider
{
    public class Base64
    {
        public static string Encode(byte[] b)
        {
            if (null != b)
                return Convert.ToBase64String(b);
            else
                return null;
        }
    }
}

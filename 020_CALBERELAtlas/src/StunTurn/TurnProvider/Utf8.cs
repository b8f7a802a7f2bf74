/*
 * Returns the UTF-8 bytes of a string; null input makes GetBytes throw ArgumentNullException.
 */
using System.Text;

namespace CALBEREL.Atlas.StunTurn.TurnProvider
{
    public class Utf8
    {
        public static byte[] Encode(string input)
        {
            return Encoding.UTF8.GetBytes(input);
        }
    }
}

using System.Text.RegularExpressions;

namespace CALBEREL.ControlCTI.XPhone.ResolveContact
{
    /// <summary>
    /// Normalized form of a phone number for comparisons: its digits only, e.g. "+49 (30) 123-4" gives
    /// "49301234". Null gives an empty string.
    /// </summary>
    internal static class NormalizeNumber
    {
        private static readonly Regex s_nonDigits = new Regex("[^0-9]");

        public static string In_Execute(string a_number)
        {
            return a_number == null ? string.Empty : s_nonDigits.Replace(a_number, string.Empty);
        }
    }
}

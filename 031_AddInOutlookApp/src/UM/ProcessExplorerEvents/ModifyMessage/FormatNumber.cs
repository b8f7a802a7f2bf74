using System.Linq;

namespace AddInOutlookApp.UM.ProcessExplorerEvents.ModifyMessage
{
    /// <summary>
    /// Caller number of a transport header as the contact lookup takes it: digits, '+', '*' and '#' only
    /// (e.g. "+49 (30) 123-45" gives "+493012345"); null gives an empty string.
    /// </summary>
    internal static class FormatNumber
    {
        public static string In_Execute(string a_number)
        {
            return new string((a_number ?? string.Empty).Where(x => char.IsDigit(x) || x == '+' || x == '*' || x == '#').ToArray());
        }
    }
}

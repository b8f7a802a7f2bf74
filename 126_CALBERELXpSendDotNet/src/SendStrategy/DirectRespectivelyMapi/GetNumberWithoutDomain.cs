/*
 * Reduces a number that may carry a domain to its dialable part. Text without '@' comes back
 * unchanged; otherwise only the digits before the first '@' are kept, plus a leading '+'.
 */
using System;
using System.Linq;
using System.Text;

namespace CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi
{
    internal static class GetNumberWithoutDomain
    {
        public static string Execute(string a_dirtyNmb)
        {
            StringBuilder cleanNmb = new StringBuilder();

            int idx4At = a_dirtyNmb.IndexOf('@');
            if (-1 == idx4At)
            {
                return a_dirtyNmb;
            }

            (
                from char ch in a_dirtyNmb.Substring(0, idx4At).ToCharArray()
                select ch
            ).ToList().ForEach
            (
                delegate (char ch)
                {
                    // A '+' is kept only while nothing has been appended yet, so "+1 (23)45@x"
                    // yields "+12345" but "1+2@x" yields "12".
                    if (Char.IsNumber(ch) || ((0 == cleanNmb.Length) && (ch == '+')))
                    {
                        cleanNmb.Append(ch);
                    }
                }
            );

            return cleanNmb.ToString();
        }
    }
}

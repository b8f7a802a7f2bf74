using System;
using System.Linq;
using System.Text;

using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Security.Principal;

using CALBEREL.Atlas;
using CALBEREL.Atlas.VDir;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Helper class for using Distinguished Names
    /// </summary>
    internal static class DNHelper
    {
        /// <summary>
        /// Split the distinguished name, drop its last a_ignoreLast components and join the values of the rest in reverse order, separated by backslashes
        /// </summary>
        internal static string CreateOUNameFromDN(string a_dn, int a_ignoreLast)
        {
            // Worked example: "cn=Bob,ou=Sales,dc=corp" with a_ignoreLast 1 drops "dc=corp" and
            // gives "Sales\Bob". With 0 it gives "corp\Sales\Bob".
            StringBuilder sb = new StringBuilder();

            try
            {
                String[] dns = a_dn.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                // A negative a_ignoreLast indexes past the end and throws. The catch then returns
                // the input unchanged. If a_ignoreLast is at least the component count, the loop
                // never runs and the result is empty.
                for (int i = dns.Length - 1 - a_ignoreLast; i >= 0; i--)
                {
                    String dntmp = dns[i];
                    int index = dntmp.IndexOf('=');
                    // A component without '=' yields its whole text, because index becomes 0 and
                    // the substring starts at 1, which drops the first character. Whitespace after
                    // the comma is kept.
                    if (index < 0)
                    {
                        index = 0;
                    }

                    if (sb.Length > 0)
                        sb.Append("\\");

                    sb.Append(dntmp.Substring(index + 1));
                }
            }
            catch (Exception e)
            {
                // Any failure, including a null a_dn, falls back to the raw DN. Null then comes
                // back as an empty string.
                sb.Length = 0;
                sb.Append(a_dn);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Split the distinguished name and join the values of all components in reverse order, separated by backslashes
        /// </summary>
        internal static string CreateOUNameFromDN(string a_dn)
        {
            return CreateOUNameFromDN(a_dn, 0);
        }

        /// <summary>
        /// Create distinguished name for organisational unit
        /// </summary>
        /// <param name="a_spaceBetween">Space between ',' and 'ou='</param>
        internal static string CreateDNFromOUName(string a_name, int a_spaceBetween)
        {
            // Null or empty input gives an empty DN instead of a bare "ou=".
            if (String.IsNullOrEmpty(a_name))
                return String.Empty;

            StringBuilder sb = new StringBuilder();

            try
            {
                // Worked example: "Sales\Bob" with a_spaceBetween 1 gives "ou=Bob, ou=Sales". A
                // negative value throws and falls back to a single "ou=" plus the whole name.
                String space = String.Empty.PadRight(a_spaceBetween);

                // Empty segments from doubled or trailing backslashes are dropped, so "A\\B\" is
                // treated like "A\B".
                String[] dns = a_name.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);

                for (int i = dns.Length - 1; i >= 0; i--)
                {
                    if (sb.Length > 0)
                        sb.AppendFormat(",{0}", space);

                    sb.AppendFormat("ou={0}", dns[i]);
                }
            }
            catch (Exception e)
            {
                sb.Length = 0;
                sb.AppendFormat("ou={0}", a_name);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Create distinguished name for organisational unit
        /// </summary>
        internal static string CreateDNFromOUName(string a_name)
        {
            return CreateDNFromOUName(a_name, 1);
        }

        /// <summary>
        /// Reverses distinguished name path
        /// </summary>
        /// <param name="a_spaceBetween">Space between the components</param>
        internal static string ReverseDN(string a_dn, int a_spaceBetween)
        {
            StringBuilder sb = new StringBuilder();

            try
            {
                // Worked example: "a=1, b=2" with a_spaceBetween 0 gives "b=2,a=1". Components are
                // trimmed, so the old spacing is replaced by the requested one.
                String space = String.Empty.PadRight(a_spaceBetween);

                String[] dns = a_dn.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                for (int i = dns.Length - 1; i >= 0; i--)
                {
                    if (sb.Length > 0)
                        sb.AppendFormat(",{0}", space);

                    sb.Append(dns[i].Trim());
                }
            }
            catch (Exception e)
            {
                sb.Length = 0;
                sb.Append(a_dn);
            }

            return sb.ToString();
        }


    }
}

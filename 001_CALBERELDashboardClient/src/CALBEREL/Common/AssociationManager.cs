using System;
using System.Runtime.InteropServices;
using System.Text;

namespace CALBEREL.Common
{
    /// <summary>
    /// The strings of shlwapi AssocQueryString that are asked for.
    /// </summary>
    public enum ASSOCSTR
    {
        EXECUTABLE = 2,
    }

    /// <summary>
    /// Reads the shell's file and protocol associations.
    /// </summary>
    public static class AssociationManager
    {
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        private static extern int AssocQueryString(int flags, ASSOCSTR str, string pszAssoc, string pszExtra, StringBuilder pszOut, ref uint pcchOut);

        /// <summary>
        /// The string the shell has for the association (an extension or a protocol like "sip"),
        /// or null when there is none.
        /// </summary>
        public static string GetAssocString(string a_assoc, ASSOCSTR a_str)
        {
            uint length = 1024;
            var result = new StringBuilder((int)length);
            return AssocQueryString(0, a_str, a_assoc, null, result, ref length) == 0 ? result.ToString() : null;
        }
    }
}

using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;

namespace CALBEREL.Atlas.Telephony
    {
    /// <summary>
    /// Licensing key for third party features in TelephonyClient.
    /// </summary>
    /// <seealso cref="CALBEREL.Atlas.Telephony.ATTLicenseManager.Initialize"/>
    public struct ATTLicense
        {
        private readonly string m_key;
        /// <summary>
        /// Member, file and line of the code that created the key, filled in by the compiler. It is
        /// used only by ToString.
        /// </summary>
        internal readonly (string member, string file, int line)? m_debugInfo;

        /// <summary>
        /// default(ATTLicense) has a null key, so Null and any default instance report IsNull.
        /// </summary>
        private static readonly ATTLicense s_null;

        /// <summary>
        /// Construct a license key with debug information.
        /// </summary>
        /// <param name="a_key">The license key.</param>
        /// <param name="a_memberName">The calling member. Default is filled by compiler.</param>
        /// <param name="a_filePath">The file will be the full path. Default is filled by compiler.</param>
        /// <param name="a_lineNumber">The line will be the idx of the line. Default is filled by compiler.</param>
        public ATTLicense(string a_key,
                          [CallerMemberName] string a_memberName = "",
                          [CallerFilePath] string a_filePath = "",
                          [CallerLineNumber] int a_lineNumber = 0)
            {
            m_key = a_key;
            if (!string.IsNullOrWhiteSpace(a_filePath))
                {
                string[] lv_aPath = a_filePath.Split(new char[] { '\\' });
                // Only the last three path parts are kept. For example, C:\a\b\c\d.cs becomes
                // ..\b\c\d.cs.
                if (lv_aPath.Length > 3)
                    {
                    a_filePath = "..\\" + string.Join("\\", lv_aPath.Skip(Math.Max(0, lv_aPath.Length - 3)));
                    }
                }
            m_debugInfo = (member: a_memberName, file: a_filePath, line: a_lineNumber);
            }

        /// <summary>
        /// Null key.
        /// </summary>
        public static ATTLicense Null
            {
            get { return s_null; }
            }

        /// <summary>
        /// Test for null keys.
        /// </summary>
        public bool IsNull
            {
            // Only a null key counts; an empty or whitespace key does not count as null.
            get { return m_key == null; }
            }

        internal string Key
            {
            get { return m_key; }
            }

        internal static string GetKey(ATTLicense a_lic) => a_lic.Key;
        [SuppressMessage("Style", "IDE0060:Unused parameter 'a_lic'", Justification = "Placeholder for future keys.")]
        internal static string GetInterface(ATTLicense a_lic) => null;
        [SuppressMessage("Style", "IDE0060:Unused parameter 'a_lic'", Justification = "Placeholder for future keys.")]
        internal static bool GetInternal(ATTLicense a_lic) => false;


        /// <summary>
        /// Dump some debug info line.
        /// </summary>
        public override string ToString()
            {
            return $"{Key} ({m_debugInfo})";
            }
        }
    }

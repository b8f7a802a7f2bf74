/*
 * Reads fax settings from the Windows registry and returns defaults instead of failing when keys
 * or values are missing. IsXPhoneFax combines a per-user or machine-wide enable flag with a
 * per-user fax flag, and it caches the answer for the rest of the process. GetXPFaxRegString reads
 * per-user strings under the fax dialog subtree for other classes in the assembly.
 * GetFaxPrinterName reads the machine-wide printer name.
 */
using System;
using Microsoft.Win32;

// Helper methods for registry access

namespace CALBEREL.XPFaxPrinterControl
{
    public static class FaxRegistryHelper
    {
        private const string SUBKEY_XPHONE_REGISTRY_ROOT = @"Software\CALBEREL\XPhone50";
        private const string SUBKEY_XPFAX_REGISTRY_ROOT = @"Software\CALBEREL\XPhone50\FaxDialog";
        private const string SUBKEY_WORKPLACE = @"Software\CALBEREL\XPhone50\Workplace";
        private const string VALUEKEY_EnableWorkplace = @"EnableWorkplace";
        private const string VALUEKEY_XPhone_Fax = @"XPhone_Fax";

        /// <summary>
        /// Null until the first IsXPhoneFax call, then holds its result, so later registry changes
        /// are not seen in this process.
        /// </summary>
        private static bool? m_isXPhoneFax = null;

        /// <summary>
        /// 'IsXPhoneFax' is TRUE, if XPhone_FAX available
        /// </summary>
        /// <returns>true if workplace/XPhone_Fax='1'</returns>
        public static bool IsXPhoneFax()
        {
            if (m_isXPhoneFax != null) return m_isXPhoneFax.Value;

            bool useWorkplace = false;
            bool isXPhoneFax = false;

            RegistryKey theKey = Registry.CurrentUser.OpenSubKey(SUBKEY_WORKPLACE);
            // The per-user EnableWorkplace value wins whenever it exists, even as "0". The
            // machine-wide value is read only when the per-user key or value is missing. Example:
            // no per-user value and a machine value of "1" gives useWorkplace true.
            if (theKey != null && theKey.GetValue(VALUEKEY_EnableWorkplace) != null)
                useWorkplace = theKey.GetValue(VALUEKEY_EnableWorkplace).ToString() == "1";
            else
            {
                theKey = Registry.LocalMachine.OpenSubKey(SUBKEY_WORKPLACE);
                if (theKey != null && theKey.GetValue(VALUEKEY_EnableWorkplace) != null)
                    useWorkplace = theKey.GetValue(VALUEKEY_EnableWorkplace).ToString() == "1";
            }

            if (useWorkplace)
            {
                // The fax flag is read only from the per-user key, whichever hive supplied the
                // enable flag. Any value other than the string "1" counts as false.
                theKey = Registry.CurrentUser.OpenSubKey(SUBKEY_WORKPLACE);
                if (theKey != null && theKey.GetValue(VALUEKEY_XPhone_Fax) != null)
                    isXPhoneFax = theKey.GetValue(VALUEKEY_XPhone_Fax).ToString() == "1";
            }

            m_isXPhoneFax = isXPhoneFax;
            return isXPhoneFax;
        }

        private static string GetXPFaxRegistryRoot()
        {
            return SUBKEY_XPFAX_REGISTRY_ROOT;
        }

        /// <summary>
        /// Walks from the per-user fax dialog root to the section subkey to the value name. A
        /// missing key, section or value, or any exception, yields an empty string, which callers
        /// comparing against "1" treat as off.
        /// </summary>
        internal static string GetXPFaxRegString(string a_section, string a_key)
        {
            string result = string.Empty;
            try
            {
                string subKeyName = GetXPFaxRegistryRoot();
                RegistryKey theKey = Registry.CurrentUser.OpenSubKey(subKeyName);
                if (theKey != null)
                {
                    RegistryKey subKey = theKey.OpenSubKey(a_section);
                    if (subKey != null && subKey.GetValue(a_key) != null)
                        result = subKey.GetValue(a_key).ToString();
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        public static string GetFaxPrinterName()
        {
            String m_faxPrinterName = String.Empty;

            try
            {
                using (RegistryKey printersKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\CALBEREL\XPhone50\Printers", false))
                {
                    if (printersKey != null)
                    {
                        try
                        {
                            // The default covers a missing "Fax" value. A value that is not a
                            // string fails the cast, and the inner catch leaves the name empty.
                            m_faxPrinterName = (String)printersKey.GetValue("Fax", String.Empty);
                        }
                        catch (Exception)
                        {
                            m_faxPrinterName = String.Empty;
                        }

                        printersKey.Close();
                    }
                }
            }
            catch
            {
                m_faxPrinterName = String.Empty;
            }

            return m_faxPrinterName;
        }
    }
}

using Microsoft.Win32;
using System.Globalization;

namespace CALBEREL.Xphone.Skype
{
    /// <summary>
    /// Supplies the UI culture from the language value stored under the current user's registry
    /// key.
    /// </summary>
    internal static class LocalizationReader
    {
        private const string UCSingleSignOnRegPath = @"Software\CALBEREL\UCSingleSignOn";

        private static CultureInfo m_cultureInfo;
        internal static CultureInfo CultureInfo
        {
            get
            {
                // Read once and cached; later registry changes are not picked up until restart.
                if (m_cultureInfo == null)
                {
                    m_cultureInfo = new CultureInfo(ReadLanguageFromReg());
                }

                return m_cultureInfo;
            }
        }

        internal static string ReadLanguageFromReg()
        {
            // OpenSubKey returns null when the key is absent, so a missing key throws on the next
            // line.
            RegistryKey ucSingleSignOnRegPath = Registry.CurrentUser.OpenSubKey(UCSingleSignOnRegPath, false);
            return (string)ucSingleSignOnRegPath.GetValue("Language");
        }
    }
}

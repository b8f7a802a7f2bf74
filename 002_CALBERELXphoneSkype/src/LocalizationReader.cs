/*
 * Chooses the UI culture once per process. It uses the Language value under the current user's
 * UCSingleSignOn registry key, or the current UI culture if that value is missing. The result is
 * cached in a static field.
 */
using Microsoft.Win32;
using System.Globalization;

namespace CALBEREL.Xphone.Skype
{
    internal static class LocalizationReader
    {
        private const string UCSingleSignOnRegPath = @"Software\CALBEREL\UCSingleSignOn";

        private static CultureInfo m_cultureInfo;
        internal static CultureInfo CultureInfo
        {
            get
            {
                // Computed on first access only; later registry changes are not picked up.
                if (m_cultureInfo == null)
                {
                    string language = ReadLanguageFromReg();
                    // A language name that CultureInfo does not recognize makes the constructor
                    // throw here.
                    m_cultureInfo = language != null
                        ? new CultureInfo(language)
                        : System.Globalization.CultureInfo.CurrentUICulture;
                }

                return m_cultureInfo;
            }
        }

        internal static string ReadLanguageFromReg()
        {
            // OpenSubKey returns null when the key is absent, so a missing key yields no language.
            RegistryKey ucSingleSignOnRegPath = Registry.CurrentUser.OpenSubKey(UCSingleSignOnRegPath, false);
            if (ucSingleSignOnRegPath == null)
            {
                return null;
            }
            // A missing Language value gives null and so the UI-culture fallback; a non-string
            // value makes the cast throw.
            return (string)ucSingleSignOnRegPath.GetValue("Language");
        }
    }
}

// Stand-in for the Office core type library (office.dll, not served): the host's language settings, as data the
// host gives (the user-interface language id, e.g. 1031 for German).
namespace Microsoft.Office.Core {
    public enum MsoAppLanguageID {
        msoLanguageIDInstall = 1,
        msoLanguageIDUI = 2,
        msoLanguageIDHelp = 3
    }

    public class LanguageSettings {
        private readonly int m_languageId;

        public LanguageSettings(int a_languageId) {
            m_languageId = a_languageId;
        }

        public int get_LanguageID(MsoAppLanguageID Id) {
            return m_languageId;
        }
    }
}

using System;
using System.Globalization;
using CALBEREL.Atlas.Connection;

namespace CALBEREL.Atlas.Resource
{
    /// <inheritdoc />
    /// <summary>
    /// Resource language implementation for single-language applications.
    /// Language is set on initialization time and won't change unless the whole application is restarted.
    /// </summary>
    public class ATClientResourceLanguageSingle : IATResourceLanguage
    {
        #region properties

        public CultureInfo UserCulture { get; set; }

        #endregion

        #region constructors

        public ATClientResourceLanguageSingle()
        {
            // Reads the language once at construction; later registry changes are not picked up.
            InitUserCultureFromUcRegistry();
        }

        #endregion

        #region init

        private void InitUserCultureFromUcRegistry()
        {
            string originalLanguage = ReadUserLanguageFromUcRegistry();
            try
            {
                // An empty setting falls back to the current UI culture; an unknown culture name
                // throws and falls back in the catch below.
                UserCulture = string.IsNullOrEmpty(originalLanguage) ? CultureInfo.CurrentUICulture : new CultureInfo(originalLanguage);
            }
            catch
            {
                UserCulture = CultureInfo.CurrentUICulture;
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Sets the resource language to use.
        /// </summary>
        public void SetResourceLanguage(CultureInfo a_ci)
        {
            // Null is rejected here, so the culture returned by GetResourceLanguage is never null
            // once this is used.
            if (a_ci == null)
            {
                throw new ArgumentNullException(nameof(a_ci));
            }

            UserCulture = a_ci;
        }

        /// <summary>
        /// Returns the current resource language.
        /// </summary>
        public CultureInfo GetResourceLanguage()
        {
            return UserCulture;
        }

        /// <summary>
        /// Read the language from user CC-Web registry
        /// </summary>
        public static string ReadUserLanguageFromUcRegistry()
        {
            // Read from the current user first, then from the local machine, in the registry view
            // given by the connection defines.
            const string userCcInitializationRegStringSub = @"Software\CALBEREL\UCSingleSignOn\";
            try
            {
                return ATRegistryHelper.ReadFirstCurrentUserThenLocalMachine(userCcInitializationRegStringSub,
                                                                             "Language",
                                                                             string.Empty,
                                                                             ATClientConnectionDefines.
                                                                                 RegistryView).Trim();
            }
            catch
            {
            }

            // Any read failure yields an empty string, which the caller treats as no stored
            // language.
            return string.Empty;
        }

        #endregion
    }
}

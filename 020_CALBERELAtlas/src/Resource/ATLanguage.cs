using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace CALBEREL.Atlas.Resource
{
    /// <summary>
    /// Represents a language.
    ///
    /// A language is always comprised of a unique two-digit ISO language code, for example 'en' or 'fr'.
    ///
    /// Use SupportedLanguages to get a list of all supported languages.
    /// </summary>
    public class ATLanguage
    {
        #region static

        /// <summary>
        /// Cultures are read-only and shared, so Normalize can recognise them by reference.
        /// </summary>
        private static readonly CultureInfo DefaultCulture = CultureInfo.ReadOnly(new CultureInfo("en"));

        private static readonly IList<CultureInfo> SupportedCultureInfos =
            new List<CultureInfo>
            {
                CultureInfo.ReadOnly(new CultureInfo("de")),
                CultureInfo.ReadOnly(new CultureInfo("fr")),
                CultureInfo.ReadOnly(new CultureInfo("it")),
                DefaultCulture
            };

        private static CultureInfo ParseCulture(string a_source)
        {
            if (string.IsNullOrWhiteSpace(a_source))
            {
                return ATLanguage.DefaultCulture;
            }

            // Only the neutral part is compared, for example "fr-CH" matches "fr"; anything
            // unsupported becomes "en".
            string source = a_source.Split('-').First().Trim();

            CultureInfo result = ATLanguage.SupportedCultureInfos.FirstOrDefault(a_i =>
                string.Equals(a_i.TwoLetterISOLanguageName, source, StringComparison.OrdinalIgnoreCase));

            if (result == null)
            {
                result = ATLanguage.DefaultCulture;
            }

            return result;
        }

        private static CultureInfo Normalize(CultureInfo a_source)
        {
            // Any culture that is not one of the shared instances is mapped by its two-letter
            // code, so "de-AT" becomes the shared "de".
            if (!ATLanguage.SupportedCultureInfos.Any(a_i => object.ReferenceEquals(a_source, a_i)))
            {
                return ParseCulture(a_source?.TwoLetterISOLanguageName);
            }

            return a_source;
        }

        #endregion

        public ATLanguage(string a_name) : this(ParseCulture(a_name), true)
        {
        }

        public ATLanguage(CultureInfo a_culture) : this(a_culture, false)
        {
        }

        private ATLanguage(CultureInfo a_culture, bool a_normalized)
        {
            // Normalize never returns null, since a null culture maps to "en"; the null check
            // therefore never throws.
            this.Culture = a_normalized ? a_culture : Normalize(a_culture) ?? throw new ArgumentNullException(nameof(a_culture));
        }

        #region properties

        public CultureInfo Culture { get; }

        /// <summary>
        /// Gets an instance which represents the current culture.
        /// </summary>
        public static ATLanguage CurrentLanguage
        {
            // Maps the formatting culture, not the UI culture, onto a supported language.
            get => new ATLanguage(CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
        }

        /// <summary>
        /// Gets an instance which represents the current UI culture.
        /// </summary>
        public static ATLanguage CurrentUiLanguage
        {
            get => new ATLanguage(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
        }

        /// <summary>
        /// Returns a list of all supported languages.
        /// </summary>
        public static IList<ATLanguage> SupportedLanguages
        {
            get => SupportedCultureInfos.Select(a_i => new ATLanguage(a_i)).ToList();
        }

        #endregion
    }
}

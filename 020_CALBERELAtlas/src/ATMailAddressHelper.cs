using System;

namespace CALBEREL.Atlas
{
    /// <summary>
    /// Hilfsfunktionen für E-Mail-Adressen und ihre Domänen.
    /// </summary>
    public static class ATMailAddressHelper
    {
        /// <summary>
        /// Domäne in Vergleichsform: ohne Leerzeichen, ohne führendes '@' und abschließenden Punkt, klein geschrieben.
        /// null bleibt null.
        /// </summary>
        public static string NormalizeDomain(string a_domain)
        {
            if (a_domain == null)
                return null;
            return a_domain.Trim().TrimStart('@').TrimEnd('.').ToLowerInvariant();
        }

        /// <summary>
        /// Liefert die normalisierte Domäne einer E-Mail-Adresse (Teil hinter dem letzten '@'),
        /// oder einen Leerstring, wenn die Adresse keine Domäne enthält.
        /// </summary>
        public static string GetNormalizedDomainFromMail(string a_mailAddress)
        {
            if (String.IsNullOrWhiteSpace(a_mailAddress))
                return String.Empty;
            int at = a_mailAddress.LastIndexOf('@');
            if (at < 0)
                return String.Empty;
            return NormalizeDomain(a_mailAddress.Substring(at + 1));
        }
    }
}

/*
 * Adds an AddressEntry check that is true only when its Type equals "smtp" ignoring case; a null
 * Type gives false.
 */
using Microsoft.Office.Interop.Outlook;

namespace AddinOutlookApp.CTI.Extensions
{
    internal static class Extensions4AddressEntry
    {
        #region Public Methods

        public static bool IsSmtp(this AddressEntry a_contact) => a_contact.Type?.ToLower() == "smtp";

        #endregion
    }
}

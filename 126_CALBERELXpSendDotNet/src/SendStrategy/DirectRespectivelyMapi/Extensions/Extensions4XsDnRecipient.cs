/*
 * Completes a recipient number into an address by appending the fax or SMS domain from the
 * settings; the recipient object is changed in place.
 */
using CALBEREL.Component.contracts.GetUMSettings;
using CALBEREL.Component.contracts.XpSendDotNet;

namespace CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi.Extensions
{
    internal static class Extensions4XsDnRecipient
    {
        public static void AddDomain2Number(this XsDnRecipient a_recipient, UMSettings a_umSettings, SupportedUMFunctionality a_functionality)
        {
            // Numbers already holding an @ are left as they are, so a second call does not append
            // the domain again.
            if (a_recipient.Number.Contains("@")) { return; }

            if ((a_functionality | SupportedUMFunctionality.Nothing) == 0) { return; }

            // Any functionality without the SendFax flag uses the SMS domain.
            string domain = ((a_functionality & SupportedUMFunctionality.SendFax) == SupportedUMFunctionality.SendFax) ?
                a_umSettings.FaxSettings.FaxDomain :
                a_umSettings.SmsSettings.SMSDomain;

            // For number 123 and domain d the result is 123@d; a domain given as @d also yields
            // 123@d.
            a_recipient.Number = domain.Contains("@") ?
                $"{a_recipient.Number}{domain}" :
                $"{a_recipient.Number}@{domain}";
        }
    }
}

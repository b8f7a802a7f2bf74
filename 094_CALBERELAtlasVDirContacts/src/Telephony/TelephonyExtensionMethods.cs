/*
 * Builds an ATTCallNumber from a call-number field, using the supplied line or, when none is
 * given, the main line of the field's telephony extension.
 */
using System.Collections.Generic;
using System.Linq;

using CALBEREL.Atlas.Telephony;

namespace CALBEREL.Atlas.VDir.Contacts.Telephony
{
    public static class TelephonyExtensionMethods
    {
        public static ATTCallNumber GetCallNumber(this VDCFieldCallNumber a_this, IATTLine a_line = null)
        {
            ATTCallNumber callNumber;

            if (a_line == null)
            {
                var ext = TelephonyFieldExtension.Lookup(a_this);

                if (ext != null)
                {
                    a_line = ext.MainLine;
                }
            }

            var uri = a_this.GetValueOrDefault();

            // An empty or missing URI yields an empty internal number rather than null.
            if (ATUri.IsUriNullOrEmpty(uri))
            {
                callNumber = new ATTCallNumber(string.Empty, enumCallNumbers.AN_INTERN);
            }
            else
            {
                callNumber = new ATTCallNumber(uri.Number, enumCallNumbers.AN_INTERN);
            }

            // When neither the argument nor the extension supplies a line, the service update is
            // skipped.
            if (a_line != null)
            {
                callNumber.UpdateCnoService(a_line);
            }

            return callNumber;
        }
    }
}

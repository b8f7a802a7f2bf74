/*
 * A telephony extension attached to a VDCField. It carries the main line used when building call
 * numbers and compares a field's call-number value against raw or parsed input. Lookup finds it on
 * a field and returns null or throws when it is absent.
 */
using System;
using System.Linq;
using System.ServiceModel;

using CALBEREL.Atlas.Telephony;

using CALBEREL.Atlas.VDir.Contacts.Telephony;

namespace CALBEREL.Atlas.VDir.Contacts.Telephony
{
    public class TelephonyFieldExtension : IVDCFieldComparer, IExtension<VDCField>
    {
        public TelephonyFieldExtension() { }

        public IATTLine MainLine { get; set; }

        internal static TelephonyFieldExtension Lookup(VDCField a_this, bool a_throw = false)
        {
            // A null field and a field with no extensions are handled the same way as a missing
            // extension.
            if (a_this == null || !a_this.HasExtensions)
            {
                if (a_throw)
                {
                    throw new ApplicationException("TelephonyFieldExtension not initialized");
                }

                return null;
            }
            var instance = a_this.Extensions.Find<TelephonyFieldExtension>();
            if (instance == null && a_throw)
            {
                throw new ApplicationException("TelephonyFieldExtension not initialized");
            }

            return instance;
        }

        public bool ValueEquals(VDCField a_field, string a_rawValue, object a_value)
        {
            var callNumber = a_field.GenericValue as ATTCallNumber;
            if (callNumber == null)
            {
                return false;
            }

            // When no parsed value is given, the raw string is compared instead, so
            // ATTCallNumber.Equals receives either form.
            if (a_value == null)
            {
                a_value = a_rawValue;
            }

            return callNumber.Equals(a_value);
        }

        public void Attach(VDCField owner)
        { }

        public void Detach(VDCField owner)
        { }
    }
}

/*
 * Represents a notification for one contact, made with a toast manager and the client root. It
 * stamps its creation time in UTC and shows that time in the client's local time zone. Close hands
 * the toast back to its manager for removal.
 */
using System;
using CALBEREL.Atlas;
using System.Linq.Expressions;

using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.Model;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// Represents a notification that a contact has become available.
    /// </summary>
    public class XPInfoWhenAvailableToast : ATPropertyChangedBase
    {
        private readonly XPInfoWhenAvailableToastManager m_manager;

        private readonly XPhoneClient m_root;

        internal XPInfoWhenAvailableToast(XPInfoWhenAvailableToastManager a_manager, XPContact a_contact, XPhoneClient a_root) 
        {
            m_manager = a_manager ?? throw new ArgumentNullException(nameof(a_manager));
            Contact = a_contact ?? throw new ArgumentNullException(nameof(a_contact));
            m_root = a_root ?? throw new ArgumentNullException(nameof(a_root));
            // Stored as UTC; the getter converts on each read, so a change of m_root.LocalTimeZone
            // shows up without resetting the value.
            TimeStamp = DateTime.UtcNow;
        }

        [ATSupportPropertyChanged(true)]
        public DateTime TimeStamp
        {
            get { return ATCSServices.ConvertTimeFromUtc(AutoGet<DateTime>(), m_root.LocalTimeZone); }
            set { AutoSet(value); }
        }

        [ATSupportPropertyChanged(true)]
        public XPContact Contact
        {
            get { return AutoGet<XPContact>(); }
            private set { AutoSet(value); }
        }

        public void Close()
        {
            // Close only passes this toast to the manager given to the constructor.
            m_manager.RemoveToast(this);
        }

        internal static readonly ATPropertyInfo ContactProperty = ATPropertyInfo.Create<XPInfoWhenAvailableToast>(
            a_p => a_p.Contact, true);
    }
}

/*
 * Three Outlook dashboard actions each follow the same pattern: IsValid checks the first contact
 * of a context, and GetActionString turns that contact into a string. ActionNewContact produces
 * vCard text, ActionShowContact produces an identifier built from application, native and parent
 * ids, and ActionOpenEmail produces the first email address. GetActionString indexes Contacts[0]
 * without checks, so callers must get true from IsValid first. Two of the actions set the
 * ResX.Culture property on the type itself, so that culture carries over to resource text read
 * later by any action.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using CALBEREL.DashboardLibrary;

namespace CALBEREL.Dashboard.Actions.Outlook
{
    public class ActionNewContact : IDashboardAction
    {
        public bool IsValid(IDashboardContext context)
        {
            if (context == null) return false;
            if (context.Contacts == null || context.Contacts.Count == 0) return false;
            // Only the first contact counts, and it qualifies if any one of company, mobile or fax
            // is non-empty. For example, a contact with only a mobile number passes, while one
            // with only a name and email fails.
            return !string.IsNullOrEmpty(context.Contacts[0].CNOCOMPANY) || !string.IsNullOrEmpty(context.Contacts[0].CNOMOBILE) || !string.IsNullOrEmpty(context.Contacts[0].CNOFAX);
        }

        public string GetActionString(IDashboardContext context)
        {
            // Throws if the context is null or has no contacts, which is the case IsValid rejects.
            return VcfServices.CreateVcf(context.Contacts[0]);
        }

        public string GetActionText(IDashboardContext context)
        {
            return ResX.ActionTextNewContactOutlook;
        }

        public IDashboardContext CreateContext(IDashboardContact contact, CultureInfo clientCulture)
        {
            // The context carries no window handle and a null final argument, and DisposeContext
            // below releases nothing.
            return new DashboardContext(IntPtr.Zero, contact, clientCulture, null);
        }

        public void DisposeContext(IDashboardContext context)
        {
        }

        public string ApplicationDisplayName { get { return ResX.AppDisplayNameOutlook; } }
        public string ApplicationID { get { return "MSOUTLOOK"; } }
        public string ActionID { get { return "NewContact"; } }
        public string ActionName { get { return "CreateOutlookContact"; } }
        public string Culture { get; set; }
    }

    public class ActionShowContact : IDashboardAction
    {
        public bool IsValid(IDashboardContext context)
        {
            if (context == null) return false;
            if (IsContactMissing(context.Contacts)) return false;
            if (IsInvalidContact(context.Contacts[0])) return false;
            // The culture is set only after every check passes, so GetActionText then reads its
            // resource in the client's culture. ActionNewContact never sets it, so its text uses
            // whatever culture was set last.
            ResX.Culture = context.ClientCulture;
            return true;
        }

        private bool IsContactMissing(List<IDashboardContact> contacts) 
            => contacts == null || contacts.Count == 0;

        /// <summary>
        /// A contact is accepted only if it came from this application, meaning DBAPPLICATION
        /// equals "MSOUTLOOK" exactly (case-sensitive), and it has a native id. The parent id is
        /// not required.
        /// </summary>
        private bool IsInvalidContact(IDashboardContact contact) 
            => string.IsNullOrEmpty(contact.DBAPPLICATION) || 
               string.IsNullOrEmpty(contact.DBNATIVEID) || 
               contact.DBAPPLICATION != ApplicationID;

        public string ApplicationID => "MSOUTLOOK";
        public string ApplicationDisplayName => ResX.AppDisplayNameOutlook;
        public string ActionID => "OpenContact";
        public string ActionName => "ShowOutlookContact";
        public string Culture { get; set; }

        public string GetActionString(IDashboardContext context)
        {
            var dbNativeId = context.Contacts[0].DBNATIVEID;
            var dbParentId = context.Contacts[0].DBPARENTID;
            // With native id "A1" and parent "P9" this gives "MSOUTLOOK_A1_P9". An empty or null
            // parent leaves a trailing underscore: "MSOUTLOOK_A1_".
            return ApplicationID + "_" + dbNativeId + "_" + dbParentId;
        }

        public string GetActionText(IDashboardContext context)
        {
            return ResX.ActionTextShowContactOutlook;
        }

        public IDashboardContext CreateContext(IDashboardContact contact, CultureInfo clientCulture)
        {
            return new DashboardContext(IntPtr.Zero, contact, clientCulture, null);
        }

        public void DisposeContext(IDashboardContext context)
        {
        }
    }

    public class ActionOpenEmail : IDashboardAction
    {
        public bool IsValid(IDashboardContext context)
        {
            if (context == null) return false;
            if (IsContactMissing(context.Contacts)) return false;
            if (IsInvalidContact(context.Contacts[0])) return false;
            ResX.Culture = context.ClientCulture;
            return true;
        }

        private bool IsContactMissing(List<IDashboardContact> contacts) 
            => contacts == null || contacts.Count == 0;

        /// <summary>
        /// Only EMAIL1 is checked, so a contact with just a second address is rejected.
        /// </summary>
        private bool IsInvalidContact(IDashboardContact contact) 
            => string.IsNullOrEmpty(contact.EMAIL1);

        public string ApplicationID => "MSOUTLOOK";
        public string ApplicationDisplayName => ResX.AppDisplayNameOutlook;
        public string ActionID => "OpenEMail";
        public string ActionName => "OpenOutlookeMail";
        public string Culture { get; set; }
        /// <summary>
        /// Returns the bare address with no scheme prefix added.
        /// </summary>
        public string GetActionString(IDashboardContext context) => context.Contacts[0].EMAIL1;
        public string GetActionText(IDashboardContext context) => ResX.ActionTextOpenEMailOutlook;
        public IDashboardContext CreateContext(IDashboardContact contact, CultureInfo clientCulture) => new DashboardContext(IntPtr.Zero, contact, clientCulture, null);

        public void DisposeContext(IDashboardContext context)
        {
        }
    }
}

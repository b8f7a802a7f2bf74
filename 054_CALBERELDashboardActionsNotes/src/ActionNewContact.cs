/*
 * Offers a new-contact action for the NOTES application that returns the string built by
 * VcfServices.CreateVcf from the first contact in the context. IsValid must pass first, because
 * GetActionString reads Contacts[0] without its own checks. CreateContext wraps one contact in a
 * DashboardContext, and DisposeContext releases nothing.
 */
using CALBEREL.DashboardLibrary;
using System;
using System.Globalization;

namespace CALBEREL.Dashboard.Actions.Notes
{
    public class ActionNewContact : IDashboardAction
    {
        public bool IsValid(IDashboardContext context)
        {
            if (context == null)
            {
                return false;
            }
            // A null or empty list is rejected here, which guards every later Contacts[0] access.
            if (context.Contacts == null || context.Contacts.Count == 0)
            {
                return false;
            }
            // Only the first contact is checked, and any single non-empty field is enough; a
            // contact with only a fax number passes.
            return
                !string.IsNullOrEmpty(context.Contacts[0].CNOCOMPANY) ||
                !string.IsNullOrEmpty(context.Contacts[0].CNOMOBILE) ||
                !string.IsNullOrEmpty(context.Contacts[0].CNOFAX);
        }

        public string GetActionString(IDashboardContext context)
        {
            return VcfServices.CreateVcf(context.Contacts[0]);
        }

        public string GetActionText(IDashboardContext context)
        {
            return ResX.ActionTextNewContactNotes;
        }

        public string ApplicationDisplayName
        {
            get
            {
                return ResX.AppDisplayNameNotes;
            }
        }

        public string ApplicationID
        {
            get
            {
                return "NOTES";
            }
        }

        public string ActionID
        {
            get
            {
                return "NewContact";
            }
        }

        public string ActionName
        {
            get
            {
                return "ShowNotesContact";
            }
        }

        public string Culture { get; set; }

        public IDashboardContext CreateContext(IDashboardContact contact, CultureInfo clientCulture)
        {
            // Passes IntPtr.Zero as the handle and null as the last argument.
            return new DashboardContext(IntPtr.Zero, contact, clientCulture, null);
        }

        public void DisposeContext(IDashboardContext context)
        {
            // CreateContext allocates nothing, so there is nothing to release.
            return;
        }
    }
}

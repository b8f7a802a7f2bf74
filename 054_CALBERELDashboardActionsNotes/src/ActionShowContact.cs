/*
 * Offers an open-contact action for NOTES. It is valid only when the first contact has every
 * database field filled in and its application is exactly "NOTES". A successful IsValid also sets
 * the shared ResX culture to the client culture, and ApplicationDisplayName and GetActionText then
 * read their resource texts from ResX. GetActionString packs the contact's native id, server,
 * database and version into one delimited string. It indexes Contacts[0] without checks, so
 * IsValid must run first.
 */
using CALBEREL.DashboardLibrary;
using System.Collections.Generic;
using System;
using System.Globalization;

namespace CALBEREL.Dashboard.Actions.Notes
{
    public class ActionShowContact : IDashboardAction
    {
        public bool IsValid(IDashboardContext context)
        {
            if (context == null)
            {
                return false;
            }

            // Guards the Contacts[0] access below.
            if (IsContactMissing(context.Contacts))
            {
                return false;
            }

            // Only the first contact is examined, and any further contacts are ignored.
            if (IsInvalidContact(context.Contacts[0]))
            {
                return false;
            }
            
            // The culture is set only when every check passes, so a rejected context leaves the
            // previous ResX culture in place.
            ResX.Culture = context.ClientCulture;
            return true;
        }
        
        private bool IsContactMissing(List<IDashboardContact> contacts)
        {
            return (contacts == null || contacts.Count == 0);
        }
        
        private bool IsInvalidContact(IDashboardContact contact)
        {
            // A null or empty field fails the check, and the application comparison is
            // case-sensitive, so a contact with application "notes" is rejected.
            return (
                string.IsNullOrEmpty(contact.DBAPPLICATION) ||
                string.IsNullOrEmpty(contact.DBNATIVEID) ||
                string.IsNullOrEmpty(contact.DBSERVER) ||
                string.IsNullOrEmpty(contact.DBAPPVERSION) ||
                string.IsNullOrEmpty(contact.DBDATABASE) ||
                contact.DBAPPLICATION != "NOTES"
            );
        }

        #region "IDashboardAction"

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
                return "OpenContact";
            }
        }
        
        public string ActionName
        {
            get
            {
                return "ShowNotesContact";
            }
        }

        public string Culture{get; set;}

        public string GetActionString(IDashboardContext context)
        {
            IDashboardContact c = context.Contacts[0];
            // Parts are joined with the "!!@@!!" separator in the order the executor reads them:
            // id, server, database, version. A value that itself contains the separator would
            // shift the later parts. Relies on IsValid having passed.
            return c.DBNATIVEID + "!!@@!!" + c.DBSERVER + "!!@@!!" + c.DBDATABASE + "!!@@!!" + c.DBAPPVERSION;
        }

        public string GetActionText(IDashboardContext context)
        {
            return ResX.ActionTextShowContactNotes;
        }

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

        #endregion
    }
}

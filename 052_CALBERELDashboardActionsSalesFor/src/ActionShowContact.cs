/*
 * Offers a dashboard action that opens a SalesForce contact. IsValid accepts a context only when
 * its first contact has a server, a native id and the application tag SALESFORCE. On success it
 * also sets the shared ResX culture to the client culture, so the display name and action text
 * read afterwards come back in that culture. GetActionString then builds the action key from that
 * same first contact.
 */
using CALBEREL.DashboardLibrary;
using System.Collections.Generic;
using System.Globalization;

namespace CALBEREL.Dashboard.Actions.SalesForce
{
    public class ActionShowContact
        : IDashboardAction
    {
        #region properties

        /// <summary>
        /// Name of the client culture
        /// </summary>
        public string Culture { get; set; }

        #endregion


        #region IDashboardAction Member

        /// <summary>
        /// Checks run in this order so each later one can index safely: a null context or an empty
        /// contact list returns false before Contacts[0] is ever read.
        /// </summary>
        public bool IsValid(IDashboardContext context)
        {
            if (context == null) {
                return false;
            }

            if (IsContactMissing(context.Contacts)) {
                return false;
            }
            if (IsInvalidContact(context.Contacts[0]))
            {
                return false; 
            }

            ResX.Culture = context.ClientCulture;
            return true;
        }

        private bool IsContactMissing(List<IDashboardContact> contacts)
        {
            return contacts == null || contacts.Count == 0;
        }

        private bool IsInvalidContact(IDashboardContact contact)
        {
            // Only the first contact is checked, and the application tag must match SALESFORCE
            // exactly, so a lowercase tag fails.
            return string.IsNullOrEmpty(contact.DBSERVER)
                || string.IsNullOrEmpty(contact.DBNATIVEID)
                || contact.DBAPPLICATION != "SALESFORCE";
        }

        public string ApplicationDisplayName
        {
            get { return ResX.AppDisplayNameSalesForce; }
        }

        public string ApplicationID
        {
            get { return "SALESFORCE"; }
        }

        public string ActionID
        {
            get { return "OpenContact"; }
        }

        public string ActionName
        {
            get { return "OpenSalesForceContact"; }
        }

        /// <summary>
        /// Expects IsValid to have returned true, since it reads Contacts[0] without checks; for
        /// server srv1 and id 42 the result is SALESFORCE_srv1_42.
        /// </summary>
        public string GetActionString(IDashboardContext context)
        {
            string contactServer = context.Contacts[0].DBSERVER;
            string contactId = context.Contacts[0].DBNATIVEID;

            return "SALESFORCE" + "_" + contactServer + "_" + contactId;
        }

        public string GetActionText(IDashboardContext context)
        {
            return ResX.ActionTextOpenContactSalesForce;
        }

        public IDashboardContext CreateContext(IDashboardContact contact, CultureInfo clientCulture)
        {
            return new DashboardContext(System.IntPtr.Zero, contact, clientCulture, null);
        }

        public void DisposeContext(IDashboardContext context)
        {
            //nothing to do, everything is object-based and handled by the GC
        }

        #endregion
    }
}

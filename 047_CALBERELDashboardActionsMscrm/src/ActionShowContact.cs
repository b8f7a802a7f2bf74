/*
 * Checks whether a dashboard context's first contact is a usable CRM record, then turns that
 * contact into a delimited action string. IsValid should succeed before GetActionString is called,
 * because GetActionString reads Contacts[0] without any checks. IsValid also sets the shared
 * ResX.Culture, which decides the language of the later display-name and action-text lookups.
 */
using CALBEREL.DashboardLibrary;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CALBEREL.Dashboard.Actions.Mscrm
{
    public class ActionShowContact : IDashboardAction
    {
        /// <summary>
        /// Fails on a null context, an empty or null contact list, or an invalid first contact.
        /// Only the first contact is examined, and the culture is set only once every check has
        /// passed.
        /// </summary>
        public bool IsValid(IDashboardContext context)
        {
            if (context == null)
            {
                return false;
            }
            if (IsContactMissing(context.Contacts))
            {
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

        /// <summary>
        /// A contact is rejected if any required field is null or empty, or if its application is
        /// not one of the three accepted values.
        /// </summary>
        private bool IsInvalidContact(IDashboardContact contact)
        {
            return String.IsNullOrEmpty(contact.DBAPPLICATION) || String.IsNullOrEmpty(contact.DBNATIVEID) ||
                                                         String.IsNullOrEmpty(contact.DBSERVER) ||
                                                         String.IsNullOrEmpty(contact.DBAPPVERSION) || String.IsNullOrEmpty(contact.DBINSTANCE) ||
                                                         String.IsNullOrEmpty(contact.DBDATABASE) || String.IsNullOrEmpty(contact.DBENTITYTYPE) ||
                                                         String.IsNullOrEmpty(contact.DBNATIVEID) || (contact.DBAPPLICATION != "MSCRM2011" && contact.DBAPPLICATION != "MSCRM2013" && contact.DBAPPLICATION != "MSCRM2016");
        }

        public string ApplicationID { get { return "MSCRM2011"; } }

        public string ApplicationDisplayName { get { return ResX.AppDisplayNameMscrm; } }

        public string ActionID { get { return "OpenContact"; } }

        public string ActionName { get { return "ShowMscrmEntity"; } }

        public string Culture { get; set; }

        /// <summary>
        /// Fields are joined with "!!@@!!" in a fixed order after a constant prefix. A null
        /// DBPARENTID concatenates as an empty string, so the result then ends with the delimiter.
        /// </summary>
        public string GetActionString(IDashboardContext context)
        {
            IDashboardContact contact = context.Contacts[0];
            return "MSCRM2011!!@@!!" + contact.DBSERVER + "!!@@!!" + contact.DBAPPVERSION + "!!@@!!" + contact.DBINSTANCE + "!!@@!!"
                + contact.DBDATABASE + "!!@@!!" + contact.DBENTITYTYPE + "!!@@!!" + contact.DBNATIVEID + "!!@@!!" + contact.DBPARENTID;
        }

        public string GetActionText(IDashboardContext context)
        {
            return ResX.ActionTextShowContactMscrm;
        }

        /// <summary>
        /// Wraps the single contact with a zero handle.
        /// </summary>
        public IDashboardContext CreateContext(IDashboardContact contact, CultureInfo clientCulture)
        {
            return new DashboardContext(IntPtr.Zero, contact, clientCulture, null);
        }

        /// <summary>
        /// Nothing is released here.
        /// </summary>
        public void DisposeContext(IDashboardContext context)
        {
        }
    }
}

/*
 * Builds conference recipients from the current Outlook selection. Build walks each selected
 * ContactItem through Iterate_OlContact_Items and asks the subclass whether the contact is usable
 * and which addresses it has. It makes one To recipient per address, carrying the contact's
 * company, department and names. BuildSucceeded starts true on each Build and is cleared by any
 * exception during the walk, so the returned flag reports failures even though the walk carries
 * on. Diagnostics go out only through the two logging events.
 */
using CALBEREL.Component.contracts.XpSendDotNet;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;
using System;
using System.Collections.Generic;
using AddinOutlookApp.Conference;
using CALBEREL.AddIn.Common;
using CALBEREL.Atlas;

namespace AddinOutlookApp.Conference.ConferenceItemBuilder
{
    /// <summary>
    /// BaseClass to build Recipients out of EmailAddresses from OLContactItems
    /// </summary>
    internal abstract class ConferenceItemBuilderBase
    {
        #region Properties

        protected abstract string LogPrefix { get; }

        /// <summary>
        /// The getter is private, so subclasses can set the flag but only Build reads it back.
        /// </summary>
        protected bool BuildSucceeded { private get; set; }

        #endregion

        #region Abstract Methods

        protected abstract bool Valid(ContactItem a_olContactItem);
        protected abstract List<string> GetContactEmailadresses(ContactItem a_olContactItem);

        #endregion

        #region Public

        /// <summary>
        /// Raising an event with no subscribers does nothing rather than throwing a null-reference
        /// error.
        /// </summary>
        protected void Fire_Out_Log_Debug(string a_msg)
        {
            if (this.Out_Log_Debug != null)
            {
                this.Out_Log_Debug(a_msg);
            }
        }

        protected void Fire_Out_Log_Error(string a_msg)
        {
            if (this.Out_Log_Error != null)
            {
                Out_Log_Error(a_msg);
            }
        }

        /// <summary>
        /// The collected list is handed to out_Recipients only when preDefined is true; otherwise
        /// it is discarded and only the success flag is returned. Example: three selected items,
        /// two of them contacts, one with two usable addresses and one with one, give three
        /// recipients.
        /// </summary>
        public bool Build(bool preDefined,
            Action <List<XsDnRecipient>> out_Recipients)
        {
            // Reset on each call so that a failure from an earlier Build does not carry into this
            // one.
            this.BuildSucceeded = true;
            List<XsDnRecipient> recipients = new List<XsDnRecipient>();
            Iterate_OlContact_Items(delegate(ContactItem contact)
            {
                if (Valid(contact))
                {
                    List<string> emailaddresses = this.GetContactEmailadresses(contact);
                    foreach (string emailaddress in emailaddresses)
                    {
                        XsDnRecipient recipient = new XsDnRecipient();
                        // Every address of the same contact gets the same company, department and
                        // name values; only EMail differs.
                        this.Assign_Values_Common(contact, recipient);
                        recipient.EMail = emailaddress;
                        recipient.RecipientType = XsDnRecipientType.To;
                        this.Fire_Out_Log_Debug(string.Format("{0}Add Recipient: {1}, Emailadress: {2}", this.LogPrefix,
                            recipient, emailaddress));
                        recipients.Add(recipient);
                    }
                }
                else
                {
                    // A contact with no address in any slot adds no recipient and does not clear
                    // BuildSucceeded.
                    this.Fire_Out_Log_Debug(string.Format("{0} OLContactItem is invalid", this.LogPrefix));
                }
            });

            // The callback runs even when the walk failed or found nothing, so it may receive a
            // partial or empty list.
            if (preDefined && out_Recipients != null)
            {
                out_Recipients(recipients);
            }

            return BuildSucceeded;
        }

        #endregion

        #region Events

        public event Action<string> Out_Log_Debug;
        public event Action<string> Out_Log_Error;

        #endregion

        #region Private

        /// <summary>
        /// Exceptions while walking the selection are logged and mark Build as failed; a failing
        /// contact is skipped and the walk continues with the next one.
        /// </summary>
        private void Iterate_OlContact_Items(Action<ContactItem> out_olContactItem)
        {
            Explorer explorer = null;
            Selection selection = null;
            ContactItem contactItem = null;

            try
            {
                // Determine newly selected item and its type
                explorer = AddinModule.CurrentInstance.OutlookApp.ActiveExplorer();
                // A missing explorer or selection is logged only at debug level and leaves
                // BuildSucceeded true, so Build returns true with no recipients.
                if (explorer == null)
                {
                    this.Fire_Out_Log_Debug(string.Format("{0}No Outlook Explorer window open", this.LogPrefix));
                    return;
                }
                selection = explorer.Selection;
                if (selection == null)
                {
                    this.Fire_Out_Log_Debug(string.Format("{0}No Outlook ContactItem selected", this.LogPrefix));
                    return;
                }

                // Outlook collections are 1-based, hence the loop runs from 1 to Count inclusive.
                for (int currentSelection = 1; currentSelection <= selection.Count; currentSelection++)
                {
                    // Items that are not contacts, such as mail items, are skipped without a log
                    // line.
                    contactItem = selection[currentSelection] as ContactItem;
                    if (contactItem != null)
                    {
                        try
                        {
                            out_olContactItem(contactItem);
                        }
                        catch (Exception ex)
                        {
                            // An exception from one contact marks the whole Build as failed, but
                            // recipients already added for earlier contacts stay in the list.
                            this.BuildSucceeded = false;
                            this.Fire_Out_Log_Error(string.Format("{0}Iterate_OlContact_Items Exception: {1}", this.LogPrefix, ex));
                        }
                        // Each contact is released as soon as it has been processed, whether or
                        // not the callback threw.
                        ReleaseComObjectSafe.Execute(new object[] { contactItem });
                        // Nulled after release so the finally block does not release it a second
                        // time; it is still set there only if the loop was interrupted.
                        contactItem = null;
                    }
                }
            }
            catch (Exception ex)
            {
                this.BuildSucceeded = false;
                this.Fire_Out_Log_Error(string.Format("{0}Iterate_OlContact_Items Exception: {1}", this.LogPrefix, ex));
            }
            finally
            {
                // Clean up
                ReleaseComObjectSafe.Execute(new object[] { selection, explorer, contactItem });
            }
        }

        private void Assign_Values_Common(ContactItem a_olContactItem, XsDnRecipient a_recipient)
        {
            a_recipient.Company = this.Get_Value_Save(a_olContactItem.CompanyName);
            a_recipient.Department = this.Get_Value_Save(a_olContactItem.Department);
            a_recipient.FirstName = this.Get_Value_Save(a_olContactItem.FirstName);
            a_recipient.LastName = this.Get_Value_Save(a_olContactItem.LastName);
        }

        /// <summary>
        /// Returns the value unchanged, or an empty string for null or empty, so the recipient
        /// fields are never null.
        /// </summary>
        protected string Get_Value_Save(String a_value)
        {
            if (!String.IsNullOrEmpty(a_value))
            {
                return a_value;
            }
            return string.Empty;
        }

        #endregion
    }
}

/*
 * Builds an item of type T from the contacts currently selected in Outlook's active explorer.
 * Build creates a new T, then walks each selected ContactItem. For every valid contact it creates
 * Count_Of_Recipients recipients, fills in the common name and company fields followed by the
 * subclass's specific ones, and collects them in a list. When preDefined is true, the list is
 * handed to Assign_Recipients. Either way, the item is then passed to out_Item. Subclasses supply
 * the validation, the recipient count, the specific values, the domain and the log prefix, and can
 * mark the build as failed through BuildSucceeded.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Office.Interop.Outlook;
using AddinOutlookApp;
using CALBEREL.AddIn.Common;
using CALBEREL.Component.contracts.XpSendDotNet;

namespace AddInOutlookApp.UM.UMItemBuilder
{
    internal abstract class UmItemBuilderBase<T> where T : new()
    {
        /// <summary>
        /// Subclasses can only set this flag, usually to false from their callbacks. Build resets
        /// it to true on each call and returns it at the end.
        /// </summary>
        protected bool BuildSucceeded { private get; set; }

        public event System.Action<string> Out_Log_Debug;
        public event System.Action<string> Out_Log_Error;

        /// <summary>
        /// Replaced with a new T at the start of each Build, so subclass callbacks fill in the item
        /// for the current build only.
        /// </summary>
        protected    T    m_item;

        protected abstract string LogPrefix         { get; }

        protected abstract bool Valid                      (ContactItem a_olContactItem);
        protected abstract int  Count_Of_Recipients        (ContactItem a_olContactItem);
        protected abstract void Assign_Values_Specific     (ContactItem a_olContactItem, XsDnRecipient     a_recipient);
        protected abstract void Assign_Recipients          (List<XsDnRecipient> a_recipients);

        protected abstract string Domain { get; } 

        protected void Fire_Out_Log_Debug(string a_msg)
        {
            Out_Log_Debug?.Invoke(a_msg);
        }
        
        protected void Fire_Out_Log_Error(string a_msg)
        {
            Out_Log_Error?.Invoke(a_msg);
        }

        /// <summary>
        /// Runs synchronously: out_Item receives m_item before Build returns. If preDefined is
        /// false, recipients are still collected and logged but never handed to Assign_Recipients.
        /// </summary>
        public bool Build(bool preDefined, System.Action<T> out_Item)
        {
            m_item = new T();
            BuildSucceeded = true;

            var recipients = new System.Collections.Generic.List<XsDnRecipient>();

            // A hook that runs after m_item and BuildSucceeded are reset but before any contact is
            // read. It does nothing by default.
            Before_Iterate_OlContact_Items();

            Iterate_OlContact_Items(contact =>
            {
                if (Valid(contact))
                {
                    // Each of the count recipients gets the same common values first, and then
                    // Assign_Values_Specific runs on it. A count of 0 adds nothing for that
                    // contact.
                    int count = Count_Of_Recipients(contact);

                    for (int i = 0; i < count; ++i)
                    {
                        var recipient = new XsDnRecipient();

                        Assign_Values_Common(contact, recipient);
                        Assign_Values_Specific(contact, recipient);

                        Fire_Out_Log_Debug(LogPrefix + "Add Recipient: " + recipient);

                        recipients.Add(recipient);
                    }
                }
                else
                {
                    Fire_Out_Log_Debug(LogPrefix + " OLContactItem is invalid");
                }
            });
            
            if (preDefined)
            {
                Assign_Recipients(recipients);
            }

            out_Item(m_item);

            return BuildSucceeded;
        }

        protected virtual void Before_Iterate_OlContact_Items() { /*nop*/ }

        void Iterate_OlContact_Items(System.Action<ContactItem> out_olContactItem)
        {
            Explorer  explorer = null;
            Selection selection = null;
            ContactItem contact = null;

            try 
            {
                // Failures from the Outlook calls here or from the callbacks land in the catch
                // below; they are logged, the walk stops, and Build still goes on to
                // Assign_Recipients and out_Item.
                explorer = AddinModule.CurrentInstance.OutlookApp.ActiveExplorer();
                selection = explorer.Selection;

                if (selection == null)
                {
                    Fire_Out_Log_Debug(LogPrefix + "No Outlook ContactItem selected");
                    return;
                }

                // Outlook's Selection is indexed from 1, so the loop runs from 1 to Count
                // inclusive.
                for (int i = 1; i <= selection.Count; ++i)
                {
                    // Selected items that are not a ContactItem, such as a distribution list or mail
                    // item, are skipped and the walk goes on with the next item.
                    contact = selection[i] as ContactItem;
                    if (contact == null)
                        continue;
                
                    // The contact is released right after the callback, so the callback must not
                    // keep the reference for later use.
                    out_olContactItem(contact);

                    ReleaseComObjectSafe.Execute(contact);
                }
            }
            catch (System.Exception ex) 
            {
                Fire_Out_Log_Error($"{LogPrefix}Iterate_OlContact_Items Exception: {ex}");
            }
            finally
            {
                // Runs on every exit, including the early return for a null selection, so the
                // explorer and selection are always handed back to ReleaseComObjectSafe.
                ReleaseComObjectSafe.Execute(selection, explorer, contact);
            }
        }

        void Assign_Values_Common(ContactItem a_olContactItem, XsDnRecipient a_recipient)
        {
            a_recipient.Company    = Get_Value_Save(a_olContactItem.CompanyName);
            a_recipient.Department = Get_Value_Save(a_olContactItem.Department);
            a_recipient.FirstName  = Get_Value_Save(a_olContactItem.FirstName);
            a_recipient.LastName   = Get_Value_Save(a_olContactItem.LastName);
        }

        /// <summary>
        /// Turns null into string.Empty and otherwise returns the value unchanged.
        /// </summary>
        protected string Get_Value_Save(string a_value) { return string.IsNullOrEmpty(a_value) ? string.Empty : a_value; }
  
        /// <summary>
        /// Returns false without calling the resolver when a_number is null or empty. Otherwise it
        /// passes the contact's names, the cleaned number and Domain as delegates, and calls
        /// out_Prepared and returns true only if a non-empty result comes back.
        /// </summary>
        protected bool Try_Get_Prepared_PhoneNumber(ContactItem a_olContactItem, string a_number, System.Action<string> out_Prepared)
        {
            bool result = false;
            string preparedNumber = string.Empty;

            if (string.IsNullOrEmpty(a_number))
                return result;
            
            SearchAndResolveContacts.GetName4To.Execute(
                () => a_olContactItem.FirstName,
                () => a_olContactItem.LastName,
                () => Remove_Invalid_Chars_From_Number(a_number),
                () => Domain,
                x => { preparedNumber = x; });

            if (!string.IsNullOrEmpty(preparedNumber))
            {
                out_Prepared(preparedNumber);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Keeps only numeric characters and '+', '*' and '#'. For example, "+49 (30) 123-45"
        /// becomes "+493012345". char.IsNumber also accepts non-ASCII numeric characters, and null
        /// input gives an empty string.
        /// </summary>
        string Remove_Invalid_Chars_From_Number(string a_dirtyNumber)
        {
            string input = Get_Value_Save(a_dirtyNumber).Replace("(", "").Replace(")", "").Replace(" ", "");

            var sb = new StringBuilder();
            foreach (char t in input
                         .Where(t => char.IsNumber(t) || t == '+' || t == '*' || t == '#'))
            {
                sb.Append(t);
            }
            return sb.ToString();
        }
    }
}

/*
 * Builds and runs the journal and contact commands for creating a contact from a journal entry and
 * for sending a contact as a vCard. When the create-contact command is added to a toolbar, a
 * callback works out which contact adapters can take a new contact and stores them in the command
 * container under "ContactShowAdapters". ExecuteNewContact later reads the chosen adapter from the
 * command data under "ContactGetSelectedAdapter". It then either opens the contact-card editor for
 * roster adapters or creates and saves a provider contact directly. The journal entry's
 * communication state decides whether the partner number goes into the fax, mobile or company
 * field.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Journal;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewControllerMessages;
using CALBEREL.XPhone.ViewModel.Dashboard;
using CALBEREL.XPhone.ViewModel.ViewModels;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace CALBEREL.XPhone.ViewModel.CommandProviders
{
	/// <summary>
	/// Contact-Commands
	/// </summary>
	partial class CommandProvider
	{
        /// <summary>
        /// Passed to CheckInstalledByProgId when the create-contact command is added; an Outlook
        /// adapter is offered only if a COM type is registered under this ProgID.
        /// </summary>
        private const string ProgIdOutlook = "Outlook.Application";
        /// <summary>
        /// Same role for Notes adapters: they are offered only if this ProgID resolves to a
        /// registered COM type.
        /// </summary>
        private const string ProgIdNotes = "Notes.NotesSession";



        #region Execute
        /// <summary>
        /// Creates a contact for the journal entry's unresolved partner in the adapter the user
        /// picked. Roster adapters go to the interactive editor; every other adapter gets a contact
        /// saved directly, with the number placed by IsFaxNumber and IsSmsNumber.
        /// </summary>
        private static async Task ExecuteNewContact(XPJournalEntry a_journalEntry, IATCommandData a_commandData)
        {
            IVDCAdapter adapter;
            try
            {
                // If the command data has no selected adapter, or it cannot be read, the failure
                // is only traced and nothing is created.
                adapter = a_commandData.GetCommandData<IVDCAdapter>("ContactGetSelectedAdapter");
            }
            catch (Exception exc)
            {
                MasterViewModel.Instance.Logger.TRACE(exc);
                return;
            }

            // An Outlook adapter ("MAPICF" or "CLTMAPI") cannot take a new contact unless an
            // OUTLOOK process exists, so the user is asked to start Outlook first.
            if (IsAdapterOutlook(adapter))
            {
                if(IsOutlookNotRunning())
                {
                    // This throw sits outside every try block in this method, so it faults the
                    // returned task instead of being traced here.
                    ThrowExceptionStartOutlook();
                }
            }

            // Roster adapters need a group choice from the user, so they use the contact-card
            // dialog and skip the direct save below.
            if(IsAdapterContactList(adapter))
            {
                OpenContactEditor(adapter, a_journalEntry);
                return;
            }

            try
            {
                var contact = await MasterViewModel.Instance.Contacts.CreateNewContactAsync(adapter);

                // The contact is put into edit mode so the number fields can be set. CancelEdit in
                // the finally block always leaves edit mode, whether the save succeeded or threw.
                var editable = contact.BeginEdit();
                try
                {
                    // The partner display name is used as the telephone number. Example: an entry
                    // with ComState InFax_Success and display name "0301234" puts tel "0301234"
                    // into CnoFax.
                    var cNo = new ATUri(a_journalEntry.PartnerDisplayNameFirst, ATUri.UriKind.Tel);
                    if (IsFaxNumber(a_journalEntry))
                    {
                        editable.CnoFax.Value = cNo;
                    }
                    else if (IsSmsNumber(a_journalEntry))
                    {
                        editable.CnoMobile.Value = cNo;
                    }
                    else
                    {
                        editable.CnoCompany.Value = cNo;
                    }

                    // User, call and partner-contact contexts are serialized and merged into one
                    // JSON string, which is handed to the save as provider-specific data.
                    var userJsonContext = DashboardContextConverter.CreateJsonCtxUser();
                    var callJsonContext = DashboardContextConverter.CreateJsonCtxCall(a_journalEntry);
                    var contactJsonContext = DashboardContextConverter.CreateJsonCtxContact(a_journalEntry.PartnerContact);

                    string json = DashboardContextConverter.MergeJsonContexts(userJsonContext, contactJsonContext, callJsonContext);
                    // The provider info is keyed by the adapter's own provider paired with the
                    // adapter, so the save can route the JSON to that adapter.
                    Dictionary<Tuple<VDCProvider, IVDCAdapter>, object> providerInfo = new Dictionary<Tuple<VDCProvider, IVDCAdapter>, object>
                    {
                        {new Tuple<VDCProvider, IVDCAdapter>(adapter.Provider, adapter), json}
                    };

                    await contact.SaveAsync(providerInfo);
                }
                finally
                {
                    contact.CancelEdit();
                }
            }
            catch (Exception exc)
            {
                MasterViewModel.Instance.Logger.TRACE(exc);
            }
        }

        /// <summary>
        /// Adapter types "MAPICF" and "CLTMAPI" count as Outlook.
        /// </summary>
        private static bool IsAdapterOutlook(IVDCAdapter adapter)
        {
            return adapter.AdapterType == "MAPICF" || adapter.AdapterType == "CLTMAPI";
        }

        /// <summary>
        /// Returns true only when no process named OUTLOOK is found. If the process query throws,
        /// the error is logged and the result stays false, so Outlook is then treated as running.
        /// </summary>
        private static bool IsOutlookNotRunning()
        {
            bool notRunning = false;
            try
            {
                notRunning = Process.GetProcessesByName("OUTLOOK").Length == 0;
            }
            catch (Exception exc)
            {
                MasterViewModel.Instance.Logger.ERROR(exc);
            }

            return notRunning;
        }

        /// <summary>
        /// Despite the variable name, this returns true when a process named "nlnotes" or
        /// "nlnotes.exe" exists, ignoring case. It returns false if the process scan throws.
        /// </summary>
        private static bool IsNotesRunning()
        {
            bool notRunning = false;
            try
            {
                notRunning = Process.GetProcesses().Any(a_process => a_process.ProcessName.ToLower().Equals("nlnotes")
                    || (a_process.ProcessName.ToLower().Equals("nlnotes.exe")));
            }
            catch (Exception exc)
            {
                MasterViewModel.Instance.Logger.ERROR(exc);
            }

            return notRunning;
        }

        private static void ThrowExceptionStartOutlook()
        {
            throw new Exception(Resource.Contact_StartOutlook);
        }

        /// <summary>
        /// The roster (contact list) adapter is recognised by the type "WELLKNOWNROSTER".
        /// </summary>
        private static bool IsAdapterContactList(IVDCAdapter adapter)
        {
            return adapter.AdapterType == "WELLKNOWNROSTER";
        }

        /// <summary>
        /// Opens a modal contact card prefilled with the partner number, lets the user pick a
        /// group, and hands the editor the provider info for the roster save. Any exception is
        /// shown to the user as an error message instead of being traced.
        /// </summary>
        private static void OpenContactEditor(IVDCAdapter adapter, XPJournalEntry journalEntry)
        {
            try
            {
                var contactCardModel = MasterViewModel.Instance.Contacts.CreateContactCardModelForNewContact();
                if (IsFaxNumber(journalEntry))
                {
                    contactCardModel.ContactEditor.EditableContact.CnoFax = journalEntry.PartnerDisplayNameFirst;
                }
                else if (IsSmsNumber(journalEntry))
                {
                    contactCardModel.ContactEditor.EditableContact.CnoMobile = journalEntry.PartnerDisplayNameFirst;
                }
                else
                {
                    contactCardModel.ContactEditor.EditableContact.CnoCompany = journalEntry.PartnerDisplayNameFirst;
                }

                // Only groups for which IsServerGroup is false are offered to the editor.
                var groups = MasterViewModel.Instance.Contacts.ContactList.GetAllMergedGroups().Where(g => !g.IsServerGroup());

                var viewModel = new ContactCardViewModel(contactCardModel) { ContactEditor = { Groups = groups } };
                Window contactCardWindow = null;
                // The window is only delivered through the callback. The lines below dereference
                // contactCardWindow, so the view factory must invoke the callback before Send
                // returns.
                Messenger.Default.Send(ViewFactoryCallbackMessage.CreateContactCard(a_wnd => contactCardWindow = a_wnd,
                    viewModel, Application.Current.MainWindow));

                contactCardWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                contactCardWindow.Topmost = true;

                EventHandler<XPContactCardContactEditorLeftEventArgs> handler;
                // The handler receives a getter for SelectedGroup, so it reads the group chosen
                // when editing ends, not the group at this moment.
                AddContactToGroupViewModel.EditorOnEditModeLeft(contactCardWindow,
                    () => viewModel.ContactEditor.SelectedGroup, out handler);

                // SelectedGroup is read once here, when the dictionary is built, and paired with
                // the Roster provider and the given adapter.
                Dictionary<Tuple<VDCProvider, IVDCAdapter>, object> providerInfo = new Dictionary<Tuple<VDCProvider, IVDCAdapter>, object>
                        {
                            {new Tuple<VDCProvider, IVDCAdapter> (VDCProvider.Roster,
                                    adapter), viewModel.ContactEditor.SelectedGroup}
                        };

                viewModel.ContactEditor.Editor.ProviderInfo = providerInfo;
                // The handler is attached just before the modal ShowDialog and detached right
                // after it. It therefore only sees edit-mode exits while the dialog is open.
                viewModel.ContactEditor.Editor.EditModeLeft += handler;

                contactCardWindow.ShowDialog();

                viewModel.ContactEditor.Editor.EditModeLeft -= handler;

                viewModel.SafeDispose();
            }
            catch (Exception exc)
            {
                Messenger.Default.Send(exc.GetDetailedMessage(MasterViewModel.Instance.Logger), MessengerToken.ShowError);
            }
        }

        /// <summary>
        /// The four incoming-fax states (error, success, not my device, ringing) count as fax.
        /// Outgoing fax states do not.
        /// </summary>
        private static bool IsFaxNumber(XPJournalEntry a_journalEntry)
        {
            return a_journalEntry.BaseEntry.ComState == ATComStateEnum.InFax_Error
                                                            || a_journalEntry.BaseEntry.ComState == ATComStateEnum.InFax_Success
                                                            || a_journalEntry.BaseEntry.ComState == ATComStateEnum.InFax_NotMyDevice
                                                            || a_journalEntry.BaseEntry.ComState == ATComStateEnum.InFax_Ringing;
        }

        /// <summary>
        /// Incoming SMS success and report, plus outgoing SMS reply, count as SMS. This check runs
        /// only after the fax check fails.
        /// </summary>
        private static bool IsSmsNumber(XPJournalEntry a_journalEntry)
        {
            return a_journalEntry.BaseEntry.ComState == ATComStateEnum.InSms_Success
                    || a_journalEntry.BaseEntry.ComState == ATComStateEnum.InSms_Report
                    || a_journalEntry.BaseEntry.ComState == ATComStateEnum.OutSms_Reply;
        }
        #endregion

        #region CanExecute
        /// <summary>
        /// Conference and group-chat entries have no single partner to save, so the command is
        /// hidden for them. Otherwise it shows only for an unresolved partner whose display name
        /// contains a numeric character.
        /// </summary>
        private static bool IsVisibleCreateContact(XPJournalEntry a_journalEntry, IATCommandData a_commandData)
        {
            if (JournalEnumConverter.IsConference(a_journalEntry.BaseEntry.ComState))
            {
                return false;
            }

            if (JournalEnumConverter.IsGroupChat(a_journalEntry.BaseEntry.ComState))
            {
                return false;
            }

            return !IsResolved(a_journalEntry)
                && DisplayNameContainsANumber(a_journalEntry);
        }

        private static bool IsResolved(XPJournalEntry a_journalEntry)
        {
            return a_journalEntry.PartnerContact != null;
        }

        /// <summary>
        /// The scan stops at the first character that Char.IsNumber accepts. Example: "+49 30 1"
        /// returns true at '4'; "Reception" returns false.
        /// </summary>
        private static bool DisplayNameContainsANumber(XPJournalEntry a_journalEntry)
        {
            string displayName = a_journalEntry.PartnerDisplayNameFirst;
            for (int i = 0; i < displayName.Length; i++)
            {
                if (Char.IsNumber(displayName[i]))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True only when the default mail client is Outlook or Notes, the two clients
        /// ExecuteSendContactAsVcf can dispatch to.
        /// </summary>
        private static bool CheckDefaultMailApp()
        {
            var defaultMailApp = Common.GetDefaultMailClient.Execute();
            if (defaultMailApp == Common.EnDefaultMailClient.Outlook
                 || defaultMailApp == Common.EnDefaultMailClient.Notes)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Type.GetTypeFromProgID returns null when no COM class is registered for the ProgID, so a
        /// non-null result means the client is installed.
        /// </summary>
        private static bool CheckInstalledByProgId(string a_progId)
        {
            Type outlookType = Type.GetTypeFromProgID(a_progId);
            return null != outlookType && outlookType != default(Type);
        }
        #endregion

        /// <summary>
        /// Adds the create-contact command as a secondary command. The callback builds the list of
        /// offered adapters, and exceptions from either step are only traced.
        /// </summary>
        private void AddCreateContactCommandIfPossible(IXPCommandToolbar a_toolbar, XPJournalEntry a_context)
        {
            try
            {
                a_toolbar.AddCommand(CreateContactCommand, a_context, ATCommandMode.Secondary,
                    ((entry, container) =>
                    {
                        try
                        {
                            // The installation checks run once per callback invocation, not once
                            // per adapter.
                            var adapters = new List<IVDCAdapter>();
                            bool isOutlookInstalled = CheckInstalledByProgId(ProgIdOutlook);
                            bool isNotesInstalled = CheckInstalledByProgId(ProgIdNotes);

                            // add all adapters
                            MasterViewModel.Instance.Contacts.Adapters
                                .Where(DoesProviderSupportsCreateContact).ForEach(
                                a =>
                                {
                                    bool add = false;

                                    // An adapter is added when any of the three checks passes.
                                    // Example: a provider-Outlook adapter of type "CLTMAPI" is
                                    // skipped when the Outlook ProgID is not registered.
                                    if (IsAdapterNotes(a))
                                    {
                                        if(isNotesInstalled)
                                        {
                                            add = true;
                                        }
                                    }

                                    if (IsAdapterOutlook(a))
                                    {
                                        if (isOutlookInstalled)
                                        {
                                            add = true;
                                        }
                                    }

                                    // Roster adapters need no installed client, so they are always
                                    // added once the provider filter has passed them.
                                    if (IsAdapterContactList(a))
                                    {
                                        add = true;
                                    }

                                    if (add)
                                    {
                                        adapters.Add(a);
                                    }

                                }
                            );

                            // save list of adapters in command context
                            container.SetValue("ContactShowAdapters", adapters);
                        }
                        catch (Exception exc)
                        {
                            MasterViewModel.Instance.Logger.TRACE(exc);
                        }
                    }), ATCommandId.JournalCreateContact);
            }
            catch (Exception exc)
            {
                MasterViewModel.Instance.Logger.TRACE(exc);
            }
        }

        /// <summary>
        /// Only Notes, Outlook and Roster providers pass. Adapters of other providers are never
        /// offered, whatever their type.
        /// </summary>
        private static bool DoesProviderSupportsCreateContact(IVDCAdapter a)
        {
            return a.Provider == VDCProvider.Notes || a.Provider == VDCProvider.Outlook
                    || a.Provider == VDCProvider.Roster;
        }

        private static bool IsAdapterNotes(IVDCAdapter adapter)
        {
            return adapter.AdapterType == "NOTES_PRIVATE" || adapter.AdapterType == "NOTES_PUBLIC";
        }

        private void AddSendContactAsVcfCommandIfPossible(IXPCommandToolbar a_toolbar, XPJournalEntry a_context)
        {
            DoAddSendContactAsVcfCommandIfPossible(a_toolbar, SendContactAsVcfJournalCommand, a_context);
        }

        private void AddSendContactAsVcfCommandIfPossible(IXPCommandToolbar a_toolbar, XPContact a_context)
        {
            DoAddSendContactAsVcfCommandIfPossible(a_toolbar, SendContactAsVcfContactCommand, a_context);
        }

        /// <summary>
        /// Both overloads share this method and differ only in the command instance and the context
        /// type. No can-execute callback is passed.
        /// </summary>
        private void DoAddSendContactAsVcfCommandIfPossible<T>(IXPCommandToolbar a_toolbar, ATCommand a_command, T a_context) where T : class
        {
            try
            {
                a_toolbar.AddCommand(a_command, a_context, ATCommandMode.Secondary, null, ATCommandId.SendContactAsVcf);
            }
            catch (Exception exc)
            {
                MasterViewModel.Instance.Logger.TRACE(exc);
            }
        }

        /// <summary>
        /// True as soon as one of display name, name, company or company number is non-empty,
        /// checked in that order. A null contact or base contact gives false.
        /// </summary>
        private static bool ContainsRequiredValues(XPContact a_contact)
        {
            if (a_contact?.BaseContact == null)
            {
                return false;
            }

            if (a_contact.BaseContact.DisplayName != null && !string.IsNullOrEmpty(a_contact.BaseContact.DisplayName.Value))
            {
                return true;
            }

            if (a_contact.BaseContact.Name != null && !string.IsNullOrEmpty(a_contact.BaseContact.Name.Value))
            {
                return true;
            }

            if (a_contact.BaseContact.Company != null && !string.IsNullOrEmpty(a_contact.BaseContact.Company.Value))
            {
                return true;
            }

            if (a_contact.BaseContact.CnoCompany != null && !string.IsNullOrEmpty(a_contact.BaseContact.CnoCompany.Value.Number))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends the partner as a vCard through the default mail client. A resolved partner is sent
        /// as its stored contact; an unresolved one is sent as a minimal contact.
        /// </summary>
        private static Task ExecuteSendContactAsVcf(XPJournalEntry a_journalEntry, IATCommandData a_commandData)
        {
            VDCContact createContact = null;
            if (a_journalEntry.PartnerContact?.BaseContact != null)
            {
                createContact = a_journalEntry.PartnerContact.BaseContact;
            }
            else
            {
                // The minimal contact holds one "telephoneNumber" field, which carries the partner
                // display name.
                createContact = new VDCContact(null, new List<VDCField>()
                {
                    new VDCFieldCallNumber("telephoneNumber", a_journalEntry.PartnerDisplayNameFirst)
                });
            }

            // Notes is checked before Outlook. Any other default client falls through to the null
            // return below.
            Common.EnDefaultMailClient defaultMailApp = Common.GetDefaultMailClient.Execute();
            if(defaultMailApp == Common.EnDefaultMailClient.Notes)
            {
                return ExecuteSendContractAsVcfViaNotes(createContact);
            }
            if (defaultMailApp == Common.EnDefaultMailClient.Outlook)
            {
                return DoExecuteSendContactAsVcfViaOutlook(createContact);
            }

            return null;
        }
    }
}

/*
 * Adds toolbar commands for three kinds of context and tears the provider down on disposal. For an
 * empty context, a toast, or a list of contacts, each AddCommand overload maps a command id to one
 * of the provider's command objects and adds it to the given toolbar. Some mappings add the
 * command only when a visibility, permission or setting check passes, and ids an overload does not
 * handle add nothing. Dispose unregisters the provider from the default messenger, clears the
 * shared command collections, and disposes up to three observers.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Journal;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Telephony;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewModel.Classes;
using GalaSoft.MvvmLight.Messaging;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows.Controls;

namespace CALBEREL.XPhone.ViewModel.CommandProviders
{
    public partial class CommandProvider : IXPCommandProvider<XPContact>, IXPCommandProvider<XPJournalEntry>, IXPCommandProvider<XPCMember>, IXPCommandProvider<XPConversation>, IXPCommandProvider<Tuple<XPContact, string>>, IXPCommandProvider<string>,
        IXPCommandProvider<CLSGroup>, IXPCommandProvider<XPEmptyContext>, IXPCommandProvider<XPJournalToast>, IXPCommandProvider<XPFederationContactRequest>, IXPCommandProvider<Label>, IXPCommandProvider<XPCToast>,
        IXPCommandProvider<IEnumerable<XPContact>>, IDisposable
    {       
        #region IXPCommandProvider

        /// <summary>
        /// For a context-free toolbar, each listed id adds its command; any other id falls through
        /// the switch and adds nothing. The first six cases either delegate or gate the command
        /// behind a check, and a failed check adds no entry; every case from CreateOutlookMeeting
        /// on adds its command unconditionally.
        /// </summary>
        public void AddCommand(ATCommandId a_commandId, XPEmptyContext a_context, IXPCommandToolbar a_toolbar)
        {
            switch (a_commandId)
            {
                case ATCommandId.UmNewFax:
                    {
                        // The UmNewFax and UmNewSms helpers receive only the toolbar, not the
                        // context.
                        AddUmNewFaxCommand(a_toolbar);
                        return;
                    }
                case ATCommandId.UmNewSms:
                    {
                        AddUmNewSmsCommand(a_toolbar);
                        return;
                    }
                case ATCommandId.NewEmptySms:
                    {
                        // The empty context has no contact and no command data, so the visibility
                        // check is called with null for both; when it reports false the toolbar
                        // stays unchanged.
                        if (!IsVisibleUmSendSms(null, null))
                        {
                            return;
                        }

                        a_toolbar.AddCommand(NewSmsCommand, a_context);
                        return;
                    }
                case ATCommandId.NewEmptyFax:
                    {
                        if (!IsVisibleUmSendFax(null, null))
                        {
                            return;
                        }

                        a_toolbar.AddCommand(NewFaxCommand, a_context);
                        return;
                    }
                case ATCommandId.OpenAnalyticsWebsite:
                    {
                        // Only a user for whom IsUserAnalyticsTeamleader returns true gets this
                        // entry.
                        if (!IsUserAnalyticsTeamleader())
                        {
                            return;
                        }

                        a_toolbar.AddCommand(OpenAnalyticsWebsiteCommand, a_context);
                        return;
                    }
                case ATCommandId.StartTeamPanel:
                    {
                        if (!IsUserAllowedToStartTeamPanel())
                        {
                            // Leaving the switch here ends the method, so nothing is added, the
                            // same outcome as the return used by the other gated cases.
                            break;
                        }

                        a_toolbar.AddCommand(StartTeamPanelCommand, a_context);
                        return;
                    }
                case ATCommandId.CreateOutlookMeeting:
                    a_toolbar.AddCommand(CreateOutlookMeetingCommand, a_context);
                    break;
                case ATCommandId.CreateOffice365Meeting:
                    a_toolbar.AddCommand(CreateOffice365MeetingCommand, a_context);
                    break;
                case ATCommandId.CreateNotesMeeting:
                    a_toolbar.AddCommand(CreateNotesMeetingCommand, a_context);
                    break;
                case ATCommandId.Undo:
                    a_toolbar.AddCommand(UndoCommand, a_context);
                    break;
                case ATCommandId.Cut:
                    a_toolbar.AddCommand(CutCommand, a_context);
                    break;
                case ATCommandId.Copy:
                	a_toolbar.AddCommand(CopyCommand, a_context);
                    break;
                case ATCommandId.Paste:
                	a_toolbar.AddCommand(PasteCommand, a_context);
                    break;
                case ATCommandId.PasteExecute:
                    a_toolbar.AddCommand(PasteExecuteCommand, a_context);
                    break;
                case ATCommandId.Delete:
                	a_toolbar.AddCommand(DeleteCommand, a_context);
                    break;
                case ATCommandId.SelectAll:
					a_toolbar.AddCommand(SelectAllCommand, a_context);
                    break;
                case ATCommandId.CutImage:
                    a_toolbar.AddCommand(CutImageCommand, a_context);
                    break;
                case ATCommandId.CopyImage:
                    a_toolbar.AddCommand(CopyImageCommand, a_context);
                    break;
                case ATCommandId.PasteImage:
                    a_toolbar.AddCommand(PasteImageCommand, a_context);
                    break;
                case ATCommandId.DeleteImage:
                    a_toolbar.AddCommand(DeleteImageCommand, a_context);
                    break;
                case ATCommandId.UploadVoicemailFileCommand:
                    // Both voicemail file commands are added with ATCommandMode.PreferredRefresh;
                    // every other case in this switch uses the overload without a mode.
                    a_toolbar.AddCommand(UploadVoicemailFileCommand, a_context, ATCommandMode.PreferredRefresh);
                    break;
                case ATCommandId.DownloadVoicemailFileCommand:
                    a_toolbar.AddCommand(DownloadVoicemailFileCommand, a_context, ATCommandMode.PreferredRefresh);
                    break;
                case ATCommandId.MainWindowDropDown:
                    // This id is registered as a drop-down tied to the MainWindowDropDown toolbar
                    // id rather than as a plain command.
                    a_toolbar.AddDropDownCommand(MainWindowDropDownCommand, XPCommandToolbarId.MainWindowDropDown, a_context);
                    break;
                case ATCommandId.UserConfiguration:
                    a_toolbar.AddCommand(UserConfigurationCommand, a_context);
                    break;
                case ATCommandId.VideoTutorials:
                    a_toolbar.AddCommand(VideoTutorialsCommand, a_context);
                    break;
                case ATCommandId.Feedback:
                    a_toolbar.AddCommand(FeedbackCommand, a_context);
                    break;
                case ATCommandId.Help:
                    a_toolbar.AddCommand(HelpCommand, a_context);
                    break;
                case ATCommandId.ApplicationClose:
                    a_toolbar.AddCommand(ApplicationCloseCommand, a_context);
                    break;
            }
        }

        /// <summary>
        /// For a toast, JoinWebMeeting is always added when requested. CopyWebMeetingUrl is added
        /// only while the meeting settings allow it, and any other id adds nothing.
        /// </summary>
        public void AddCommand(ATCommandId a_commandId, XPCToast a_context, IXPCommandToolbar a_toolbar)
        {
            switch (a_commandId)
            {
                case ATCommandId.JoinWebMeeting:
                    a_toolbar.AddCommand(JoinWebMeetingCommand, a_context);
                    break;
                case ATCommandId.CopyWebMeetingUrl:
                    // The unbraced if governs only the AddCommand call below it, so the break runs
                    // whether or not the flag is set.
                    if(MasterViewModel.Instance.Meeting.ShowMeetingToastCopyUrlCommand)
                    a_toolbar.AddCommand(CopyWebMeetingUrlCommand, a_context);
                    break;
            }

        }

        /// <summary>
        /// A null toolbar is rejected before the switch, so the exception is thrown even for ids
        /// this overload would ignore. Only CreateWebMeetingHidden is handled, and the whole
        /// contact sequence is passed as that command's context.
        /// </summary>
        public void AddCommand(ATCommandId a_commandId, IEnumerable<XPContact> a_context, IXPCommandToolbar a_toolbar)
        {
            if(a_toolbar == null)
            {
                throw new ArgumentNullException(nameof(a_toolbar));
            }

            switch (a_commandId)
            {
                case ATCommandId.CreateWebMeetingHidden:
                    a_toolbar.AddCommand(CreateWebMeetingHiddenCommand, a_context);
                    break;
            }
        }
        #endregion

        #region IDisposable

        /// <summary>
        /// Unregistering from the messenger comes first, so no messages reach this provider while
        /// its state is being cleared. The null-conditional calls allow either command collection
        /// to be absent.
        /// </summary>
        public void Dispose()
        {
            Messenger.Default.Unregister(this);
            ProviderCommands?.Clear();
            LastExecutedCommands?.Clear();

            // Each observer is read into a local once, then null-checked and handed to
            // SafeDispose. The same pattern is repeated for both property observers.
            var observer = _observer;
            if (observer != null)
            {
                ATCSServices.SafeDispose(observer);
            }

            var propertyObserver = PropertyObserver;
            if (propertyObserver != null)
            {
                ATCSServices.SafeDispose(propertyObserver);
            }

            var propertyObserverForChatShow = PropertyObserverForChatShow;
            if (propertyObserverForChatShow != null)
            {
                ATCSServices.SafeDispose(propertyObserverForChatShow);
            }
        }

        #endregion

    }
}

/*
 * Opens contact cards from several kinds of context and decides when the conversation variant of
 * that command is available. Each Execute method builds a contact card model from its context (a
 * contact, a journal entry, a conversation's primary member or a conversation member) and wraps it
 * with the owner window and execution source taken from the command data. It then sends the
 * OpenContactCard state to the application controller and only afterwards loads the card's content
 * on a thread-pool thread. The conversation CanExecute check depends on the primary member's
 * Contact and the conversation's IsConference. The two property handlers at the end re-raise
 * CanExecute when either property changes, so the command state keeps up with them.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using GalaSoft.MvvmLight.Messaging;
using System.Windows;

using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.VDir.Contacts;

using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Classes.CommonDeclarations;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewModel.MessengerArgs;

using TaskWithResult = System.Threading.Tasks.Task<bool>;

namespace CALBEREL.XPhone.ViewModel.CommandProviders
{
    public partial class CommandProvider
    {

        /// <summary>
        /// Assigned in the constructor, which routes XPCMember.Contact and
        /// XPConversation.IsConference changes to the two handlers at the end of this part.
        /// </summary>
        private readonly ATPropertyObserver PropertyObserver;

        /// <summary>
        /// A null member raises a NullReferenceException here, which is logged and rethrown instead
        /// of being reported as false.
        /// </summary>
        private static bool CanExecuteOpenContactCardWithXPCMember(XPCMember a_xpcMember, IATCommandData a_atCommandData)
        {
            try
            {
                return a_xpcMember.Contact != null;
            }
            catch (Exception e)
            {
                App.Logger.ERROR(e);
                throw;
            }
        }

        /// <summary>
        /// Re-raises the IsVisible feature of the chat show command; any exception from that call
        /// is swallowed, so an observer callback never fails because of it.
        /// </summary>
        internal void RaiseVisibleFeatureChangedChat()
        {
            try
            {
                ChatShowCommand.RaiseFeaturesChanged(ATCommand.Feature.IsVisible);
            }
            catch
            {
               
            }           
        }

        /// <summary>
        /// Conferences never get a contact card; otherwise the command is available only when the
        /// primary member has a contact. A null conversation skips the conference test and yields
        /// false through GetFirstContact.
        /// </summary>
        private static bool CanExecuteOpenContactCardWithXPConversation(XPConversation a_conversation, IATCommandData a_atCommandData)
        {
            try
            {
                if (a_conversation != null && a_conversation.IsConference)
                {
                    return false;
                }

                return GetFirstContact(a_conversation) != null;
            }
            catch (Exception e)
            {
                App.Logger.ERROR(e);
                throw;
            }
        }

        /// <summary>
        /// A null conversation or a missing primary member yields null instead of throwing.
        /// </summary>
        private static XPContact GetFirstContact(XPConversation a_conversation)
        {
            XPCMember primary = a_conversation?.PrimaryMember;
            return primary?.Contact;
        }

        /// <summary>
        /// Sends the open request before the content loads, so the card appears first and is filled
        /// in the background. Like the other Execute methods here, it returns null rather than a
        /// Task.
        /// </summary>
        private static Task ExecuteOpenContactCardWithXPContact(XPContact a_contact, IATCommandData a_atCommandData)
        {
            XPContactCard contactCardModel = App.Contacts.CreateContactCardModel(a_contact);
            OpenContactCardArgs args = CreateContactCardArgs(contactCardModel, a_atCommandData);
            MasterViewModel.Instance.ApplicationController.Send(null, ApplicationControllerState.OpenContactCard, args);
            LoadContactCardContent(contactCardModel);
            return null;
        }

        private static Task ExecuteOpenContactCardWithXPJournalEntry(XPJournalEntry a_journalEntry, IATCommandData a_atCommandData)
        {
            XPContactCard contactCardModel = App.Journal.CreateContactCardModel(a_journalEntry);
            OpenContactCardArgs args = CreateContactCardArgs(contactCardModel, a_atCommandData);
            MasterViewModel.Instance.ApplicationController.Send(null, ApplicationControllerState.OpenContactCard, args);
            LoadContactCardContent(contactCardModel);
            return null;
        }

        /// <summary>
        /// When the conversation or its primary member is null, nothing is opened and no error is
        /// raised.
        /// </summary>
        private static Task ExecuteOpenContactCardWithXPConversation(XPConversation a_conversation, IATCommandData a_atCommandData)
        {
            XPCMember primary = a_conversation?.PrimaryMember;

            if (primary != null)
            {
                XPContactCard contactCardModel = primary.CreateContactCardModel();
                OpenContactCardArgs args = CreateContactCardArgs(contactCardModel, a_atCommandData);
                MasterViewModel.Instance.ApplicationController.Send(null, ApplicationControllerState.OpenContactCard, args);
                LoadContactCardContent(contactCardModel);
            }

            return null;
        }

        private static Task ExecuteOpenContactCardWithXPCMember(XPCMember a_xpcMember, IATCommandData a_atCommandData)
        {
            // Assumes a non-null Contact, which is what CanExecuteOpenContactCardWithXPCMember
            // checks.
            XPContactCard contactCardModel = App.Contacts.CreateContactCardModel(a_xpcMember.Contact);
            OpenContactCardArgs args = CreateContactCardArgs(contactCardModel, a_atCommandData);
            MasterViewModel.Instance.ApplicationController.Send(null, ApplicationControllerState.OpenContactCard, args);
            LoadContactCardContent(contactCardModel);
            return null;
        }
        
        /// <summary>
        /// Both entries are optional: a missing owner falls back to the application's main window,
        /// and a missing source falls back to Default. ExecutedFromTeamPanel is true only for
        /// ConversationView, so Default gives false.
        /// </summary>
        private static OpenContactCardArgs CreateContactCardArgs(XPContactCard model, IATCommandData commandData)
        {
            Window owner = commandData.GetCommandData("CommandOwnerWindow", Application.Current.MainWindow);
            CommandExecutionSource source = commandData.GetCommandData("CommandExecutionSource", CommandExecutionSource.Default);
            return new OpenContactCardArgs
            {
                Model = model,
                ExecutedFromTeamPanel = source == CommandExecutionSource.ConversationView,
                Owner = owner
            };
        }

        /// <summary>
        /// Loads on a thread-pool thread so the caller is not blocked; property-change
        /// notifications stay suspended until the token is disposed.
        /// </summary>
        private static void LoadContactCardContent(XPContactCard a_contactCard)
        {
            ThreadPool.QueueUserWorkItem((object a_state) =>
            {
                var suspended = a_contactCard.SuspendPropertyChanged();
                a_contactCard.LoadAndDisplayInitContactInBackground();

                // When animations run (frame rate above 0), the release of notifications waits 100
                // ms after loading; at 0 they are released right after loading.
                if (AnimationHelper.DesiredFrameRate > 0)
                {
                    Thread.Sleep(100);
                }

                suspended.Dispose();
            });
        }

        /// <summary>
        /// The member's Contact decides the CanExecute result through GetFirstContact, so a change
        /// must re-evaluate it.
        /// </summary>
        private static void OnConversationContactChanged(XPCMember a_member, System.ComponentModel.PropertyChangedEventArgs a_args)
        {
            OpenContactCardWithXPConversationCommand.RaiseFeaturesChanged(ATCommand.Feature.CanExecute);
        }

        /// <summary>
        /// IsConference decides whether the command is blocked, so a change must re-evaluate
        /// CanExecute.
        /// </summary>
        private static void OnConversationConferenceChanged(XPConversation a_conversation, System.ComponentModel.PropertyChangedEventArgs a_args)
        {
            OpenContactCardWithXPConversationCommand.RaiseFeaturesChanged(ATCommand.Feature.CanExecute);
        }
    }
}

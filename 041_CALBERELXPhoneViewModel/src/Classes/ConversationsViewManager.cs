/*
 * Tracks how each conversation is shown, either as a tab (navigation item) in the main window or
 * as its own pop-out window, using a state machine that keeps one token per conversation. Create
 * adds the navigation item, registers the conversation in Init and then issues create and activate
 * commands that depend on direction and configuration. Remove undoes this, closing any pop-out
 * window and the end-call control. Commands go to MoveNext with the conversation, and the
 * OnNextState override turns each transition into window work. A conversation's pop-out window is
 * stored in its ConversationViewState, which the getter and setter here share.
 */
namespace CALBEREL.XPhone.ViewModel.Classes
{

    #region Using...

    using CALBEREL.Atlas.Model;
    using CALBEREL.XPhone.Enums;
    using CALBEREL.XPhone.Extensions;
    using CALBEREL.XPhone.Interfaces;
    using CALBEREL.XPhone.Model;
    using CALBEREL.XPhone.Model.Converter;
    using CALBEREL.XPhone.Properties;
    using CALBEREL.XPhone.ViewControllerMessages;
    using CALBEREL.XPhone.ViewModel.ViewModels;
    using GalaSoft.MvvmLight.Messaging;
    using System;
    using CALBEREL.Atlas;
    using CALBEREL.XPhone.Model.Extensions;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    #endregion

    /// <summary>
    /// State machine over ViewState and TransitionCommand whose tokens are XPConversation objects.
    /// It also owns a toast window manager, which Dispose releases.
    /// </summary>
    public sealed class ConversationsViewManager : StateMachine<ConversationsViewManager.ViewState, ConversationsViewManager.TransitionCommand>, IDisposable
    {
        
        #region Definitions...

        /// <summary>
        /// Init is the state a conversation gets in Create. The PoppedIn and PoppedOut states
        /// follow the create commands, and the Active variants follow an Activate or a pop command.
        /// </summary>
        public enum ViewState
            {
                Init = 0,
                PoppedIn = 1,
                PoppedInActive = 2,
                PoppedOut = 3,
                PoppedOutActive = 4,
            }

            /// <summary>
            /// Activate is registered from all five states. The pop commands always lead to the
            /// Active variant of the opposite side.
            /// </summary>
            public enum TransitionCommand
            {
                CreatePopInConversation = 0,
                CreatePopOutConversation = 1,
                Activate = 2,
                PopInConversation = 3,
                PopOutConversation = 4,
            }

        #endregion

        #region Fields...

        /// <summary>
        /// Created in the constructor and disposed in Dispose; CloseToast, CloseToastWindow and
        /// UpdateToasterPositionValues delegate to it.
        /// </summary>
        private readonly ToastWindowManager m_toastWindowManager;
        /// <summary>
        /// Lazily taken from the main window's PrincipalViewModel by the NavigationItems property;
        /// stays null until that view model exists.
        /// </summary>
        private ATObservableCollection<NavigationItem> m_navigationItems;

        #endregion


        #region Construction...

        /// <summary>
        /// Default constructor
        /// </summary>
        internal ConversationsViewManager()
        {
            m_toastWindowManager = new ToastWindowManager();

            // Each call takes the source state, the target state and the command. For example, an
            // outgoing conversation with pop-out configured and bring-to-front on goes Init
            // -CreatePopOutConversation-> PoppedOut -Activate-> PoppedOutActive. No pop command is
            // registered from Init, and PopInConversation is registered only from the popped-out
            // states.
            AddStateTransition(ViewState.Init, ViewState.PoppedIn, TransitionCommand.CreatePopInConversation);
            AddStateTransition(ViewState.PoppedIn, ViewState.PoppedInActive, TransitionCommand.Activate);
            AddStateTransition(ViewState.PoppedOut, ViewState.PoppedInActive, TransitionCommand.PopInConversation);
            AddStateTransition(ViewState.PoppedOutActive, ViewState.PoppedInActive, TransitionCommand.PopInConversation);
            AddStateTransition(ViewState.PoppedInActive, ViewState.PoppedInActive, TransitionCommand.Activate);

            // Pop-out side. Init to Init on Activate lets an Activate arrive before any create
            // command, for example from CreateIncomingConversation's pop-out branch when no window
            // was created.
            AddStateTransition(ViewState.Init, ViewState.PoppedOut, TransitionCommand.CreatePopOutConversation);
            AddStateTransition(ViewState.Init, ViewState.Init, TransitionCommand.Activate);
            AddStateTransition(ViewState.PoppedOut, ViewState.PoppedOutActive, TransitionCommand.Activate);
            AddStateTransition(ViewState.PoppedIn, ViewState.PoppedOutActive, TransitionCommand.PopOutConversation);
            AddStateTransition(ViewState.PoppedInActive, ViewState.PoppedOutActive, TransitionCommand.PopOutConversation);
            AddStateTransition(ViewState.PoppedOutActive, ViewState.PoppedOutActive, TransitionCommand.Activate);
        }

        #endregion

        #region Properties...

        /// <summary>
        /// The lookup is repeated on every read until it succeeds. After that the cached collection
        /// is returned, even if the main window's DataContext later changes.
        /// </summary>
        private ATObservableCollection<NavigationItem> NavigationItems
        {
            get
            {
                if (m_navigationItems != null)
                {
                    return m_navigationItems;
                }

                // Returns null when there is no main window, when its DataContext is not a
                // PrincipalViewModel, or when that view model has no items yet. Create and Remove
                // check for this null.
                if (Application.Current.MainWindow != null)
                {
                    PrincipalViewModel principalViewModel = Application.Current.MainWindow.DataContext as PrincipalViewModel;

                    if (principalViewModel?.NavigationItems != null)
                    {
                        m_navigationItems = principalViewModel.NavigationItems;
                    }
                }

                return m_navigationItems;
            }
        }

        #endregion

        #region CALBEREL.XPhone.ViewModel.Classes.ConversationsViewManager public members...

        /// <summary>
        /// Opens conversation views for the given toasts; it does not touch the toast windows. A
        /// Skype chat toast is opened first, then email and chat toasts.
        /// </summary>
        public void RemoveToasts(XPCToast[] a_toasts)
        {
            if (a_toasts == null)
            {
                MasterViewModel.Instance.Logger?.ERROR("Failed removing toasts: null toasts collection");
                return;
            }

            // Only the first toast that has Skype media and whose conversation carries the
            // IsSkypeChat flag is opened here.
            XPCToast skypeChatToast = a_toasts.FirstOrDefault(a_t =>
            {
                return a_t.Media.Type == XPCMediaType.Skype && a_t.Conversation.MediaFlags.HasFlag(XPCMediaFlags.IsSkypeChat);
            });

            if (skypeChatToast != null)
            {
                OpenConversationView(skypeChatToast.Conversation);
            }

            // Skips null toasts and toasts without a conversation. Keeps only conversations that
            // carry the Email or Chat media flag.
            foreach (XPCToast toast in a_toasts.Where(a_t => a_t?.Conversation != null
                    && (a_t.Conversation.MediaFlags.HasFlag(XPCMediaFlags.Email)
                        || a_t.Conversation.MediaFlags.HasFlag(XPCMediaFlags.Chat))))
            {
                XPConversation conversation = toast.Conversation;

                // When the conversation has no pop-out window but already has a visible tab, the
                // method returns at once, so toasts after this one in the array are not handled.
                if (GetConversationWindow(conversation) == null
                    && NavigationItems.OfType<ConversationNavigationItem>().FirstOrDefault(a_c => a_c.Conversation != null && a_c.Conversation.Equals(conversation) && a_c.View?.IsVisible == true) != null)
                {
                    return;
                }

                // IsNotConnectedChatConversation is false for chat conversations, so these are
                // opened. A conversation with active type bits and no Chat flag is opened only
                // when it carries the Email flag.
                if (!IsNotConnectedChatConversation(conversation) || conversation.MediaFlags.HasFlag(XPCMediaFlags.Email))
                {
                    OpenConversationView(conversation);
                }
            }
        }

        /// <summary>
        /// Same effect as CloseToastWindow: the toast manager closes the toast window for this
        /// conversation.
        /// </summary>
        public void CloseToast(XPConversation a_conversation)
        {
            m_toastWindowManager.CloseConversationToastWindow(a_conversation);
        }

        public void UpdateToasterPositionValues()
        {
            m_toastWindowManager.UpdateToasterPositionValues();
        }

        /// <summary>
        /// Matches by Equals on the conversation and returns the first match, or null when there is
        /// none. NavigationItems must already be resolved, because a null collection is not checked
        /// here.
        /// </summary>
        public ConversationNavigationItem GetConversationNavigationItem(XPConversation a_conversation)
        {
            return NavigationItems.OfType<ConversationNavigationItem>().FirstOrDefault(a_c => a_c.Conversation != null && a_c.Conversation.Equals(a_conversation));
        }

        #endregion
        #region CALBEREL.XPhone.ViewModel.Classes.ConversationsViewManager internal members...

        /// <summary>
        /// Builds the tab for a new conversation and decides its first transitions. Returns null,
        /// with a log entry, when there is no conversation or primary member, when the navigation
        /// collection is unavailable, when the view's DataContext is not a
        /// CtrlConversationViewModel, or when it is hidden for an inactive device.
        /// </summary>
        internal ConversationNavigationItem Create(XPConversation a_conversation, ICtrlConversation a_view, PrincipalViewModel a_principalViewModel)
        {
            if (a_conversation?.PrimaryMember == null || NavigationItems == null)
            {
                MasterViewModel.Instance.Logger.ERROR("Failed adding conversation");
                return null;
            }

            // Looks for a CTI medium of the primary member that is not the active device. The
            // conversation is skipped only when such a medium exists and the template option is
            // on.
            XPCMedia media = a_conversation.PrimaryMember.Media.FirstOrDefault(a_m => a_m.Type == XPCMediaType.CTI && !a_m.IsActiveDevice);

            if (media != null && IsConversationHiddenForInactiveDevice())
            {
                MasterViewModel.Instance.Logger.TRACE("Skipped building conversation window for {0}", a_conversation);
                return null;
            }

            CtrlConversationViewModel viewModel = a_view.DataContext as CtrlConversationViewModel;

            if (viewModel == null)
            {
                MasterViewModel.Instance.Logger.ERROR("Failed adding conversation {0}", a_conversation);
                return null;
            }

            // The description text from the converter becomes the tab's second label. The first
            // label is the fixed group-conversation resource text.
            string conversationDescription = new XPConversationToDisplayConverter().Convert(a_conversation, XPConversationToDisplayConverter.Parameter.Description).ToString();
            ConversationNavigationItem conversationNavigationItem = new ConversationNavigationItem(Resource.Principal_PrepareGroupConversationText, conversationDescription, a_principalViewModel)
            {
                Conversation = a_conversation,
                View = a_view as FrameworkElement
            };

            // The item is added and linked to the view model before any command is issued, so
            // GetConversationNavigationItem and GetViewModel can already find it during the
            // transitions below.
            NavigationItems.Add(conversationNavigationItem);
            viewModel.NavigationItem = conversationNavigationItem;
            // The initial IsPoppedOut comes from configuration, not from the state machine.
            // OpenConversationView later reads it to pick the pop-out path.
            viewModel.IsPoppedOut = MasterViewModel.Instance.ClientConfiguration.IsConfiguredPopOut;

            // The token must exist in Init before the MoveNext calls in CreateIncomingConversation
            // or CreateOutgoingConversation, because every registered create command starts from
            // Init.
            AddToken(a_conversation, ConversationsViewManager.ViewState.Init);

            Messenger.Default.Send(true, MessengerToken.MinimizeTabs);

            // Reads the same view's DataContext again. An assisted call is always sent down the
            // outgoing path, whatever its incoming flags.
            CtrlConversationViewModel vm = (CtrlConversationViewModel)conversationNavigationItem?.View?.DataContext;

            bool isAssistedCall = false;

            if (vm != null)
            {
                isAssistedCall = vm.IsAssistedCall;
            }

            // Incoming means an incoming consultation call, an incoming assisted call, or the
            // Incoming reason. For example, a plain incoming call that is not assisted goes to
            // CreateIncomingConversation.
            if (!isAssistedCall && (a_conversation.MediaFlags.HasFlag(XPCMediaFlags.ConsultationCallIncoming) || a_conversation.Reason.HasFlag(XPCReason.Incoming) ||
                    a_conversation.MediaFlags.HasFlag(XPCMediaFlags.AssistedCallIncoming)))
            {
                CreateIncomingConversation(a_conversation);

                // Blinking starts for incoming consultation or assisted calls without the Incoming
                // reason, and for conferences. It is suppressed when the view is popped out and
                // toasts are shown on phone calls.
                if ((!a_conversation.Reason.HasFlag(XPCReason.Incoming) || a_conversation.IsConference)
                    && !(viewModel.IsPoppedOut && MasterViewModel.Instance.ClientConfiguration.CommanderShowToastOnPhoneCall))
                {
                    ((CtrlConversationViewModel)conversationNavigationItem.View.DataContext).StartBlinking();
                  
                }
            }
            else
            {
                // Everything not treated as incoming, including assisted calls, is created and
                // possibly activated by CreateOutgoingConversation.
                CreateOutgoingConversation(a_conversation);
            }

            MasterViewModel.Instance.Logger.TRACE("Successfully added {0}conversation {1}", viewModel.IsPoppedOut ? "popped-out " : string.Empty, a_conversation);
            return conversationNavigationItem;
        }

        /// <summary>
        /// With pop-out configured, a pop-out window is created and activated only if the
        /// conversation should replace the toast or is a speech conference; otherwise it stays in
        /// Init. With pop-in, the tab state is always created, and activation follows only when the
        /// conversation replaces the toast and a main window exists but is inactive.
        /// </summary>
        private void CreateIncomingConversation(XPConversation a_conversation)
        {
            if (MasterViewModel.Instance.ClientConfiguration.IsConfiguredPopOut)
            {
                if (ShowConversationInsteadOfToast(a_conversation) || a_conversation.IsSpeechConference())
                {
                    MoveNext(a_conversation, TransitionCommand.CreatePopOutConversation);
                    TryActivateNewConversation(a_conversation);
                }
            }
            else
            {
                MoveNext(a_conversation, TransitionCommand.CreatePopInConversation);

                if (ShowConversationInsteadOfToast(a_conversation) && Application.Current.MainWindow != null && !Application.Current.MainWindow.IsActive)
                {
                    TryActivateNewConversation(a_conversation);
                }
            }
        }

        /// <summary>
        /// Returns true, if first toast creation is not allowed or a new conversation has to be created for any other reason (e.g. new IM-Chat).
        /// If user wants to get a telephone call as toast, no conversation will be created. This method returns false.
        /// </summary>
        /// <param name="a_conversation"></param>
        /// <returns></returns>
        private bool ShowConversationInsteadOfToast(XPConversation a_conversation)
        {
            // True when the conversation's manager has no toasters at all, or when either client
            // configuration rule asks for the conversation instead of a toast, for a phone call or
            // for a new chat.
            return a_conversation.Manager.Toasters.Any() == false
                    || MasterViewModel.Instance.ClientConfiguration.ShowConversationInsteadOfToastOnPhoneCall(a_conversation)
                    || MasterViewModel.Instance.ClientConfiguration.ShowConversationInsteadOfToastOnNewChat(a_conversation);
        }

        /// <summary>
        /// Activate from PoppedIn or PoppedOut reaches Activate in OnNextState, which brings the
        /// conversation's window or tab to the top.
        /// </summary>
        private void TryActivateNewConversation(XPConversation a_conversation)
        {
            MasterViewModel.Instance.Logger.TRACE("Activate conversation {0}", a_conversation);
            MoveNext(a_conversation, TransitionCommand.Activate);
        }

        /// <summary>
        /// Creates the tab or pop-out window according to configuration. It activates only when the
        /// bring-to-front option is on and the primary member has no call, or its call lacks the
        /// physical call-state flag.
        /// </summary>
        private void CreateOutgoingConversation(XPConversation a_conversation)
        {
            MoveNext(a_conversation, MasterViewModel.Instance.ClientConfiguration.IsConfiguredPopOut ? TransitionCommand.CreatePopOutConversation : TransitionCommand.CreatePopInConversation);

            if (!MasterViewModel.Instance.ClientConfiguration.CommanderBringToFrontOnPhoneCall)
            {
                return;
            }

            XPCall call = a_conversation.PrimaryMember?.FindMediaSource<XPCall>();

            /*
             * Activate the new conversation if either
             *  
             *  - No call is associated, wich means the conversation is a
             *    chat able conversation like e-mail or skype chat
             *  - It is a simulated call (and not real phone call)
             */
            if (call == null || !call.Flags.HasFlag(CALBEREL.Atlas.Telephony.enumCallStateFlags.CALLSTATEFLAG_PHYSICAL))
            {
                MoveNext(a_conversation, TransitionCommand.Activate);
            }
        }

        /// <summary>
        /// Reverses Create. Returns the removed item, or null with a log entry if the conversation,
        /// the collection or the item is missing. The token is removed first, then the item leaves
        /// the activation list and the collection, and only then are the windows closed.
        /// </summary>
        internal ConversationNavigationItem Remove(XPConversation a_conversation)
        {
            if (a_conversation == null)
            {
                MasterViewModel.Instance.Logger.ERROR("Failed removing conversation: NULL conversation parameter passed");
                return null;
            }

            if (NavigationItems == null)
            {
                MasterViewModel.Instance.Logger.ERROR("Failed removing conversation: NULL NavigationItems");
                return null;
            }

            ConversationNavigationItem item = GetConversationNavigationItem(a_conversation);

            if (item == null)
            {
                MasterViewModel.Instance.Logger.ERROR("Failed removing conversation {0}", a_conversation);
                return null;
            }

            RemoveToken(a_conversation);
            PrincipalViewModel principalViewModel = Application.Current.MainWindow?.DataContext as PrincipalViewModel;

            if (principalViewModel != null)
            {
                principalViewModel.RemoveFromNavigationItemsActivationList(item);
            }

            NavigationItems.Remove(item);

            Messenger.Default.Send(true, MessengerToken.MinimizeTabs);

            // The window comes from ConversationViewState, not from the state machine, so it is
            // still found after RemoveToken.
            Window conversationWindow = GetConversationWindow(a_conversation);

            if (conversationWindow != null)
            {
                // A Tag of null or true closes the window and clears the stored reference. A
                // window whose Tag is false stays open and only has its Tag reset to null. The
                // view model is cleaned up in both cases.
                if (conversationWindow.Tag == null || (bool)conversationWindow.Tag == true)
                {
                    SetConversationWindow(a_conversation, null);
                    conversationWindow.Close();

                    MasterViewModel.Instance.Logger.TRACE("Closed conversation window for {0}", a_conversation);
                }
                else
                {
                    // Just remove the tag.
                    conversationWindow.Tag = null;
                }

                conversationWindow.CleanUpViewModel();
            }

            Window endCallControlWindow = null;
            // MVVM Light delivers Send synchronously to registered recipients, so
            // endCallControlWindow has already been set, or is still null, by the next line.
            Messenger.Default.Send(ViewFactoryCallbackMessage.GetEndCallControlWindow(a_wnd =>
            {
                endCallControlWindow = a_wnd;
            }));

            (endCallControlWindow as IEndCallWindow)?.TryCloseWindow(a_conversation);

            // GetOrAdd can create a view state entry here just so it can be marked disposed.
            ConversationViewState viewState = ConversationViewState.GetOrAdd(a_conversation);

            if (viewState != null)
            {
                viewState.IsDisposed = true;
            }

            MasterViewModel.Instance.Logger.TRACE("Successfully removed conversation {0}", a_conversation);
            return item;
        }

        /// <summary>
        /// Expects a_viewModel.NavigationItem to be set, as Create does. The PopOutConversation
        /// command is registered only from PoppedIn and PoppedInActive. GetConversationWindow
        /// afterwards returns the window that CreatePopOutConversation stored during the
        /// transition.
        /// </summary>
        internal void PopOutConversation(CtrlConversationViewModel a_viewModel)
        {
            if (a_viewModel == null)
            {
                MasterViewModel.Instance.Logger.ERROR("Failed pop-out conversation: null view-model");
                return;
            }

            XPConversation conversation = a_viewModel.NavigationItem.Conversation;
            MoveNext(conversation, TransitionCommand.PopOutConversation);
            MasterViewModel.Instance.Logger.TRACE("Popped-out conversation {0}", conversation);

            if (!conversation.Reason.HasFlag(XPCReason.Conference))
            {
                Messenger.Default.Send(ViewControllerMessage.ConversationPoppedOut(GetConversationWindow(conversation)));
            }
        }

        /// <summary>
        /// Entry point from the view model. The command is handled by the private PopInConversation
        /// overload inside OnNextState, and it is registered only from PoppedOut and
        /// PoppedOutActive.
        /// </summary>
        internal void PopInConversation(CtrlConversationViewModel a_viewModel)
        {
            if (a_viewModel == null)
            {
                MasterViewModel.Instance.Logger.ERROR("Failed pop-in conversation: null view-model");
                return;
            }

            XPConversation conversation = a_viewModel.NavigationItem.Conversation;
            MoveNext(conversation, TransitionCommand.PopInConversation);
            MasterViewModel.Instance.Logger.TRACE("Popped-in conversation {0}", conversation);

            if (!conversation.Reason.HasFlag(XPCReason.Conference))
            {
                Messenger.Default.Send(ViewControllerMessage.ConversationPoppedIn());
            }
        }

        /// <summary>
        /// Shows the conversation in response to a reason. For non-conferences it first asks the
        /// view factory for an end-call control bound to the tab and the current pop-out window,
        /// then either recreates a pop-out window or activates the existing view.
        /// </summary>
        internal void ShowConversation(XPConversation a_conversation, XPCReason a_reason)
        {
            if (!CanShowConversation(a_conversation, a_reason))
            {
                return;
            }

            ConversationNavigationItem conversationNavigationItem = GetConversationNavigationItem(a_conversation);

            if (!a_conversation.Reason.HasFlag(XPCReason.Conference))
            {
                Window endCallControlWindow = null;
                Messenger.Default.Send(ViewFactoryCallbackMessage.CreateEndCallControl(a_wnd =>
                {
                    endCallControlWindow = a_wnd;
                }, conversationNavigationItem, GetConversationWindow(a_conversation)));

                endCallControlWindow?.Show();
            }

            if (ShouldCreatePopOutConversation(a_conversation))
            {
                MasterViewModel.Instance.Logger.TRACE("Create PopOut conversation {0}", a_conversation);
                MoveNext(a_conversation, TransitionCommand.CreatePopOutConversation);
            }
            else
            {
                MasterViewModel.Instance.Logger.TRACE("Activate conversation {0}", a_conversation);
                MoveNext(a_conversation, TransitionCommand.Activate);
            }
        }

        /// <summary>
        /// A null conversation and a conference whose reason is not Call are rejected. For other
        /// reasons, a conversation that ShouldActivateConversation rejects passes only if it is not
        /// collapsed, has active type bits and is holding. For example, a held incoming call shown
        /// for a non-Call reason passes.
        /// </summary>
        private static bool CanShowConversation(XPConversation a_conversation, XPCReason a_reason)
        {
            if (a_conversation == null)
            {
                MasterViewModel.Instance.Logger.ERROR("Failed showing conversation: null conversation object");
                return false;
            }

            /* Only CallAdd reason has to show conference
             * window. Conference toast click is already
             * handled by its own method
             */
            if (a_conversation.IsConference && a_reason != XPCReason.Call)
            {
                return false;
            }

            if (a_reason != XPCReason.Call && !ShouldActivateConversation(a_conversation))
            {
                if (a_conversation.IsCollapsed || (a_conversation.MediaFlags & XPCMediaFlags.ActiveTypeMask) == 0 || !a_conversation.MediaFlags.HasFlag(XPCMediaFlags.IsHolding))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// True only with pop-out configured, a view that exists but is not visible, no stored
        /// window, and a state other than PoppedInActive. For example, a conversation still in Init
        /// with its hidden view gets a new pop-out window.
        /// </summary>
        private bool ShouldCreatePopOutConversation(XPConversation a_conversation)
        {
            ConversationNavigationItem item = GetConversationNavigationItem(a_conversation);
            ConversationViewState viewState = ConversationViewState.GetOrAdd(a_conversation);
            ConversationsViewManager.ViewState state = GetCurrentState(a_conversation);

            if (MasterViewModel.Instance.ClientConfiguration.IsConfiguredPopOut)
            {
                ICtrlConversation view = item?.View as ICtrlConversation;

                if (view != null && view.IsVisible == false && viewState.ConversationWindow == null)
                {
                    return state != ConversationsViewManager.ViewState.PoppedInActive;
                }
            }

            return false;
        }

        #endregion
        #region CALBEREL.XPhone.ViewModel.Classes.ConversationsViewManager private methods...

        /// <summary>
        /// Exceptions from opening the view are logged and not passed to the caller. A null toast
        /// or a toast without a conversation is ignored.
        /// </summary>
        internal void OpenConversation(XPCToast a_toast)
        {
            try
            {
                XPConversation conversation = a_toast?.Conversation;

                if (conversation != null)
                {
                    OpenConversationView(conversation);
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        internal void CloseToastWindow(XPConversation a_conversation)
        {
            m_toastWindowManager.CloseConversationToastWindow(a_conversation);
        }

        /// <summary>
        /// Dispatches on the runtime type of a_param: a conversation, a call, a window, or the
        /// string "MainWindowWithContacts" compared case-insensitively. Any other value does
        /// nothing.
        /// </summary>
        internal void BringToTop(object a_param)
        {
            XPConversation conversation = a_param as XPConversation;

            if (conversation != null)
            {
                BringConversationToTop(conversation);
            }
            else if (a_param is XPCall)
            {
                // Iterates over a ToList copy, so changes to the conversation collection during
                // BringConversationToTop do not break the enumeration.
                foreach (XPConversation conv in MasterViewModel.Instance.Model.GetComponent<XPComponentMain>().ConversationManager.Conversations.ToList())
                {
                    XPCMember member = conv.PrimaryMember;

                    // Because a_param is typed object, == compares references, so only
                    // conversations whose primary member holds this exact call object match.
                    if (member?.FindMediaSource<XPCall>() == a_param)
                    {
                        BringConversationToTop(conv);
                    }
                }
            }
            else if (a_param is Window)
            {
                BringWindowToTop((Window)a_param, true);
            }
            else if (string.Compare(a_param as string, "MainWindowWithContacts", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                if (Application.Current.MainWindow != null)
                {
                    PrincipalViewModel viewModel = Application.Current.MainWindow.DataContext as PrincipalViewModel;

                    if (viewModel != null)
                    {
                        // Selects the first navigation item before the main window is raised with
                        // focus.
                        NavigationItem item = viewModel.NavigationItems.FirstOrDefault();

                        if (item != null)
                        {
                            viewModel.SelectedItem = item;
                        }
                    }
                }

                BringWindowToTop(Application.Current.MainWindow, true);
            }
        }

        /// <summary>
        /// Show main window if first conversation (call) is created
        /// </summary>
        /// <param name="a_conversation"></param>
        /// <returns></returns>
        private static bool ShouldActivateConversation(XPConversation a_conversation)
        {
            // Any conversation without the Incoming reason qualifies, as do those with an outgoing
            // consultation, outgoing assisted or requested assisted call flag. An incoming
            // conversation with active type bits qualifies only if configuration shows the
            // conversation instead of a toast on phone calls. For example, an incoming call with
            // that option off gives false.
            return a_conversation.MediaFlags.HasFlag(XPCMediaFlags.ConsultationCallOutgoing)
                || a_conversation.MediaFlags.HasFlag(XPCMediaFlags.AssistedCallOutgoing)
                || a_conversation.MediaFlags.HasFlag(XPCMediaFlags.RequestedAssistedCall)
                || (
                    !a_conversation.Reason.HasFlag(XPCReason.Incoming) && !a_conversation.Reason.HasFlag(XPCReason.Incoming)
                )
                || (
                    (a_conversation.MediaFlags & XPCMediaFlags.ActiveTypeMask) != 0 && !a_conversation.Reason.HasFlag(XPCReason.Incoming)
                )
                || (
                    (a_conversation.MediaFlags & XPCMediaFlags.ActiveTypeMask) != 0
                    && a_conversation.Reason.HasFlag(XPCReason.Incoming)
                    && MasterViewModel.Instance.ClientConfiguration.ShowConversationInsteadOfToastOnPhoneCall(a_conversation)
                );
        }

        /// <summary>
        /// Collapsed conversations are ignored. The popped-out flag is read from the pop-out
        /// window's view model when a window exists, otherwise from the tab's view model. It is
        /// false when neither is found.
        /// </summary>
        private void OpenConversationView(XPConversation a_conversation)
        {
            if (a_conversation?.IsCollapsed == true)
            {
                return;
            }

            bool isConversationPoppedOut = false;
            Window conversationWindow = GetConversationWindow(a_conversation);

            if (conversationWindow != null)
            {
                CtrlConversationViewModel conversationViewModel = conversationWindow.DataContext as CtrlConversationViewModel;

                if (conversationViewModel != null)
                {
                    isConversationPoppedOut = conversationViewModel.IsPoppedOut;
                }
            }
            else
            {
                CtrlConversationViewModel viewModel = GetViewModel(a_conversation);

                if (viewModel != null)
                {
                    isConversationPoppedOut = viewModel.IsPoppedOut;
                }
            }

            if (isConversationPoppedOut)
            {
                if (conversationWindow != null)
                {
                    // A speech conversation is not activated unless the bring-to-front option is
                    // on. Non-speech conversations are always activated.
                    if (MasterViewModel.Instance.ClientConfiguration.CommanderBringToFrontOnPhoneCall || !a_conversation.IsSpeechConversation())
                    {
                        MoveNext(a_conversation, TransitionCommand.Activate);
                    }
                }
                else
                {
                    // The conversation counts as popped out but has no window: one is recreated
                    // only if a tab with a view exists for it, and it is activated only with
                    // bring-to-front on.
                    if (NavigationItems
                            .OfType<ConversationNavigationItem>()
                            .FirstOrDefault(a_c => a_c.Conversation != null && a_c.Conversation.Equals(a_conversation) && a_c.View != null) != null)
                    {
                        MoveNext(a_conversation, TransitionCommand.CreatePopOutConversation);

                        if (MasterViewModel.Instance.ClientConfiguration.CommanderBringToFrontOnPhoneCall)
                        {
                            MoveNext(a_conversation, TransitionCommand.Activate);
                        }
                    }
                }
            }
            else if (MasterViewModel.Instance.ClientConfiguration.CommanderBringToFrontOnPhoneCall || !a_conversation.IsSpeechConversation())
            {
                MoveNext(a_conversation, TransitionCommand.Activate);
            }
        }

        /// <summary>
        /// Raises the conversation's pop-out window or, if there is none, its tab in the main
        /// window. Exceptions are logged and swallowed.
        /// </summary>
        private void BringConversationToTop(XPConversation a_conversation)
        {
            try
            {
                XPConversation speechConversation = MasterViewModel.Instance.Model.Main.ConversationManager.Conversations?.FirstOrDefault(x => x.IsSpeechConversation());

                /* Bring iPhone on top if it is an outgoing conversation and the desktop phone is inactive
                 * Bring desktop phone on top if it will be activated!
                 */
                bool setFocus = IsOutGoingConversation(a_conversation) && speechConversation == null || a_conversation.IsSpeechConversation() && MasterViewModel.Instance.ClientConfiguration.CommanderBringToFrontOnPhoneCall;

                Window conversationWindow = GetConversationWindow(a_conversation);

                if (conversationWindow != null)
                {
                    BringWindowToTop(conversationWindow, setFocus);
                    /* no popup conversation window available
                     * Bring main window on top with
                     * the corresponding tab item activated.
                     */
                }
                else
                {
                    BringPoppedInConversationToTop(a_conversation, setFocus);
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);

                return;
            }
        }

        /// <summary>
        /// Outgoing here means none of: the incoming consultation flag, the Incoming reason, or the
        /// incoming assisted flag.
        /// </summary>
        private bool IsOutGoingConversation(XPConversation a_conversation)
        {
            return !a_conversation.MediaFlags.HasFlag(XPCMediaFlags.ConsultationCallIncoming)
                   && !a_conversation.Reason.HasFlag(XPCReason.Incoming)
                   && !a_conversation.MediaFlags.HasFlag(XPCMediaFlags.AssistedCallIncoming);
        }

        /// <summary>
        /// Does nothing when the main window is shown, not minimized, not overlapped and already
        /// has this tab selected. Without a tab and with pop-out configured, it creates a pop-out
        /// window directly; no MoveNext is issued, so the recorded state stays the same.
        /// </summary>
        private void BringPoppedInConversationToTop(XPConversation a_conversation, bool a_setFocus)
        {
            Window mainWindow = Application.Current.MainWindow;

            if (mainWindow == null)
            {
                return;
            }

            PrincipalViewModel principalViewModel = mainWindow.DataContext as PrincipalViewModel;
            ConversationNavigationItem navItem = GetConversationNavigationItem(a_conversation);

            if (IsMainWindowVisible(mainWindow) && IsNavigationItemSelected(principalViewModel, navItem))
            {
                return;
            }

            if (navItem == null && MasterViewModel.Instance.ClientConfiguration.IsConfiguredPopOut)
            {
                BringWindowToTop(CreatePopOutConversation(a_conversation), a_setFocus);
            }
            else
            {
                // The tab is selected only when focus is wanted or bring-to-front is on. Otherwise
                // the main window is raised without switching tabs.
                if (principalViewModel != null 
                    && (a_setFocus || MasterViewModel.Instance.ClientConfiguration.CommanderBringToFrontOnPhoneCall) )
                {
                    principalViewModel.SelectedItem = navItem;
                }

                BringWindowToTop(mainWindow, a_setFocus);
            }
        }

        /// <summary>
        /// All three checks must pass for the window to count as visible to the user.
        /// </summary>
        private bool IsMainWindowVisible(Window a_mainWindow)
        {
            return a_mainWindow.IsVisible && a_mainWindow.WindowState != WindowState.Minimized && !a_mainWindow.IsOverlapped();
        }

        private bool IsNavigationItemSelected(PrincipalViewModel a_principalViewModel, ConversationNavigationItem a_navItem)
        {
            return a_navItem != null && a_principalViewModel != null && a_principalViewModel.SelectedItem == a_navItem;
        }

        /// <summary>
        /// A null window is ignored. A minimized window is restored first. With a_setFocus,
        /// ShowActivated is set before the focus-taking raise; otherwise it is raised without
        /// focus. Exceptions are logged.
        /// </summary>
        private static void BringWindowToTop(Window a_window, bool a_setFocus)
        {
            if (a_window == null)
            {
                return;
            }

            try
            {
                if (a_window.WindowState == WindowState.Minimized)
                {
                    a_window.WindowState = WindowState.Normal;
                    // Need this for notification bubble without giving focus
                    a_window.ShowInTaskbar = true;
                }

                if (a_setFocus)
                {
                    a_window.ShowActivated = true;
                    a_window.BringToTopAndSetFocus();
                }
                else
                {
                    a_window.BringToTop();
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// True when any active type bit is set and the Chat flag is not. A pure chat conversation
        /// therefore always gives false.
        /// </summary>
        private static bool IsNotConnectedChatConversation(XPConversation a_conversation)
        {
            return (a_conversation.MediaFlags & XPCMediaFlags.ActiveTypeMask) != 0 && !a_conversation.MediaFlags.HasFlag(XPCMediaFlags.Chat);
        }

        private static bool IsConversationHiddenForInactiveDevice()
        {
            // Reads the client template switch and defaults to false when it is not set.
            return MasterViewModel.Instance.Configuration.ClientTemplate.GetBool("Telephony.HideConversationOnInactiveDevice", false);
        }

        /// <summary>
        /// A null conversation is logged and ignored. Passing null as the window clears the stored
        /// reference, as Remove and PopInConversation do.
        /// </summary>
        private static void SetConversationWindow(XPConversation a_conversation, Window a_hostWindow)
        {
            if (a_conversation == null)
            {
                MasterViewModel.Instance.Logger.ERROR("Setting conversation's host window failed (conversation is NULL)");
                return;
            }

            ConversationViewState viewState = ConversationViewState.GetOrAdd(a_conversation);

            if (viewState != null)
            {
                viewState.ConversationWindow = a_hostWindow;
            }
        }

        /// <summary>
        /// Uses GetOrAdd, so reading the window of an unknown conversation creates an empty view
        /// state entry for it.
        /// </summary>
        private static Window GetConversationWindow(XPConversation a_conversation)
        {
            if (a_conversation == null)
            {
                MasterViewModel.Instance.Logger.ERROR("Getting conversation's host window failed (conversation is NULL)");
                return null;
            }

            return ConversationViewState.GetOrAdd(a_conversation)?.ConversationWindow;
        }

        /// <summary>
        /// Goes through the navigation item's view. Returns null when there is no item, no view, or
        /// a DataContext of another type.
        /// </summary>
        private CtrlConversationViewModel GetViewModel(XPConversation a_conversation)
        {
            if (a_conversation == null)
            {
                return null;
            }

            return GetConversationNavigationItem(a_conversation)?.View?.DataContext as CtrlConversationViewModel;
        }

        #endregion

        #region IDisposable implementation

        /// <summary>
        /// Disposes the toast manager first, then calls the base Cleanup.
        /// </summary>
        public void Dispose()
        {
            m_toastWindowManager?.Dispose();
            Cleanup();
            MasterViewModel.Instance.Logger.TRACE("ConversationsViewManager disposed");
        }

        #endregion

        #region StateMachine overrides...

        /// <summary>
        /// Handles each transition for a token. Tokens that are not conversations are ignored. Each
        /// command maps to one handler; the pop commands also notify the principal view model, and
        /// pop-out focuses the new window.
        /// </summary>
        public override void OnNextState(object a_token, ConversationsViewManager.TransitionCommand a_command, ConversationsViewManager.ViewState a_oldState, ConversationsViewManager.ViewState a_newState)
        {
            XPConversation conversation = a_token as XPConversation;

            if (conversation == null)
            {
                return;
            }

            MasterViewModel.Instance.Logger.TRACE("Conversation {0} changed from {1} to {2} (executed {3})",
                conversation.Description,
                a_oldState,
                a_newState,
                a_command);

            switch (a_command)
            {
                case TransitionCommand.CreatePopInConversation:
                    CreatePopInConversation(conversation);
                    break;
                case TransitionCommand.CreatePopOutConversation:
                    CreatePopOutConversation(conversation);
                    break;
                case TransitionCommand.Activate:
                    Activate(conversation);
                    break;
                case TransitionCommand.PopInConversation:
                    // Closes the pop-out window and raises the main window, then tells the
                    // principal view model that the conversation is back in a tab.
                    PopInConversation(conversation);

                    ConversationPoppedInOrOut(conversation, false);

                    break;
                case TransitionCommand.PopOutConversation:
                    // The window from CreatePopOutConversation is already shown and stored by the
                    // time the principal view model is notified and focus is set.
                    Window wnd = CreatePopOutConversation(conversation);
                    ConversationPoppedInOrOut(conversation, true);
                    wnd.BringToTopAndSetFocus();
                    break;
            }
        }

        /// <summary>
        /// Does nothing when there is no main window or its DataContext is not a
        /// PrincipalViewModel.
        /// </summary>
        private void ConversationPoppedInOrOut(XPConversation a_conversation, bool a_isPoppedOut)
        {
            PrincipalViewModel principalViewModel = Application.Current.MainWindow?.DataContext as PrincipalViewModel;

            if (principalViewModel != null)
            {
                principalViewModel.ConversationPoppedInOrOut(a_conversation, a_isPoppedOut);
            }
        }

        /// <summary>
        /// Only logs, because Create already added the tab and its view before the command was
        /// issued.
        /// </summary>
        private void CreatePopInConversation(XPConversation a_conversation)
        {
            MasterViewModel.Instance.Logger.TRACE("Created popped-in conversation {0}", a_conversation);
        }

        /// <summary>
        /// The view factory supplies the window through the message callback. It is stored in the
        /// view state before Show, so GetConversationWindow already returns it while it is showing.
        /// The pop-out notification is skipped for conferences.
        /// </summary>
        private Window CreatePopOutConversation(XPConversation a_conversation)
        {
            Window popOutWindow = null;

            Messenger.Default.Send(new CreatePopOutConversationCallbackMessage(a_conversation, wnd =>
            {
                popOutWindow = wnd;
            }));

            SetConversationWindow(a_conversation, popOutWindow);
            popOutWindow.Show();
            MasterViewModel.Instance.Logger.TRACE("Window successfully created for popped-out conversation {0}", a_conversation);

            if (!a_conversation.Reason.HasFlag(XPCReason.Conference))
            {
                Messenger.Default.Send(ViewControllerMessage.ConversationPoppedOut(popOutWindow));
            }

            return popOutWindow;
        }

        /// <summary>
        /// All activation goes through BringConversationToTop, which picks the pop-out window or
        /// the main window tab.
        /// </summary>
        private void Activate(XPConversation a_conversation)
        {
            BringConversationToTop(a_conversation);
            MasterViewModel.Instance.Logger.TRACE("Activated conversation {0}", a_conversation);
        }

        /// <summary>
        /// Tag = true marks the window as closed by pop-in; Remove treats that like a null Tag. The
        /// stored reference is cleared even when no window existed.
        /// </summary>
        private void PopInConversation(XPConversation a_conversation)
        {
            Window conversationWindow = GetConversationWindow(a_conversation);

            if (conversationWindow != null)
            {
                conversationWindow.Tag = true;
                conversationWindow.Close();
                BringWindowToTop(Application.Current.MainWindow, true);
            }

            SetConversationWindow(a_conversation, null);
            MasterViewModel.Instance.Logger.TRACE("Popped-in conversation {0}", a_conversation);

            if (!a_conversation.Reason.HasFlag(XPCReason.Conference))
            {
                Messenger.Default.Send(ViewControllerMessage.ConversationPoppedIn());
            }
        }

        #endregion

        /// <summary>
        /// Returns a fixed name.
        /// </summary>
        public override string ToString()
        {
            return "ConversationViewManager";
        }
    }
}

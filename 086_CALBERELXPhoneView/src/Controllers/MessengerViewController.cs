/*
 * Turns typed messages from the MvvmLight default messenger into WPF views, so view models can ask
 * for windows, popups, toasts and controls without referencing view types. The constructor
 * subscribes one handler per message type and Cleanup removes the same list. Most handlers build a
 * view from the message's fields and hand it back through the message's CallBack, catching and
 * logging any exception so the sender gets no callback at all. Reminder and meeting windows are
 * tracked in a shared dictionary keyed by id, so a repeated request brings the open window to the
 * front instead of opening another. A counter, a delayed task and the owner's dispatcher together
 * decide whether the modal long-running notice is shown.
 */
using CALBEREL.GUI.Windows;
using CALBEREL.GUI.Windows.Controls;
using CALBEREL.XPhone;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.View.Views;
using CALBEREL.XPhone.ViewControllerMessages;
using CALBEREL.XPhone.ViewModel;
using CALBEREL.XPhone.ViewModel.Classes;
using CALBEREL.XPhone.ViewModel.ViewModels;
using CALBEREL.XPhone.Views;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using BoolCallbackMessage = CALBEREL.XPhone.ViewControllerMessages.BoolCallbackMessage;
using CheckTypeCallbackMessage = CALBEREL.XPhone.ViewControllerMessages.CheckTypeCallbackMessage;
using ContactPresenceDataSetterCallbackMessage = CALBEREL.XPhone.ViewControllerMessages.ContactPresenceDataSetterCallbackMessage;
using ControlFinderCallbackMessage = CALBEREL.XPhone.ViewControllerMessages.ControlFinderCallbackMessage;
using ConversationToasterInputFocusCallbackMessage = CALBEREL.XPhone.ViewControllerMessages.ConversationToasterInputFocusCallbackMessage;
using CreateConversationToastCallbackMessage = CALBEREL.XPhone.ViewControllerMessages.CreateConversationToastCallbackMessage;
using CreateFindContactPopupCallbackMessage = CALBEREL.XPhone.ViewControllerMessages.CreateFindContactPopupCallbackMessage;
using CreateMeetingMessage = CALBEREL.XPhone.ViewControllerMessages.CreateMeetingMessage;
using CreateMeetingToastCallbackMessage = CALBEREL.XPhone.ViewControllerMessages.CreateMeetingToastCallbackMessage;
using CreatePopOutConversationCallbackMessage = CALBEREL.XPhone.ViewControllerMessages.CreatePopOutConversationCallbackMessage;
using CreateUserControlCallbackMessage = CALBEREL.XPhone.ViewControllerMessages.CreateUserControlCallbackMessage;
using GetCtrlConversationFromPopOutConversationCallbackMessage = CALBEREL.XPhone.ViewControllerMessages.GetCtrlConversationFromPopOutConversationCallbackMessage;
using GetDatevCallDataCallbackMessage = CALBEREL.XPhone.ViewControllerMessages.GetDatevCallDataCallbackMessage;
using GetModelCallbackMessage = CALBEREL.XPhone.ViewControllerMessages.GetModelCallbackMessage;
using ImageViewerAttachmentClearedMessage = CALBEREL.XPhone.ViewControllerMessages.ImageViewerAttachmentClearedMessage;
using ImageViewerUpdateAttachmentMessage = CALBEREL.XPhone.ViewControllerMessages.ImageViewerUpdateAttachmentMessage;
using LongRunningNotificationMessage = CALBEREL.XPhone.ViewControllerMessages.LongRunningNotificationMessage;
using MessageDialogMessage = CALBEREL.XPhone.ViewControllerMessages.MessageDialogMessage;
using ReminderCallbackMessage = CALBEREL.XPhone.ViewControllerMessages.ReminderCallbackMessage;
using ShowMeetingMessage = CALBEREL.XPhone.ViewControllerMessages.ShowMeetingMessage;
using TextBoxContextMenuExecutePasteMessage = CALBEREL.XPhone.ViewControllerMessages.TextBoxContextMenuExecutePasteMessage;
using UpdateMeetingWindowMessage = CALBEREL.XPhone.ViewControllerMessages.UpdateMeetingWindowMessage;
using ViewControllerMessage = CALBEREL.XPhone.ViewControllerMessages.ViewControllerMessage;
using ViewFactoryCallbackMessage = CALBEREL.XPhone.ViewControllerMessages.ViewFactoryCallbackMessage;

namespace CALBEREL.XPhone.View.Controllers
{
    /// <summary>
    /// The only state shared between handlers lives in the fields below: the open-window registry,
    /// the long-running counter with its notice window, and the single end-call control.
    /// </summary>
    public class MessengerViewController
    {
        /// <summary>
        /// Registry of id-keyed windows filled by GetOrAddWindow; an entry lives from creation
        /// until the window's Closed event removes it. Reminder ids and meeting ids share this one
        /// dictionary, so keys are compared with the boxed value's Equals.
        /// </summary>
        private readonly ConcurrentDictionary<object, Window> m_openWindows = [];

        /// <summary>
        /// The pending or visible long-running notice; null means no notice exists. It is created
        /// on the first show request and cleared by whichever of CloseNotificationWindow or
        /// OnLongRunningOperation runs last.
        /// </summary>
        private LongRunningNotification m_notificationWindow;

        /// <summary>
        /// Number of show requests minus hide requests; the notice is wanted only while this is
        /// above zero.
        /// </summary>
        private int m_longRunningCount;

        /// <summary>
        /// The one end-call control currently handed out; creating a new one closes the previous.
        /// </summary>
        private EndCallControl m_endCallControlWindow;

        /// <summary>
        /// Read once in the constructor, so a configuration change is only seen by a new instance.
        /// </summary>
        private readonly bool m_endcallcontrolenabled;

        /// <summary>
        /// Registers every handler on the default messenger with this instance as recipient; the
        /// list must be kept in step with Cleanup when a message type is added or removed.
        /// </summary>
        public MessengerViewController()
        {
            // The template value must be exactly 1 to enable the end-call control; a missing key
            // falls back to 0, and any other number such as 2 also leaves it disabled.
            m_endcallcontrolenabled = MasterViewModel.Instance.Model.GetComponent<XPComponentConfiguration>().ClientTemplate.Get("EndCallControl.Enable", 0) == 1;

            Messenger.Default.Register<BoolCallbackMessage>(this, BoolCallback);
            Messenger.Default.Register<CheckTypeCallbackMessage>(this, CheckTypeCallback);
            Messenger.Default.Register<ContactPresenceDataSetterCallbackMessage>(this, CreateContactPresenceDataSetter);
            Messenger.Default.Register<ControlFinderCallbackMessage>(this, ControlFinder);
            Messenger.Default.Register<ConversationToasterInputFocusCallbackMessage>(this, HasUserToasterInputFocus);
            Messenger.Default.Register<CreateConversationToastCallbackMessage>(this, CreateConversationToaster);
            Messenger.Default.Register<CreateFindContactPopupCallbackMessage>(this, CreateFindContactPopup);
            Messenger.Default.Register<CreateMeetingMessage>(this, CreateMeeting);
            Messenger.Default.Register<CreateMeetingToastCallbackMessage>(this, CreateMeetingToast);
            Messenger.Default.Register<CreatePopOutConversationCallbackMessage>(this, CreatePopOutConversation);
            Messenger.Default.Register<CreateUserControlCallbackMessage>(this, CreateUserControl);
            Messenger.Default.Register<GetCtrlConversationFromPopOutConversationCallbackMessage>(this, GetCtrlConversationFromPopOutConversation);
            Messenger.Default.Register<GetDatevCallDataCallbackMessage>(this, GetDatevCallDataCallback);
            Messenger.Default.Register<GetModelCallbackMessage>(this, GetModelCallback);
            Messenger.Default.Register<ImageViewerAttachmentClearedMessage>(this, AttachmentCleared);
            Messenger.Default.Register<ImageViewerUpdateAttachmentMessage>(this, ImageViewerUpdateAttachment);
            Messenger.Default.Register<LongRunningNotificationMessage>(this, ProcessLongRunningExecutionNotification);
            Messenger.Default.Register<MessageDialogMessage>(this, CreateMessageDialog);
            Messenger.Default.Register<ReminderCallbackMessage>(this, CreateReminderDialog);
            Messenger.Default.Register<ShowMeetingMessage>(this, ShowMeeting);
            Messenger.Default.Register<TextBoxContextMenuExecutePasteMessage>(this, ExecutePaste);
            Messenger.Default.Register<UpdateMeetingWindowMessage>(this, UpdateMeetingWindow);
            Messenger.Default.Register<ViewControllerMessage>(this, HandleViewControllerMessage);
            Messenger.Default.Register<ViewFactoryCallbackMessage>(this, HandleViewFactoryCallbackMessage);
        }

        /// <summary>
        /// Unregisters each handler the constructor registered, using the same message types and
        /// delegates, so after this call no message reaches this instance.
        /// </summary>
        public void Cleanup()
        {
            Messenger.Default.Unregister<BoolCallbackMessage>(this, BoolCallback);
            Messenger.Default.Unregister<CheckTypeCallbackMessage>(this, CheckTypeCallback);
            Messenger.Default.Unregister<ContactPresenceDataSetterCallbackMessage>(this, CreateContactPresenceDataSetter);
            Messenger.Default.Unregister<ControlFinderCallbackMessage>(this, ControlFinder);
            Messenger.Default.Unregister<ConversationToasterInputFocusCallbackMessage>(this, HasUserToasterInputFocus);
            Messenger.Default.Unregister<CreateConversationToastCallbackMessage>(this, CreateConversationToaster);
            Messenger.Default.Unregister<CreateFindContactPopupCallbackMessage>(this, CreateFindContactPopup);
            Messenger.Default.Unregister<CreateMeetingMessage>(this, CreateMeeting);
            Messenger.Default.Unregister<CreateMeetingToastCallbackMessage>(this, CreateMeetingToast);
            Messenger.Default.Unregister<CreatePopOutConversationCallbackMessage>(this, CreatePopOutConversation);
            Messenger.Default.Unregister<CreateUserControlCallbackMessage>(this, CreateUserControl);
            Messenger.Default.Unregister<GetCtrlConversationFromPopOutConversationCallbackMessage>(this, GetCtrlConversationFromPopOutConversation);
            Messenger.Default.Unregister<GetDatevCallDataCallbackMessage>(this, GetDatevCallDataCallback);
            Messenger.Default.Unregister<GetModelCallbackMessage>(this, GetModelCallback);
            Messenger.Default.Unregister<ImageViewerAttachmentClearedMessage>(this, AttachmentCleared);
            Messenger.Default.Unregister<ImageViewerUpdateAttachmentMessage>(this, ImageViewerUpdateAttachment);
            Messenger.Default.Unregister<LongRunningNotificationMessage>(this, ProcessLongRunningExecutionNotification);
            Messenger.Default.Unregister<MessageDialogMessage>(this, CreateMessageDialog);
            Messenger.Default.Unregister<ReminderCallbackMessage>(this, CreateReminderDialog);
            Messenger.Default.Unregister<ShowMeetingMessage>(this, ShowMeeting);
            Messenger.Default.Unregister<TextBoxContextMenuExecutePasteMessage>(this, ExecutePaste);
            Messenger.Default.Unregister<UpdateMeetingWindowMessage>(this, UpdateMeetingWindow);
            Messenger.Default.Unregister<ViewControllerMessage>(this, HandleViewControllerMessage);
            Messenger.Default.Unregister<ViewFactoryCallbackMessage>(this, HandleViewFactoryCallbackMessage);
        }

        /// <summary>
        /// Answers yes/no queries selected by the message's State; a state not listed here gets no
        /// callback.
        /// </summary>
        private void BoolCallback(BoolCallbackMessage a_message)
        {
            try
            {
                switch (a_message.State)
                {
                    case ViewControllerMessageState.IsDashboardLoggingEnabled:
                        a_message.CallBack(MasterViewModel.Instance.IsDashboardLoggingEnabled);
                        break;

                    case ViewControllerMessageState.IsCallInitiatedFromDatev:
                        // Defaults to false so that a missing DATEV integration answers "not
                        // initiated from DATEV" instead of throwing.
                        bool isCallInitiatedFromDatev = false;
                        if (MasterViewModel.Instance.DatevIntegration is not null)
                        {
                            isCallInitiatedFromDatev = MasterViewModel.Instance.DatevIntegration.IsCallInitiatedFromDatev(a_message.CallId);
                        }
                        a_message.CallBack(isCallInitiatedFromDatev);
                        break;

                    // True as long as a window is registered under the meeting id, which holds
                    // from creation until its Closed event, not only while it is on screen.
                    case ViewControllerMessageState.IsMeetingWindowVisible:
                        a_message.CallBack(WindowExists(a_message.MeetingId));
                        break;
                }
            }
            catch (Exception exception)
            {
                Log.Write.ERROR(exception);
            }
        }

        /// <summary>
        /// Compares exact types, so a subclass of PopOutConversation or Principal answers false;
        /// states other than the two listed give no callback.
        /// </summary>
        private static void CheckTypeCallback(CheckTypeCallbackMessage a_message)
        {
            try
            {
                switch (a_message.State)
                {
                    case ViewControllerMessageState.CheckTypeIsPopOutConversation:
                        a_message.CallBack(a_message.TypeToCheck == typeof(PopOutConversation));
                        break;

                    case ViewControllerMessageState.CheckTypeIsPrincipal:
                        a_message.CallBack(a_message.TypeToCheck == typeof(Principal));
                        break;
                }
            }
            catch (Exception exception)
            {
                Log.Write.ERROR(exception);
            }
        }

        /// <summary>
        /// Wraps the sender's owner and tag into a new presence setter and returns it; no lookup or
        /// reuse happens.
        /// </summary>
        private static void CreateContactPresenceDataSetter(ContactPresenceDataSetterCallbackMessage a_message)
        {
            try
            {
                a_message.CallBack(new ContactPresenceDataSetter { Owner = a_message.Owner, Tag = a_message.Tag });
            }
            catch (Exception exception)
            {
                Log.Write.ERROR(exception);
            }
        }

        /// <summary>
        /// Looks up a control in the visual tree for the given State; the connection-info control
        /// is always searched from the application's main window, the other two from the message's
        /// Parent.
        /// </summary>
        private static void ControlFinder(ControlFinderCallbackMessage a_message)
        {
            try
            {
                switch (a_message.State)
                {
                    case ViewControllerMessageState.FindCtrlConnectionInfoControl:
                        a_message.CallBack(Application.Current.MainWindow.FindVisualChild<CtrlConnectionInfo>());
                        break;

                    case ViewControllerMessageState.FindCtrlContactControl:
                        a_message.CallBack(a_message.Parent.FindVisualChild<CtrlContacts>());
                        break;

                    case ViewControllerMessageState.FindCtrlChatTextBox:
                        a_message.CallBack(a_message.Parent.FindVisualChild<CtrlChatTextBox>());
                        break;
                }
            }
            catch (Exception exception)
            {
                Log.Write.ERROR(exception);
            }
        }

        /// <summary>
        /// Any toaster that is not a ConversationToaster, including null, yields false without
        /// calling into it.
        /// </summary>
        private static void HasUserToasterInputFocus(ConversationToasterInputFocusCallbackMessage a_message)
        {
            try
            {
                bool isFocused = a_message.Toaster is ConversationToaster conversationToaster && conversationToaster.HasUserToasterInputFocus();

                a_message.CallBack(isFocused);
            }
            catch (Exception exception)
            {
                Log.Write.ERROR(exception);
            }
        }

        /// <summary>
        /// Creates a conversation toast unless it should be suppressed; when suppressed the method
        /// returns without invoking the callback, so the sender never receives a toaster.
        /// </summary>
        private static void CreateConversationToaster(CreateConversationToastCallbackMessage a_message)
        {
            try
            {
                // Suppressed when configuration prefers opening the conversation for this phone
                // call, or when the toast data reports a prior connection to a conference room.
                if (MasterViewModel.Instance.ClientConfiguration.ShowConversationInsteadOfToastOnPhoneCall(a_message.ToastData.Conversation) ||
                    a_message.ToastData.HasPreviousConnectionToConferenceRoom())
                {
                    return;
                }

                a_message.CallBack(new ConversationToaster(a_message.ToastData));
            }
            catch (Exception exception)
            {
                Log.Write.ERROR(exception);
            }
        }

        /// <summary>
        /// Builds the popup with the chosen contact action and anchors it to the sender's placement
        /// target before returning it.
        /// </summary>
        private static void CreateFindContactPopup(CreateFindContactPopupCallbackMessage a_message)
        {
            try
            {
                FindContactPopup findContactPopup = new(a_message.SelectedContactAction) { PlacementTarget = a_message.PlacementTarget };
                a_message.CallBack(findContactPopup);
            }
            catch (Exception exception)
            {
                Log.Write.ERROR(exception);
            }
        }

        /// <summary>
        /// Opens a new meeting window for every message; these windows are not put into the
        /// registry here, so WindowExists only sees them once UpdateMeetingWindow registers them.
        /// </summary>
        private static void CreateMeeting(CreateMeetingMessage a_message)
        {
            try
            {
                // When meetings are unavailable, a notification string is broadcast on the
                // notification token and no window is created.
                if (!ConfigurationWebView2Helper.IsMeetingAvailable())
                {
                    string errorMessage = $"{Resource.ConfigurationAdressbooks_ErrorConfig} - WebMeeting not available / not enabled";

                    Messenger.Default.Send(errorMessage, MessengerToken.NotificationMessage);

                    return;
                }

                MeetingWindow meetingWindow = new(a_message);

                meetingWindow.Show();
            }
            catch (Exception exception)
            {
                Log.Write.ERROR(exception);
            }
        }

        /// <summary>
        /// Returns a fresh meeting toast built from the message's toast data.
        /// </summary>
        private static void CreateMeetingToast(CreateMeetingToastCallbackMessage a_message)
        {
            try
            {
                a_message.CallBack(new MeetingToast(a_message.ToastData));
            }
            catch (Exception exception)
            {
                Log.Write.ERROR(exception);
            }
        }

        /// <summary>
        /// Returns a new pop-out window wrapping the given conversation.
        /// </summary>
        private static void CreatePopOutConversation(CreatePopOutConversationCallbackMessage a_message)
        {
            try
            {
                a_message.CallBack(new PopOutConversation(a_message.Conversation));
            }
            catch (Exception exception)
            {
                Log.Write.ERROR(exception);
            }
        }

        /// <summary>
        /// Creates one of four main-area user controls chosen by State; any other state gets no
        /// callback.
        /// </summary>
        private static void CreateUserControl(CreateUserControlCallbackMessage a_message)
        {
            try
            {
                switch (a_message.State)
                {
                    case ViewControllerMessageState.CreateCtrlConversation:
                        a_message.CallBack(new CtrlConversation());
                        break;

                    case ViewControllerMessageState.CreateCtrlContacts:
                        a_message.CallBack(new CtrlContacts());
                        break;

                    case ViewControllerMessageState.CreateCtrlJournal:
                        a_message.CallBack(new CtrlJournal());
                        break;

                    case ViewControllerMessageState.CreateCtrlAppointments:
                        a_message.CallBack(new CtrlAppointments());
                        break;
                }
            }
            catch (Exception exception)
            {
                Log.Write.ERROR(exception);
            }
        }

        /// <summary>
        /// Only a real PopOutConversation is unwrapped to its embedded conversation control;
        /// anything else is ignored without a callback.
        /// </summary>
        private static void GetCtrlConversationFromPopOutConversation(GetCtrlConversationFromPopOutConversationCallbackMessage a_message)
        {
            try
            {
                if (a_message.PopOutConversation is PopOutConversation popOutConversation)
                {
                    a_message.CallBack(popOutConversation.CtrlConversation);
                }
            }
            catch (Exception exception)
            {
                Log.Write.ERROR(exception);
            }
        }

        /// <summary>
        /// Returns the call data the DATEV integration holds for the call id; if the lookup throws,
        /// the error is logged and no callback is made.
        /// </summary>
        private static void GetDatevCallDataCallback(GetDatevCallDataCallbackMessage a_message)
        {
            try
            {
                var result = MasterViewModel.Instance.DatevIntegration.GetDatevInitiatedCallData(a_message.CallId);
                a_message.CallBack(result);
            }
            catch (Exception exception)
            {
                Log.Write.ERROR(exception);
            }
        }

        /// <summary>
        /// Hands the sender the model owned by the master view model singleton.
        /// </summary>
        private static void GetModelCallback(GetModelCallbackMessage a_message)
        {
            try
            {
                a_message.CallBack(MasterViewModel.Instance.Model);
            }
            catch (Exception exception)
            {
                Log.Write.ERROR(exception);
            }
        }

        /// <summary>
        /// Turns off the apply option in every image viewer window after an attachment is cleared;
        /// a null window map means nothing to do. Unlike most handlers, this one has no exception
        /// handling.
        /// </summary>
        private static void AttachmentCleared(ImageViewerAttachmentClearedMessage a_message)
        {
            if (a_message.ImageViewerWindows is null)
            {
                return;
            }

            // Each value is treated as an ImageViewerWindow by the foreach cast.
            foreach (ImageViewerWindow imgViewerWindow in a_message.ImageViewerWindows.Values)
            {
                imgViewerWindow.ImageViewer.ViewerAllowApply = false;
            }
        }

        private static void ImageViewerUpdateAttachment(ImageViewerUpdateAttachmentMessage a_message)
        {
            try
            {
                //In case the image viewer no longer exists
                if (!a_message.ImageViewerWindows.TryGetValue(a_message.AttachmentGuid, out Window value))
                {
                    // A replacement viewer is created and stored under the attachment's guid, but
                    // it is not shown here.
                    value = new ImageViewerWindow { HideIcon = true };
                    a_message.ImageViewerWindows[a_message.AttachmentGuid] = value;
                }

                // Nothing changes when the window already shows this same attachment. Otherwise
                // both edit and apply are enabled only for the empty guid; for example Guid.Empty
                // gives true/true, while any real attachment guid gives false/false.
                if (value is ImageViewerWindow imgViewerWindow && imgViewerWindow.Attachment != a_message.Attachment)
                {
                    imgViewerWindow.Attachment = a_message.Attachment;

                    // allow editing of attachments in popout windows
                    imgViewerWindow.ImageViewer.ViewerAllowEdit = imgViewerWindow.ImageViewer.ViewerAllowApply = a_message.AttachmentGuid.Equals(Guid.Empty);
                }
            }
            catch (Exception exception)
            {
                Log.Write.ERROR(exception);
            }
        }

        /// <summary>
        /// Tracks nested long-running operations with a counter. Example: two show messages raise
        /// it to 2, one hide lowers it to 1 and the notice stays; the second hide brings it to 0
        /// and the notice is closed.
        /// </summary>
        private void ProcessLongRunningExecutionNotification(LongRunningNotificationMessage a_message)
        {
            try
            {
                // A show request counts +1 and any other request -1.
                m_longRunningCount += a_message.ShowNotification ? 1 : -1;

                Window window = a_message.Owner;
                // Every show request, even while a notice already exists, starts both the
                // operation watcher and the delayed display task.
                if (m_longRunningCount > 0)
                {
                    // The notice is created only once and keeps the owner of the first request;
                    // later owners are ignored while it exists.
                    m_notificationWindow ??= new LongRunningNotification
                    {
                        Owner = window
                    };

                    // Both tasks are fire-and-forget; StartNew with an async lambda returns as
                    // soon as the lambda reaches its first await, and each method catches and logs
                    // its own errors.
                    _ = Task.Factory.StartNew(async () => await RunLongRunningOperationAsync(a_message, window));
                    _ = Task.Factory.StartNew(async () => await ShowNotificationWindowAsync(window));
                }
                else
                {
                    // Closing uses this message's owner window to reach the UI thread.
                    CloseNotificationWindow(window);
                }
            }
            catch (Exception exception)
            {
                Log.Write.ERROR(exception);
            }
        }

        /// <summary>
        /// Waits for the sender's operation, closes the notice, then runs the completion action.
        /// Without an operation, the notice is left alone and the completion action runs at once.
        /// </summary>
        private async Task RunLongRunningOperationAsync(LongRunningNotificationMessage a_message, Window a_window)
        {
            try
            {
                if (a_message.LongRunningOperation is not null)
                {
                    await a_message.LongRunningOperation;
                    CloseNotificationWindow(a_window);
                }

                // Runs after the close, so the completion action sees the notice already gone.
                a_message.CompletionAction?.Invoke();
            }
            catch (Exception exception)
            {
                Log.Write.ERROR(exception);
            }
        }

        /// <summary>
        /// Starts the delayed display on the owner's dispatcher and logs anything it throws.
        /// </summary>
        private async Task ShowNotificationWindowAsync(Window a_window)
        {
            try
            {
                await OnLongRunningOperation(a_window.Dispatcher);
            }
            catch (Exception exception)
            {
                Log.Write.ERROR(exception);
            }
        }

        /// <summary>
        /// Shows the modal notice only if work is still running two seconds after the request. An
        /// operation that finishes sooner clears m_notificationWindow through
        /// CloseNotificationWindow, so this method finds null and returns without showing anything.
        /// </summary>
        private async Task OnLongRunningOperation(System.Windows.Threading.Dispatcher a_dispatcher)
        {
            //Don't do anything in case request was already performed:
            //- within <n> seconds >> work to do
            //- earlier than <n> seconds >> work done, don't care
            await Task.Delay(2000);

            // Checked before switching threads so a notice already closed costs no dispatcher
            // call.
            if (m_notificationWindow is null)
            {
                return;
            }

            // Invoke is synchronous, so this background task blocks until the modal dialog is
            // closed.
            a_dispatcher.Invoke(() =>
            {
                // Checked again on the UI thread because the close may have run between the delay
                // and this dispatch.
                if (m_notificationWindow is null)
                {
                    return;
                }

                // A notice already on screen belongs to the delegate that showed it.
                if (m_notificationWindow.IsLoaded)
                {
                    return;
                }

                // The notice is not shown during application exit or when the counter has
                // meanwhile fallen to zero; in those cases it is simply discarded below.
                if (m_longRunningCount > 0 && !m_notificationWindow.IsLoaded && !MasterViewModel.Instance.IsApplicationExitInitiated)
                {
                    // ShowDialog blocks until CloseNotificationWindow closes the window, which it
                    // can do because the modal loop keeps pumping dispatcher work.
                    m_notificationWindow.ShowDialog();
                }

                // CloseNotificationWindow normally has already set the field to null by the time
                // the dialog returns, so the owner is cleared only if the window is still
                // referenced.
                if (m_notificationWindow is not null)
                {
                    m_notificationWindow.Owner = null;
                }
                m_notificationWindow = null;
            });
        }

        /// <summary>
        /// Closes and forgets the notice on the UI thread of the given window; with a null window
        /// nothing runs and the notice reference is kept.
        /// </summary>
        private void CloseNotificationWindow(Window a_window)
        {
            a_window?.Dispatcher.Invoke(() =>
            {
                if (m_notificationWindow is null)
                {
                    return;
                }

                // Close is called before the owner is cleared, and the field is nulled last so the
                // delayed display task sees that no notice is pending.
                m_notificationWindow.Close();
                m_notificationWindow.Owner = null;
                m_notificationWindow = null;
            });
        }

        /// <summary>
        /// Shows a message box on the UI thread and returns the pressed button through the
        /// callback.
        /// </summary>
        private static void CreateMessageDialog(MessageDialogMessage a_message)
        {
            try
            {
                // When called off the UI thread the dialog is queued and this method returns at
                // once, so the callback arrives later and exceptions inside the queued action are
                // not caught by this try.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        MessageBoxResult result = MessageDialog.Show(a_message.Message, a_message.Caption, a_message.Button, a_message.Owner, a_message.FirstButtonText,
                            a_message.SecondButtonText, a_message.Hyperlink);

                        a_message.CallBack(result);
                    });
            }
            catch (Exception exception)
            {
                Log.Write.ERROR(exception);
            }
        }

        /// <summary>
        /// Opens at most one reminder dialog per reminder id; a second request with the same id
        /// brings the existing dialog to the front and returns that one through the callback.
        /// </summary>
        private void CreateReminderDialog(ReminderCallbackMessage a_message)
        {
            try
            {
                // The factory runs only when no window is registered for the id; the created
                // dialog is not shown here.
                Window window = GetOrAddWindow(a_message.Id, () =>
                         {
                             ReminderDialog dlg = new() { };
                             // Centering waits for Loaded so the dialog has its size before it is
                             // placed over the owner.
                             dlg.Loaded += (a_s, a_e) =>
                             {
                                 dlg.CenterOwner(a_message.Owner);
                                 dlg.BringToTopAndSetFocus();
                             };

                             ((ReminderDialogViewModel)dlg.DataContext).ReminderModel = a_message.Reminder;

                             return dlg;
                         });
                // A null result means no window was produced, and then the sender gets no
                // callback.
                if (window is not null)
                {
                    a_message.CallBack(window);
                }
            }
            catch (Exception exception)
            {
                Log.Write.ERROR(exception);
            }
        }

        /// <summary>
        /// Opens or focuses the meeting window for the meeting id on the UI thread; no callback is
        /// involved.
        /// </summary>
        private void ShowMeeting(ShowMeetingMessage a_message)
        {
            try
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    // The returned window is not used; an existing window is brought to the top by
                    // GetOrAddWindow, and a null result leaves no registry entry.
                    GetOrAddWindow(a_message.MeetingId, () => CreateMeetingWindow(a_message));
                });
            }
            catch (Exception exception)
            {
                Log.Write.ERROR(exception);
            }
        }

        /// <summary>
        /// Creates and shows a meeting window, or returns null after broadcasting the
        /// unavailability notice when meetings are not available.
        /// </summary>
        private static Window CreateMeetingWindow(ShowMeetingMessage a_message)
        {
            if (!ConfigurationWebView2Helper.IsMeetingAvailable())
            {
                string errorMessage = $"{Resource.ConfigurationAdressbooks_ErrorConfig} - WebMeeting not available / not enabled";

                Messenger.Default.Send(errorMessage, MessengerToken.NotificationMessage);

                return null;
            }

            // Shown before it is returned, so the window is already visible when GetOrAddWindow
            // registers it.
            Window meetingWindow = new MeetingWindow(a_message);
            meetingWindow.Show();
            return meetingWindow;
        }

        /// <summary>
        /// Pastes into the control the context menu belongs to. An enclosing chat text box wins
        /// over the control's own type, so a plain TextBox inside a chat box uses the chat box's
        /// clipboard paste.
        /// </summary>
        private static void ExecutePaste(TextBoxContextMenuExecutePasteMessage a_message)
        {
            try
            {
                CtrlChatTextBox ctrlChatTextBox = a_message.Control?.FindVisualAncestor<CtrlChatTextBox>();
                // A null Control skips all branches, and controls that are neither TextBox nor
                // RichTextBox are ignored.
                if (ctrlChatTextBox is not null)
                {
                    ctrlChatTextBox.PasteFromClipBoard();
                }
                else if (a_message.Control is TextBox textBox)
                {
                    textBox.Paste();
                }
                else if (a_message.Control is RichTextBox richTextBox)
                {
                    richTextBox.Paste();
                }
            }
            catch (Exception exception)
            {
                Log.Write.ERROR(exception);
            }
        }

        /// <summary>
        /// Registers a meeting window created elsewhere under its meeting id. If one is already
        /// registered for that id, the existing window is focused and kept, and the passed window
        /// is not stored.
        /// </summary>
        private void UpdateMeetingWindow(UpdateMeetingWindowMessage a_message)
        {
            try
            {
                GetOrAddWindow(a_message.MeetingId, () => a_message.MeetingWindow);
            }
            catch (Exception exception)
            {
                Log.Write.ERROR(exception);
            }
        }

        /// <summary>
        /// Returns the registered window for the id, creating it with the factory only when absent;
        /// an existing window is brought to the front and returned unchanged.
        /// </summary>
        private Window GetOrAddWindow<T>(T a_id, Func<Window> a_func)
        {
            // AddOrUpdate keeps add and update atomic with respect to other callers of the
            // dictionary.
            Window result = m_openWindows.AddOrUpdate(a_id,
                                             a_key =>
                                             {
                                                 Window window = a_func();
                                                 // If the factory returns null, for example when
                                                 // meetings are unavailable, the null entry is
                                                 // removed again after AddOrUpdate returns.
                                                 if (window is null)
                                                 {
                                                     return null;
                                                 }

                                                 // Hooking Closed keeps the registry in step with the
                                                 // screen: once the window closes, its id is free and
                                                 // a later request builds a new window.
                                                 window.Closed += (a_s, a_e) =>
                                                     {
                                                         m_openWindows.TryRemove(a_id, out _);
                                                     };

                                                 return window;
                                             },
                                             (a_key, a_value) =>
                                             {
                                                 // The existing window is kept, so the factory's
                                                 // window is never built on this path.
                                                 a_value.BringToTopAndSetFocus();
                                                 return a_value;
                                             });
            // This collection overload removes the pair only when both key and value match, so
            // only the null entry is dropped, never a real window added for that id in the
            // meantime.
            if (result is null)
            {
                ((ICollection<KeyValuePair<object, Window>>)m_openWindows).Remove(new KeyValuePair<object, Window>(a_id, null));
            }
            // Callers get null when the factory produced no window.
            return result;
        }

        /// <summary>
        /// Reports whether a window for the id is currently registered; the id is boxed to an
        /// object key like in GetOrAddWindow.
        /// </summary>
        private bool WindowExists<T>(T a_id)
        {
            return m_openWindows.ContainsKey(a_id!);
        }

        /// <summary>
        /// Handles notifications that need no returned object; when the end-call control is
        /// disabled, the pop-out and pop-in states return immediately.
        /// </summary>
        private void HandleViewControllerMessage(ViewControllerMessage a_message)
        {
            try
            {
                switch (a_message.State)
                {
                    case ViewControllerMessageState.ConversationPoppedOut:
                        if (!m_endcallcontrolenabled)
                        {
                            return;
                        }

                        // Applies only if an end-call control exists and still carries its view
                        // model; otherwise there is nothing to retarget.
                        if (m_endCallControlWindow?.DataContext is EndCallControlViewModel conversationHostViewModel)
                        {
                            conversationHostViewModel.ConversationHostWindow = a_message.Owner; // if active conversation was shown in pop out (datacontext of pop out does not ref to
                            // main but to pop out), we have to update the host window in the control
                        }
                        break;

                    // When a conversation returns to the main window, the end-call control is
                    // pointed back at the application's main window.
                    case ViewControllerMessageState.ConversationPoppedIn:
                        if (!m_endcallcontrolenabled)
                        {
                            return;
                        }

                        if (m_endCallControlWindow?.DataContext is EndCallControlViewModel endCallControlViewModel)
                        {
                            endCallControlViewModel.ConversationHostWindow = Application.Current.MainWindow;
                        }
                        break;

                    // PTEL3-962 Create Outlook Meeting.
                    case ViewControllerMessageState.PrepareOffice365Meeting:
                        Office365MeetingHelper.CreateXphoneMeetingAsync();
                        break;
                }
            }
            catch (Exception exception)
            {
                Log.Write.ERROR(exception);
            }
        }

        /// <summary>
        /// Builds dialogs, popups, toasters and panels chosen by State. Unlike the other handlers,
        /// an exception here is written to the console and rethrown, so it reaches whoever sent the
        /// message.
        /// </summary>
        private void HandleViewFactoryCallbackMessage(ViewFactoryCallbackMessage a_message)
        {
            try
            {
                switch (a_message.State)
                {
                    case ViewControllerMessageState.CreateContactFinder:
                        CreateContactFinder(a_message);
                        break;

                    case ViewControllerMessageState.CreatePopOutDialPad:
                        CreateDialPad(a_message);
                        break;

                    case ViewControllerMessageState.CreateCallCenterAssigningOptions:
                        CreateCallCenterAssigningOptions(a_message);
                        break;

                    case ViewControllerMessageState.CreateAddContactToGroup:
                        CreateAddContactToGroup(a_message);
                        break;

                    case ViewControllerMessageState.CreateWaitingInfo:
                        a_message.CallBack(new WaitingInfo());
                        break;

                    case ViewControllerMessageState.CreateGroupsManager:
                        a_message.CallBack(new GroupsManager { Tag = a_message.Command });
                        break;

                    case ViewControllerMessageState.CreateContactDetails:
                        CreateContactDetails(a_message);
                        break;

                    case ViewControllerMessageState.CreateCallCenterQueueDetails:
                        CreateCallCenterQueueDetails(a_message);
                        break;

                    case ViewControllerMessageState.CreateTeamPanelMain:
                        a_message.CallBack(new TeamPanelMain());
                        break;

                    case ViewControllerMessageState.CreatePictureSnapshotter:
                        Window pictureSnapShotter = new PictureSnapshotter(false)
                        {
                            WindowStartupLocation = WindowStartupLocation.CenterOwner,
                            Owner = a_message.Owner
                        };
                        a_message.CallBack(new PictureSnapshotter(a_message.ArrangeWindow));
                        break;

                    // With the feature disabled, no control is created and no callback is made.
                    case ViewControllerMessageState.CreateEndCallControl:
                        if (!m_endcallcontrolenabled)
                        {
                            return;
                        }

                        // Closing the previous control first keeps at most one end-call control
                        // open.
                        m_endCallControlWindow?.Close();
                        m_endCallControlWindow = new EndCallControl(a_message.DataContext as ConversationNavigationItem, a_message.Owner);
                        a_message.CallBack(m_endCallControlWindow);
                        break;

                    // Hands back the current end-call control, which is null until
                    // CreateEndCallControl has run.
                    case ViewControllerMessageState.GetEndCallControlWindow:
                        if (!m_endcallcontrolenabled)
                        {
                            return;
                        }

                        a_message.CallBack(m_endCallControlWindow);
                        break;

                    case ViewControllerMessageState.CreateForwardingConfiguration:
                        a_message.CallBack(new ForwardingConfiguration { Owner = Application.Current.MainWindow });
                        break;

                    case ViewControllerMessageState.CreateInfoToaster:
                        a_message.CallBack(new InfoToaster { DataContext = a_message.DataContext });
                        break;

                    case ViewControllerMessageState.CreateInfoWhenAvailableToaster:
                        a_message.CallBack(new InfoWhenAvailableToaster { DataContext = a_message.DataContext });
                        break;

                    case ViewControllerMessageState.CreateContactCard:
                        CreateContactCard(a_message);
                        break;

                    case ViewControllerMessageState.CreateFederationContactRequestDialog:
                        CreateFederationContactRequestDialog(a_message);
                        break;

                    case ViewControllerMessageState.CreateJournalToaster:
                        // This state and the reminder toast tolerate a missing callback; the other
                        // states invoke it directly.
                        a_message.CallBack?.Invoke(new JournalToaster { DataContext = a_message.DataContext });
                        break;

                    case ViewControllerMessageState.CreateReminderToast:
                        a_message.CallBack?.Invoke(new ReminderToast { DataContext = a_message.DataContext });
                        break;

                    case ViewControllerMessageState.CreateGroupCreator:
                        CreateGroupCreator(a_message);
                        break;

                    case ViewControllerMessageState.CreateGroupRenamer:
                        CreateGroupRenamer(a_message);
                        break;

                    case ViewControllerMessageState.CreateLabelCreator:
                        CreateLabelCreator(a_message);
                        break;

                    case ViewControllerMessageState.CreateCallCenterMaintainMembersWindow:
                        CreateCallCenterMaintainMembersWindow(a_message);
                        break;

                    case ViewControllerMessageState.CreateConfigurationDialog:
                        CreateConfigurationDialog(a_message);
                        break;

                    case ViewControllerMessageState.CreateCloudPbxPasswordManagementDialog:
                        CreateCloudPbxPasswordManagementDialog(a_message);
                        break;

                    case ViewControllerMessageState.CreateEditAdapterSelector:
                        CreateEditAdapterSelector(a_message);
                        break;

                    case ViewControllerMessageState.CreateAcdLoginDialog:
                        a_message.CallBack(new AcdLogin());
                        break;

                    case ViewControllerMessageState.CreateValidationPeriodDialog:
                        CreateValidationPeriodDialog(a_message);
                        break;

                    case ViewControllerMessageState.CreateVideoPanel:
                        CreateVideoPanel(a_message);
                        break;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// Builds the contact finder around the sender's task completion source and command; a
        /// placement target that is not a FrameworkElement leaves the popup unanchored.
        /// </summary>
        private static void CreateContactFinder(ViewFactoryCallbackMessage a_message)
        {
            ContactFinderPopup contactFinderPopup = new(a_message.Tcs, a_message.Command)
            {
                PlacementTarget = a_message.PlacementTarget as FrameworkElement,
                Owner = a_message.Owner,
                Tag = a_message.Command
            };
            a_message.CallBack(contactFinderPopup);
        }

        /// <summary>
        /// Chooses between a free-standing dial pad window and a dial pad anchored to a placement
        /// target.
        /// </summary>
        private static void CreateDialPad(ViewFactoryCallbackMessage a_message)
        {
            // No placement target means the window variant, which has no anchor to attach to.
            if (a_message.PlacementTarget is null)
            {
                // The nested initializer sets PressKeyCommand on the existing behavior object; the
                // command is null unless the data context is a CtrlContactsViewModel.
                DialPadWindow dialPadWindow = new()
                {
                    Owner = a_message.Owner,
                    DataContext = a_message.DataContext,
                    DialPadBehaviorObj =
                    {
                        PressKeyCommand = (a_message.DataContext as CtrlContactsViewModel)?.PressKeyCommand
                    }
                };
                a_message.CallBack(dialPadWindow);
            }
            else
            {
                // Anchored variant; a placement target that is not a FrameworkElement becomes null
                // here.
                DialPad dialPad = new()
                {
                    Owner = a_message.Owner,
                    DataContext = a_message.DataContext,
                    PlacementTarget = a_message.PlacementTarget as FrameworkElement,
                    DialPadBehaviorObj =
                    {
                        PressKeyCommand = (a_message.DataContext as CtrlContactsViewModel)?.PressKeyCommand
                    }
                };
                a_message.CallBack(dialPad);
            }
        }

        /// <summary>
        /// Returns the assigning options window centered over the sender's owner and bound to the
        /// given data context.
        /// </summary>
        private static void CreateCallCenterAssigningOptions(ViewFactoryCallbackMessage a_message)
        {
            CallCenterAssigningOptions callCenterAssigningOptions = new() { Owner = a_message.Owner, DataContext = a_message.DataContext, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            a_message.CallBack(callCenterAssigningOptions);
        }

        /// <summary>
        /// Passes the task completion source, command, group and host into the popup, then sets
        /// tag, anchor and owner.
        /// </summary>
        private static void CreateAddContactToGroup(ViewFactoryCallbackMessage a_message)
        {
            AddContactToGroup addContactToGroup = new(a_message.Tcs, a_message.Command, a_message.Group, a_message.Host)
            {
                Tag = a_message.Tag,
                PlacementTarget = a_message.PlacementTarget as FrameworkElement,
                Owner = a_message.Owner
            };
            a_message.CallBack(addContactToGroup);
        }

        /// <summary>
        /// Returns a contact details window bound to the given data context and owned by the
        /// sender's window.
        /// </summary>
        private static void CreateContactDetails(ViewFactoryCallbackMessage a_message)
        {
            ContactDetails contactDetails = new() { DataContext = a_message.DataContext, Owner = a_message.Owner };
            a_message.CallBack(contactDetails);
        }

        /// <summary>
        /// Builds queue details from the message's contact tuple with no owner set.
        /// </summary>
        private static void CreateCallCenterQueueDetails(ViewFactoryCallbackMessage a_message)
        {
            CallCenterQueueDetails callCenterQueueDetails = new(a_message.ContactTuple);
            a_message.CallBack(callCenterQueueDetails);
        }

        /// <summary>
        /// The sender's Owner becomes ReferringWindow, not the WPF Owner of the card.
        /// </summary>
        private static void CreateContactCard(ViewFactoryCallbackMessage a_message)
        {
            a_message.CallBack(
                new ContactCard(a_message.IsExecutedFromTeamPanel) { DataContext = a_message.DataContext, ReferringWindow = a_message.Owner });
        }

        /// <summary>
        /// Same construction as the contact card, using the team panel flag and the sender's window
        /// as ReferringWindow.
        /// </summary>
        private static void CreateFederationContactRequestDialog(ViewFactoryCallbackMessage a_message)
        {
            a_message.CallBack(
                new FederationContactRequestDialog(a_message.IsExecutedFromTeamPanel) { DataContext = a_message.DataContext, ReferringWindow = a_message.Owner });
        }

        /// <summary>
        /// Returns an empty group creator owned by the sender's window.
        /// </summary>
        private static void CreateGroupCreator(ViewFactoryCallbackMessage a_message)
        {
            GroupCreator groupCreator = new() { Owner = a_message.Owner };
            a_message.CallBack(groupCreator);
        }

        /// <summary>
        /// The old group name is passed in so the renamer starts from it, and the title comes from
        /// the sender.
        /// </summary>
        private static void CreateGroupRenamer(ViewFactoryCallbackMessage a_message)
        {
            GroupRenamer groupRenamer = new(a_message.OldGroupName) { Owner = a_message.Owner, Title = a_message.Title };
            a_message.CallBack(groupRenamer);
        }

        /// <summary>
        /// Built like the group renamer, reusing OldGroupName as the starting text for the label
        /// creator.
        /// </summary>
        private static void CreateLabelCreator(ViewFactoryCallbackMessage a_message)
        {
            LabelCreator groupRenamer = new(a_message.OldGroupName) { Owner = a_message.Owner, Title = a_message.Title };
            a_message.CallBack(groupRenamer);
        }

        /// <summary>
        /// Returns the member maintenance overview owned by the sender's window.
        /// </summary>
        private static void CreateCallCenterMaintainMembersWindow(ViewFactoryCallbackMessage a_message)
        {
            CtrlCallCenterMaintainMembersOverview callCenterMaintainMemberWindow = new() { Owner = a_message.Owner };
            a_message.CallBack(callCenterMaintainMemberWindow);
        }

        /// <summary>
        /// The configuration dialog always receives the singleton model, while logger and owner
        /// come from the message.
        /// </summary>
        private static void CreateConfigurationDialog(ViewFactoryCallbackMessage a_message)
        {
            a_message.CallBack(
                new ConfigurationDialog(MasterViewModel.Instance.Model) { Logger = a_message.Logger, Owner = a_message.Owner });
        }

        /// <summary>
        /// Passes the singleton model, logger, device authentication and owner through the
        /// constructor.
        /// </summary>
        private static void CreateCloudPbxPasswordManagementDialog(ViewFactoryCallbackMessage a_message)
        {
            a_message.CallBack(
                new CpbxPasswordManagement(MasterViewModel.Instance.Model, a_message.Logger, a_message.DeviceAuthentication, a_message.Owner));
        }

        /// <summary>
        /// With a null message the null-conditional call skips the whole invocation, arguments
        /// included, so nothing is created.
        /// </summary>
        private static void CreateEditAdapterSelector(ViewFactoryCallbackMessage a_message)
        {
            a_message?.CallBack(new EditAdapterSelector(a_message.Adapters) { Owner = a_message.Owner, Title = a_message.Title });
        }

        /// <summary>
        /// Returns a validity period dialog owned by the sender's window.
        /// </summary>
        private static void CreateValidationPeriodDialog(ViewFactoryCallbackMessage a_message)
        {
            CustomValidityPeriod validationPeroid = new() { Owner = a_message.Owner };
            a_message.CallBack(validationPeroid);
        }

        /// <summary>
        /// Returns a video panel with the sender's owner and title.
        /// </summary>
        private static void CreateVideoPanel(ViewFactoryCallbackMessage a_message)
        {
            VideoPanel validationPeroid = new() { Owner = a_message.Owner, Title = a_message.Title };
            a_message.CallBack(validationPeroid);
        }

        // PTEL3-962 create outlook meeting.
        private static void CreateOffice365MeetingWindow()
        {
            try
            {
                var dispatcher = Application.Current.Dispatcher;

                if (dispatcher != null)
                {
                    dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
                    {
                        try
                        {
                            Window win = new CALBEREL.XPhone.View.Views.Office365MeetingDialog();
                            win.Owner = Application.Current.MainWindow;
                            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            win.Show();
                        }
                        catch (Exception ex)
                        {
                            Messenger.Default.Send(ex.InnerException ?? ex, MessengerToken.ShowError);
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
    }
}

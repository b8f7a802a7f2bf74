/*
 * Handlers and can-execute checks behind the main window's commands: navigation selection and
 * cycling, error display, the company status text, device and softphone audio selection, window
 * closing and activation, taskbar presence thumb buttons, TeamDesk hotkeys and the reminder
 * dialog. Most handlers catch their own exceptions; many log them and some also post the message
 * under MessengerToken.ShowError, which ErrorMessageProcessing turns into ErrorMessage. Device
 * changes go through CanChangeDevice, whose exception aborts the switch and ends in
 * SetConsolidatedDeviceSelection to resynchronise the device selection. Several steps talk to
 * other views through synchronous Messenger callback messages and read the answered control or
 * window right after Send returns.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony.Softphone;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Converters;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewControllerMessages;
using CALBEREL.XPhone.ViewModel.Classes;
using CALBEREL.XPhone.ViewModel.ViewModels;
using CALBEREL.XPhone.Views;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GalaSoft.MvvmLight.Views;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Threading;
using MessengerToken = CALBEREL.XPhone.Enums.MessengerToken;
using Path = System.IO.Path;

namespace CALBEREL.XPhone.ViewModel.ViewModels
{
    /// <summary>
    /// Represents the ViewModel of the major client window
    /// </summary>
    public sealed partial class PrincipalViewModel : ViewModel
    {
        #region Properties - Commands

        /// <summary>
        /// Executed when a navigation item of the Item NavigationItem is selected.
        /// </summary>
        /// <param name="a_value">The <see cref="NavigationItem"> instance with the selected navigation item.</see></param>
        private void UpdateNavigationItemsActivationList(NavigationItem a_value)
        {
            // Returning here leaves the activation list unchanged, so no item is added or moved
            // while m_isConversationRemoving is set.
            if (m_isConversationRemoving)
            {
                // We will not add conversation navigation items to the activation list while a conversation is being removed
                return;
            }

            // Removing and re-adding moves a re-selected item to the end, so the list has no
            // duplicates and is ordered from least to most recently selected. For example, [A, B,
            // C] with A selected again becomes [B, C, A].
            if (m_navigationItemsActivationList.Contains(a_value))
            {
                m_navigationItemsActivationList.Remove(a_value);
            }

            m_navigationItemsActivationList.Add(a_value);
        }

        /// <summary>
        /// Refuses selection of a popped-out conversation and of a prepared conversation that is
        /// still inactive with unknown media state; every other item may be selected. A
        /// conversation item's view must have a CtrlConversationViewModel as DataContext, because
        /// the cast below is unchecked.
        /// </summary>
        private bool CanSelectNavigationItem(NavigationItem a_value)
        {
            if (a_value is ConversationNavigationItem conversationNavigationItem)
            {
                if (((CtrlConversationViewModel)conversationNavigationItem.View.DataContext).IsPoppedOut)
                {
                    return false;
                }

                // When a conversation may be selected, this check also closes its toast and
                // refreshes consultation buttons as a side effect before returning true.
                var conversation = conversationNavigationItem.Conversation;
                if (conversation != null)
                {
                    if (conversation.Reason.HasFlag(XPCReason.Prepared)
                     && conversation.State == XPCState.Inactive
                     && conversation.MediaState == XPCMediaState.Unknown)
                    {
                        return false;
                    }

                    CloseConversationToast(conversation);
                }
            }
            return true;
        }

        /// <summary>
        /// Called while a conversation item is being accepted for selection, so an incoming toast
        /// closes once its conversation is shown in the main window.
        /// </summary>
        private void CloseConversationToast(XPConversation a_conversation)
        {
            // Toast windows are only closed for incoming conversations.
            if (a_conversation.Reason.HasFlag(XPCReason.Incoming))
            {
                MasterViewModel.Instance.ApplicationController.ConversationsViewManager.CloseToastWindow(
                    a_conversation);
            }

            var reason = a_conversation.Reason;

            // Either consultation flag is enough to raise the selection-changed event, so the call
            // detail view redraws its consultation and transfer buttons.
            if (reason.HasFlag(XPCReason.ReferringConsultation) || reason.HasFlag(XPCReason.ConsultationFailed))
            {
                //Raise event to update consultation/transfer buttons in CtrlCallDetail
                var conversationViewState = ConversationViewState.GetOrAdd(a_conversation);
                conversationViewState?.RaiseConversationSelectionChangedEvent();
            }
        }

        [SuppressMessage("Usage", "MEN003:Method is too long", Justification = "Code block is deliberate")]
        [SuppressMessage("Minor Code Smell", "S2259:Null pointers should not be dereferenced", Justification = "Message arg0 is checked")]
        private void ErrorMessageProcessing(object a_messageObject)
        {
            // Once application exit has started, no error is shown or logged from here.
            if (MasterViewModel.Instance.IsApplicationExitInitiated)
            {
                return;
            }

            if (a_messageObject == null || a_messageObject.ToString() == string.Empty)
            {
                // Clearing happens on the calling thread, while both setting branches below go
                // through the dispatcher.
                ErrorMessage = string.Empty;
            }
            else if (a_messageObject is Exception exception)
            {
                // Do not display message from ViewModule
                if (exception.Source == MessengerToken.ViewModule.ToString()) return;

                // RunAsync queues the update on the UI thread and does not wait for it, so
                // ErrorMessage changes after this method has returned.
                DispatcherHelper.RunAsync(() =>
                {
                    ErrorMessage = exception.Message;
                    Logger.ERROR(exception);
                });
            }
            else if (a_messageObject is string errorMessage)
            {
                // The UI shows only the plain text: ErrorMessage is assigned before errorMessage
                // is extended with the stack frames, so only the log gets the trace.
                DispatcherHelper.RunAsync(() =>
                {
                    ErrorMessage = errorMessage;
                    var stackTrace = new System.Diagnostics.StackTrace();
                    var stackFrames = stackTrace.GetFrames();
                    if (stackFrames != null)
                    {
                        // Each frame adds a new line of the form "method in file at line N"; the
                        // file and line come from GetFileName and GetFileLineNumber.
                        errorMessage = stackFrames.Aggregate(errorMessage, (a_current, a_stackFrame) =>
                        a_current + string.Format("{0}{1} in {2} at line {3}", Environment.NewLine,
                        a_stackFrame.GetMethod().Name, a_stackFrame.GetFileName(), a_stackFrame.GetFileLineNumber()));
                    }

                    Logger.ERROR(errorMessage);
                });
            }
        }

        /// <summary>
        /// Takes a one-letter id in either case, so "C" and "c" both select contacts; any other
        /// value, including null, leaves SelectedItem unchanged.
        /// </summary>
        private void SelectCategory(string a_categoryId)
        {
            switch (a_categoryId)
            {
                case "C":
                case "c":
                    SelectedItem = m_contactsNavigationItem;
                    return;
                case "J":
                case "j":
                    SelectedItem = m_journalNavigationItem;
                    return;
                case "A":
                case "a":
                    SelectedItem = m_appointmentsNavigationItem;
                    return;
            }
        }

        [SuppressMessage("Usage", "MEN003:Method is too long", Justification = "Code block is deliberate")]
        private void RestoreCompanyInfo(TextBox a_focussedControl)
        {
            try
            {
                a_focussedControl.Text = Note;
                a_focussedControl.ClearFocus();
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
                Messenger.Default.Send(ex.Message, MessengerToken.ShowError);
            }
        }

        /// <summary>
        /// Starts setting the company status text to an empty string without awaiting it, then
        /// drops focus from the control.
        /// </summary>
        private static void ClearCompanyInfo(DependencyObject a_focussedControl)
        {
            try
            {
                MasterViewModel.Instance.Presence.UserPresence.SetCompanyStatusTextAsync(string.Empty);
                a_focussedControl.ClearFocus();
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
                Messenger.Default.Send(ex.Message, MessengerToken.ShowError);
            }
        }

        /// <summary>
        /// Checking the toggle button opens the status text editor; a null button is ignored.
        /// </summary>
        private static void ShowStatusTextbox(XToggleButton a_toggleButton)
        {
            if (a_toggleButton != null)
            {
                a_toggleButton.IsChecked = true;
            }
        }

        /// <summary>
        /// Item1 is expected to be the status XTextBox and Item2 the toggle button that opened it;
        /// values of other types, or nulls, are skipped one by one.
        /// </summary>
        private static async void SetCompanyInfo(Tuple<object, object> a_info)
        {
            try
            {
                if (a_info == null)
                {
                    return;
                }

                if (a_info.Item1 != null)
                {
                    if (a_info.Item1 is XTextBox txtbox)
                    {
                        // Focus is cleared only after the new text has been sent, and an exception
                        // here skips the focus and toggle steps and goes to the catch below.
                        await MasterViewModel.Instance.Presence.UserPresence.SetCompanyStatusTextAsync(txtbox.Text);
                        txtbox.ClearFocus();
                    }
                }
                if (a_info.Item2 != null)
                {
                    if (a_info.Item2 is XToggleButton toggleButton)
                    {
                        toggleButton.IsChecked = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
                Messenger.Default.Send(ex.Message, MessengerToken.ShowError);
            }
        }

        private static bool CanSetCompanyInfo(Tuple<object, object> a_info)
        {
            try
            {
                // The tuple is not consulted: the command is enabled exactly when a presence
                // object exists and reports online.
                return MasterViewModel.Instance.Presence != null && MasterViewModel.Instance.Presence.IsOnline;
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
                Messenger.Default.Send(ex.Message, MessengerToken.ShowError);
            }
            return false;
        }

        [SuppressMessage("Usage", "MEN003:Method is too long", Justification = "Code block is deliberate")]
        private void OpenDeviceManager()
        {
            // Opening the device manager is delegated to the application controller as a state
            // request.
            MasterViewModel.Instance.ApplicationController.Send(this, ApplicationControllerState.OpenDeviceManager);
        }

        [SuppressMessage("Usage", "MEN003:Method is too long", Justification = "Code block is deliberate")]
        [SuppressMessage("Minor Code Smell", "S2259:Null pointers should not be dereferenced", Justification = "false positive - ctrl is checked")]
        private void OpenPasswordBox(Window a_owner)
        {
            try
            {
                Views.PasswordManagement.OpenPasswordBox(MasterViewModel.Instance.Model, a_owner, Logger);
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
                Messenger.Default.Send(ex.Message, MessengerToken.ShowError);
            }
        }

        /// <summary>
        /// Blocks switching devices while any device is active, unless XPhoneContextDebuggerActive
        /// is set. With a_throw false the answer is just false; with the default true it sets
        /// ErrorMessage and throws, and that exception is what aborts the switch in the device
        /// setters.
        /// </summary>
        private bool CanChangeDevice(bool a_throw = true)
        {
            if (IsAnyDeviceActive() && !XPhoneContextDebuggerActive)
            {
                if (!a_throw)
                {
                    return false;
                }

                ErrorMessage = Resource.Principal_ChangeDeviceDeniedEndCalls;
                throw new InvalidOperationException(ErrorMessage);
            }
            return true;
        }

        [SuppressMessage("Usage", "MEN003:Method is too long", Justification = "Code block is deliberate")]
        [SuppressMessage("ReSharper", "ExceptionNotDocumentedOptional", Justification = "Missing Documentation")]
        [SuppressMessage("ReSharper", "ExceptionNotDocumented", Justification = "Missing Documentation")]
        private async void SetActiveDeviceAsync(ConsolidatedDevice a_activeDevice)
        {
            try
            {
                var componentTelephony = ComponentTelephony;
                if (a_activeDevice == null || componentTelephony == null)
                {
                    return;
                }

                Logger.TRACE("Try to select device {0}", new[] { a_activeDevice });

                if (!Equals(componentTelephony.ActiveDevice, a_activeDevice.TelephonyDevice))
                {
                    // The return value is ignored; a refusal arrives as InvalidOperationException
                    // and is handled by the general catch.
                    CanChangeDevice();
                    await componentTelephony.SetActiveDeviceAsync(a_activeDevice.TelephonyDevice);
                }

                // Audio selection applies only to softphone devices that carry an audio device;
                // the Equals check avoids writing the same value to SelectedDevice again.
                if (m_softphoneConfig != null
                 && a_activeDevice.AudioDevice != null
                 && a_activeDevice.TelephonyDevice.IsSoftphoneDevice()
                 && !Equals(m_softphoneConfig.SelectedDevice, a_activeDevice.AudioDevice))
                {
                    m_softphoneConfig.SelectedDevice = a_activeDevice.AudioDevice;
                }
            }
            catch(ArgumentOutOfRangeException)
            {
                SetConsolidatedDeviceSelection();
                return;
            }
            catch (Exception ex)
            {
                // Other failures, including a refused device change, are logged, shown as an error
                // and followed by resynchronising the selection.
                Logger.ERROR(ex);
                Messenger.Default.Send(ex.Message, MessengerToken.ShowError);
                SetConsolidatedDeviceSelection();
            }
        }

        [SuppressMessage("Usage", "MEN003:Method is too long", Justification = "Code block is deliberate")]
        [SuppressMessage("ReSharper", "ExceptionNotDocumentedOptional", Justification = "Missing Documentation")]
        [SuppressMessage("ReSharper", "ExceptionNotDocumented", Justification = "Missing Documentation")]
        private void SetActiveAudioDevice(ConsolidatedDevice a_activeDevice)
        {
            try
            {
                var componentTelephony = ComponentTelephony;
                if (a_activeDevice == null || componentTelephony == null || a_activeDevice.AudioDevice == null)
                {
                    return;
                }

                Logger.TRACE(string.Format("Try to select audio device {0} for device {1}", a_activeDevice, a_activeDevice.AudioDevice));

                if (m_softphoneConfig != null
                 && a_activeDevice.AudioDevice != null
                 && a_activeDevice.TelephonyDevice.IsSoftphoneDevice())
                {
                    m_softphoneConfig.SelectedDevice = a_activeDevice.AudioDevice;
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                SetConsolidatedDeviceSelection();
                return;
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
                Messenger.Default.Send(ex.Message, MessengerToken.ShowError);
                SetConsolidatedDeviceSelection();
            }
        }
         [SuppressMessage("Usage", "MEN003:Method is too long", Justification = "Code block is deliberate")]
        [SuppressMessage("ReSharper", "ExceptionNotDocumentedOptional", Justification = "Missing Documentation")]
        [SuppressMessage("ReSharper", "ExceptionNotDocumented", Justification = "Missing Documentation")]
        private async void SetActiveDeviceWithLastUsedAudioDevice(ConsolidatedDevice a_activeDevice)
        {
            try
            {
                var componentTelephony = ComponentTelephony;
                if (a_activeDevice == null || componentTelephony == null)
                {
                    return;
                }

                Logger.TRACE("Try to select device {0}", new[] { a_activeDevice });

                if (!Equals(componentTelephony.ActiveDevice, a_activeDevice.TelephonyDevice))
                {
                    CanChangeDevice();
                    await componentTelephony.SetActiveDeviceAsync(a_activeDevice.TelephonyDevice);
                }

                if (m_softphoneConfig != null
                    && a_activeDevice.AudioDevice != null
                    && a_activeDevice.TelephonyDevice.IsSoftphoneDevice())
                {
                    // For example, if headset H is selected and the collection holds an entry
                    // pairing the chosen telephony device with H, H stays; if no entry pairs them,
                    // or nothing is selected, the entry's own audio device is used.
                    if (m_softphoneConfig.SelectedDevice == null
                     || !IsLastUsedSoftphoneAudioDeviceAvailable(m_softphoneConfig.SelectedDevice, a_activeDevice))
                    {
                        m_softphoneConfig.SelectedDevice = a_activeDevice.AudioDevice;
                    }
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                SetConsolidatedDeviceSelection();
                return;
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
                Messenger.Default.Send(ex.Message, MessengerToken.ShowError);
                SetConsolidatedDeviceSelection();
            }
        }

        /// <summary>
        /// True only when some entry in ConsolidatedDeviceCollection has both the given telephony
        /// device and the given audio configuration, compared with ==. Null arguments or an empty
        /// or missing collection give false, and exceptions are logged and give false.
        /// </summary>
        private bool IsLastUsedSoftphoneAudioDeviceAvailable(
            ATTAudioDeviceConfig a_audioDeviceConfig,
            ConsolidatedDevice a_consolidatedDevice)
        {
            try
            {

                if (a_consolidatedDevice == null
                    || ConsolidatedDeviceCollection == null
                    || ConsolidatedDeviceCollection.Count == 0
                    || a_audioDeviceConfig == null) return false;
                return ConsolidatedDeviceCollection.Any(d =>
                    d.TelephonyDevice == a_consolidatedDevice.TelephonyDevice
                    && d.AudioDevice == a_audioDeviceConfig);
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            return false;
        }

        private static void OpenHelp()
        {
            try
            {
                // Opens the documentation address held by MasterViewModel, passing the fixed
                // argument 0xB0 as it stands; failures are only logged.
                DocumentationHelper.Open(MasterViewModel.Instance.DocumentationUrl, 0xB0);

            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
        }

        [SuppressMessage("Usage", "MEN003:Method is too long", Justification = "Code block is deliberate")]
        private async void CloseWindow()
        {
            try
            {
                if (System.Windows.Application.Current.MainWindow == null)
                {
                    return;
                }

                // The callback message lets the view hand back the control; the lambda must run
                // during the synchronous Send for connectionInfo to be set when it is checked
                // below.
                FrameworkElement connectionInfo = null;
                Messenger.Default.Send(ControlFinderCallbackMessage.FindCtrlConnectionInfoControl(a_control => connectionInfo = a_control));
                if (connectionInfo != null && connectionInfo.IsVisible)
                {
                    // The shutdown also leaves appbar mode.
                    await MasterViewModel.Instance.ShutdownClientAndDisableAppbarMode();
                }
                else
                {
                    // -> Minimize and passify
                    HideMainWindow();
                    Messenger.Default.Send(ViewControllerMessage.ClientHidden());
                }
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Looks up the appointment patterns behind the pause, present and do-not-disturb thumb
        /// buttons. If the lookup throws, the properties not yet reached keep their old values.
        /// </summary>
        private void SetThumbButtonVisibility()
        {
            try
            {
                AppointmentPatternBreak = SearchAppointmentPattern(AUPStatusFlags.Pause);
                AppointmentPatternAvailable = SearchAppointmentPattern(AUPStatusFlags.Present);
                AppointmentPatternDoNotDisturb = SearchAppointmentPattern(AUPStatusFlags.DontMindMe);
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
        }

        private IAUPAppointmentPattern SearchAppointmentPattern(AUPStatusFlags a_flags)
        {
            var patterns = MasterViewModel.Instance.Presence.UserPresence.Patterns;
            // HasFlag matches patterns whose flags include the requested flag, so a pattern that
            // combines several flags can be picked for more than one button; null when there are
            // no patterns or none matches.
            return patterns?.FirstOrDefault(a_p => a_p.Status.Flags.HasFlag(a_flags));
        }

        /// <summary>
        /// Handles taskbar thumb button clicks from main window.
        /// </summary>
        /// <param name="a_pattern">appointmentPattern</param>
        [SuppressMessage("ReSharper", "ExceptionNotDocumentedOptional", Justification = "Missing Documentation")]
        [SuppressMessage("ReSharper", "ExceptionNotDocumented", Justification = "Missing Documentation")]
        private async void ThumbButtonSetPresence(IAUPAppointmentPattern a_pattern)
        {
            try
            {
                if (a_pattern == null)
                {
                    return;
                }
                // A pattern chosen from a thumb button is applied with the duration Today.
                await MasterViewModel.Instance.Presence.UserPresence.SetPresenceAsync(a_pattern, AUPStatusDurations.Today);
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// The hotkey does something only when the agent provider is TeamDesk; the state change
        /// itself is left to the recipient of the message.
        /// </summary>
        private void SetTeamDeskStateToAvailableOrUnavailableByHotkey()
        {
            try
            {
                if (AgentProvider != XPAgentProvider.TeamDesk)
                {
                    return;
                }

                Messenger.Default.Send(ViewControllerMessage.TeamDeskAvailableNotAvailable());
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// As with the available hotkey, other agent providers are ignored and the recipient of the
        /// message carries out the wrap-up.
        /// </summary>
        private void SetTeamDeskStateToWrapUpByHotkey()
        {
            try
            {
                if (AgentProvider != XPAgentProvider.TeamDesk)
                {
                    return;
                }
                Messenger.Default.Send(ViewControllerMessage.TeamDeskWrapUp());
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
        }

        private void ShiftNavigationItems()
        {
            try
            {
                var window = System.Windows.Application.Current.MainWindow;
                if (window == null) return;

                // Cycling runs only while the main window is active and in the Normal state, so
                // the hotkey does nothing when the window is minimised, maximised or in the
                // background.
                if (window.IsActive && window.WindowState == WindowState.Normal)
                {
                    if (NavigationItems.Count(x => true) == 0) return;

                    // The shift starts at the item after the current selection; past the last item
                    // ShiftToNavigationItem wraps to the first.
                    var index = NavigationItems.IndexOf(SelectedItem) + 1;
                    ShiftToNavigationItem(index);
                }
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Selects the item at a_index, skipping popped-out conversations by trying the next index
        /// and wrapping to index 0 past the end. For example, with three items and a_index 3,
        /// length 3 is not greater than 3, so the call restarts at 0.
        /// </summary>
        private void ShiftToNavigationItem(int a_index)
        {
            try
            {
                var length = NavigationItems.Count(x => true);
                if (length > a_index)
                {
                    var navigationItem = NavigationItems.ElementAt(a_index);
                    if (navigationItem != null)
                    {
                        // A conversation item is selected only if its view's DataContext is a
                        // CtrlConversationViewModel that is not popped out; with any other
                        // DataContext nothing is selected.
                        if (navigationItem.Type == NavigationItemType.Conversation)
                        {
                            if (navigationItem.View?.DataContext is CtrlConversationViewModel conversationViewModel)
                            {
                                if (!conversationViewModel.IsPoppedOut)
                                {
                                    SelectedItem = navigationItem;
                                }
                                else
                                {
                                    ShiftToNavigationItem(a_index + 1);
                                }
                            }
                        }
                        else
                        {
                            SelectedItem = navigationItem;
                        }
                    }
                }
                // Both checks use length from before any recursive call, and the wrap is taken
                // only when a_index is at or past the end.
                if (length <= a_index)
                {
                    ShiftToNavigationItem(0);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// When no call is in progress, the selection is reset to contacts on the UI thread and the
        /// window is only raised. During a call the selection is kept and the window is raised and
        /// focused.
        /// </summary>
        private void ActivateApplicationWindow(Window a_window, bool a_isCallInProgress)
        {
            Logger.TRACE("Activate application window");
            if (!a_isCallInProgress && SelectedItem != null && SelectedItem != m_contactsNavigationItem)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() => SelectedItem = m_contactsNavigationItem);
            }

            if (a_isCallInProgress)
            {
                a_window.BringToTopAndSetFocus();
            }
            else
            {
                a_window.BringToTop();
            }
        }

        private void ResetActiveForwarding(XPForwarding a_obj)
        {
            Logger.INFO("ResetActiveForwarding");

            var forward = m_activeForwarding;

            m_activeForwarding = null;
            m_activeForwarding = forward;
        }

        [SuppressMessage("Usage", "MEN003:Method is too long", Justification = "Code block is deliberate")]
        [SuppressMessage("ReSharper", "ExceptionNotDocumentedOptional", Justification = "Missing Documentation")]
        [SuppressMessage("ReSharper", "ExceptionNotDocumented", Justification = "Missing Documentation")]
        private void HideMainWindow()
        {
            // m_shouldHide is set before HideClient runs, so any code reached during hiding that
            // reads it already sees true.
            m_shouldHide = true;
            MasterViewModel.Instance.HideClient(NavigationItems);
        }

        /// <summary>
        /// Occurs when user switches between toolbar contexts or executes a new command. 
        /// </summary>
        /// <param name="a_commandToolbar">Toolbar instance</param>
        /// <param name="a_command">Currently displayed command of the toolbar (ToolbarCommandButton)</param>
        /// <remarks>This enables us to handle multiple tools with a sinlge command provider</remarks>
        private Task<bool> MainToolbar_OnNewContext(XPCommandToolbar a_commandToolbar, XPCommand a_command)
        {
            if (a_command.CommandId == ATCommandId.ReminderAdd)
            {
                ShowReminderDialog();
            }

            return Task.FromResult(false);
        }

        private void ShowReminderDialog()
        {
            // A recipient of the callback message must supply the window during Send, because
            // reminderDialog is used right after it.
            Window reminderDialog = null;
            var reminderCallbackMessage = new ReminderCallbackMessage(
                System.Windows.Application.Current.MainWindow,
                MasterViewModel.Instance.Model,
                a_wnd => reminderDialog = a_wnd);

            Messenger.Default
                .Send(reminderCallbackMessage);

            // Show opens the dialog without blocking.
            reminderDialog.Show();
        }


        #endregion
    }
}

#region Coding rules

// *****************************************************
// IntelliSence formatting is enabled
// *****************************************************

// PRQA S 286 EOF

#endregion Coding rules

using System;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Common;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewModel.ViewModels;
using GalaSoft.MvvmLight.Messaging;

namespace CALBEREL.XPhone.ViewModel.Classes
{
    /// <summary>
    /// Turns the client configuration template into system-wide hotkeys and maps each key press
    /// back to an action. RegisterHotkeys copies each action's active flag, modifiers and key into
    /// fields and registers the active ones through HotkeyHandler. ClientConfigurationChanged,
    /// triggered by a messenger notification, refreshes the same fields without touching the
    /// registrations. ProcessHotkey compares a pressed combination with those fields: window,
    /// navigation and team-desk combinations return a marker result at once, while call
    /// combinations are checked against the command the current conversations allow and then run
    /// through telephony or a conversation view's toolbar. UnregisterHotkeys releases every id, and
    /// Dispose calls it once after leaving the messenger.
    /// </summary>
    internal class HotkeyManager : IDisposable
    {
        /// <summary>
        /// Modifier half of each action's combination. RegisterHotkeys sets a field only when that
        /// action is active, while ClientConfigurationChanged sets all of them. Both ProcessHotkey
        /// overload paths compare these fields with the pressed modifiers by plain equality, so
        /// Control|Shift does not match Control alone.
        /// </summary>
        private ModifierKeys m_makeCallModifiers;
        private ModifierKeys m_answerCallModifiers;
        private ModifierKeys m_dropCallModifiers;
        private ModifierKeys m_activateWindowModifiers;
        private ModifierKeys m_shiftNavigationItemsModifiers;
        private ModifierKeys m_teamDeskAvailableNotAvailableModifiers;
        private ModifierKeys m_teamDeskWrapUpModifiers;
        private ModifierKeys m_holdCallModifiers;
        private ModifierKeys m_blindTransferModifiers;
        private ModifierKeys m_consultationModifiers;
        private ModifierKeys m_consultationConferenceModifiers;
        private ModifierKeys m_swapHoldModifiers;

        /// <summary>
        /// Key half of each action's combination, filled and compared the same way as the modifier
        /// fields above. A press matches an action only when both the key and the modifiers are
        /// equal.
        /// </summary>
        private Key m_makeCallKey;
        private Key m_answerCallKey;
        private Key m_dropCallKey;
        private Key m_activateWindowKey;
        private Key m_shiftNavigationItemsKey;
        private Key m_teamDeskAvailableNotAvailableKey;
        private Key m_teamDeskWrapUpKey;
        private Key m_holdCallKey;
        private Key m_blindTransferKey;
        private Key m_consultationKey;
        private Key m_consultationConferenceKey;
        private Key m_swapHoldKey;

        /// <summary>
        /// Per-action switches copied from the template. A combination is ignored whenever its flag
        /// is false, even if the modifier and key fields still hold values from an earlier
        /// configuration.
        /// </summary>
        private bool m_isMakeCallHotkeyActive;
        private bool m_isAnswerCallHotkeyActive;
        private bool m_isDropCallHotkeyActive;
        private bool m_isActivateWindowHotkeyActive;
        private bool m_isShiftNavigationItemsHotkeyActive;
        private bool m_isTeamDeskAvailableNotAvailableHotkeyActive;
        private bool m_isTeamDeskWrapUpHotkeyActive;
        /// <summary>
        /// Guard for ProcessCallHotkeys. It is true from the moment a call hotkey starts waiting
        /// for key release until its action has finished, and any press that arrives in that window
        /// gets null back.
        /// </summary>
        private bool m_isProcessingCallHotkey;
        private bool m_isHoldCallHotkeyActive;
        private bool m_isBlindTransferHotkeyActive;
        private bool m_isConsultationHotkeyActive;
        private bool m_isConsultationConferenceHotkeyActive;
        private bool m_isSwapHoldHotkeyActive;

        /// <summary>
        /// Makes Dispose idempotent.
        /// </summary>
        private bool m_disposed = false;

        /// <summary>
        /// Subscribes to int messages sent under MessengerToken.Configuration. The payload is
        /// ignored; every such message only refreshes the fields and does not change what is
        /// registered with the system.
        /// </summary>
        internal HotkeyManager()
        {
            Messenger.Default.Register<int>(this, MessengerToken.Configuration, (a_o) =>
            {
                ClientConfigurationChanged();
            });
        }

        /// <summary>
        /// A repeat call returns at once. The messenger registration is dropped before the hotkeys
        /// are released, so no configuration message reaches ClientConfigurationChanged after
        /// disposal.
        /// </summary>
        public void Dispose()
        {
            if (m_disposed) return;

            Messenger.Default.Unregister(this);

            UnregisterHotkeys();
            m_disposed = true;
        }

        /// <summary>
        /// When the template is null, it returns before touching any field or registration, and the
        /// fixed Alt+Pause hotkey is not registered either. Otherwise, each active action gets its
        /// modifiers and key copied and is registered under its own Hotkeys id. A failed
        /// registration is only logged: the method moves on to the next action and reports nothing
        /// to the caller.
        /// </summary>
        internal void RegisterHotkeys()
        {
            MasterViewModel.Instance.Logger.TRACE("Register application's hotkeys");
            var configuration = MasterViewModel.Instance.Configuration.ClientTemplate;

            if (configuration == null)
                return;

            // All twelve flags are copied before any registration is attempted. ProcessHotkey
            // therefore treats an active action as matchable even when its system registration
            // failed below.
            m_isMakeCallHotkeyActive = configuration.DialSearchActive;
            m_isAnswerCallHotkeyActive = configuration.PickupActive;
            m_isDropCallHotkeyActive = configuration.HangupActive;
            m_isActivateWindowHotkeyActive = configuration.BringToFrontActive;
            m_isHoldCallHotkeyActive = configuration.HoldCallActive;
            m_isBlindTransferHotkeyActive = configuration.BlindTransferActive;
            m_isConsultationHotkeyActive = configuration.ConsultationActive;
            m_isConsultationConferenceHotkeyActive = configuration.ConsultationConferenceActive;
            m_isSwapHoldHotkeyActive = configuration.SwapHoldActive;
            m_isShiftNavigationItemsHotkeyActive = configuration.ShiftNavigationItemsActive;
            m_isTeamDeskAvailableNotAvailableHotkeyActive = configuration.TeamDeskAvailableNotAvailableActive;
            m_isTeamDeskWrapUpHotkeyActive = configuration.TeamDeskWrapUpActive;

            // Each block has the same shape: store the combination, log it, register it, and on
            // failure read the last Win32 error right after the failed call so it can be turned
            // into text.
            if (m_isMakeCallHotkeyActive)
            {
                m_makeCallModifiers = configuration.DialSearchModifiers;
                m_makeCallKey = configuration.DialSearchKey;
                MasterViewModel.Instance.Logger.TRACE(@"Register hotkey {0}-{1}", m_makeCallModifiers, m_makeCallKey);
                if (!HotkeyHandler.Register(Hotkeys.MakeCall, m_makeCallModifiers, m_makeCallKey))
                {
                    var lastError = Marshal.GetLastWin32Error();
                    // Error 1409 gets the message from GetHotkeyErrorMessage, which names the
                    // combination; for example, Control with key D becomes the already-registered
                    // resource text filled with the Control resource text, "+" and D. Any other
                    // code is turned into system text by GetErrorMessage.
                    string message = lastError == 1409 ? GetHotkeyErrorMessage(m_makeCallModifiers, m_makeCallKey) : GetErrorMessage(lastError);
                    MasterViewModel.Instance.Logger.TRACE("Register hotkey {0}-{1} failed: {2}", m_makeCallModifiers, m_makeCallKey, message);
                }
            }

            if (m_isAnswerCallHotkeyActive)
            {
                m_answerCallModifiers = configuration.PickupModifiers;
                m_answerCallKey = configuration.PickupKey;
                MasterViewModel.Instance.Logger.TRACE(@"Register hotkey {0}-{1}", m_answerCallModifiers, m_answerCallKey);
                if (!HotkeyHandler.Register(Hotkeys.AnswerCall, m_answerCallModifiers, m_answerCallKey))
                {
                    var lastError = Marshal.GetLastWin32Error();
                    string message = lastError == 1409 ? GetHotkeyErrorMessage(m_answerCallModifiers, m_answerCallKey) : GetErrorMessage(lastError);
                    MasterViewModel.Instance.Logger.TRACE("Register hotkey {0}-{1} failed: {2}", m_answerCallModifiers, m_answerCallKey, message);
                }
            }

            if (m_isDropCallHotkeyActive)
            {
                m_dropCallModifiers = configuration.HangupModifiers;
                m_dropCallKey = configuration.HangupKey;
                MasterViewModel.Instance.Logger.TRACE(@"Register hotkey {0}-{1}", m_dropCallModifiers, m_dropCallKey);
                if (!HotkeyHandler.Register(Hotkeys.DropCall, m_dropCallModifiers, m_dropCallKey))
                {
                    var lastError = Marshal.GetLastWin32Error();
                    string message = lastError == 1409 ? GetHotkeyErrorMessage(m_dropCallModifiers, m_dropCallKey) : GetErrorMessage(lastError);
                    MasterViewModel.Instance.Logger.TRACE("Register hotkey {0}-{1} failed: {2}", m_dropCallModifiers, m_dropCallKey, message);
                }
            }


            if (m_isActivateWindowHotkeyActive)
            {
                m_activateWindowModifiers = configuration.BringToFrontModifiers;
                m_activateWindowKey = configuration.BringToFrontKey;
                MasterViewModel.Instance.Logger.TRACE(@"Register hotkey {0}-{1}", m_activateWindowModifiers, m_activateWindowKey);
                if (!HotkeyHandler.Register(Hotkeys.ActivateWindow, m_activateWindowModifiers, m_activateWindowKey))
                {
                    var lastError = Marshal.GetLastWin32Error();
                    string message = lastError == 1409 ? GetHotkeyErrorMessage(m_activateWindowModifiers, m_activateWindowKey) : GetErrorMessage(lastError);
                    MasterViewModel.Instance.Logger.TRACE("Register hotkey {0}-{1} failed: {2}", m_activateWindowModifiers, m_activateWindowKey, message);
                }
            }

            if (m_isHoldCallHotkeyActive)
            {
                m_holdCallModifiers = configuration.HoldCallModifiers;
                m_holdCallKey = configuration.HoldCallKey;
                MasterViewModel.Instance.Logger.TRACE(@"Register hotkey {0}-{1}", m_holdCallModifiers, m_holdCallKey);
                if (!HotkeyHandler.Register(Hotkeys.HoldCall, m_holdCallModifiers, m_holdCallKey))
                {
                    var lastError = Marshal.GetLastWin32Error();
                    string message = lastError == 1409 ? GetHotkeyErrorMessage(m_holdCallModifiers, m_holdCallKey) : GetErrorMessage(lastError);
                    MasterViewModel.Instance.Logger.TRACE("Register hotkey {0}-{1} failed: {2}", m_holdCallModifiers, m_holdCallKey, message);
                }
            }

            if (m_isBlindTransferHotkeyActive)
            {
                m_blindTransferModifiers = configuration.BlindTransferModifiers;
                m_blindTransferKey = configuration.BlindTransferKey;
                MasterViewModel.Instance.Logger.TRACE(@"Register hotkey {0}-{1}", m_blindTransferModifiers, m_blindTransferKey);
                if (!HotkeyHandler.Register(Hotkeys.BlindTransfer, m_blindTransferModifiers, m_blindTransferKey))
                {
                    var lastError = Marshal.GetLastWin32Error();
                    string message = lastError == 1409 ? GetHotkeyErrorMessage(m_blindTransferModifiers, m_blindTransferKey) : GetErrorMessage(lastError);
                    MasterViewModel.Instance.Logger.TRACE("Register hotkey {0}-{1} failed: {2}", m_blindTransferModifiers, m_blindTransferKey, message);
                }
            }

            if (m_isConsultationHotkeyActive)
            {
                m_consultationModifiers = configuration.ConsultationModifiers;
                m_consultationKey = configuration.ConsultationKey;
                MasterViewModel.Instance.Logger.TRACE(@"Register hotkey {0}-{1}", m_consultationModifiers, m_consultationKey);
                if (!HotkeyHandler.Register(Hotkeys.Consultation, m_consultationModifiers, m_consultationKey))
                {
                    var lastError = Marshal.GetLastWin32Error();
                    string message = lastError == 1409 ? GetHotkeyErrorMessage(m_consultationModifiers, m_consultationKey) : GetErrorMessage(lastError);
                    MasterViewModel.Instance.Logger.TRACE("Register hotkey {0}-{1} failed: {2}", m_consultationModifiers, m_consultationKey, message);
                }
            }

            if (m_isConsultationConferenceHotkeyActive)
            {
                m_consultationConferenceModifiers = configuration.ConsultationConferenceModifiers;
                m_consultationConferenceKey = configuration.ConsultationConferenceKey;
                MasterViewModel.Instance.Logger.TRACE(@"Register hotkey {0}-{1}", m_consultationConferenceModifiers, m_consultationConferenceKey);
                if (!HotkeyHandler.Register(Hotkeys.ConsultationConference, m_consultationConferenceModifiers, m_consultationConferenceKey))
                {
                    var lastError = Marshal.GetLastWin32Error();
                    string message = lastError == 1409 ? GetHotkeyErrorMessage(m_consultationConferenceModifiers, m_consultationConferenceKey) : GetErrorMessage(lastError);
                    MasterViewModel.Instance.Logger.TRACE("Register hotkey {0}-{1} failed: {2}", m_consultationConferenceModifiers, m_consultationConferenceKey, message);
                }
            }

            if (m_isSwapHoldHotkeyActive)
            {
                m_swapHoldModifiers = configuration.SwapHoldModifiers;
                m_swapHoldKey = configuration.SwapHoldKey;
                MasterViewModel.Instance.Logger.TRACE(@"Register hotkey {0}-{1}", m_swapHoldModifiers, m_swapHoldKey);
                if (!HotkeyHandler.Register(Hotkeys.SwapHold, m_swapHoldModifiers, m_swapHoldKey))
                {
                    var lastError = Marshal.GetLastWin32Error();
                    string message = lastError == 1409 ? GetHotkeyErrorMessage(m_swapHoldModifiers, m_swapHoldKey) : GetErrorMessage(lastError);
                    MasterViewModel.Instance.Logger.TRACE("Register hotkey {0}-{1} failed: {2}", m_swapHoldModifiers, m_swapHoldKey, message);
                }
            }


            if (m_isShiftNavigationItemsHotkeyActive)
            {
                m_shiftNavigationItemsModifiers = configuration.ShiftNavigationItemsModifiers;
                m_shiftNavigationItemsKey = configuration.ShiftNavigationItemsKey;
                MasterViewModel.Instance.Logger.TRACE(@"Register hotkey {0}-{1}", m_shiftNavigationItemsModifiers, m_shiftNavigationItemsKey);
                if (!HotkeyHandler.Register(Hotkeys.ShiftNavigationItems, m_shiftNavigationItemsModifiers, m_shiftNavigationItemsKey))
                {
                    var lastError = Marshal.GetLastWin32Error();
                    string message = lastError == 1409 ? GetHotkeyErrorMessage(m_shiftNavigationItemsModifiers, m_shiftNavigationItemsKey) : GetErrorMessage(lastError);
                    MasterViewModel.Instance.Logger.TRACE("Register hotkey {0}-{1} failed: {2}", m_shiftNavigationItemsModifiers, m_shiftNavigationItemsKey, message);
                }
            }

            if (m_isTeamDeskAvailableNotAvailableHotkeyActive)
            {
                m_teamDeskAvailableNotAvailableModifiers = configuration.TeamDeskAvailableNotAvailableModifiers;
                m_teamDeskAvailableNotAvailableKey = configuration.TeamDeskAvailableNotAvailableKey;
                MasterViewModel.Instance.Logger.TRACE(@"Register hotkey {0}-{1}", m_teamDeskAvailableNotAvailableModifiers, m_teamDeskAvailableNotAvailableKey);
                if (!HotkeyHandler.Register(Hotkeys.TeamDeskAvailableNotAvailable, m_teamDeskAvailableNotAvailableModifiers, m_teamDeskAvailableNotAvailableKey))
                {
                    var lastError = Marshal.GetLastWin32Error();
                    string message = lastError == 1409 ? GetHotkeyErrorMessage(m_teamDeskAvailableNotAvailableModifiers, m_teamDeskAvailableNotAvailableKey) : GetErrorMessage(lastError);
                    MasterViewModel.Instance.Logger.TRACE("Register hotkey {0}-{1} failed: {2}", m_teamDeskAvailableNotAvailableModifiers, m_teamDeskAvailableNotAvailableKey, message);
                }
            }

            if (m_isTeamDeskWrapUpHotkeyActive)
            {
                m_teamDeskWrapUpModifiers = configuration.TeamDeskWrapUpModifiers;
                m_teamDeskWrapUpKey = configuration.TeamDeskWrapUpKey;
                MasterViewModel.Instance.Logger.TRACE(@"Register hotkey {0}-{1}", m_teamDeskWrapUpModifiers, m_teamDeskWrapUpKey);
                if (!HotkeyHandler.Register(Hotkeys.TeamDeskWrapUp, m_teamDeskWrapUpModifiers, m_teamDeskWrapUpKey))
                {
                    var lastError = Marshal.GetLastWin32Error();
                    string message = lastError == 1409 ? GetHotkeyErrorMessage(m_teamDeskWrapUpModifiers, m_teamDeskWrapUpKey) : GetErrorMessage(lastError);
                    MasterViewModel.Instance.Logger.TRACE("Register hotkey {0}-{1} failed: {2}", m_teamDeskWrapUpModifiers, m_teamDeskWrapUpKey, message);
                }
            }

            // Logs the template values for all twelve actions, inactive ones included, read
            // straight from the configuration rather than from the fields.
            MasterViewModel.Instance.Logger.TRACE("Register {0} active={1}, hotkey={2}-{3}", Hotkeys.MakeCall, configuration.DialSearchActive, configuration.DialSearchModifiers, configuration.DialSearchKey);
            MasterViewModel.Instance.Logger.TRACE("Register {0} active={1}, hotkey={2}-{3}", Hotkeys.AnswerCall, configuration.PickupActive, configuration.PickupModifiers, configuration.PickupKey);
            MasterViewModel.Instance.Logger.TRACE("Register {0} active={1}, hotkey={2}-{3}", Hotkeys.DropCall, configuration.HangupActive, configuration.HangupModifiers, configuration.HangupKey);
            MasterViewModel.Instance.Logger.TRACE("Register {0} active={1}, hotkey={2}-{3}", Hotkeys.ActivateWindow, configuration.BringToFrontActive, configuration.BringToFrontModifiers, configuration.BringToFrontKey);
            MasterViewModel.Instance.Logger.TRACE("Register {0} active={1}, hotkey={2}-{3}", Hotkeys.HoldCall, configuration.HoldCallActive, configuration.HoldCallModifiers, configuration.HoldCallKey);
            MasterViewModel.Instance.Logger.TRACE("Register {0} active={1}, hotkey={2}-{3}", Hotkeys.BlindTransfer, configuration.BlindTransferActive, configuration.BlindTransferModifiers, configuration.BlindTransferKey);
            MasterViewModel.Instance.Logger.TRACE("Register {0} active={1}, hotkey={2}-{3}", Hotkeys.Consultation, configuration.ConsultationActive, configuration.ConsultationModifiers, configuration.ConsultationKey);
            MasterViewModel.Instance.Logger.TRACE("Register {0} active={1}, hotkey={2}-{3}", Hotkeys.ConsultationConference, configuration.ConsultationConferenceActive, configuration.ConsultationConferenceModifiers, configuration.ConsultationConferenceKey);
            MasterViewModel.Instance.Logger.TRACE("Register {0} active={1}, hotkey={2}-{3}", Hotkeys.SwapHold, configuration.SwapHoldActive, configuration.SwapHoldModifiers, configuration.SwapHoldKey);
            MasterViewModel.Instance.Logger.TRACE("Register {0} active={1}, hotkey={2}-{3}", Hotkeys.ShiftNavigationItems, configuration.ShiftNavigationItemsActive, configuration.ShiftNavigationItemsModifiers, configuration.ShiftNavigationItemsKey);
            MasterViewModel.Instance.Logger.TRACE("Register {0} active={1}, hotkey={2}-{3}", Hotkeys.TeamDeskAvailableNotAvailable, configuration.TeamDeskAvailableNotAvailableActive, configuration.TeamDeskAvailableNotAvailableModifiers, configuration.TeamDeskAvailableNotAvailableKey);
            MasterViewModel.Instance.Logger.TRACE("Register {0} active={1}, hotkey={2}-{3}", Hotkeys.TeamDeskWrapUp, configuration.TeamDeskWrapUpActive, configuration.TeamDeskWrapUpModifiers, configuration.TeamDeskWrapUpKey);

            // Alt+Pause is fixed in code under the MakeHangup id and is not read from the
            // template. Its failure is logged without an error code.
            MasterViewModel.Instance.Logger.TRACE("Register hotkey ALT-Pause");
            if (!HotkeyHandler.Register(Hotkeys.MakeHangup, ModifierKeys.Alt, Key.Pause))
                MasterViewModel.Instance.Logger.TRACE("Register hotkey ALT-Pause failed");
        }

        /// <summary>
        /// Releases all thirteen ids, including MakeHangup and ids that were never registered
        /// because their action was inactive. Everything runs in one try block, so an exception
        /// skips the remaining ids and is only logged. The stored fields are left unchanged.
        /// </summary>
        internal void UnregisterHotkeys()
        {
            try
            {
                HotkeyHandler.UnRegister(Hotkeys.MakeCall);
                HotkeyHandler.UnRegister(Hotkeys.AnswerCall);
                HotkeyHandler.UnRegister(Hotkeys.DropCall);
                HotkeyHandler.UnRegister(Hotkeys.ActivateWindow);
                HotkeyHandler.UnRegister(Hotkeys.ShiftNavigationItems);
                HotkeyHandler.UnRegister(Hotkeys.MakeHangup);
                HotkeyHandler.UnRegister(Hotkeys.HoldCall);
                HotkeyHandler.UnRegister(Hotkeys.BlindTransfer);
                HotkeyHandler.UnRegister(Hotkeys.Consultation);
                HotkeyHandler.UnRegister(Hotkeys.ConsultationConference);
                HotkeyHandler.UnRegister(Hotkeys.SwapHold);
                HotkeyHandler.UnRegister(Hotkeys.TeamDeskAvailableNotAvailable);
                HotkeyHandler.UnRegister(Hotkeys.TeamDeskWrapUp);
            }
            catch (Exception exception)
            {
                MasterViewModel.Instance.Logger.ERROR(exception);
            }
        }

        /// <summary>
        /// Non-call actions are checked first, in the order activate window, shift navigation,
        /// team-desk available/not available and team-desk wrap-up. A match returns a marker result
        /// without looking at conversations or waiting for key release, so a combination shared
        /// with a call action is always taken by the non-call action. Anything else goes to
        /// ProcessCallHotkeys, which can return null.
        /// </summary>
        internal async Task<ProcessHotkeyResult> ProcessHotkey(ModifierKeys a_modifiers, Key a_key, List<XPConversation> a_conversations)
        {
            MasterViewModel.Instance.Logger.TRACE(@"Process hotkey {0}-{1}", a_modifiers, a_key);

            if (m_isActivateWindowHotkeyActive && m_activateWindowModifiers == a_modifiers && m_activateWindowKey == a_key)
            {
                return new ActivateWindowResult();
            }

            if (m_isShiftNavigationItemsHotkeyActive && m_shiftNavigationItemsModifiers == a_modifiers && m_shiftNavigationItemsKey == a_key)
            {
                return new ShiftNavigationItemsResult();
            }

            if (m_isTeamDeskAvailableNotAvailableHotkeyActive && m_teamDeskAvailableNotAvailableModifiers == a_modifiers && m_teamDeskAvailableNotAvailableKey == a_key)
            {
                return new TeamDeskAvailableNotAvailableResult();
            }

            if (m_isTeamDeskWrapUpHotkeyActive && m_teamDeskWrapUpModifiers == a_modifiers && m_teamDeskWrapUpKey == a_key)
            {
                return new TeamDeskWrapUpResult();
            }

            // a_conversations must not be null, because GetHotKeyCommand calls Any on it. The
            // result limits which call actions ProcessCallHotkeys may run.
            var legalHotkeys = GetHotKeyCommand(a_conversations);

            return await ProcessCallHotkeys(a_modifiers, a_key, legalHotkeys);
        }

        /// <summary>
        /// Derives the one call command allowed in the current state. It starts at MakeCall, which
        /// stays the result for an empty list or when no conversation's primary member has CTI
        /// media. Only the first conversation with CTI media decides the result. For example, the
        /// list [chat without CTI, Active call on hold, Progress call offering] yields UnHoldCall,
        /// and the offering call is never looked at.
        /// </summary>
        private XPHotkeyCommand GetHotKeyCommand(List<XPConversation> a_conversations)
        {
            XPHotkeyCommand legalHotkeys = XPHotkeyCommand.MakeCall;

            if (a_conversations.Any())
            {
                foreach (var conversation in a_conversations)
                {
                    //NOTE: use only active calls
                    if (conversation.PrimaryMember?.Media?.FirstOrDefault(a_md => a_md.Type == XPCMediaType.CTI) != null)
                    {
                        // Only the Progress and Active states change the result; a CTI
                        // conversation in any other state leaves MakeCall.
                        switch (conversation.State)
                        {
                            case XPCState.Progress:
                                // A progressing call with offering media state is incoming, so it can
                                // be answered. Any other progressing state is treated as an outgoing
                                // call that can only be hung up.
                                legalHotkeys = conversation.MediaState == XPCMediaState.Offering ? XPHotkeyCommand.AnswerCall : XPHotkeyCommand.DropCall;
                                break;

                            // An active conversation yields UnHoldCall when its media is on hold.
                            case XPCState.Active:
                                // Otherwise an active call yields DropCall. ProcessCallHotkeys
                                // also uses DropCall as the condition for hold, blind transfer,
                                // consultation, swap and conference.
                                legalHotkeys = conversation.MediaState == XPCMediaState.OnHold ? XPHotkeyCommand.UnHoldCall : XPHotkeyCommand.DropCall;
                                break;
                        }

                        // Reached for any conversation with CTI media, whatever its state, so such
                        // a conversation in another state still ends the search.
                        break;//NOTE break if active call found
                    }
                }
            }

            return legalHotkeys;
        }

        /// <summary>
        /// Refreshes the flag, modifiers and key of all twelve actions, including inactive ones.
        /// HotkeyHandler is not called, so the system keeps the combinations registered by the last
        /// RegisterHotkeys until that method runs again. A null template leaves every field as it
        /// was. An exception is both shown to the user through a ShowError message and logged.
        /// </summary>
        private void ClientConfigurationChanged()
        {
            try
            {
                var configuration = MasterViewModel.Instance.Configuration.ClientTemplate;

                if (configuration == null)
                    return;

                m_isMakeCallHotkeyActive = configuration.DialSearchActive;
                m_makeCallModifiers = configuration.DialSearchModifiers;
                m_makeCallKey = configuration.DialSearchKey;

                m_isAnswerCallHotkeyActive = configuration.PickupActive;
                m_answerCallModifiers = configuration.PickupModifiers;
                m_answerCallKey = configuration.PickupKey;

                m_isDropCallHotkeyActive = configuration.HangupActive;
                m_dropCallModifiers = configuration.HangupModifiers;
                m_dropCallKey = configuration.HangupKey;

                m_isActivateWindowHotkeyActive = configuration.BringToFrontActive;
                m_activateWindowModifiers = configuration.BringToFrontModifiers;
                m_activateWindowKey = configuration.BringToFrontKey;

                m_isHoldCallHotkeyActive = configuration.HoldCallActive;
                m_holdCallModifiers = configuration.HoldCallModifiers;
                m_holdCallKey = configuration.HoldCallKey;

                m_isBlindTransferHotkeyActive = configuration.BlindTransferActive;
                m_blindTransferModifiers = configuration.BlindTransferModifiers;
                m_blindTransferKey = configuration.BlindTransferKey;

                m_isConsultationHotkeyActive = configuration.ConsultationActive;
                m_consultationModifiers = configuration.ConsultationModifiers;
                m_consultationKey = configuration.ConsultationKey;

                m_isConsultationConferenceHotkeyActive = configuration.ConsultationConferenceActive;
                m_consultationConferenceModifiers = configuration.ConsultationConferenceModifiers;
                m_consultationConferenceKey = configuration.ConsultationConferenceKey;

                m_isSwapHoldHotkeyActive = configuration.SwapHoldActive;
                m_swapHoldModifiers = configuration.SwapHoldModifiers;
                m_swapHoldKey = configuration.SwapHoldKey;

                m_isShiftNavigationItemsHotkeyActive = configuration.ShiftNavigationItemsActive;
                m_shiftNavigationItemsModifiers = configuration.ShiftNavigationItemsModifiers;
                m_shiftNavigationItemsKey = configuration.ShiftNavigationItemsKey;

                m_isTeamDeskAvailableNotAvailableHotkeyActive = configuration.TeamDeskAvailableNotAvailableActive;
                m_teamDeskAvailableNotAvailableModifiers = configuration.TeamDeskAvailableNotAvailableModifiers;
                m_teamDeskAvailableNotAvailableKey = configuration.TeamDeskAvailableNotAvailableKey;

                m_isTeamDeskWrapUpHotkeyActive = configuration.TeamDeskWrapUpActive;
                m_teamDeskWrapUpModifiers = configuration.TeamDeskWrapUpModifiers;
                m_teamDeskWrapUpKey = configuration.TeamDeskWrapUpKey;
            }
            catch (Exception exception)
            {
                Messenger.Default.Send(exception.GetDetailedMessage(MasterViewModel.Instance.Logger), MessengerToken.ShowError);
                MasterViewModel.Instance.Logger.ERROR(exception);
            }
        }

        /// <summary>
        /// Returns null at once if another call hotkey is still being handled. Otherwise it waits
        /// until the keys are released, then picks the first branch whose action is active, whose
        /// combination equals the pressed one and whose allowed command fits. The result says
        /// whether any branch matched and whether its action completed. After an exception it
        /// returns null, and the guard is cleared on every path.
        /// </summary>
        private async Task<ProcessHotkeyResult> ProcessCallHotkeys(ModifierKeys a_modifiers, Key a_key, XPHotkeyCommand a_hotkeyCommand)
        {
            if (m_isProcessingCallHotkey)
                return null;

            // Set before the first await, so a press that arrives during the release wait below
            // already sees the guard.
            m_isProcessingCallHotkey = true;

            // The loop polls every 250 ms while the key is down or while any of the requested
            // modifiers is held. For Control|Shift+D, it waits until D, Control and Shift are all
            // up. With no modifiers, the mask is 0 and only the key state counts.
            try
            {
                // while the hotkey command is pressed
                while (Keyboard.GetKeyStates(a_key) == KeyStates.Down || ((Keyboard.Modifiers & a_modifiers) != 0))
                {
                    // wait
                    await Task.Delay(250);
                }

                MasterViewModel.Instance.Logger.TRACE(@"MakeCall {0}-{1} active: {2})", m_makeCallModifiers, m_makeCallKey, m_isMakeCallHotkeyActive);
                MasterViewModel.Instance.Logger.TRACE(@"AnswerCall {0}-{1} active: {2})", m_answerCallModifiers, m_answerCallKey, m_isAnswerCallHotkeyActive);
                MasterViewModel.Instance.Logger.TRACE(@"DropCall {0}-{1} active: {2})", m_dropCallModifiers, m_dropCallKey, m_isDropCallHotkeyActive);
                MasterViewModel.Instance.Logger.TRACE(@"HoldCall {0}-{1} active: {2})", m_holdCallModifiers, m_holdCallKey, m_isHoldCallHotkeyActive);
                MasterViewModel.Instance.Logger.TRACE(@"BlindTransfer {0}-{1} active: {2})", m_blindTransferModifiers, m_blindTransferKey, m_isBlindTransferHotkeyActive);
                MasterViewModel.Instance.Logger.TRACE(@"Consultation {0}-{1} active: {2})", m_consultationModifiers, m_consultationKey, m_isConsultationHotkeyActive);
                MasterViewModel.Instance.Logger.TRACE(@"Consultation Conference {0}-{1} active: {2})", m_consultationConferenceModifiers, m_consultationConferenceKey, m_isConsultationConferenceHotkeyActive);
                MasterViewModel.Instance.Logger.TRACE(@"Swap Hold {0}-{1} active: {2})", m_swapHoldModifiers, m_swapHoldKey, m_isSwapHoldHotkeyActive);

                MasterViewModel.Instance.Logger.TRACE(@"Hotkey {0} will be executed", a_hotkeyCommand);

                // canActivate stays true whenever some branch matched, even if that action later
                // does nothing or fails. callInProgress comes from the single action that runs.
                bool canActivate = true;
                bool callInProgress = false;

                // Branch order decides between actions that share a combination. For example, if
                // hang-up and hold share one combination and DropCall is allowed, the hang-up
                // branch wins and hold never runs.
                if (m_isMakeCallHotkeyActive && m_makeCallModifiers == a_modifiers && m_makeCallKey == a_key && a_hotkeyCommand == XPHotkeyCommand.MakeCall)
                {
                    callInProgress = await ProcessHotkey(XPHotkeyCommand.MakeCall);
                }
                else if (m_isAnswerCallHotkeyActive && m_answerCallModifiers == a_modifiers && m_answerCallKey == a_key && a_hotkeyCommand == XPHotkeyCommand.AnswerCall)
                {
                    callInProgress = await ProcessHotkey(XPHotkeyCommand.AnswerCall);
                }
                else if (m_isDropCallHotkeyActive && m_dropCallModifiers == a_modifiers && m_dropCallKey == a_key && a_hotkeyCommand == XPHotkeyCommand.DropCall)
                {
                    callInProgress = await ProcessHotkey(XPHotkeyCommand.DropCall);
                }
                else if (m_isHoldCallHotkeyActive && m_holdCallModifiers == a_modifiers && m_holdCallKey == a_key && a_hotkeyCommand == XPHotkeyCommand.DropCall)
                {
                    // Hold is offered only while DropCall is allowed, that is, for a connected
                    // call that is not on hold. The same combination on a call that is on hold
                    // falls through to the next branch, which sends UnHoldCall, so one combination
                    // toggles the hold state.
                    callInProgress = await ProcessHotkey(XPHotkeyCommand.HoldCall);
                }
                else if (m_isHoldCallHotkeyActive && m_holdCallModifiers == a_modifiers && m_holdCallKey == a_key && a_hotkeyCommand == XPHotkeyCommand.UnHoldCall)
                {
                    callInProgress = await ProcessHotkey(XPHotkeyCommand.UnHoldCall);
                }
                else if (m_isBlindTransferHotkeyActive && m_blindTransferModifiers == a_modifiers && m_blindTransferKey == a_key && a_hotkeyCommand == XPHotkeyCommand.DropCall)
                {
                    // Blind transfer, like consultation below, requires the DropCall state, i.e. a
                    // connected call that is not on hold.
                    callInProgress = await ProcessHotkey(XPHotkeyCommand.BlindTransfer);
                }
                else if (m_isConsultationHotkeyActive && m_consultationModifiers == a_modifiers && m_consultationKey == a_key && a_hotkeyCommand == XPHotkeyCommand.DropCall)
                {
                    callInProgress = await ProcessHotkey(XPHotkeyCommand.Consultation);
                }
                else if (m_isSwapHoldHotkeyActive && m_swapHoldModifiers == a_modifiers && m_swapHoldKey == a_key &&
                         ( a_hotkeyCommand == XPHotkeyCommand.UnHoldCall || a_hotkeyCommand == XPHotkeyCommand.DropCall ) )
                {
                    // Swap and consultation conference accept either a connected call or one on
                    // hold, so they run in both Active media states.
                    callInProgress = await ProcessHotkey(XPHotkeyCommand.SwapHold);
                }
                else if (m_isConsultationConferenceHotkeyActive && m_consultationConferenceModifiers == a_modifiers && m_consultationConferenceKey == a_key &&
                         ( a_hotkeyCommand == XPHotkeyCommand.UnHoldCall || a_hotkeyCommand == XPHotkeyCommand.DropCall ) )
                {
                    callInProgress = await ProcessHotkey(XPHotkeyCommand.ConsultationConference);
                }
                else
                {
                    // No action matched for the current state, so the result reports CanActivate
                    // false and CallInProgress false.
                    canActivate = false;
                }

                return new CallHotKeyPressedResult(canActivate, callInProgress);
            }
            catch (Exception exception)
            {
                MasterViewModel.Instance.Logger.ERROR(exception);
            }
            finally
            {
                // Clearing the guard here, even after an exception, keeps later presses from being
                // rejected for good.
                m_isProcessingCallHotkey = false;
            }

            // Reached only after the catch above has logged an exception.
            return null;
        }

        /// <summary>
        /// Looks up the system text for a Win32 error code through FormatMessage with
        /// FORMAT_MESSAGE_FROM_SYSTEM. The language id is taken from DefaultThreadCurrentUICulture,
        /// and a 101-character buffer is used. Any exception is logged and turned into an empty
        /// string, so callers always get a string.
        /// </summary>
        private static string GetErrorMessage(int a_errorCode)
        {
            try
            {
                var sb = new StringBuilder(101);
                NativeMethods.FormatMessage(NativeMethods.FormatMessageFlags.FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, (uint)a_errorCode, (uint)CultureInfo.DefaultThreadCurrentUICulture.TextInfo.LCID, sb, 101, null);
                return sb.ToString();
            }
            catch (Exception exception)
            {
                MasterViewModel.Instance.Logger.ERROR(exception);
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds the display text of a combination from the localized modifier names, in the order
        /// Control, Alt, Shift, joined with "+" and followed by the key name. The result is
        /// inserted into the already-registered resource message. The Windows modifier adds no
        /// text.
        /// </summary>
        private static string GetHotkeyErrorMessage(ModifierKeys a_modifierKeys, Key a_key)
        {
            var hotkeyString = string.Empty;

            // Keys whose enum name contains "Oem" in any letter case skip the block entirely, so
            // the message is built with an empty combination text.
            if (a_key.ToString().IndexOf("Oem", StringComparison.OrdinalIgnoreCase) == -1)
            {
                // Without modifiers, the bare key name is used; for example, F5 becomes "F5".
                if (a_modifierKeys == ModifierKeys.None)
                {
                    hotkeyString = a_key.ToString();
                }

                var modifierText = string.Empty;
                // Each flag rebuilds hotkeyString from the modifier text gathered so far. The last
                // set flag therefore leaves the full prefix in place.
                if (a_modifierKeys.HasFlag(ModifierKeys.Control))
                {
                    modifierText = Resource.ConfigurationHotkey_ControlKey;
                    hotkeyString = $"{modifierText}{"+"}{a_key}";
                }

                if (a_modifierKeys.HasFlag(ModifierKeys.Alt))
                {
                    // Trace for Control|Alt with key K: after Control, modifierText is the Control
                    // text and the string is Control+K; here modifierText becomes Control+Alt and
                    // the string becomes Control+Alt+K, using the resource texts for each name.
                    modifierText = string.IsNullOrEmpty(modifierText) ? Resource.ConfigurationHotkey_AltKey : modifierText + "+" + Resource.ConfigurationHotkey_AltKey;
                    hotkeyString = $"{modifierText}{"+"}{a_key}";
                }

                if (a_modifierKeys.HasFlag(ModifierKeys.Shift))
                {
                    modifierText = string.IsNullOrEmpty(modifierText) ? Resource.ConfigurationHotkey_ShiftKey : modifierText + "+" + Resource.ConfigurationHotkey_ShiftKey;
                    hotkeyString = $"{modifierText}{"+"}{a_key}";
                }
            }

            // The combination text is the single argument given to the resource format string.
            return string.Format(Resource.ConfigurationHotkey_HotkeyAlreadyRegistered, hotkeyString);
        }

        /// <summary>
        /// Runs one call command and returns true once its action has been awaited. MakeCall
        /// returns true only when the text it obtained yields a valid phone number. Any exception
        /// is logged and gives false, and so does a command without a case here.
        /// </summary>
        private async Task<bool> ProcessHotkey(XPHotkeyCommand a_hotkeyCommand)
        {
            try
            {
                bool callInProgress = false;
                string clipboardText = null;

                switch (a_hotkeyCommand)
                {
                    case XPHotkeyCommand.MakeCall:
                        // Text is obtained through ClipCopy with copyText set. TryGetPhoneNumber
                        // returns a pair whose first item is the number or null, and whose second
                        // item is the text used as a notification when no valid number results.
                        clipboardText = await ClipCopy.ClipCopyTextAsync(copyText: true);
                        var parsedText = HotkeyPhoneNumberConverter.TryGetPhoneNumber(clipboardText);
                        var valid = parsedText.Item1.IsValidPhoneNumber();
                        MasterViewModel.Instance.Logger.TRACE("Hotkey-Dial: originalText: '{0}', parsedText: {1} IsPhoneNumber: {2} IsValidPhoneNumber: {3})",
                                                                   clipboardText, parsedText, parsedText.Item1 != null, valid);


                        if (parsedText.Item1 != null && valid)
                        {
                            // Set before dialing; if ExecuteHotkeyAsync throws, the catch below
                            // turns the result into false anyway.
                            callInProgress = true;
                            await MasterViewModel.Instance.Telephony.ExecuteHotkeyAsync(a_hotkeyCommand, parsedText.Item1);
                        }
                        else
                        {
                            // No dial attempt happens. The user only sees the notification text
                            // returned by the parser.
                            Messenger.Default.Send(parsedText.Item2, MessengerToken.NotificationMessage);
                        }
                        break;

                    case XPHotkeyCommand.AnswerCall:
                    case XPHotkeyCommand.DropCall:
                    case XPHotkeyCommand.HoldCall:
                    case XPHotkeyCommand.UnHoldCall:
                        // These four commands go to telephony without a number; the command value
                        // alone tells ExecuteHotkeyAsync what to do. The flag is set after the
                        // await, so a throw here yields false.
                        await MasterViewModel.Instance.Telephony.ExecuteHotkeyAsync(a_hotkeyCommand, null);
                        callInProgress = true;
                        break;

                    case XPHotkeyCommand.BlindTransfer:
                        // The toolbar helpers catch their own exceptions and return normally when
                        // no conversation, view model or visible button is found. For this case
                        // and the three below, the result is true even when nothing was executed.
                        await TryExecuteBlindTransfer();
                        callInProgress = true;
                        break;

                    case XPHotkeyCommand.Consultation:
                        await TryExecuteConsultation();
                        callInProgress = true;
                        break;

                    case XPHotkeyCommand.ConsultationConference:
                        await TryExecuteConsultationConference();
                        callInProgress = true;
                        break;

                    case XPHotkeyCommand.SwapHold:
                        await TryExecuteSwapHold();
                        callInProgress = true;
                        break;
                }

                // clipboardText stays null for every command except MakeCall.
                MasterViewModel.Instance.Logger.TRACE("Hotkey processed (command: {0}, source text: {1})", a_hotkeyCommand, clipboardText);
                return callInProgress;
            }
            catch (Exception exception)
            {
                MasterViewModel.Instance.Logger.ERROR("Hotkey failed (command: {0}): {1}", a_hotkeyCommand, exception);
            }

            return false;
        }

        /// <summary>
        /// Acts on the first conversation in the ConversationManager that is Active with the Speech
        /// media flag, not on the list given to ProcessHotkey. It resolves that conversation's
        /// navigation item and view model, then runs the Swaphold command from
        /// CallControlToolbarCommands only if the command exists and is visible. When no
        /// conversation matches, First throws and the catch logs it.
        /// </summary>
        private async Task TryExecuteSwapHold()
        {
            try
            {
                // CommandLine :CC-122 has to be executed, get conversation and navigation item
                var conversation = MasterViewModel.Instance.Model.Main.ConversationManager.Conversations
                                                  .Where(x =>
                                                             x.State == XPCState.Active &&
                                                             x.MediaFlags.HasFlag(XPCMediaFlags.Speech)).First();
                if (conversation is null && conversation.MediaFlags.HasFlag(XPCMediaFlags.Speech)) return;

                // The navigation item's view supplies the view model whose toolbar commands are
                // run.
                var navigationItem = MasterViewModel.Instance.ApplicationController.ConversationsViewManager.GetConversationNavigationItem(conversation);

                // A DataContext of any other type makes the method return quietly without acting.
                var controller = navigationItem.View.DataContext as CtrlConversationViewModel;

                if (controller is null) return;

                // Swaphold is searched in the call control toolbar, while blind transfer and
                // consultation use the media control toolbar. The visibility check limits the
                // hotkey to what the visible button would offer.
                var swapButton = controller.CallControlToolbarCommands.FirstOrDefault(a_c => a_c.CommandId == ATCommandId.Swaphold);
                if (swapButton != null && swapButton.IsVisible)
                {
                    await swapButton.ExecuteAsync();
                }
            }
            catch (Exception e)
            {
                MasterViewModel.Instance.Logger.ERROR("TryExecuteSwapHold failed: {0}", e);
            }
        }

        /// <summary>
        /// Uses the same conversation lookup and view model path as TryExecuteSwapHold. It runs the
        /// matching command from MediaControlToolbarCommands only when that command is present and
        /// visible; every exception is logged and swallowed.
        /// </summary>
        private async Task TryExecuteBlindTransfer()
        {
            try
            {
                // CommandLine :CC-022 has to be executed, getconversation and navigation item
                var conversation = MasterViewModel.Instance.Model.Main.ConversationManager.Conversations
                                                  .Where(x =>
                                                             x.State == XPCState.Active &&
                                                             x.MediaFlags.HasFlag(XPCMediaFlags.Speech)).First();
                if (conversation is null && conversation.MediaFlags.HasFlag(XPCMediaFlags.Speech)) return;

                var navigationItem = MasterViewModel.Instance.ApplicationController.ConversationsViewManager.GetConversationNavigationItem(conversation);

                // As in the other helpers, a view model of another type ends the method without
                // acting.
                var controller = navigationItem.View.DataContext as CtrlConversationViewModel;

                if (controller is null) return;

                var blindTransferButton = controller.MediaControlToolbarCommands.FirstOrDefault(a_c => (int)a_c.CommandId == 0x86); // N 134=0x86 (134) CA_TRANSFER_CT
                if (blindTransferButton != null && blindTransferButton.IsVisible)
                {
                    await blindTransferButton.ExecuteAsync();
                }
            }
            catch (Exception e)
            {
                MasterViewModel.Instance.Logger.ERROR("TryExecuteBlindTransfer failed: {0}", e);
            }
        }

        /// <summary>
        /// Same lookup as the other helpers, then runs the Consultation command from
        /// MediaControlToolbarCommands if it is present and visible. A missing conversation ends in
        /// the catch, where it is logged.
        /// </summary>
        private async Task TryExecuteConsultation()
        {
            try
            {
                // CommandLine :CC-123 has to be executed, getconversation and navigation item
                var conversation = MasterViewModel.Instance.Model.Main.ConversationManager.Conversations
                                                  .Where(x =>
                                                             x.State == XPCState.Active &&
                                                             x.MediaFlags.HasFlag(XPCMediaFlags.Speech)).First();
                if (conversation is null && conversation.MediaFlags.HasFlag(XPCMediaFlags.Speech)) return;

                var navigationItem = MasterViewModel.Instance.ApplicationController.ConversationsViewManager.GetConversationNavigationItem(conversation);

                var controller = navigationItem.View.DataContext as CtrlConversationViewModel;

                if (controller is null) return;

                // The command id is compared as an ATCommandId here, while the blind transfer
                // helper compares its id as an int.
                var consultationButton = controller.MediaControlToolbarCommands.FirstOrDefault(a_c => a_c.CommandId == ATCommandId.Consultation);

                if (consultationButton != null && consultationButton.IsVisible)
                {
                    await consultationButton.ExecuteAsync();
                }
            }
            catch (Exception e)
            {
                MasterViewModel.Instance.Logger.ERROR("TryExecuteBlindTransfer failed: {0}", e);
            }
        }

        /// <summary>
        /// Same lookup as the other helpers, but it takes the ConsultationConference command from
        /// CallControlToolbarCommands and runs it only if that command is present and visible.
        /// </summary>
        private async Task TryExecuteConsultationConference()
        {
            try
            {
                var conversation = MasterViewModel.Instance.Model.Main.ConversationManager.Conversations
                                                  .Where(x =>
                                                             x.State == XPCState.Active &&
                                                             x.MediaFlags.HasFlag(XPCMediaFlags.Speech)).First();
                if (conversation is null && conversation.MediaFlags.HasFlag(XPCMediaFlags.Speech)) return;

                var navigationItem = MasterViewModel.Instance.ApplicationController.ConversationsViewManager.GetConversationNavigationItem(conversation);

                var controller = navigationItem.View.DataContext as CtrlConversationViewModel;

                if (controller is null) return;

                var consultationButton = controller.CallControlToolbarCommands.FirstOrDefault(a_c => a_c.CommandId == ATCommandId.ConsultationConference);

                if (consultationButton != null && consultationButton.IsVisible)
                {
                    await consultationButton.ExecuteAsync();
                }
            }
            catch (Exception e)
            {
                MasterViewModel.Instance.Logger.ERROR("TryExecuteBlindTransfer failed: {0}", e);
            }
        }

        #region Nested Classes

        /// <summary>
        /// Base of every result ProcessHotkey returns. Callers tell the outcome apart by runtime
        /// type, and they must also handle null, which comes from a rejected concurrent call hotkey
        /// or a caught exception.
        /// </summary>
        internal abstract class ProcessHotkeyResult
        {
            protected ProcessHotkeyResult() {}
        }

        /// <summary>
        /// Carries no data: the type alone reports that the activate-window combination matched.
        /// </summary>
        internal class ActivateWindowResult : ProcessHotkeyResult
        {
            public ActivateWindowResult() {}
        }

        /// <summary>
        /// Carries no data: the type alone reports that the shift-navigation combination matched.
        /// </summary>
        internal class ShiftNavigationItemsResult : ProcessHotkeyResult
        {
            public ShiftNavigationItemsResult() {}
        }

        /// <summary>
        /// Carries no data: the type alone reports that the team-desk available/not available
        /// combination matched.
        /// </summary>
        internal class TeamDeskAvailableNotAvailableResult : ProcessHotkeyResult
        {
            public TeamDeskAvailableNotAvailableResult() {}
        }

        /// <summary>
        /// Carries no data: the type alone reports that the team-desk wrap-up combination matched.
        /// </summary>
        internal class TeamDeskWrapUpResult : ProcessHotkeyResult
        {
            public TeamDeskWrapUpResult() {}
        }

        /// <summary>
        /// Outcome of a call hotkey after key release. It is also returned when no call action
        /// matched, with both values false.
        /// </summary>
        internal class CallHotKeyPressedResult : ProcessHotkeyResult
        {
            /// <summary>
            /// True when the combination matched a call action allowed in the current conversation
            /// state, even if that action then did nothing.
            /// </summary>
            internal bool CanActivate { get; }
            /// <summary>
            /// Value returned by the command-level ProcessHotkey: true once the chosen action was
            /// awaited without an exception escaping it.
            /// </summary>
            internal bool CallInProgress { get; }

            internal CallHotKeyPressedResult(bool a_canActivate, bool a_callInProgress)
            {
                CanActivate = a_canActivate;
                CallInProgress = a_callInProgress;
            }
        }
        

        #endregion
    }
}

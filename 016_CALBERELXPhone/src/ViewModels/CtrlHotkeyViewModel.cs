/*
 * Backs a settings view for twelve global hotkeys. Each hotkey has an on/off flag, Ctrl, Alt and
 * Shift checkboxes, a key text and an error text. Initialize reads the stored client template once
 * and fills these properties, and every flag and key setter that changes a value marks the model
 * dirty. A Boolean message on the configuration token then acts on the changes. With true, the
 * handler builds a template snapshot, unregisters all twelve hotkeys, registers the active ones
 * again in a fixed order and commits the snapshot. With false, it registers the hotkeys again from
 * the stored template. Registration failures become per-hotkey error texts, which IDataErrorInfo
 * exposes and which are also sent as messenger error messages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Input;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.License;
using CALBEREL.Atlas.TPL;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using Unity;

namespace CALBEREL.XPhone.ViewModels
{
	/// <summary>
	/// Implements IDataErrorInfo so bindings can show the per-hotkey error texts that a failed save
	/// leaves behind. ViewModelBase supplies RaisePropertyChanged and the Cleanup override point
	/// used at the end of the class.
	/// </summary>
	internal sealed class CtrlHotkeyViewModel : ViewModelBase, IDataErrorInfo
	{
		#region constants

		/// <summary>
		/// Compared with Marshal.GetLastWin32Error after a failed HotkeyHandler.Register call. A
		/// match produces the localized "already registered" message from GetHotkeyErrorMessage,
		/// which names the combination. Any other code is turned into system text by
		/// GetErrorMessage. The non-saving branch uses the same value to decide which failures it
		/// does not log.
		/// </summary>
		public const Int32 HotKeyAlreadyRegisteredId = 1409;

		/// <summary>
		/// Flag passed to NativeMethods.FormatMessage in GetErrorMessage, so that the text for a
		/// Win32 error code is taken from the system message table rather than from a
		/// caller-supplied format string.
		/// </summary>
		private const UInt32 FormatMessageFromSystem = 0x00001000;

		#endregion

		#region fields

		/// <summary>
		/// Starting values, used until Initialize finds a stored client template. Make call and
		/// activate window start switched on. Initialize overwrites these only when a template
		/// exists, so without one these defaults are what a later save would register.
		/// </summary>
		private Boolean m_isMakeCallHotkeyActive = true;
		private Boolean m_isActivateWindowHotkeyActive = true;
		/// <summary>
		/// Set by every flag and key setter when the value really changes. Cleared at the end of
		/// Initialize and after a save branch completes without an exception. While it is false,
		/// the messenger handler neither registers nor commits anything.
		/// </summary>
		private Boolean m_isDirty = false;

		/// <summary>
		/// The other on/off flags start switched off until Initialize copies the stored active
		/// flags into them.
		/// </summary>
		private Boolean m_isAnswerCallHotkeyActive = false;
		private Boolean m_isDropCallHotkeyActive = false;
		private Boolean m_isHoldCallHotkeyActive = false;
		private Boolean m_isBlindTransferHotkeyActive = false;
		private Boolean m_isConsultationHotkeyActive = false;
		private Boolean m_isShiftNavigationItemsHotkeyActive = false;
		private Boolean m_isTeamDeskWrapUpHotkeyActive = false;
		private Boolean m_isTeamDeskAvailableNotAvailableHotkeyActive = false;
        private Boolean m_isConsultationConferenceHotkeyActive = false;
        private Boolean m_isSwapHoldHotkeyActive = false;

        /// <summary>
        /// Ctrl checkboxes, one per hotkey. The save path ORs ModifierKeys.Control into that
        /// hotkey's modifiers when a checkbox is set, and Initialize sets each one from a HasFlag
        /// test on the stored modifiers.
        /// </summary>
        private Boolean m_isMakeCallCtrlActive = false;
        private Boolean m_isAnswerCallCtrlActive = false;
        private Boolean m_isDropCallCtrlActive = false;
        private Boolean m_isActivateWindowCtrlActive = false;
        private Boolean m_isHoldCallCtrlActive = false;
        private Boolean m_isBlindTransferCtrlActive = false;
        private Boolean m_isConsultationCtrlActive = false;
        private Boolean m_isShiftNavigationItemsCtrlActive = false;
        private Boolean m_isTeamDeskWrapUpCtrlActive = false;
        private Boolean m_isTeamDeskAvailableNotAvailableCtrlActive = false;
        private Boolean m_isConsultationConferenceCtrlActive = false;
        private Boolean m_isSwapHoldCtrlActive = false;

        /// <summary>
        /// Alt checkboxes. Make, answer and drop call start with Alt checked, so before Initialize
        /// their default combination is Alt plus whatever key text they hold.
        /// </summary>
        private Boolean m_isActivateWindowAltActive = false;
        private Boolean m_isMakeCallAltActive = true;
        private Boolean m_isAnswerCallAltActive = true;
        private Boolean m_isDropCallAltActive = true;
        private Boolean m_isBlindTransferAltActive = false;
        private Boolean m_isConsultationAltActive = false;
        private Boolean m_isShiftNavigationItemsAltActive = false;
        private Boolean m_isTeamDeskWrapUpAltActive = false;
        private Boolean m_isTeamDeskAvailableNotAvailableAltActive = false;
        private Boolean m_isConsultationConferenceAltActive = false;
        private Boolean m_isSwapHoldAltActive = false;
        private Boolean m_isHoldCallAltActive = false;

        /// <summary>
        /// Shift checkboxes, handled like Ctrl and Alt: one HasFlag test when loading, one OR into
        /// the modifiers when saving.
        /// </summary>
        private Boolean m_isMakeCallShiftActive = false;
        private Boolean m_isAnswerCallShiftActive = false;
        private Boolean m_isDropCallShiftActive = false;
        private Boolean m_isActivateWindowShiftActive = false;
        private Boolean m_isHoldCallShiftActive = false;
        private Boolean m_isBlindTransferShiftActive = false;
        private Boolean m_isConsultationShiftActive = false;
        private Boolean m_isShiftNavigationItemsShiftActive = false;
        private Boolean m_isTeamDeskWrapUpShiftActive = false;
        private Boolean m_isTeamDeskAvailableNotAvailableShiftActive = false;
        private Boolean m_isConsultationConferenceShiftActive = false;
        private Boolean m_isSwapHoldShiftActive = false;

		/// <summary>
		/// Key texts as the view shows them, not raw Key names. A text is either produced by
		/// GetExtendedTextFromKey (a character, four tabs and "={KeyName}", an F-key name or a
		/// localized space label) or is KeyConverter text. The save path turns it back into a Key
		/// through ExtractKeyAsString and KeyConverter.
		/// </summary>
		private String m_makeCallHotkey;
        /// <summary>
        /// A non-blank value means an earlier save failed on this hotkey. While the hotkey is
        /// active, the next save throws this text again before it tries to register anything.
        /// </summary>
        private String m_makeCallHotkeyError;

        private String m_answerCallHotkey;
        private String m_answerCallHotkeyError;

        private String m_dropCallHotkey;
        private String m_dropCallHotkeyError;

        private String m_activateWindowHotkey;
        private String m_holdCallHotkey;
        private String m_blindTransferHotkey;
        private String m_consultationHotkey;
        private String m_shiftNavigationItemsHotkey;
        private String m_teamDeskWrapUpHotkey;
        private String m_teamDeskAvailableNotAvailableHotkey;
        private String m_consultationConferenceHotkey;
        private string m_swapHoldHotkey;
        /// <summary>
        /// Error texts for the remaining nine hotkeys. Each is written only inside this class
        /// through a private setter, and the save path clears it once that hotkey's step has
        /// passed.
        /// </summary>
        private String m_activateWindowHotkeyError;
        private String m_holdCallHotkeyError;
        private String m_blindTransferHotkeyError;
        private String m_shiftNavigationItemsHotkeyError;
        private String m_teamDeskWrapUpHotkeyError;
        private String m_teamDeskAvailableNotAvailableHotkeyError;
        private String m_consultationHotkeyError;
        private String m_consultationConferenceHotkeyError;
        private string m_swapHoldHotkeyError;

        /// <summary>
        /// The stored active flags, copied from the client template in Initialize and assigned
        /// nowhere else. The non-saving branch of the messenger handler registers only the hotkeys
        /// whose copied flag is true.
        /// </summary>
        private Boolean m_isMakeCallKeyActive;

        private Boolean m_isAnswerCallKeyActive;

        private Boolean m_isDropCallKeyActive;

        private Boolean m_isHoldCallKeyActive;

        private Boolean m_isBlindTransferKeyActive;

        private Boolean m_isConsultationKeyActive;

        private Boolean m_isConsultationConferenceKeyActive;

        private Boolean m_isSwapHoldKeyActive;

        private Boolean m_isShiftNavigationItemsKeyActive;

        private Boolean m_isTeamDeskAvailableNotAvailableKeyActive;

        private Boolean m_isTeamDeskWrapUpKeyActive;

        private Boolean m_isActivateWindowKeyActive;

        /// <summary>
        /// Makes Initialize load the template only once. It stays false when Initialize throws, so
        /// a later call can try again.
        /// </summary>
        private Boolean m_isInitialized;

		/// <summary>
		/// License map returned by GetLicenseInformation. It is null when the server info could not
		/// be read, and then ShowTeamDeskHotkeys is left unchanged.
		/// </summary>
		private Dictionary<ATFeature, ATProductCode> m_userLicenses;

		/// <summary>
		/// Backing field for ShowTeamDeskHotkeys. It is false until Initialize finds a TeamDesk
		/// license and a high enough client version.
		/// </summary>
		private bool m_showTeamDeskHotkeys;

	    /// <summary>
	    /// Filled once by GetClientVersion from the constructor. It stays 0 when the connection
	    /// state cannot be resolved, which keeps the TeamDesk check in Initialize from passing.
	    /// </summary>
	    private int m_clientVersion;

		#endregion

		#region constructors

		/// <summary>
		/// Reads the client version first, then subscribes an async lambda to Boolean messages on
		/// the configuration token. Because the lambda is converted to an Action, it runs as async
		/// void. Every failure therefore has to be handled by the catch blocks at its end, which
		/// log it and send an exception message. Nothing is returned to the sender.
		/// </summary>
		public CtrlHotkeyViewModel()
		{
			// Runs in the constructor, so ClientVersion is already set when Initialize checks it
			// for the TeamDesk gate.
			this.GetClientVersion();
			// Registered with this instance as recipient and the configuration token. Cleanup
			// removes exactly this registration.
			Messenger.Default.Register <Boolean>(
				 this,
				 MessengerToken.Configuration,
				 async a_o =>
					{
					// Wraps both branches, so connection failures and thrown hotkey errors end in
					// the two catch blocks below. When that happens, the final message to the
					// configuration token is skipped.
					try
					{
						// A true message with unsaved changes means save: build the snapshot,
						// check, register, commit. With no unsaved changes neither branch runs,
						// but the message after them is still sent.
						if (a_o == true && this.m_isDirty)
						{
							// Check model state
							if (XPConfigModel.Instance.State != XPClientState.OnlineAndRunning &&
								XPConfigModel.Instance.State != XPClientState.Refreshed)
							{
								// Saving needs a connected model. In any other state the
								// connection exception goes to the first catch block and becomes
								// the localized no-server-connection message.
								XPConfigLog.Main.WARNING("Model state is {0} - throwing exception.", new object[] { XPConfigModel.Instance.State });
								throw ATConnectionException.ServerNotAvailable();
							}

							// The ?. below handles a missing component. In that case autoConfig is
							// null, so nothing is unregistered, registered or committed, yet the
							// model is still marked clean further down.
							var component = XPConfigModel.Instance.GetComponent<XPComponentConfiguration>();
							// The snapshot is changed field by field and committed as a whole at
							// the end. The live template is read again only for the after-storage
							// log lines.
							var autoConfig = component?.ClientTemplate.GetSnapshot();
							if (autoConfig != null)
							{
								// One KeyConverter parses the key name of all twelve hotkeys.
								var converter = new KeyConverter();
								// This value is replaced by the assignment from
								// IsMakeCallHotkeyActive a few steps later. That later value,
								// unless the parse or blank checks reset it, is what reaches the
								// snapshot.
								autoConfig.DialSearchActive = this.IsMakeCallCtrlActive;
								// The modifiers are rebuilt from the three checkboxes on every
								// save. For example, Ctrl and Shift checked gives Control | Shift,
								// and nothing checked leaves None.
								autoConfig.DialSearchModifiers = ModifierKeys.None;
								if (this.IsMakeCallCtrlActive)
								{
									autoConfig.DialSearchModifiers |= ModifierKeys.Control;
								}
								if (this.IsMakeCallAltActive)
								{
									autoConfig.DialSearchModifiers |= ModifierKeys.Alt;
								}
								if (this.IsMakeCallShiftActive)
								{
									autoConfig.DialSearchModifiers |= ModifierKeys.Shift;
								}
								autoConfig.DialSearchActive = this.IsMakeCallHotkeyActive;
								try
								{
									// ExtractKeyAsString pulls the key name out of the display
									// text. For example, "A" followed by four tabs and "={A}"
									// yields "A". When it returns null, as for a plain "F5", the
									// whole text is parsed instead. A null text throws inside
									// ExtractKeyAsString and ends in the catch below.
									var key = converter.ConvertFromString(ExtractKeyAsString(this.MakeCallHotkey) ?? this.MakeCallHotkey);
									// When the converter returns null, the key already in the
									// snapshot stays as it was.
									if (key != null)
									{
										autoConfig.DialSearchKey = (Key) key;
									}
								}
								catch (Exception )
								{
									// An unparsable key switches the hotkey off both in the view
									// and in the snapshot, and clears the stored key and
									// modifiers. Setting the view flag raises PropertyChanged and
									// marks the model dirty again.
									this.IsMakeCallHotkeyActive = false;
									autoConfig.DialSearchActive = false;
									autoConfig.DialSearchKey = Key.None;
									autoConfig.DialSearchModifiers = ModifierKeys.None;
								}
								// Only checked while the hotkey is still on after parsing. A text
								// that is a single backspace character, empty or whitespace counts
								// as "no key", and the snapshot entry is stored inactive with
								// Key.None and no modifiers.
								if (this.IsMakeCallHotkeyActive)
								{
									if (this.MakeCallHotkey == '\b'.ToString() ||
										String.IsNullOrWhiteSpace(this.MakeCallHotkey))
									{
										autoConfig.DialSearchActive = false;
										autoConfig.DialSearchKey = Key.None;
										autoConfig.DialSearchModifiers = ModifierKeys.None;
									}
								}

								// Releases every hotkey before re-registering them.
								// Without this, the new combination could collide with this
								// process's own earlier registration and be reported as already
								// registered.
								HotkeyHandler.UnRegister(Hotkeys.MakeCall);
								HotkeyHandler.UnRegister(Hotkeys.AnswerCall);
								HotkeyHandler.UnRegister(Hotkeys.DropCall);
								HotkeyHandler.UnRegister(Hotkeys.ActivateWindow);
								HotkeyHandler.UnRegister(Hotkeys.HoldCall);
								HotkeyHandler.UnRegister(Hotkeys.BlindTransfer);
								HotkeyHandler.UnRegister(Hotkeys.Consultation);
								HotkeyHandler.UnRegister(Hotkeys.ConsultationConference);
								HotkeyHandler.UnRegister(Hotkeys.SwapHold);
								HotkeyHandler.UnRegister(Hotkeys.ShiftNavigationItems);
								HotkeyHandler.UnRegister(Hotkeys.TeamDeskAvailableNotAvailable);
								HotkeyHandler.UnRegister(Hotkeys.TeamDeskWrapUp);
								// Check make call hotkeys
								if (this.IsMakeCallHotkeyActive)
								{
									// An error left from an earlier failed save stops this save
									// here with the same message, before Register is tried. The
									// general catch reports it on the error-message token.
									if (!String.IsNullOrWhiteSpace(this.MakeCallHotkeyError))
									{
										throw new Exception(this.MakeCallHotkeyError);
									}
									// Uses the modifiers and key just written to the snapshot.
									// These are None and Key.None when the blank check above
									// cleared them.
									if (!HotkeyHandler.Register(
										Hotkeys.MakeCall,
										autoConfig.DialSearchModifiers,
										autoConfig.DialSearchKey))
									{
										// Read directly after the failed Register call, so that no
										// other call in between can replace the last-error value.
										var errorCode = Marshal.GetLastWin32Error();
										// An "already registered" code names the combination, for
										// example Ctrl+Alt+A in the resource wording. Any other
										// code is looked up through FormatMessage. Either way, the
										// text is stored so that the indexer can show it.
										this.MakeCallHotkeyError = errorCode == HotKeyAlreadyRegisteredId
											? GetHotkeyErrorMessage(autoConfig.DialSearchModifiers, autoConfig.DialSearchKey)
											: GetErrorMessage(errorCode);
										// Throwing here ends the whole save. The hotkeys that come
										// later stay unregistered from the loop above, the
										// snapshot is not committed and the model stays dirty.
										throw new Exception(this.MakeCallHotkeyError);
									}
								}
								// Reached after a successful registration or when the hotkey is
								// off, so a stale message disappears from the view.
								this.MakeCallHotkeyError = null;

								// From here on, each hotkey first collects its modifiers in a
								// local variable. The duplicate checks below compare that local
								// value.
								var answerCallModifierKeys = ModifierKeys.None;
								// This first assignment is replaced by the assignment from
								// IsAnswerCallHotkeyActive a few lines further on.
								autoConfig.PickupActive = this.IsAnswerCallCtrlActive;
								autoConfig.PickupModifiers = ModifierKeys.None;
								if (this.IsAnswerCallCtrlActive)
								{
									answerCallModifierKeys |= ModifierKeys.Control;
								}
								if (this.IsAnswerCallAltActive)
								{
									answerCallModifierKeys |= ModifierKeys.Alt;
								}
								if (this.IsAnswerCallShiftActive)
								{
									answerCallModifierKeys |= ModifierKeys.Shift;
								}
								// The stored modifiers come from the local variable, so with no
								// checkbox set, ModifierKeys.None is stored.
								autoConfig.PickupActive = this.IsAnswerCallHotkeyActive;
								autoConfig.PickupModifiers = answerCallModifierKeys;
								try
								{
									// Parsed the same way as the make call key. A failure switches
									// the answer call hotkey off in the view and in the snapshot.
									var key = converter.ConvertFromString(ExtractKeyAsString(this.AnswerCallHotkey) ?? this.AnswerCallHotkey);
									if (key != null)
									{
										autoConfig.PickupKey = (Key) key;
									}
								}
								catch (Exception )
								{
									this.IsAnswerCallHotkeyActive = false;
									autoConfig.PickupActive = false;
									autoConfig.PickupKey = Key.None;
									autoConfig.PickupModifiers = ModifierKeys.None;
								}
								if (this.IsAnswerCallHotkeyActive)
								{
									if (this.AnswerCallHotkey == '\b'.ToString() ||
										String.IsNullOrWhiteSpace(this.AnswerCallHotkey))
									{
										autoConfig.PickupActive = false;
										autoConfig.PickupKey = Key.None;
										autoConfig.PickupModifiers = ModifierKeys.None;
									}
								}
                                // Answer call hotkey must not be equal to make call hotkey, so only
                                // then is it getting saved - otherwise UnRegisterHotkey() stays called above...
								if (this.IsAnswerCallHotkeyActive)
								{
									// A pending answer call error blocks the save, as for make
									// call.
									if (!String.IsNullOrWhiteSpace(this.AnswerCallHotkeyError))
									{
										throw new Exception(this.AnswerCallHotkeyError);
									}
									// Registered only when the modifiers or the key differ from
									// the make call entry in the snapshot. For example, if both
									// are Alt+F5, the answer call settings are still committed but
									// not registered, and no error is raised.
									if (answerCallModifierKeys != autoConfig.DialSearchModifiers || (autoConfig.PickupKey != autoConfig.DialSearchKey))
									{
										if (!HotkeyHandler.Register(
											Hotkeys.AnswerCall,
											autoConfig.PickupModifiers,
											autoConfig.PickupKey))
										{
											var errorCode = Marshal.GetLastWin32Error();
											this.AnswerCallHotkeyError = errorCode == HotKeyAlreadyRegisteredId
												? GetHotkeyErrorMessage(autoConfig.PickupModifiers, autoConfig.PickupKey)
												: GetErrorMessage(errorCode);
											throw new Exception(this.AnswerCallHotkeyError);
										}
									}
								}
								// Also cleared when registration was skipped as a duplicate of
								// make call.
								this.AnswerCallHotkeyError = null;

								// Drop call follows the answer call steps, using the Hangup fields
								// of the snapshot.
								var dropCallModifierKeys = ModifierKeys.None;
								autoConfig.HangupActive = this.IsDropCallCtrlActive;
								autoConfig.HangupModifiers = ModifierKeys.None;
								if (this.IsDropCallCtrlActive)
								{
									dropCallModifierKeys |= ModifierKeys.Control;
								}
								if (this.IsDropCallAltActive)
								{
									dropCallModifierKeys |= ModifierKeys.Alt;
								}
								if (this.IsDropCallShiftActive)
								{
									dropCallModifierKeys |= ModifierKeys.Shift;
								}
								autoConfig.HangupActive = this.IsDropCallHotkeyActive;
								autoConfig.HangupModifiers = dropCallModifierKeys;
								try
								{
									var key = converter.ConvertFromString(ExtractKeyAsString(this.DropCallHotkey) ?? this.DropCallHotkey);
									if (key != null)
									{
										autoConfig.HangupKey = (Key) key;
									}
								}
								catch (Exception )
								{
									this.IsDropCallHotkeyActive = false;
									autoConfig.HangupActive = false;
									autoConfig.HangupKey = Key.None;
									autoConfig.HangupModifiers = ModifierKeys.None;
								}
								if (this.IsDropCallHotkeyActive)
								{
									if (this.DropCallHotkey == '\b'.ToString() ||
										String.IsNullOrWhiteSpace(this.DropCallHotkey))
									{
										autoConfig.HangupActive = false;
										autoConfig.HangupKey = Key.None;
										autoConfig.HangupModifiers = ModifierKeys.None;
									}
								}
                                // Drop call hotkey must not be equal to make call or answer call hotkeys, so only an unequal combination is relevant
								if (this.IsDropCallHotkeyActive)
								{
									if (!String.IsNullOrWhiteSpace(this.DropCallHotkeyError))
									{
										throw new Exception(this.DropCallHotkeyError);
									}
									// The outer test skips registration when the combination
									// equals the make call entry, and the inner test skips it when
									// it equals the answer call entry. Both compare the local
									// modifiers with the snapshot's values, so an entry cleared to
									// None by its blank check is compared in that cleared form.
									if (dropCallModifierKeys != autoConfig.DialSearchModifiers || (autoConfig.HangupKey != autoConfig.DialSearchKey))
									{
										if (dropCallModifierKeys != autoConfig.PickupModifiers || (autoConfig.HangupKey != autoConfig.PickupKey))
										{
											if (!HotkeyHandler.Register(
												Hotkeys.DropCall,
												autoConfig.HangupModifiers,
												autoConfig.HangupKey))
											{
												var errorCode = Marshal.GetLastWin32Error();
												this.DropCallHotkeyError = errorCode == HotKeyAlreadyRegisteredId
													? GetHotkeyErrorMessage(
														autoConfig.HangupModifiers,
														autoConfig.HangupKey)
													: GetErrorMessage(errorCode);
												throw new Exception(this.DropCallHotkeyError);
											}
										}
									}
								}
								// Cleared whether drop call was registered, skipped as a duplicate
								// or switched off.
								this.DropCallHotkeyError = null;

								// Activate window follows the make call pattern. No duplicate
								// check is made against the other hotkeys, so a clash is left to
								// Register's failure code and the message chosen from it.
								var activateWindowModifierKeys = ModifierKeys.None;
								autoConfig.BringToFrontActive = this.IsActivateWindowCtrlActive;
								autoConfig.BringToFrontModifiers = ModifierKeys.None;
								if (this.IsActivateWindowCtrlActive)
								{
									activateWindowModifierKeys |= ModifierKeys.Control;
								}
								if (this.IsActivateWindowAltActive)
								{
									activateWindowModifierKeys |= ModifierKeys.Alt;
								}
								if (this.IsActivateWindowShiftActive)
								{
									activateWindowModifierKeys|= ModifierKeys.Shift;
								}
								autoConfig.BringToFrontActive = this.IsActivateWindowHotkeyActive;
								autoConfig.BringToFrontModifiers = activateWindowModifierKeys;
								try
								{
									var key = converter.ConvertFromString(ExtractKeyAsString(this.ActivateWindowHotkey) ?? this.ActivateWindowHotkey);
									if (key != null)
									{
										autoConfig.BringToFrontKey = (Key) key;
									}
								}
								catch (Exception )
								{
									this.IsActivateWindowHotkeyActive = false;
									autoConfig.BringToFrontActive = false;
									autoConfig.BringToFrontKey = Key.None;
									autoConfig.BringToFrontModifiers= ModifierKeys.None;
								}
								if (this.IsActivateWindowHotkeyActive)
								{
									if (this.ActivateWindowHotkey == '\b'.ToString() ||
										String.IsNullOrWhiteSpace(this.ActivateWindowHotkey))
									{
										autoConfig.BringToFrontActive = false;
										autoConfig.BringToFrontKey = Key.None;
										autoConfig.BringToFrontModifiers = ModifierKeys.None;
									}
								}
								// Check activate window hotkeys
								if (this.IsActivateWindowHotkeyActive)
								{
									// Unlike the other errors, this one is also cleared whenever
									// ActivateWindowHotkey changes, so editing the key lifts this
									// block.
									if (!String.IsNullOrWhiteSpace(this.ActivateWindowHotkeyError))
									{
										throw new Exception(this.ActivateWindowHotkeyError);
									}
									if (!HotkeyHandler.Register(
										Hotkeys.ActivateWindow,
										autoConfig.BringToFrontModifiers,
										autoConfig.BringToFrontKey))
									{
										var errorCode = Marshal.GetLastWin32Error();
										this.ActivateWindowHotkeyError = errorCode == HotKeyAlreadyRegisteredId
											? GetHotkeyErrorMessage(autoConfig.BringToFrontModifiers, autoConfig.BringToFrontKey)
											: GetErrorMessage(errorCode);
										throw new Exception(this.ActivateWindowHotkeyError);
									}
								}
								// After this point, make, answer, drop and activate window are
								// registered or deliberately skipped.
								this.ActivateWindowHotkeyError = null;

                                // save other fields
								var holdCallModifierKeys = ModifierKeys.None;
								// Hold call, blind transfer, consultation, consultation
								// conference, swap hold, shift navigation and both TeamDesk
								// hotkeys repeat the activate window steps with their own snapshot
								// fields and Hotkeys entries, and they have no duplicate checks.
								autoConfig.HoldCallActive = this.IsHoldCallCtrlActive;
								autoConfig.HoldCallModifiers = ModifierKeys.None;
								if (this.IsHoldCallCtrlActive)
								{
									holdCallModifierKeys |= ModifierKeys.Control;
								}
								if (this.IsHoldCallAltActive)
								{
									holdCallModifierKeys |= ModifierKeys.Alt;
								}
								if (this.IsHoldCallShiftActive)
								{
									holdCallModifierKeys |= ModifierKeys.Shift;
								}
								autoConfig.HoldCallActive = this.IsHoldCallHotkeyActive;
								autoConfig.HoldCallModifiers = holdCallModifierKeys;
								try
								{
									var key = converter.ConvertFromString(ExtractKeyAsString(this.HoldCallHotkey) ?? this.HoldCallHotkey);
									if (key != null)
									{
										autoConfig.HoldCallKey = (Key) key;
									}
								}
								catch (Exception )
								{
									this.IsHoldCallHotkeyActive = false;
									autoConfig.HoldCallActive = false;
									autoConfig.HoldCallKey = Key.None;
									autoConfig.HoldCallModifiers = ModifierKeys.None;
								}
								if (this.IsHoldCallHotkeyActive)
								{
									if (this.HoldCallHotkey == '\b'.ToString() ||
										String.IsNullOrWhiteSpace(this.HoldCallHotkey))
									{
										autoConfig.HoldCallActive = false;
										autoConfig.HoldCallKey = Key.None;
										autoConfig.HoldCallModifiers = ModifierKeys.None;
									}
								}
								// Check hold call hotkeys
								if (this.IsHoldCallHotkeyActive)
								{
									if (!String.IsNullOrWhiteSpace(this.HoldCallHotkeyError))
									{
										throw new Exception(this.HoldCallHotkeyError);
                                    }
                                    // On failure the hold call message is stored for the indexer
                                    // and thrown, which skips all later hotkeys and the commit.
                                    if (!HotkeyHandler.Register(
                                        Hotkeys.HoldCall,
                                        autoConfig.HoldCallModifiers,
                                        autoConfig.HoldCallKey))
                                    {
                                        var errorCode = Marshal.GetLastWin32Error();
                                        this.HoldCallHotkeyError = errorCode == HotKeyAlreadyRegisteredId
                                            ? GetHotkeyErrorMessage(autoConfig.HoldCallModifiers, autoConfig.HoldCallKey)
                                            : GetErrorMessage(errorCode);
                                        throw new Exception(this.HoldCallHotkeyError);
                                    }
                                }
                                this.HoldCallHotkeyError = null;

                                // Blind transfer: same sequence of building modifiers, parsing,
                                // blank check, error check and registration.
                                var blindTransferModifierKeys = ModifierKeys.None;
                                autoConfig.BlindTransferActive = this.IsBlindTransferCtrlActive;
                                autoConfig.BlindTransferModifiers = ModifierKeys.None;
                                if (this.IsBlindTransferCtrlActive)
                                {
                                    blindTransferModifierKeys |= ModifierKeys.Control;
                                }
                                if (this.IsBlindTransferAltActive)
                                {
                                    blindTransferModifierKeys |= ModifierKeys.Alt;
                                }
                                if (this.IsBlindTransferShiftActive)
                                {
                                    blindTransferModifierKeys |= ModifierKeys.Shift;
                                }
                                autoConfig.BlindTransferActive = this.IsBlindTransferHotkeyActive;
                                autoConfig.BlindTransferModifiers = blindTransferModifierKeys;
                                try
                                {
                                    var key = converter.ConvertFromString(ExtractKeyAsString(this.BlindTransferHotkey) ?? this.BlindTransferHotkey);
                                    if (key != null)
                                    {
                                        autoConfig.BlindTransferKey = (Key)key;
                                    }
                                }
                                catch (Exception )
                                {
                                    this.IsBlindTransferHotkeyActive = false;
                                    autoConfig.BlindTransferActive = false;
                                    autoConfig.BlindTransferKey = Key.None;
                                    autoConfig.BlindTransferModifiers = ModifierKeys.None;
                                }
                                if (this.IsBlindTransferHotkeyActive)
                                {
                                    if (this.BlindTransferHotkey == '\b'.ToString() ||
                                        String.IsNullOrWhiteSpace(this.BlindTransferHotkey))
                                    {
                                        autoConfig.BlindTransferActive = false;
                                        autoConfig.BlindTransferKey = Key.None;
                                        autoConfig.BlindTransferModifiers = ModifierKeys.None;
                                    }
                                }
                                // Check blind transfer hotkeys
                                if (this.IsBlindTransferHotkeyActive)
                                {
                                    if (!String.IsNullOrWhiteSpace(this.BlindTransferHotkeyError))
                                    {
                                        throw new Exception(this.BlindTransferHotkeyError);
                                    }
                                    if (!HotkeyHandler.Register(
                                        Hotkeys.BlindTransfer,
                                        autoConfig.BlindTransferModifiers,
                                        autoConfig.BlindTransferKey))
                                    {
                                        var errorCode = Marshal.GetLastWin32Error();
                                        this.BlindTransferHotkeyError = errorCode == HotKeyAlreadyRegisteredId
                                            ? GetHotkeyErrorMessage(autoConfig.BlindTransferModifiers, autoConfig.BlindTransferKey)
                                            : GetErrorMessage(errorCode);
                                        throw new Exception(this.BlindTransferHotkeyError);
                                    }
                                }
                                this.BlindTransferHotkeyError = null;

                                // Consultation: same sequence, using the Consultation fields of
                                // the snapshot.
                                var consultationModifierKeys = ModifierKeys.None;
                                autoConfig.ConsultationActive = this.IsConsultationCtrlActive;
                                autoConfig.ConsultationModifiers = ModifierKeys.None;
                                if (this.IsConsultationCtrlActive)
                                {
                                    consultationModifierKeys |= ModifierKeys.Control;
                                }
                                if (this.IsConsultationAltActive)
                                {
                                    consultationModifierKeys |= ModifierKeys.Alt;
                                }
                                if (this.IsConsultationShiftActive)
                                {
                                    consultationModifierKeys |= ModifierKeys.Shift;
                                }
                                autoConfig.ConsultationActive = this.IsConsultationHotkeyActive;
                                autoConfig.ConsultationModifiers = consultationModifierKeys;
                                try
                                {
                                    var key = converter.ConvertFromString(ExtractKeyAsString(this.ConsultationHotkey) ?? this.ConsultationHotkey);
                                    if (key != null)
                                    {
                                        autoConfig.ConsultationKey = (Key)key;
                                    }
}
				    catch (Exception )
				    {
					    this.IsConsultationHotkeyActive = false;
					    autoConfig.ConsultationActive = false;
					    autoConfig.ConsultationKey = Key.None;
					    autoConfig.ConsultationModifiers = ModifierKeys.None;
				    }
				    if (this.IsConsultationHotkeyActive)
				    {
					    if (this.ConsultationHotkey == '\b'.ToString() ||
						    String.IsNullOrWhiteSpace(this.ConsultationHotkey))
					    {
						    autoConfig.ConsultationActive = false;
						    autoConfig.ConsultationKey = Key.None;
						    autoConfig.ConsultationModifiers = ModifierKeys.None;
					    }
				    }
				    // Check consultation call hotkeys
				    if (this.IsConsultationHotkeyActive)
				    {
					    if (!String.IsNullOrWhiteSpace(this.ConsultationHotkeyError))
					    {
						    throw new Exception(this.ConsultationHotkeyError);
					    }
					    if (!HotkeyHandler.Register(
						    Hotkeys.Consultation,
						    autoConfig.ConsultationModifiers,
						    autoConfig.ConsultationKey))
					    {
						    var errorCode = Marshal.GetLastWin32Error();
						    this.ConsultationHotkeyError = errorCode == HotKeyAlreadyRegisteredId
							    ? GetHotkeyErrorMessage(autoConfig.ConsultationModifiers, autoConfig.ConsultationKey)
							    : GetErrorMessage(errorCode);
						    throw new Exception(this.ConsultationHotkeyError);
					    }
				    }
				    this.ConsultationHotkeyError = null;

				    // Consultation conference: same sequence, using its own snapshot fields and
				    // its own error text.
				    var consultationConferenceModifierKeys = ModifierKeys.None;
				    autoConfig.ConsultationConferenceActive = this.IsConsultationConferenceCtrlActive;
				    autoConfig.ConsultationConferenceModifiers = ModifierKeys.None;
				    if (this.IsConsultationConferenceCtrlActive)
				    {
					    consultationConferenceModifierKeys |= ModifierKeys.Control;
				    }
				    if (this.IsConsultationConferenceAltActive)
				    {
					    consultationConferenceModifierKeys |= ModifierKeys.Alt;
				    }
				    if (this.IsConsultationConferenceShiftActive)
				    {
					    consultationConferenceModifierKeys |= ModifierKeys.Shift;
				    }
				    autoConfig.ConsultationConferenceActive = this.IsConsultationConferenceHotkeyActive;
				    autoConfig.ConsultationConferenceModifiers = consultationConferenceModifierKeys;
				    try
				    {
					    var key = converter.ConvertFromString(ExtractKeyAsString(this.ConsultationConferenceHotkey) ?? this.ConsultationConferenceHotkey);
					    if (key != null)
					    {
						    autoConfig.ConsultationConferenceKey = (Key) key;
					    }
				    }
				    catch (Exception )
				    {
					    this.IsConsultationConferenceHotkeyActive = false;
					    autoConfig.ConsultationConferenceActive = false;
					    autoConfig.ConsultationConferenceKey = Key.None;
					    autoConfig.ConsultationConferenceModifiers = ModifierKeys.None;
				    }
				    if (this.IsConsultationConferenceHotkeyActive)
				    {
					    if (this.ConsultationConferenceHotkey == '\b'.ToString() ||
						    String.IsNullOrWhiteSpace(this.ConsultationConferenceHotkey))
					    {
						    autoConfig.ConsultationConferenceActive = false;
						    autoConfig.ConsultationConferenceKey = Key.None;
						    autoConfig.ConsultationConferenceModifiers = ModifierKeys.None;
					    }
				    }
				    // Check consultation conference hotkeys
				    if (this.IsConsultationConferenceHotkeyActive)
				    {
					    if (!String.IsNullOrWhiteSpace(this.ConsultationConferenceHotkeyError))
					    {
						    throw new Exception(this.ConsultationConferenceHotkeyError);
					    }
					    if (!HotkeyHandler.Register(
						    Hotkeys.ConsultationConference,
						    autoConfig.ConsultationConferenceModifiers,
						    autoConfig.ConsultationConferenceKey))
					    {
						    var errorCode = Marshal.GetLastWin32Error();
						    this.ConsultationConferenceHotkeyError = errorCode == HotKeyAlreadyRegisteredId
							    ? GetHotkeyErrorMessage(autoConfig.ConsultationConferenceModifiers, autoConfig.ConsultationConferenceKey)
							    : GetErrorMessage(errorCode);
						    throw new Exception(this.ConsultationConferenceHotkeyError);
					    }
				    }
				    this.ConsultationConferenceHotkeyError = null;

                    // Swap hold: same sequence, using the SwapHold fields of the snapshot.
                    var swapHoldModifierKeys = ModifierKeys.None;
				    autoConfig.SwapHoldActive = this.IsSwapHoldCtrlActive;
				    autoConfig.SwapHoldModifiers = ModifierKeys.None;
				    if (this.IsSwapHoldCtrlActive)
				    {
					    swapHoldModifierKeys |= ModifierKeys.Control;
				    }
				    if (this.IsSwapHoldAltActive)
				    {
					    swapHoldModifierKeys |= ModifierKeys.Alt;
				    }
				    if (this.IsSwapHoldShiftActive)
				    {
					    swapHoldModifierKeys |= ModifierKeys.Shift;
				    }
				    autoConfig.SwapHoldActive = this.IsSwapHoldHotkeyActive;
				    autoConfig.SwapHoldModifiers = swapHoldModifierKeys;
				    try
				    {
					    var key = converter.ConvertFromString(ExtractKeyAsString(this.SwapHoldHotkey) ?? this.SwapHoldHotkey);
					    if (key != null)
					    {
						    autoConfig.SwapHoldKey = (Key) key;
					    }
				    }
				    catch (Exception )
				    {
					    this.IsSwapHoldHotkeyActive = false;
					    autoConfig.SwapHoldActive = false;
					    autoConfig.SwapHoldKey = Key.None;
					    autoConfig.SwapHoldModifiers = ModifierKeys.None;
				    }
				    if (this.IsSwapHoldHotkeyActive)
				    {
					    if (this.SwapHoldHotkey == '\b'.ToString() ||
						    String.IsNullOrWhiteSpace(this.SwapHoldHotkey))
					    {
						    autoConfig.SwapHoldActive = false;
						    autoConfig.SwapHoldKey = Key.None;
						    autoConfig.SwapHoldModifiers = ModifierKeys.None;
					    }
				    }
				    // Check swap hold hotkeys
				    if (this.IsSwapHoldHotkeyActive)
				    {
					    if (!String.IsNullOrWhiteSpace(this.SwapHoldHotkeyError))
					    {
						    throw new Exception(this.SwapHoldHotkeyError);
					    }
					    if (!HotkeyHandler.Register(
						    Hotkeys.SwapHold,
						    autoConfig.SwapHoldModifiers,
						    autoConfig.SwapHoldKey))
					    {
						    var errorCode = Marshal.GetLastWin32Error();
						    this.SwapHoldHotkeyError = errorCode == HotKeyAlreadyRegisteredId
							    ? GetHotkeyErrorMessage(autoConfig.SwapHoldModifiers, autoConfig.SwapHoldKey)
							    : GetErrorMessage(errorCode);
						    throw new Exception(this.SwapHoldHotkeyError);
					    }
				    }
				    this.SwapHoldHotkeyError = null;

					// Shift navigation: same sequence, using the ShiftNavigationItems fields of
					// the snapshot.
					var shiftNavigationItemsModifierKeys = ModifierKeys.None;
					autoConfig.ShiftNavigationItemsActive = this.IsShiftNavigationItemsCtrlActive;
					autoConfig.ShiftNavigationItemsModifiers = ModifierKeys.None;
					if (this.IsShiftNavigationItemsCtrlActive)
					{
						shiftNavigationItemsModifierKeys |= ModifierKeys.Control;
					}
					if (this.IsShiftNavigationItemsAltActive)
					{
						shiftNavigationItemsModifierKeys |= ModifierKeys.Alt;
					}
					if (this.IsShiftNavigationItemsShiftActive)
					{
						shiftNavigationItemsModifierKeys |= ModifierKeys.Shift;
					}
					autoConfig.ShiftNavigationItemsActive = this.IsShiftNavigationItemsHotkeyActive;
					autoConfig.ShiftNavigationItemsModifiers = shiftNavigationItemsModifierKeys;
					try
					{
						var key = converter.ConvertFromString(ExtractKeyAsString(this.ShiftNavigationItemsHotkey) ?? this.ShiftNavigationItemsHotkey);
						if (key != null)
						{
							autoConfig.ShiftNavigationItemsKey = (Key)key;
						}
					}
					catch (Exception )
					{
						this.IsShiftNavigationItemsHotkeyActive = false;
						autoConfig.ShiftNavigationItemsActive = false;
						autoConfig.ShiftNavigationItemsKey = Key.None;
						autoConfig.ShiftNavigationItemsModifiers = ModifierKeys.None;
					}
					if (this.IsShiftNavigationItemsHotkeyActive)
					{
						if (this.ShiftNavigationItemsHotkey == '\b'.ToString() ||
							String.IsNullOrWhiteSpace(this.ShiftNavigationItemsHotkey))
						{
							autoConfig.ShiftNavigationItemsActive = false;
							autoConfig.ShiftNavigationItemsKey = Key.None;
							autoConfig.ShiftNavigationItemsModifiers = ModifierKeys.None;
						}
					}
					// Check shift navigation items hotkeys
					if (this.IsShiftNavigationItemsHotkeyActive)
					{
						if (!String.IsNullOrWhiteSpace(this.ShiftNavigationItemsHotkeyError))
						{
							throw new Exception(this.ShiftNavigationItemsHotkeyError);
						}
						if (!HotkeyHandler.Register(
							Hotkeys.ShiftNavigationItems,
							autoConfig.ShiftNavigationItemsModifiers,
							autoConfig.ShiftNavigationItemsKey))
						{
							var errorCode = Marshal.GetLastWin32Error();
							this.ShiftNavigationItemsHotkeyError = errorCode == HotKeyAlreadyRegisteredId
								? GetHotkeyErrorMessage(autoConfig.ShiftNavigationItemsModifiers, autoConfig.ShiftNavigationItemsKey)
								: GetErrorMessage(errorCode);
							throw new Exception(this.ShiftNavigationItemsHotkeyError);
						}
					}
					this.ShiftNavigationItemsHotkeyError = null;

					// TeamDesk available/not available: same sequence. It is registered whenever
					// its flag is on, whatever ShowTeamDeskHotkeys says, because no check of that
					// property happens here.
					var teamDeskAvailableNotAvailableModifierKeys = ModifierKeys.None;
					autoConfig.TeamDeskAvailableNotAvailableActive = this.IsTeamDeskAvailableNotAvailableCtrlActive;
					autoConfig.TeamDeskAvailableNotAvailableModifiers = ModifierKeys.None;
					if (this.IsTeamDeskAvailableNotAvailableCtrlActive)
					{
						teamDeskAvailableNotAvailableModifierKeys |= ModifierKeys.Control;
					}
					if (this.IsTeamDeskAvailableNotAvailableAltActive)
					{
						teamDeskAvailableNotAvailableModifierKeys |= ModifierKeys.Alt;
					}
					if (this.IsTeamDeskAvailableNotAvailableShiftActive)
					{
						teamDeskAvailableNotAvailableModifierKeys |= ModifierKeys.Shift;
					}
					autoConfig.TeamDeskAvailableNotAvailableActive = this.IsTeamDeskAvailableNotAvailableHotkeyActive;
					autoConfig.TeamDeskAvailableNotAvailableModifiers = teamDeskAvailableNotAvailableModifierKeys;
					try
					{
						var key = converter.ConvertFromString(ExtractKeyAsString(this.TeamDeskAvailableNotAvailableHotkey) ?? this.TeamDeskAvailableNotAvailableHotkey);
						if (key != null)
						{
							autoConfig.TeamDeskAvailableNotAvailableKey = (Key)key;
						}
					}
					catch (Exception )
					{
						this.IsTeamDeskAvailableNotAvailableHotkeyActive = false;
						autoConfig.TeamDeskAvailableNotAvailableActive = false;
						autoConfig.TeamDeskAvailableNotAvailableKey = Key.None;
						autoConfig.TeamDeskAvailableNotAvailableModifiers = ModifierKeys.None;
					}
					if (this.IsTeamDeskAvailableNotAvailableHotkeyActive)
					{
						if (this.TeamDeskAvailableNotAvailableHotkey == '\b'.ToString() ||
							String.IsNullOrWhiteSpace(this.TeamDeskAvailableNotAvailableHotkey))
						{
							autoConfig.TeamDeskAvailableNotAvailableActive = false;
							autoConfig.TeamDeskAvailableNotAvailableKey = Key.None;
							autoConfig.TeamDeskAvailableNotAvailableModifiers = ModifierKeys.None;
						}
					}
					// Check team desk available/not available hotkeys
					if (this.IsTeamDeskAvailableNotAvailableHotkeyActive)
					{
						if (!String.IsNullOrWhiteSpace(this.TeamDeskAvailableNotAvailableHotkeyError))
						{
							throw new Exception(this.TeamDeskAvailableNotAvailableHotkeyError);
						}
						if (!HotkeyHandler.Register(
							Hotkeys.TeamDeskAvailableNotAvailable,
							autoConfig.TeamDeskAvailableNotAvailableModifiers,
							autoConfig.TeamDeskAvailableNotAvailableKey))
						{
							var errorCode = Marshal.GetLastWin32Error();
							this.TeamDeskAvailableNotAvailableHotkeyError = errorCode == HotKeyAlreadyRegisteredId
								? GetHotkeyErrorMessage(autoConfig.TeamDeskAvailableNotAvailableModifiers, autoConfig.TeamDeskAvailableNotAvailableKey)
								: GetErrorMessage(errorCode);
							throw new Exception(this.TeamDeskAvailableNotAvailableHotkeyError);
						}
					}
					this.TeamDeskAvailableNotAvailableHotkeyError = null;

					// TeamDesk wrap-up is the last registration step, so its failure still
					// prevents the commit.
					var teamDeskWrapUpModifierKeys = ModifierKeys.None;
					autoConfig.TeamDeskWrapUpActive = this.IsTeamDeskWrapUpCtrlActive;
					autoConfig.TeamDeskWrapUpModifiers = ModifierKeys.None;
					if (this.IsTeamDeskWrapUpCtrlActive)
					{
						teamDeskWrapUpModifierKeys |= ModifierKeys.Control;
					}
					if (this.IsTeamDeskWrapUpAltActive)
					{
						teamDeskWrapUpModifierKeys |= ModifierKeys.Alt;
					}
					if (this.IsTeamDeskWrapUpShiftActive)
					{
						teamDeskWrapUpModifierKeys |= ModifierKeys.Shift;
					}
					autoConfig.TeamDeskWrapUpActive = this.IsTeamDeskWrapUpHotkeyActive;
					autoConfig.TeamDeskWrapUpModifiers = teamDeskWrapUpModifierKeys;
					try
					{
						var key = converter.ConvertFromString(ExtractKeyAsString(this.TeamDeskWrapUpHotkey) ?? this.TeamDeskWrapUpHotkey);
						if (key != null)
						{
							autoConfig.TeamDeskWrapUpKey = (Key)key;
						}
					}
					catch (Exception )
					{
						this.IsTeamDeskWrapUpHotkeyActive = false;
						autoConfig.TeamDeskWrapUpActive = false;
						autoConfig.TeamDeskWrapUpKey = Key.None;
						autoConfig.TeamDeskWrapUpModifiers = ModifierKeys.None;
					}
					if (this.IsTeamDeskWrapUpHotkeyActive)
					{
						if (this.TeamDeskWrapUpHotkey == '\b'.ToString() ||
							String.IsNullOrWhiteSpace(this.TeamDeskWrapUpHotkey))
						{
							autoConfig.TeamDeskWrapUpActive = false;
							autoConfig.TeamDeskWrapUpKey = Key.None;
							autoConfig.TeamDeskWrapUpModifiers = ModifierKeys.None;
						}
					}
					// Check team desk wrap up hotkeys
					if (this.IsTeamDeskWrapUpHotkeyActive)
					{
						if (!String.IsNullOrWhiteSpace(this.TeamDeskWrapUpHotkeyError))
						{
							throw new Exception(this.TeamDeskWrapUpHotkeyError);
						}
						if (!HotkeyHandler.Register(
							Hotkeys.TeamDeskWrapUp,
							autoConfig.TeamDeskWrapUpModifiers,
							autoConfig.TeamDeskWrapUpKey))
						{
							var errorCode = Marshal.GetLastWin32Error();
							this.TeamDeskWrapUpHotkeyError = errorCode == HotKeyAlreadyRegisteredId
								? GetHotkeyErrorMessage(autoConfig.TeamDeskWrapUpModifiers, autoConfig.TeamDeskWrapUpKey)
								: GetErrorMessage(errorCode);
							throw new Exception(this.TeamDeskWrapUpHotkeyError);
						}
					}
					// Every registration step has passed at this point, so the snapshot can be
					// logged and committed.
					this.TeamDeskWrapUpHotkeyError = null;

					// One log line per hotkey with the values about to be committed, in the same
					// order as the registrations above.
					XPConfigLog.Main.INFO("Store {0} active={1}, hotkey={2}-{3}", new object[] { Hotkeys.MakeCall, autoConfig.DialSearchActive, autoConfig.DialSearchModifiers, autoConfig.DialSearchKey });
					XPConfigLog.Main.INFO("Store {0} active={1}, hotkey={2}-{3}", new object[] { Hotkeys.AnswerCall, autoConfig.PickupActive, autoConfig.PickupModifiers, autoConfig.PickupKey });
					XPConfigLog.Main.INFO("Store {0} active={1}, hotkey={2}-{3}", new object[] { Hotkeys.DropCall, autoConfig.HangupActive, autoConfig.HangupModifiers, autoConfig.HangupKey });
					XPConfigLog.Main.INFO("Store {0} active={1}, hotkey={2}-{3}", new object[] { Hotkeys.ActivateWindow, autoConfig.BringToFrontActive, autoConfig.BringToFrontModifiers, autoConfig.BringToFrontKey });
			        XPConfigLog.Main.INFO("Store {0} active={1}, hotkey={2}-{3}", new object[] { Hotkeys.HoldCall, autoConfig.HoldCallActive, autoConfig.HoldCallModifiers, autoConfig.HoldCallKey });
			        XPConfigLog.Main.INFO("Store {0} active={1}, hotkey={2}-{3}", new object[] { Hotkeys.BlindTransfer, autoConfig.BlindTransferActive, autoConfig.BlindTransferModifiers, autoConfig.BlindTransferKey });
			        XPConfigLog.Main.INFO("Store {0} active={1}, hotkey={2}-{3}", new object[] { Hotkeys.Consultation, autoConfig.ConsultationActive, autoConfig.ConsultationModifiers, autoConfig.ConsultationKey });
			        XPConfigLog.Main.INFO("Store {0} active={1}, hotkey={2}-{3}", new object[] { Hotkeys.ConsultationConference, autoConfig.ConsultationConferenceActive, autoConfig.ConsultationConferenceModifiers, autoConfig.ConsultationConferenceKey });
			        XPConfigLog.Main.INFO("Store {0} active={1}, hotkey={2}-{3}", new object[] { Hotkeys.SwapHold, autoConfig.SwapHoldActive, autoConfig.SwapHoldModifiers, autoConfig.SwapHoldKey });
					XPConfigLog.Main.INFO("Store {0} active={1}, hotkey={2}-{3}", new object[] { Hotkeys.ShiftNavigationItems, autoConfig.ShiftNavigationItemsActive, autoConfig.ShiftNavigationItemsModifiers, autoConfig.ShiftNavigationItemsKey });
					XPConfigLog.Main.INFO("Store {0} active={1}, hotkey={2}-{3}", new object[] { Hotkeys.TeamDeskAvailableNotAvailable, autoConfig.TeamDeskAvailableNotAvailableActive, autoConfig.TeamDeskAvailableNotAvailableModifiers, autoConfig.TeamDeskAvailableNotAvailableKey });
					XPConfigLog.Main.INFO("Store {0} active={1}, hotkey={2}-{3}", new object[] { Hotkeys.TeamDeskWrapUp, autoConfig.TeamDeskWrapUpActive, autoConfig.TeamDeskWrapUpModifiers, autoConfig.TeamDeskWrapUpKey });

					// Commits the snapshot. The lines after it run once the commit task completes.
					// A failing commit ends in the catch blocks and leaves the model dirty.
					await autoConfig.CommitChangesAsync(false).ContinueWithThreadPool(false);
									// Reads the component's template after the commit, so the log
									// shows what it reports next to the values written just
									// before.
									XPConfigLog.Main.INFO("After storage {0} active={1}, hotkey={2}-{3}", new object[] { Hotkeys.MakeCall, component.ClientTemplate.DialSearchActive, component.ClientTemplate.DialSearchModifiers, component.ClientTemplate.DialSearchKey });
									XPConfigLog.Main.INFO("After storage {0} active={1}, hotkey={2}-{3}", new object[] { Hotkeys.AnswerCall, component.ClientTemplate.PickupActive, component.ClientTemplate.PickupModifiers, component.ClientTemplate.PickupKey });
									XPConfigLog.Main.INFO("After storage {0} active={1}, hotkey={2}-{3}", new object[] { Hotkeys.DropCall, component.ClientTemplate.HangupActive, component.ClientTemplate.HangupModifiers, component.ClientTemplate.HangupKey });
									XPConfigLog.Main.INFO("After storage {0} active={1}, hotkey={2}-{3}", new object[] { Hotkeys.ActivateWindow, component.ClientTemplate.BringToFrontActive, component.ClientTemplate.BringToFrontModifiers, component.ClientTemplate.BringToFrontKey });
			                    XPConfigLog.Main.INFO("After storage {0} active={1}, hotkey={2}-{3}", new object[] { Hotkeys.HoldCall, component.ClientTemplate.HoldCallActive, component.ClientTemplate.HoldCallModifiers, component.ClientTemplate.HoldCallKey });
			                    XPConfigLog.Main.INFO("After storage {0} active={1}, hotkey={2}-{3}", new object[] { Hotkeys.BlindTransfer, component.ClientTemplate.BlindTransferActive, component.ClientTemplate.BlindTransferModifiers, component.ClientTemplate.BlindTransferKey });
			                    XPConfigLog.Main.INFO("After storage {0} active={1}, hotkey={2}-{3}", new object[] { Hotkeys.Consultation, component.ClientTemplate.ConsultationActive, component.ClientTemplate.ConsultationModifiers, component.ClientTemplate.ConsultationKey });
			                    XPConfigLog.Main.INFO("After storage {0} active={1}, hotkey={2}-{3}", new object[] { Hotkeys.ConsultationConference, component.ClientTemplate.ConsultationConferenceActive, component.ClientTemplate.ConsultationConferenceModifiers, component.ClientTemplate.ConsultationConferenceKey });
			                    XPConfigLog.Main.INFO("After storage {0} active={1}, hotkey={2}-{3}", new object[] { Hotkeys.SwapHold, component.ClientTemplate.SwapHoldActive, component.ClientTemplate.SwapHoldModifiers, component.ClientTemplate.SwapHoldKey });
					            XPConfigLog.Main.INFO("After storage {0} active={1}, hotkey={2}-{3}", new object[] { Hotkeys.ShiftNavigationItems, component.ClientTemplate.ShiftNavigationItemsActive, component.ClientTemplate.ShiftNavigationItemsModifiers, component.ClientTemplate.ShiftNavigationItemsKey });
						        XPConfigLog.Main.INFO("After storage {0} active={1}, hotkey={2}-{3}", new object[] { Hotkeys.TeamDeskAvailableNotAvailable, component.ClientTemplate.TeamDeskAvailableNotAvailableActive, component.ClientTemplate.TeamDeskAvailableNotAvailableModifiers, component.ClientTemplate.TeamDeskAvailableNotAvailableKey });
						        XPConfigLog.Main.INFO("After storage {0} active={1}, hotkey={2}-{3}", new object[] { Hotkeys.TeamDeskWrapUp, component.ClientTemplate.TeamDeskWrapUpActive, component.ClientTemplate.TeamDeskWrapUpModifiers, component.ClientTemplate.TeamDeskWrapUpKey });
							}

							// An int message on the same token. It is not a Boolean, so this
							// handler does not receive it again.
							Messenger.Default.Send(0, MessengerToken.Configuration);
							// Reached after a successful commit and also when no snapshot was
							// available, so in both cases the next true message does nothing until
							// something is edited again.
							this.m_isDirty = false;
							// Only clears the local reference. The model is not affected.
							component = null;
						}
						else if (XPConfigModel.Instance != null && this.m_isDirty)
						{
							// Non-saving branch, taken for a false message with unsaved changes.
							// It registers hotkeys from the stored template, not from the edited
							// view values, and uses the active flags copied in Initialize.
							var component = XPConfigModel.Instance.GetComponent<XPComponentConfiguration>();
							if (component != null)
							{
								// Read once, so all twelve registrations use the same template
								// instance.
								var clientTemplate = component.ClientTemplate;
								// Short-circuit: Register runs only for hotkeys whose copied flag
								// is true.
								if (this.m_isMakeCallKeyActive && !HotkeyHandler.Register(Hotkeys.MakeCall, clientTemplate.DialSearchModifiers, clientTemplate.DialSearchKey))
								{
									// An "already registered" failure is not logged. Any other
									// failure is logged as a Win32Exception, and the sequence
									// continues with the next hotkey instead of stopping.
									if (Marshal.GetLastWin32Error() != HotKeyAlreadyRegisteredId)
									{
										XPConfigLog.Main.ERROR(new Win32Exception(Marshal.GetLastWin32Error()));
									}
								}
								if (this.m_isAnswerCallKeyActive && !HotkeyHandler.Register(Hotkeys.AnswerCall, clientTemplate.PickupModifiers, clientTemplate.PickupKey))
								{
									if (Marshal.GetLastWin32Error() != HotKeyAlreadyRegisteredId)
									{
										XPConfigLog.Main.ERROR(new Win32Exception(Marshal.GetLastWin32Error()));
									}
								}
								if (this.m_isDropCallKeyActive && !HotkeyHandler.Register(Hotkeys.DropCall, clientTemplate.HangupModifiers, clientTemplate.HangupKey))
								{
									if (Marshal.GetLastWin32Error() != HotKeyAlreadyRegisteredId)
									{
										XPConfigLog.Main.ERROR(new Win32Exception(Marshal.GetLastWin32Error()));
									}
								}
								if (this.m_isActivateWindowKeyActive && !HotkeyHandler.Register(Hotkeys.ActivateWindow, clientTemplate.BringToFrontModifiers, clientTemplate.BringToFrontKey))
								{
									if (Marshal.GetLastWin32Error() != HotKeyAlreadyRegisteredId)
									{
										XPConfigLog.Main.ERROR(new Win32Exception(Marshal.GetLastWin32Error()));
									}
								}
								if (this.m_isHoldCallKeyActive && !HotkeyHandler.Register(Hotkeys.HoldCall, clientTemplate.HoldCallModifiers, clientTemplate.HoldCallKey))
								{
									if (Marshal.GetLastWin32Error() != HotKeyAlreadyRegisteredId)
									{
										XPConfigLog.Main.ERROR(new Win32Exception(Marshal.GetLastWin32Error()));
									}
								}
								if (this.m_isBlindTransferKeyActive && !HotkeyHandler.Register(Hotkeys.BlindTransfer, clientTemplate.BlindTransferModifiers, clientTemplate.BlindTransferKey))
								{
									if (Marshal.GetLastWin32Error() != HotKeyAlreadyRegisteredId)
									{
										XPConfigLog.Main.ERROR(new Win32Exception(Marshal.GetLastWin32Error()));
									}
								}
								if (this.m_isConsultationKeyActive && !HotkeyHandler.Register(Hotkeys.Consultation, clientTemplate.ConsultationModifiers, clientTemplate.ConsultationKey))
								{
									if (Marshal.GetLastWin32Error() != HotKeyAlreadyRegisteredId)
									{
										XPConfigLog.Main.ERROR(new Win32Exception(Marshal.GetLastWin32Error()));
									}
								}
								if (this.m_isConsultationConferenceKeyActive && !HotkeyHandler.Register(Hotkeys.ConsultationConference, clientTemplate.ConsultationConferenceModifiers, clientTemplate.ConsultationConferenceKey))
								{
									if (Marshal.GetLastWin32Error() != HotKeyAlreadyRegisteredId)
									{
										XPConfigLog.Main.ERROR(new Win32Exception(Marshal.GetLastWin32Error()));
									}
								}
								if (this.m_isSwapHoldKeyActive && !HotkeyHandler.Register(Hotkeys.SwapHold, clientTemplate.SwapHoldModifiers, clientTemplate.SwapHoldKey))
								{
									if (Marshal.GetLastWin32Error() != HotKeyAlreadyRegisteredId)
									{
										XPConfigLog.Main.ERROR(new Win32Exception(Marshal.GetLastWin32Error()));
									}
								}
								if (this.m_isShiftNavigationItemsKeyActive && !HotkeyHandler.Register(Hotkeys.ShiftNavigationItems, clientTemplate.ShiftNavigationItemsModifiers, clientTemplate.ShiftNavigationItemsKey))
								{
									if (Marshal.GetLastWin32Error() != HotKeyAlreadyRegisteredId)
									{
										XPConfigLog.Main.ERROR(new Win32Exception(Marshal.GetLastWin32Error()));
									}
								}
								if (this.m_isTeamDeskAvailableNotAvailableKeyActive && !HotkeyHandler.Register(Hotkeys.TeamDeskAvailableNotAvailable, clientTemplate.TeamDeskAvailableNotAvailableModifiers, clientTemplate.TeamDeskAvailableNotAvailableKey))
								{
									if (Marshal.GetLastWin32Error() != HotKeyAlreadyRegisteredId)
									{
										XPConfigLog.Main.ERROR(new Win32Exception(Marshal.GetLastWin32Error()));
									}
								}
								if (this.m_isTeamDeskWrapUpKeyActive && !HotkeyHandler.Register(Hotkeys.TeamDeskWrapUp, clientTemplate.TeamDeskWrapUpModifiers, clientTemplate.TeamDeskWrapUpKey))
								{
									if (Marshal.GetLastWin32Error() != HotKeyAlreadyRegisteredId)
									{
										XPConfigLog.Main.ERROR(new Win32Exception(Marshal.GetLastWin32Error()));
									}
								}
							}
						}
						// Sent after either branch and also when nothing was dirty, but skipped
						// when an exception was caught. The payload is this model, not a Boolean,
						// so it does not come back to this handler.
						Messenger.Default.Send(this, MessengerToken.Configuration);
					}
					catch (ATConnectionException ex)
					{
						// Connection failures, including the state check at the start of the save,
						// are reported on the configuration token with the localized no-server
						// text.
						XPConfigLog.Main.ERROR(ex);
						Messenger.Default.Send(
							new Exception(Resource.Configuration_NoServerConnection),
							MessengerToken.Configuration);
					}
					catch (Exception ex)
					{
						// Every other failure, including a thrown hotkey error text, goes to the
						// error-message token, with Source set to the configuration token's name
						// so the receiver can tell where it came from.
						XPConfigLog.Main.ERROR(ex);
						Messenger.Default.Send(
							new Exception(ex.GetDetailedMessage(XPConfigLog.Main)) {Source = MessengerToken.Configuration.ToString()},
							MessengerToken.ErrorMessage);
					}
				});
		}

		#endregion

		/// <summary>
		/// Read by Initialize to decide whether the TeamDesk hotkeys are shown. It is 0 when
		/// GetClientVersion could not read a version.
		/// </summary>
		private int ClientVersion => this.m_clientVersion;
		
		#region properties

		/// <summary>
		/// All flag and key properties follow one pattern: on an equal value they return at once,
		/// otherwise they store the value, raise PropertyChanged and mark the model dirty. Setting
		/// the same value twice therefore neither notifies the view nor counts as a change.
		/// </summary>
		public Boolean IsMakeCallHotkeyActive
		{
			get { return this.m_isMakeCallHotkeyActive; }
			set
			{
				if (m_isMakeCallHotkeyActive == value)
				{
					return;
				}

				this.m_isMakeCallHotkeyActive = value;
				this.RaisePropertyChanged(() => this.IsMakeCallHotkeyActive);
				// Set after the notification, so a PropertyChanged handler still sees the previous
				// dirty state.
				this.m_isDirty = true;
			}
		}

		public Boolean IsAnswerCallHotkeyActive
		{
			get { return this.m_isAnswerCallHotkeyActive; }
			set
			{
				if (m_isAnswerCallHotkeyActive == value)
				{
					return;
				}

				this.m_isAnswerCallHotkeyActive = value;
				this.RaisePropertyChanged(() => this.IsAnswerCallHotkeyActive);
				this.m_isDirty = true;
			}
		}

		public Boolean IsDropCallHotkeyActive
		{
			get { return this.m_isDropCallHotkeyActive; }
			set
			{
				if (m_isDropCallHotkeyActive == value)
				{
					return;
				}

				this.m_isDropCallHotkeyActive = value;
				this.RaisePropertyChanged(() => this.IsDropCallHotkeyActive);
				this.m_isDirty = true;
			}
		}

		/// <summary>
		/// Its field starts true, like make call, so the view shows it switched on before
		/// Initialize.
		/// </summary>
		public Boolean IsActivateWindowHotkeyActive
		{
			get { return this.m_isActivateWindowHotkeyActive; }
			set
			{
				if (m_isActivateWindowHotkeyActive == value)
				{
					return;
				}

				this.m_isActivateWindowHotkeyActive = value;
				this.RaisePropertyChanged(() => this.IsActivateWindowHotkeyActive);
				this.m_isDirty = true;
			}
		}

		public Boolean IsHoldCallHotkeyActive
		{
			get { return this.m_isHoldCallHotkeyActive; }
			set
			{
				if (m_isHoldCallHotkeyActive == value)
				{
					return;
				}

				this.m_isHoldCallHotkeyActive = value;
				this.RaisePropertyChanged(() => this.IsHoldCallHotkeyActive);
				this.m_isDirty = true;
			}
		}

		public Boolean IsBlindTransferHotkeyActive
		{
			get { return this.m_isBlindTransferHotkeyActive; }
			set
			{
				if (m_isBlindTransferHotkeyActive == value)
				{
					return;
				}

				this.m_isBlindTransferHotkeyActive = value;
				this.RaisePropertyChanged(() => this.IsBlindTransferHotkeyActive);
				this.m_isDirty = true;
			}
		}
		public Boolean IsConsultationHotkeyActive
		{
			get { return this.m_isConsultationHotkeyActive; }
			set
			{
				if (m_isConsultationHotkeyActive == value)
				{
					return;
				}

				this.m_isConsultationHotkeyActive = value;
				this.RaisePropertyChanged(() => this.IsConsultationHotkeyActive);
				this.m_isDirty = true;
			}
		}

		public Boolean IsShiftNavigationItemsHotkeyActive
		{
			get { return this.m_isShiftNavigationItemsHotkeyActive; }
			set
			{
				if (m_isShiftNavigationItemsHotkeyActive == value)
				{
					return;
				}

				this.m_isShiftNavigationItemsHotkeyActive = value;
				this.RaisePropertyChanged(() => this.IsShiftNavigationItemsHotkeyActive);
				this.m_isDirty = true;
			}
		}

		public Boolean IsTeamDeskWrapUpHotkeyActive
		{
			get { return this.m_isTeamDeskWrapUpHotkeyActive; }
			set
			{
				if (m_isTeamDeskWrapUpHotkeyActive == value)
				{
					return;
				}

				this.m_isTeamDeskWrapUpHotkeyActive = value;
				this.RaisePropertyChanged(() => this.IsTeamDeskWrapUpHotkeyActive);
				this.m_isDirty = true;
			}
		}

		public Boolean IsTeamDeskAvailableNotAvailableHotkeyActive
		{
			get { return m_isTeamDeskAvailableNotAvailableHotkeyActive; }
			set
			{
				if (m_isTeamDeskAvailableNotAvailableHotkeyActive == value)
				{
					return;
				}

				this.m_isTeamDeskAvailableNotAvailableHotkeyActive = value;
				this.RaisePropertyChanged(() => this.IsTeamDeskAvailableNotAvailableHotkeyActive);
				this.m_isDirty = true;
			}
		}

        public Boolean IsConsultationConferenceHotkeyActive
        {
            get { return m_isConsultationConferenceHotkeyActive; }
            set
            {
                if (m_isConsultationConferenceHotkeyActive == value)
                {
                    return;
                }

                this.m_isConsultationConferenceHotkeyActive = value;
                this.RaisePropertyChanged(() => this.IsConsultationConferenceHotkeyActive);
                this.m_isDirty = true;
            }
        }

        public Boolean IsSwapHoldHotkeyActive
        {
            get { return m_isSwapHoldHotkeyActive; }
            set
            {
                if (m_isSwapHoldHotkeyActive == value)
                {
                    return;
                }

                this.m_isSwapHoldHotkeyActive = value;
                this.RaisePropertyChanged(() => this.IsSwapHoldHotkeyActive);
                this.m_isDirty = true;
            }
        }

        // MakeCallHotkey Ctrl Active Flag
        public Boolean IsMakeCallCtrlActive
        {
            // The save path ORs ModifierKeys.Control into the make call modifiers when this is
            // set. Initialize sets it from the stored modifiers.
            get { return this.m_isMakeCallCtrlActive; }
            set
            {
                if (m_isMakeCallCtrlActive == value)
                {
                    return;
                }

                this.m_isMakeCallCtrlActive = value;
                this.RaisePropertyChanged(() => this.IsMakeCallCtrlActive);
                this.m_isDirty = true;
            }
        }

        // AnswerCallHotkey Ctrl Active Flag
        public Boolean IsAnswerCallCtrlActive
        {
            get { return this.m_isAnswerCallCtrlActive; }
            set
            {
                if (m_isAnswerCallCtrlActive == value)
                {
                    return;
                }

                this.m_isAnswerCallCtrlActive = value;
                this.RaisePropertyChanged(() => this.IsAnswerCallCtrlActive);
                this.m_isDirty = true;
            }
        }

        // DropCallHotkey Ctrl Active Flag
        public Boolean IsDropCallCtrlActive
        {
            get { return this.m_isDropCallCtrlActive; }
            set
            {
                if (m_isDropCallCtrlActive == value)
                {
                    return;
                }

                this.m_isDropCallCtrlActive = value;
                this.RaisePropertyChanged(() => this.IsDropCallCtrlActive);
                this.m_isDirty = true;
            }
        }

        // ActivateWindowHotkey Ctrl Active Flag
        public Boolean IsActivateWindowCtrlActive
        {
            get { return this.m_isActivateWindowCtrlActive; }
            set
            {
                if (m_isActivateWindowCtrlActive == value)
                {
                    return;
                }

                this.m_isActivateWindowCtrlActive = value;
                this.RaisePropertyChanged(() => this.IsActivateWindowCtrlActive);
                this.m_isDirty = true;
            }
        }

        // HoldCallHotkey Ctrl Active Flag
        public Boolean IsHoldCallCtrlActive
        {
            get { return this.m_isHoldCallCtrlActive; }
            set
            {
                if (m_isHoldCallCtrlActive == value)
                {
                    return;
                }

                this.m_isHoldCallCtrlActive = value;
                this.RaisePropertyChanged(() => this.IsHoldCallCtrlActive);
                this.m_isDirty = true;
            }
        }

        // BlindTransferHotkey Ctrl Active Flag
        public Boolean IsBlindTransferCtrlActive
        {
            get { return this.m_isBlindTransferCtrlActive; }
            set
            {
                if (m_isBlindTransferCtrlActive == value)
                {
                    return;
                }

                this.m_isBlindTransferCtrlActive = value;
                this.RaisePropertyChanged(() => this.IsBlindTransferCtrlActive);
                this.m_isDirty = true;
            }
        }

        // ConsultationHotkey Ctrl Active Flag
        public Boolean IsConsultationCtrlActive
        {
            get { return this.m_isConsultationCtrlActive; }
            set
            {
                if (m_isConsultationCtrlActive == value)
                {
                    return;
                }

                this.m_isConsultationCtrlActive = value;
                this.RaisePropertyChanged(() => this.IsConsultationCtrlActive);
                this.m_isDirty = true;
            }
        }

        // ShiftNavigationItemsHotkey Ctrl Active Flag
        public Boolean IsShiftNavigationItemsCtrlActive
        {
            get { return this.m_isShiftNavigationItemsCtrlActive; }
            set
            {
                if (m_isShiftNavigationItemsCtrlActive == value)
                {
                    return;
                }

                this.m_isShiftNavigationItemsCtrlActive = value;
                this.RaisePropertyChanged(() => this.IsShiftNavigationItemsCtrlActive);
                this.m_isDirty = true;
            }
        }

        // TeamDeskWrapUpHotkey Ctrl Active Flag
        public Boolean IsTeamDeskWrapUpCtrlActive
        {
            get { return this.m_isTeamDeskWrapUpCtrlActive; }
            set
            {
                if (m_isTeamDeskWrapUpCtrlActive == value)
                {
                    return;
                }

                this.m_isTeamDeskWrapUpCtrlActive = value;
                this.RaisePropertyChanged(() => this.IsTeamDeskWrapUpCtrlActive);
                this.m_isDirty = true;
            }
        }

        // TeamDeskAvailableNotAvailableHotkey Ctrl Active Flag
        public Boolean IsTeamDeskAvailableNotAvailableCtrlActive
        {
            get { return m_isTeamDeskAvailableNotAvailableCtrlActive; }
            set
            {
                if (m_isTeamDeskAvailableNotAvailableCtrlActive == value)
                {
                    return;
                }

                this.m_isTeamDeskAvailableNotAvailableCtrlActive = value;
                this.RaisePropertyChanged(() => this.IsTeamDeskAvailableNotAvailableCtrlActive);
                this.m_isDirty = true;
            }
        }

        // ConsultationConferenceHotkey Ctrl Active Flag
        public Boolean IsConsultationConferenceCtrlActive
        {
            get { return m_isConsultationConferenceCtrlActive; }
            set
            {
                if (m_isConsultationConferenceCtrlActive == value)
                {
                    return;
                }

                this.m_isConsultationConferenceCtrlActive = value;
                this.RaisePropertyChanged(() => this.IsConsultationConferenceCtrlActive);
                this.m_isDirty = true;
            }
        }

        // SwapHoldHotkey Ctrl Active Flag
        public Boolean IsSwapHoldCtrlActive
        {
            get { return m_isSwapHoldCtrlActive; }
            set
            {
                if (m_isSwapHoldCtrlActive == value)
                {
                    return;
                }

                this.m_isSwapHoldCtrlActive = value;
                this.RaisePropertyChanged(() => this.IsSwapHoldCtrlActive);
                this.m_isDirty = true;
            }
        }

        // MakeCallHotkey Alt Active Flag
        public Boolean IsMakeCallAltActive
        {
            // Starts true from its field. Initialize replaces it with the stored Alt bit when a
            // template exists.
            get { return this.m_isMakeCallAltActive; }
            set
            {
                if (m_isMakeCallAltActive == value)
                {
                    return;
                }

                this.m_isMakeCallAltActive = value;
                this.RaisePropertyChanged(() => this.IsMakeCallAltActive);
                this.m_isDirty = true;
            }
        }

        // AnswerCallHotkey Alt Active Flag
        public Boolean IsAnswerCallAltActive
        {
            get { return this.m_isAnswerCallAltActive; }
            set
            {
                if (m_isAnswerCallAltActive == value)
                {
                    return;
                }

                this.m_isAnswerCallAltActive = value;
                this.RaisePropertyChanged(() => this.IsAnswerCallAltActive);
                this.m_isDirty = true;
            }
        }

        // DropCallHotkey Alt Active Flag
        public Boolean IsDropCallAltActive
        {
            get { return this.m_isDropCallAltActive; }
            set
            {
                if (m_isDropCallAltActive == value)
                {
                    return;
                }

                this.m_isDropCallAltActive = value;
                this.RaisePropertyChanged(() => this.IsDropCallAltActive);
                this.m_isDirty = true;
            }
        }

        // ActivateWindowHotkey Alt Active Flag
        public Boolean IsActivateWindowAltActive
        {
            get { return this.m_isActivateWindowAltActive; }
            set
            {
                if (m_isActivateWindowAltActive == value)
                {
                    return;
                }

                this.m_isActivateWindowAltActive = value;
                this.RaisePropertyChanged(() => this.IsActivateWindowAltActive);
                this.m_isDirty = true;
            }
        }

        // HoldCallHotkey Alt Active Flag
        public Boolean IsHoldCallAltActive
        {
            get { return this.m_isHoldCallAltActive; }
            set
            {
                if (m_isHoldCallAltActive == value)
                {
                    return;
                }

                this.m_isHoldCallAltActive = value;
                this.RaisePropertyChanged(() => this.IsHoldCallAltActive);
                this.m_isDirty = true;
            }
        }

        // BlindTransferHotkey Alt Active Flag
        public Boolean IsBlindTransferAltActive
        {
            get { return this.m_isBlindTransferAltActive; }
            set
            {
                if (m_isBlindTransferAltActive == value)
                {
                    return;
                }

                this.m_isBlindTransferAltActive = value;
                this.RaisePropertyChanged(() => this.IsBlindTransferAltActive);
                this.m_isDirty = true;
            }
        }

        // ConsultationHotkey Alt Active Flag
        public Boolean IsConsultationAltActive
        {
            get { return this.m_isConsultationAltActive; }
            set
            {
                if (m_isConsultationAltActive == value)
                {
                    return;
                }

                this.m_isConsultationAltActive = value;
                this.RaisePropertyChanged(() => this.IsConsultationAltActive);
                this.m_isDirty = true;
            }
        }

        // ShiftNavigationItemsHotkey Alt Active Flag
        public Boolean IsShiftNavigationItemsAltActive
        {
            get { return this.m_isShiftNavigationItemsAltActive; }
            set
            {
                if (m_isShiftNavigationItemsAltActive == value)
                {
                    return;
                }

                this.m_isShiftNavigationItemsAltActive = value;
                this.RaisePropertyChanged(() => this.IsShiftNavigationItemsAltActive);
                this.m_isDirty = true;
            }
        }

        // TeamDeskWrapUpHotkey Alt Active Flag
        public Boolean IsTeamDeskWrapUpAltActive
        {
            get { return this.m_isTeamDeskWrapUpAltActive; }
            set
            {
                if (m_isTeamDeskWrapUpAltActive == value)
                {
                    return;
                }

                this.m_isTeamDeskWrapUpAltActive = value;
                this.RaisePropertyChanged(() => this.IsTeamDeskWrapUpAltActive);
                this.m_isDirty = true;
            }
        }

        // TeamDeskAvailableNotAvailableHotkey Alt Active Flag
        public Boolean IsTeamDeskAvailableNotAvailableAltActive
        {
            get { return m_isTeamDeskAvailableNotAvailableAltActive; }
            set
            {
                if (m_isTeamDeskAvailableNotAvailableAltActive == value)
                {
                    return;
                }

                this.m_isTeamDeskAvailableNotAvailableAltActive = value;
                this.RaisePropertyChanged(() => this.IsTeamDeskAvailableNotAvailableAltActive);
                this.m_isDirty = true;
            }
        }

        // ConsultationConferenceHotkey Alt Active Flag
        public Boolean IsConsultationConferenceAltActive
        {
            get { return m_isConsultationConferenceAltActive; }
            set
            {
                if (m_isConsultationConferenceAltActive == value)
                {
                    return;
                }

                this.m_isConsultationConferenceAltActive = value;
                this.RaisePropertyChanged(() => this.IsConsultationConferenceAltActive);
                this.m_isDirty = true;
            }
        }

        // SwapHoldHotkey Alt Active Flag
        public Boolean IsSwapHoldAltActive
        {
            get { return m_isSwapHoldAltActive; }
            set
            {
                if (m_isSwapHoldAltActive == value)
                {
                    return;
                }

                this.m_isSwapHoldAltActive = value;
                this.RaisePropertyChanged(() => this.IsSwapHoldAltActive);
                this.m_isDirty = true;
            }
        }

        // MakeCallHotkey Shift Active Flag
        public Boolean IsMakeCallShiftActive
        {
            // Adds ModifierKeys.Shift to the make call combination on save.
            get { return this.m_isMakeCallShiftActive; }
            set
            {
                if (m_isMakeCallShiftActive == value)
                {
                    return;
                }

                this.m_isMakeCallShiftActive = value;
                this.RaisePropertyChanged(() => this.IsMakeCallShiftActive);
                this.m_isDirty = true;
            }
        }

        // AnswerCallHotkey Shift Active Flag
        public Boolean IsAnswerCallShiftActive
        {
            get { return this.m_isAnswerCallShiftActive; }
            set
            {
                if (m_isAnswerCallShiftActive == value)
                {
                    return;
                }

                this.m_isAnswerCallShiftActive = value;
                this.RaisePropertyChanged(() => this.IsAnswerCallShiftActive);
                this.m_isDirty = true;
            }
        }

        // DropCallHotkey Shift Active Flag
        public Boolean IsDropCallShiftActive
        {
            get { return this.m_isDropCallShiftActive; }
            set
            {
                if (m_isDropCallShiftActive == value)
                {
                    return;
                }

                this.m_isDropCallShiftActive = value;
                this.RaisePropertyChanged(() => this.IsDropCallShiftActive);
                this.m_isDirty = true;
            }
        }

        // ActivateWindowHotkey Shift Active Flag
        public Boolean IsActivateWindowShiftActive
        {
            get { return this.m_isActivateWindowShiftActive; }
            set
            {
                if (m_isActivateWindowShiftActive == value)
                {
                    return;
                }

                this.m_isActivateWindowShiftActive = value;
                this.RaisePropertyChanged(() => this.IsActivateWindowShiftActive);
                this.m_isDirty = true;
            }
        }

        // HoldCallHotkey Shift Active Flag
        public Boolean IsHoldCallShiftActive
        {
            get { return this.m_isHoldCallShiftActive; }
            set
            {
                if (m_isHoldCallShiftActive == value)
                {
                    return;
                }

                this.m_isHoldCallShiftActive = value;
                this.RaisePropertyChanged(() => this.IsHoldCallShiftActive);
                this.m_isDirty = true;
            }
        }

        // BlindTransferHotkey Shift Active Flag
        public Boolean IsBlindTransferShiftActive
        {
            get { return this.m_isBlindTransferShiftActive; }
            set
            {
                if (m_isBlindTransferShiftActive == value)
                {
                    return;
                }

                this.m_isBlindTransferShiftActive = value;
                this.RaisePropertyChanged(() => this.IsBlindTransferShiftActive);
                this.m_isDirty = true;
            }
        }

        // ConsultationHotkey Shift Active Flag
        public Boolean IsConsultationShiftActive
        {
            get { return this.m_isConsultationShiftActive; }
            set
            {
                if (m_isConsultationShiftActive == value)
                {
                    return;
                }

                this.m_isConsultationShiftActive = value;
                this.RaisePropertyChanged(() => this.IsConsultationShiftActive);
                this.m_isDirty = true;
            }
        }

        // ShiftNavigationItemsHotkey Shift Active Flag
        public Boolean IsShiftNavigationItemsShiftActive
        {
            get { return this.m_isShiftNavigationItemsShiftActive; }
            set
            {
                if (m_isShiftNavigationItemsShiftActive == value)
                {
                    return;
                }

                this.m_isShiftNavigationItemsShiftActive = value;
                this.RaisePropertyChanged(() => this.IsShiftNavigationItemsShiftActive);
                this.m_isDirty = true;
            }
        }

        // TeamDeskWrapUpHotkey Shift Active Flag
        public Boolean IsTeamDeskWrapUpShiftActive
        {
            get { return this.m_isTeamDeskWrapUpShiftActive; }
            set
            {
                if (m_isTeamDeskWrapUpShiftActive == value)
                {
                    return;
                }

                this.m_isTeamDeskWrapUpShiftActive = value;
                this.RaisePropertyChanged(() => this.IsTeamDeskWrapUpShiftActive);
                this.m_isDirty = true;
            }
        }

        // TeamDeskAvailableNotAvailableHotkey Shift Active Flag
        public Boolean IsTeamDeskAvailableNotAvailableShiftActive
        {
            get { return m_isTeamDeskAvailableNotAvailableShiftActive; }
            set
            {
                if (m_isTeamDeskAvailableNotAvailableShiftActive == value)
                {
                    return;
                }

                this.m_isTeamDeskAvailableNotAvailableShiftActive = value;
                this.RaisePropertyChanged(() => this.IsTeamDeskAvailableNotAvailableShiftActive);
                this.m_isDirty = true;
            }
        }

        // ConsultationConferenceHotkey Shift Active Flag
        public Boolean IsConsultationConferenceShiftActive
        {
            get { return m_isConsultationConferenceShiftActive; }
            set
            {
                if (m_isConsultationConferenceShiftActive == value)
                {
                    return;
                }

                this.m_isConsultationConferenceShiftActive = value;
                this.RaisePropertyChanged(() => this.IsConsultationConferenceShiftActive);
                this.m_isDirty = true;
            }
        }

        // SwapHoldHotkey Shift Active Flag
        public Boolean IsSwapHoldShiftActive
        {
            get { return m_isSwapHoldShiftActive; }
            set
            {
                if (m_isSwapHoldShiftActive == value)
                {
                    return;
                }

                this.m_isSwapHoldShiftActive = value;
                this.RaisePropertyChanged(() => this.IsSwapHoldShiftActive);
                this.m_isDirty = true;
            }
        }

        // MakeCallHotkey Key
        public String MakeCallHotkey
		{
			// Holds display text, not a Key name. ExtractKeyAsString and KeyConverter turn it back
			// into a Key when saving.
			get { return this.m_makeCallHotkey; }
			set
			{
				// Compares by string value, so setting the same text again does nothing. Unlike
				// ActivateWindowHotkey, changing this text does not clear MakeCallHotkeyError.
				if (this.m_makeCallHotkey == value)
				{
					return;
				}

				this.m_makeCallHotkey = value;
				this.RaisePropertyChanged(() => this.MakeCallHotkey);
				this.m_isDirty = true;
			}
		}

        // MakeCallHotkey Error
        public String MakeCallHotkeyError
        {
            // Error setters have no equality check and do not touch the dirty flag. Clearing an
            // error after each save step therefore always notifies the view without counting as a
            // user change.
            get { return this.m_makeCallHotkeyError; }
            set
            {
                this.m_makeCallHotkeyError = value;
                this.RaisePropertyChanged(() => this.MakeCallHotkeyError);
            }
        }

        // AnswerCallHotkey Key
        public String AnswerCallHotkey
        {
			get { return this.m_answerCallHotkey; }
			set
			{
				if (this.m_answerCallHotkey == value)
				{
					return;
				}

				this.m_answerCallHotkey = value;
				this.RaisePropertyChanged(() => this.AnswerCallHotkey);
				this.m_isDirty = true;
			}
		}

        // AnswerCallHotkey Error
        public String AnswerCallHotkeyError
        {
            get { return this.m_answerCallHotkeyError; }
            set
            {
                this.m_answerCallHotkeyError = value;
                this.RaisePropertyChanged(() => this.AnswerCallHotkeyError);
            }
        }

        // DropCallHotkey Key
        public String DropCallHotkey
		{
			get { return this.m_dropCallHotkey; }
			set
			{
				if (this.m_dropCallHotkey == value)
				{
					return;
				}

				this.m_dropCallHotkey = value;
				this.RaisePropertyChanged(() => this.DropCallHotkey);
				this.m_isDirty = true;
			}
		}

        // DropCallHotkey Error
        public String DropCallHotkeyError
        {
            get { return this.m_dropCallHotkeyError; }
            set
            {
                this.m_dropCallHotkeyError = value;
                this.RaisePropertyChanged(() => this.DropCallHotkeyError);
            }
        }

        // ActivateWindowHotkey Key
        public String ActivateWindowHotkey
		{
			get { return this.m_activateWindowHotkey; }
			set
			{
				if (this.m_activateWindowHotkey == value)
				{
					return;
				}

				this.m_activateWindowHotkey = value;
				this.RaisePropertyChanged(() => this.ActivateWindowHotkey);
				// Clearing the error here lets the next save try the new combination instead of
				// throwing the old message again.
				this.ActivateWindowHotkeyError = null;
				this.m_isDirty = true;
			}
		}

        // HoldCallHotkey Key
        public String HoldCallHotkey
		{
			get { return this.m_holdCallHotkey; }
			set
			{
				if (this.m_holdCallHotkey == value)
				{
					return;
				}

				this.m_holdCallHotkey = value;
				this.RaisePropertyChanged(() => this.HoldCallHotkey);
				this.m_isDirty = true;
			}
		}

        // BlindTransferHotkey Key
        public String BlindTransferHotkey
		{
			get { return this.m_blindTransferHotkey; }
			set
			{
				if (this.m_blindTransferHotkey == value)
				{
					return;
				}

				this.m_blindTransferHotkey = value;
				this.RaisePropertyChanged(() => this.BlindTransferHotkey);
				this.m_isDirty = true;
			}
		}

		// ConsultationHotkey Key
		public String ConsultationHotkey
		{
			get { return this.m_consultationHotkey; }
			set
			{
				if (this.m_consultationHotkey == value)
				{
					return;
				}

				this.m_consultationHotkey = value;
				this.RaisePropertyChanged(() => this.ConsultationHotkey);
				this.m_isDirty = true;
			}
		}

		// ShiftNavigationItemsHotkey Key
		public String ShiftNavigationItemsHotkey
		{
			get { return this.m_shiftNavigationItemsHotkey; }
			set
			{
				if (this.m_shiftNavigationItemsHotkey == value)
				{
					return;
				}

				this.m_shiftNavigationItemsHotkey = value;
				this.RaisePropertyChanged(() => this.ShiftNavigationItemsHotkey);
				this.m_isDirty = true;
			}
		}

		// TeamDeskWrapUpHotkey Key
		public String TeamDeskWrapUpHotkey
		{
			get { return this.m_teamDeskWrapUpHotkey; }
			set
			{
				if (this.m_teamDeskWrapUpHotkey == value)
				{
					return;
				}

				this.m_teamDeskWrapUpHotkey = value;
				this.RaisePropertyChanged(() => this.TeamDeskWrapUpHotkey);
				this.m_isDirty = true;
			}
		}

		// TeamDeskAvailableNotAvailableHotkey Key
		public String TeamDeskAvailableNotAvailableHotkey
		{
			get { return this.m_teamDeskAvailableNotAvailableHotkey; }
			set
			{
				if (this.m_teamDeskAvailableNotAvailableHotkey == value)
				{
					return;
				}

				this.m_teamDeskAvailableNotAvailableHotkey = value;
				this.RaisePropertyChanged(() => this.TeamDeskAvailableNotAvailableHotkey);
				this.m_isDirty = true;
			}
		}

        // ConsultationConferenceHotkey Key
        public String ConsultationConferenceHotkey
        {
            get { return this.m_consultationConferenceHotkey; }
            set
            {
                if (this.m_consultationConferenceHotkey == value)
                {
                    return;
                }

                this.m_consultationConferenceHotkey = value;
                this.RaisePropertyChanged(() => this.ConsultationConferenceHotkey);
                this.m_isDirty = true;
            }
        }

        // SwapHoldHotkey Key
        public String SwapHoldHotkey
        {
            get { return this.m_swapHoldHotkey; }
            set
            {
                if (this.m_swapHoldHotkey == value)
                {
                    return;
                }

                this.m_swapHoldHotkey = value;
                this.RaisePropertyChanged(() => this.SwapHoldHotkey);
                this.m_isDirty = true;
            }
        }

        // ActivateWindowHotkey Error
        public String ActivateWindowHotkeyError
		{
			get { return this.m_activateWindowHotkeyError; }
			// Private, unlike the make, answer and drop error setters. Only this class
			// sets or clears this error.
			private set
			{
				// Like the public error setters, it raises PropertyChanged on every assignment,
				// including null to null.
				this.m_activateWindowHotkeyError = value;
				this.RaisePropertyChanged(() => this.ActivateWindowHotkeyError);
			}
		}

        // HoldCallHotkey Error
        public String HoldCallHotkeyError
		{
			get { return this.m_holdCallHotkeyError; }
			private set
			{
				this.m_holdCallHotkeyError = value;
				this.RaisePropertyChanged(() => this.HoldCallHotkeyError);
			}
		}

        // BlindTransferHotkey Error
        public String BlindTransferHotkeyError
		{
			get { return this.m_blindTransferHotkeyError; }
			private set
			{
				this.m_blindTransferHotkeyError = value;
				this.RaisePropertyChanged(() => this.BlindTransferHotkeyError);
			}
		}

		// ShiftNavigationItemsHotkey Error
		public String ShiftNavigationItemsHotkeyError
		{
			get { return this.m_shiftNavigationItemsHotkeyError; }
			private set
			{
				this.m_shiftNavigationItemsHotkeyError = value;
				this.RaisePropertyChanged(() => this.ShiftNavigationItemsHotkeyError);
			}
		}

		// TeamDeskWrapUpHotkey Error
		public String TeamDeskWrapUpHotkeyError
		{
			get { return this.m_teamDeskWrapUpHotkeyError; }
			private set
			{
				this.m_teamDeskWrapUpHotkeyError = value;
				this.RaisePropertyChanged(() => this.TeamDeskWrapUpHotkeyError);
			}
		}

		public String TeamDeskAvailableNotAvailableHotkeyError
		{
			get { return this.m_teamDeskAvailableNotAvailableHotkeyError; }
			private set
			{
				this.m_teamDeskAvailableNotAvailableHotkeyError = value;
				this.RaisePropertyChanged(() => this.TeamDeskAvailableNotAvailableHotkeyError);
			}
		}

        // ConsultationHotkey Error
        public String ConsultationHotkeyError
        {
            get { return this.m_consultationHotkeyError; }
            private set
            {
                this.m_consultationHotkeyError = value;
                this.RaisePropertyChanged(() => this.ConsultationHotkeyError);
            }
        }

        // ConsultationConferenceHotkey Error
        public String ConsultationConferenceHotkeyError
        {
            get { return this.m_consultationConferenceHotkeyError; }
            private set
            {
                this.m_consultationConferenceHotkeyError = value;
                this.RaisePropertyChanged(() => this.ConsultationConferenceHotkeyError);
            }
        }

        // SwapHoldHotkey Error
        public String SwapHoldHotkeyError
        {
            get { return this.m_swapHoldHotkeyError; }
            private set
            {
                this.m_swapHoldHotkeyError = value;
                this.RaisePropertyChanged(() => this.SwapHoldHotkeyError);
            }
        }

		/// <summary>
		/// Only Initialize sets this, from the license map and the client version. Binding code can
		/// read it, and the save path does not depend on it.
		/// </summary>
		public bool ShowTeamDeskHotkeys
		{
			get { return m_showTeamDeskHotkeys; }
			private set
			{
				m_showTeamDeskHotkeys = value;
				this.RaisePropertyChanged(() => this.ShowTeamDeskHotkeys);
			}
		}

		#endregion

		#region methods

		/// <summary>
		/// Loads the stored hotkey settings into the view properties, once only. Each assignment
		/// goes through the public setters, which raise PropertyChanged and dirty the model, so the
		/// dirty flag is reset at the end. A failure is logged and sent as an error message, and it
		/// leaves the model uninitialized so that a later call can retry.
		/// </summary>
		internal void Initialize()
		{
			// A second call returns here without reading the template again, so later edits are
			// not overwritten.
			if (this.m_isInitialized)
			{
				return;
			}

			try
			{
				// Fetched through a server connection. It is null when the model, the component or
				// the server call is unavailable.
				this.m_userLicenses = this.GetLicenseInformation();
				// The TeamDesk hotkeys are shown only when a license map exists and the client
				// version is at least 92. Otherwise ShowTeamDeskHotkeys keeps its current value,
				// false by default.
				if (this.m_userLicenses != null && this.ClientVersion >= 92)
				{
					this.ShowTeamDeskHotkeys = this.m_userLicenses.ContainsKey(ATFeature.TeamDesk);
				}

				// Without a template the properties keep their field defaults, yet the model is
				// still marked initialized and clean below.
				var component = XPConfigModel.Instance?.GetComponent<XPComponentConfiguration>();
				var clientTemplate = component?.ClientTemplate;
				if (clientTemplate != null)
				{
					// Copies kept for the non-saving branch of the messenger handler. The view
					// flags below are set from these same values.
					this.m_isMakeCallKeyActive = clientTemplate.DialSearchActive;
					this.m_isAnswerCallKeyActive = clientTemplate.PickupActive;
					this.m_isDropCallKeyActive = clientTemplate.HangupActive;
					this.m_isActivateWindowKeyActive = clientTemplate.BringToFrontActive;
					this.m_isHoldCallKeyActive = clientTemplate.HoldCallActive;
					this.m_isBlindTransferKeyActive = clientTemplate.BlindTransferActive;
					this.m_isConsultationKeyActive = clientTemplate.ConsultationActive;
					this.m_isConsultationConferenceKeyActive = clientTemplate.ConsultationConferenceActive;
					this.m_isSwapHoldKeyActive = clientTemplate.SwapHoldActive;
					this.m_isShiftNavigationItemsKeyActive = clientTemplate.ShiftNavigationItemsActive;
					this.m_isTeamDeskAvailableNotAvailableKeyActive = clientTemplate.TeamDeskAvailableNotAvailableActive;
					this.m_isTeamDeskWrapUpKeyActive = clientTemplate.TeamDeskWrapUpActive;


					// One converter supplies the fallback text for keys that
					// GetExtendedTextFromKey gives no special form.
					var converter = new KeyConverter();
		            this.IsMakeCallHotkeyActive = this.m_isMakeCallKeyActive;
				    // The text comes from GetExtendedTextFromKey when that returns one, and
				    // otherwise from KeyConverter's name for the stored key.
				    this.MakeCallHotkey = GetExtendedTextFromKey(clientTemplate.DialSearchKey) ?? converter.ConvertToString(clientTemplate.DialSearchKey);
					// Each checkbox is one HasFlag test on the stored modifiers. For example,
					// Control | Alt checks Ctrl and Alt and leaves Shift off.
					this.IsMakeCallCtrlActive = clientTemplate.DialSearchModifiers.HasFlag(ModifierKeys.Control);
					this.IsMakeCallAltActive = clientTemplate.DialSearchModifiers.HasFlag(ModifierKeys.Alt);
					this.IsMakeCallShiftActive = clientTemplate.DialSearchModifiers.HasFlag(ModifierKeys.Shift);

		            this.IsAnswerCallHotkeyActive = this.m_isAnswerCallKeyActive;
		            this.AnswerCallHotkey = GetExtendedTextFromKey(clientTemplate.PickupKey) ?? converter.ConvertToString(clientTemplate.PickupKey);
					this.IsAnswerCallCtrlActive = clientTemplate.PickupModifiers.HasFlag(ModifierKeys.Control);
					this.IsAnswerCallAltActive = clientTemplate.PickupModifiers.HasFlag(ModifierKeys.Alt);
					this.IsAnswerCallShiftActive = clientTemplate.PickupModifiers.HasFlag(ModifierKeys.Shift);

		            this.IsDropCallHotkeyActive = this.m_isDropCallKeyActive;
		            this.DropCallHotkey = GetExtendedTextFromKey(clientTemplate.HangupKey) ?? converter.ConvertToString(clientTemplate.HangupKey);
					this.IsDropCallCtrlActive = clientTemplate.HangupModifiers.HasFlag(ModifierKeys.Control);
					this.IsDropCallAltActive = clientTemplate.HangupModifiers.HasFlag(ModifierKeys.Alt);
					this.IsDropCallShiftActive = clientTemplate.HangupModifiers.HasFlag(ModifierKeys.Shift);

					this.IsHoldCallHotkeyActive = this.m_isHoldCallKeyActive;
					this.HoldCallHotkey = GetExtendedTextFromKey(clientTemplate.HoldCallKey) ?? converter.ConvertToString(clientTemplate.HoldCallKey);
					this.IsHoldCallCtrlActive = clientTemplate.HoldCallModifiers.HasFlag(ModifierKeys.Control);
					this.IsHoldCallAltActive = clientTemplate.HoldCallModifiers.HasFlag(ModifierKeys.Alt);
					this.IsHoldCallShiftActive = clientTemplate.HoldCallModifiers.HasFlag(ModifierKeys.Shift);

					this.IsBlindTransferHotkeyActive = this.m_isBlindTransferKeyActive;
					this.BlindTransferHotkey = GetExtendedTextFromKey(clientTemplate.BlindTransferKey) ?? converter.ConvertToString(clientTemplate.BlindTransferKey);
					this.IsBlindTransferCtrlActive= clientTemplate.BlindTransferModifiers.HasFlag(ModifierKeys.Control);
					this.IsBlindTransferAltActive = clientTemplate.BlindTransferModifiers.HasFlag(ModifierKeys.Alt);
					this.IsBlindTransferShiftActive = clientTemplate.BlindTransferModifiers.HasFlag(ModifierKeys.Shift);

					this.IsConsultationHotkeyActive = this.m_isConsultationKeyActive;
					this.ConsultationHotkey = GetExtendedTextFromKey(clientTemplate.ConsultationKey) ?? converter.ConvertToString(clientTemplate.ConsultationKey);
					this.IsConsultationCtrlActive= clientTemplate.ConsultationModifiers.HasFlag(ModifierKeys.Control);
					this.IsConsultationAltActive = clientTemplate.ConsultationModifiers.HasFlag(ModifierKeys.Alt);
					this.IsConsultationShiftActive = clientTemplate.ConsultationModifiers.HasFlag(ModifierKeys.Shift);

					this.IsConsultationConferenceHotkeyActive = this.m_isConsultationConferenceKeyActive;
					this.ConsultationConferenceHotkey = GetExtendedTextFromKey(clientTemplate.ConsultationConferenceKey) ?? converter.ConvertToString(clientTemplate.ConsultationConferenceKey);
					this.IsConsultationConferenceCtrlActive= clientTemplate.ConsultationConferenceModifiers.HasFlag(ModifierKeys.Control);
					this.IsConsultationConferenceAltActive = clientTemplate.ConsultationConferenceModifiers.HasFlag(ModifierKeys.Alt);
					this.IsConsultationConferenceShiftActive = clientTemplate.ConsultationConferenceModifiers.HasFlag(ModifierKeys.Shift);

					this.IsSwapHoldHotkeyActive = this.m_isSwapHoldKeyActive;
					this.SwapHoldHotkey = GetExtendedTextFromKey(clientTemplate.SwapHoldKey) ?? converter.ConvertToString(clientTemplate.SwapHoldKey);
					this.IsSwapHoldCtrlActive= clientTemplate.SwapHoldModifiers.HasFlag(ModifierKeys.Control);
					this.IsSwapHoldAltActive = clientTemplate.SwapHoldModifiers.HasFlag(ModifierKeys.Alt);
					this.IsSwapHoldShiftActive = clientTemplate.SwapHoldModifiers.HasFlag(ModifierKeys.Shift);

					this.IsShiftNavigationItemsHotkeyActive = this.m_isShiftNavigationItemsKeyActive;
					this.ShiftNavigationItemsHotkey = GetExtendedTextFromKey(clientTemplate.ShiftNavigationItemsKey) ?? converter.ConvertToString(clientTemplate.ShiftNavigationItemsKey);
					this.IsShiftNavigationItemsCtrlActive= clientTemplate.ShiftNavigationItemsModifiers.HasFlag(ModifierKeys.Control);
					this.IsShiftNavigationItemsAltActive = clientTemplate.ShiftNavigationItemsModifiers.HasFlag(ModifierKeys.Alt);
					this.IsShiftNavigationItemsShiftActive = clientTemplate.ShiftNavigationItemsModifiers.HasFlag(ModifierKeys.Shift);

					this.IsTeamDeskAvailableNotAvailableHotkeyActive = this.m_isTeamDeskAvailableNotAvailableKeyActive;
					this.TeamDeskAvailableNotAvailableHotkey = GetExtendedTextFromKey(clientTemplate.TeamDeskAvailableNotAvailableKey) ?? converter.ConvertToString(clientTemplate.TeamDeskAvailableNotAvailableKey);
					this.IsTeamDeskAvailableNotAvailableCtrlActive = clientTemplate.TeamDeskAvailableNotAvailableModifiers.HasFlag(ModifierKeys.Control);
					this.IsTeamDeskAvailableNotAvailableAltActive = clientTemplate.TeamDeskAvailableNotAvailableModifiers.HasFlag(ModifierKeys.Alt);
					this.IsTeamDeskAvailableNotAvailableShiftActive = clientTemplate.TeamDeskAvailableNotAvailableModifiers.HasFlag(ModifierKeys.Shift);

					this.IsTeamDeskWrapUpHotkeyActive = this.m_isTeamDeskWrapUpKeyActive;
					this.TeamDeskWrapUpHotkey = GetExtendedTextFromKey(clientTemplate.TeamDeskWrapUpKey) ?? converter.ConvertToString(clientTemplate.TeamDeskWrapUpKey);
					this.IsTeamDeskWrapUpCtrlActive = clientTemplate.TeamDeskWrapUpModifiers.HasFlag(ModifierKeys.Control);
					this.IsTeamDeskWrapUpAltActive = clientTemplate.TeamDeskWrapUpModifiers.HasFlag(ModifierKeys.Alt);
					this.IsTeamDeskWrapUpShiftActive = clientTemplate.TeamDeskWrapUpModifiers.HasFlag(ModifierKeys.Shift);

					// Activate window is loaded last here although it is saved fourth. The order
					// of these setters does not matter, because the dirty flag is reset below.
					this.IsActivateWindowHotkeyActive = this.m_isActivateWindowKeyActive;
					this.ActivateWindowHotkey = GetExtendedTextFromKey(clientTemplate.BringToFrontKey) ?? converter.ConvertToString(clientTemplate.BringToFrontKey);
					this.IsActivateWindowCtrlActive = clientTemplate.BringToFrontModifiers.HasFlag(ModifierKeys.Control);
					this.IsActivateWindowAltActive = clientTemplate.BringToFrontModifiers.HasFlag(ModifierKeys.Alt);
					this.IsActivateWindowShiftActive = clientTemplate.BringToFrontModifiers.HasFlag(ModifierKeys.Shift);

					// Logs the stored template values, one line per hotkey, in the same order as
					// the save path.
					XPConfigLog.Main.INFO("Initialized hotkey {0} active={1}, hotkey={2}-{3}", new object[] { Hotkeys.MakeCall, clientTemplate.DialSearchActive, clientTemplate.DialSearchModifiers, clientTemplate.DialSearchKey });
					XPConfigLog.Main.INFO("Initialized hotkey {0} active={1}, hotkey={2}-{3}", new object[] { Hotkeys.AnswerCall, clientTemplate.PickupActive, clientTemplate.PickupModifiers, clientTemplate.PickupKey });
					XPConfigLog.Main.INFO("Initialized hotkey {0} active={1}, hotkey={2}-{3}", new object[] { Hotkeys.DropCall, clientTemplate.HangupActive, clientTemplate.HangupModifiers, clientTemplate.HangupKey });
					XPConfigLog.Main.INFO("Initialized hotkey {0} active={1}, hotkey={2}-{3}", new object[] { Hotkeys.ActivateWindow, clientTemplate.BringToFrontActive, clientTemplate.BringToFrontModifiers, clientTemplate.BringToFrontKey });
					XPConfigLog.Main.INFO("Initialized hotkey {0} active={1}, hotkey={2}-{3}", new object[] { Hotkeys.HoldCall, clientTemplate.HoldCallActive, clientTemplate.HoldCallModifiers, clientTemplate.HoldCallKey });
					XPConfigLog.Main.INFO("Initialized hotkey {0} active={1}, hotkey={2}-{3}", new object[] { Hotkeys.BlindTransfer, clientTemplate.BlindTransferActive, clientTemplate.BlindTransferModifiers, clientTemplate.BlindTransferKey });
					XPConfigLog.Main.INFO("Initialized hotkey {0} active={1}, hotkey={2}-{3}", new object[] { Hotkeys.Consultation, clientTemplate.ConsultationActive, clientTemplate.ConsultationModifiers, clientTemplate.ConsultationKey });
					XPConfigLog.Main.INFO("Initialized hotkey {0} active={1}, hotkey={2}-{3}", new object[] { Hotkeys.ConsultationConference, clientTemplate.ConsultationConferenceActive, clientTemplate.ConsultationConferenceModifiers, clientTemplate.ConsultationConferenceKey });
					XPConfigLog.Main.INFO("Initialized hotkey {0} active={1}, hotkey={2}-{3}", new object[] { Hotkeys.SwapHold, clientTemplate.SwapHoldActive, clientTemplate.SwapHoldModifiers, clientTemplate.SwapHoldKey });
					XPConfigLog.Main.INFO("Initialized hotkey {0} active={1}, hotkey={2}-{3}", new object[] { Hotkeys.ShiftNavigationItems, clientTemplate.ShiftNavigationItemsActive, clientTemplate.ShiftNavigationItemsModifiers, clientTemplate.ShiftNavigationItemsKey });
					XPConfigLog.Main.INFO("Initialized hotkey {0} active={1}, hotkey={2}-{3}", new object[] { Hotkeys.TeamDeskAvailableNotAvailable, clientTemplate.TeamDeskAvailableNotAvailableActive, clientTemplate.TeamDeskAvailableNotAvailableModifiers, clientTemplate.TeamDeskAvailableNotAvailableKey });
					XPConfigLog.Main.INFO("Initialized hotkey {0} active={1}, hotkey={2}-{3}", new object[] { Hotkeys.TeamDeskWrapUp, clientTemplate.TeamDeskWrapUpActive, clientTemplate.TeamDeskWrapUpModifiers, clientTemplate.TeamDeskWrapUpKey });
				}

				// Undoes the dirtying caused by the setters above, so only user edits made after
				// this point lead to a save.
				this.m_isDirty = false;
				// Set only after everything above succeeded. An exception skips it.
				this.m_isInitialized = true;
				XPConfigLog.Main.TRACE("CtrlHotkeyViewModel initialized");
			}
			catch (Exception ex)
			{
				// The detailed message is sent on the error-message token with the configuration
				// token name as Source, as in the save handler.
				XPConfigLog.Main.ERROR(ex);
				Messenger.Default.Send(new Exception(ex.GetDetailedMessage(XPConfigLog.Main)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
			}
		}

		/// <summary>
		/// Builds the display text for a stored key. Oem5 and typable keys get a character, four
		/// tabs and the key name in "={...}". F1 to F24 get their plain name, space gets a
		/// localized label in angle brackets, and any other key returns null. ExtractKeyAsString
		/// reverses the bracketed form and the space label.
		/// </summary>
		internal static String GetExtendedTextFromKey(Key a_key)
		{
			// Stays null for keys that match none of the branches, which tells Initialize to use
			// KeyConverter.
			String key = null;
			// Oem5 gets a fixed "^" instead of a layout character, giving "^", four tabs and
			// "={Oem5}". ExtractKeyAsString returns "Oem5" from that text.
			if (a_key == Key.Oem5)
			{
				// since there is no Key.OemPipe, we have to do it the tricky way...
				key = '^' + "\t\t\t\t={" + a_key + '}';
			}
			else if (IsTypableKey(a_key))
			{
				// The character depends on the current keyboard layout and key state. For example,
				// if Key.A yields "a", the text is "A", four tabs and "={A}".
				key = GetCharacterFromKey(a_key).ToString().ToUpper() + "\t\t\t\t={" + a_key + '}';
			}
			else if (a_key >= Key.F1 && a_key <= Key.F24)
			{
				// Function keys show their enum name, for example "F5". ExtractKeyAsString does
				// not match it, so the save path parses the text directly.
				key = a_key.ToString();
			}
			else if (a_key == Key.Space)
			{
				// ExtractKeyAsString maps this label back to Key.Space when saving.
				key = '<' + Resource.ConfigurationHotKey_SpaceKey + '>';
			}
			// A null result makes Initialize use KeyConverter's text for the key.
			return key;
		}

		/// <summary>
		/// Reads the user's licenses from the server info for this client, through a connection
		/// configuration that the using block disposes after the call. A missing model or component
		/// returns null, and so does an exception, which is logged.
		/// </summary>
		private Dictionary<ATFeature, ATProductCode> GetLicenseInformation()
		{
			try
			{
				if (XPConfigModel.Instance != null)
				{
					var componentConfiguration = XPConfigModel.Instance.GetComponent<XPComponentConfiguration>();
					if (componentConfiguration != null)
					{
						// The connection configuration is disposed as soon as the license map has
						// been taken from the server info.
						using (var connectionConfiguration = componentConfiguration.GetConnectionConfiguration())
						{
							return connectionConfiguration.GetServerInfoForClient(true).UserLicenses;
						}
					}
				}
			}
			catch (Exception ex)
			{
				XPConfigLog.Main.ERROR(ex);
			}
			// Reached when the model or component is missing or the server call failed.
			return null;
		}

	    /// <summary>
	    /// Stores the client version as an int. A missing model or service, or an exception, leaves
	    /// the field at 0.
	    /// </summary>
	    private void GetClientVersion()
	    {
		    try
		    {
				// Resolved through the model's Unity container. The ?. makes a missing model give
				// null instead of throwing.
				var clientConnectionState = XPConfigModel.Instance?.Unity.Resolve<IATClientConnectionStateInfo>();
				if (clientConnectionState != null)
				{
					this.m_clientVersion = (int)clientConnectionState.ClientVersion;
				}
			}
		    catch (Exception ex)
		    {
			    XPConfigLog.Main.ERROR(ex);
		    }
	    }

		/// <summary>
		/// A key counts as typable when GetCharacterFromKey returns something other than space, tab
		/// or carriage return. Space is also that method's result when no character is produced, so
		/// keys without a character count as not typable. Each test calls GetCharacterFromKey again
		/// and reads the keyboard state again.
		/// </summary>
		private static Boolean IsTypableKey(Key a_key) => GetCharacterFromKey(a_key) != ' ' &&
		                                                  GetCharacterFromKey(a_key) != '\t' &&
		                                                  GetCharacterFromKey(a_key) != '\r';


		/// <summary>
		/// Turns a Key into the character that the current keyboard layout and state produce. It
		/// goes from the WPF Key to the virtual-key code, then to the scan code, then through
		/// NativeMethods.ToUnicode. It returns space when no usable character comes back.
		/// </summary>
		private static Char GetCharacterFromKey(Key a_key)
		{
			// Converts the WPF Key to its Win32 virtual-key code.
			var keyboardKey = KeyInterop.VirtualKeyFromKey(a_key);
			// Mapping type 0 asks for the scan code of the virtual key.
			var scanCode = NativeMethods.MapVirtualKey((UInt32)keyboardKey, 0);
			// Room for two characters. Only the first one is ever returned.
			var c = new StringBuilder(2);

			// One byte per virtual key. GetKeyboardState fills it with the current key states, so
			// held modifiers can change the character.
			var buf = new byte[256];

			// The fallback result for the 0 and -1 cases below, which IsTypableKey treats as "not
			// typable".
			var ch = ' ';

			NativeMethods.GetKeyboardState(buf);
			var rc = NativeMethods.ToUnicode((UInt32) keyboardKey, scanCode, buf, c, c.Capacity, 0);
		    // Any return value other than 0 and -1 yields the first buffered character. For
		    // example, a result of 2 returns only c[0]. The values 0 and -1 keep the space
		    // fallback.
		    switch (rc)
		    {
		        case 1:
		            ch = c[0];
		            break;
		        case -1:
		            break;
		        case 0:
		            break;
		        default:
		            ch = c[0];
		            break;
		    }

		    return ch;
		}

		/// <summary>
		/// Reverses GetExtendedTextFromKey. It returns the key name between "={" and the next "}",
		/// or "Space" for the localized space label, or null when neither form matches. Callers
		/// then parse the whole text.
		/// </summary>
		private static String ExtractKeyAsString(String a_key)
		{
			// Ordinal search. In "A" plus four tabs plus "={A}", the marker sits at index 5.
			var index = a_key.IndexOf("={", StringComparison.Ordinal);
			// A match at position 0 is ignored, so a text that starts with "={" returns null
			// unless it equals the space label.
			if (index > 0)
			{
				var start = index + 2;
				// Searches from just after "={". In the example, start is 7 and "}" sits at 8.
				var end = a_key.IndexOf("}", start, StringComparison.Ordinal);
				if (end > 0)
				{
					// The length is end minus start, here 8 - 7 = 1, which gives "A". An empty
					// pair "={}" gives an empty string.
					return a_key.Substring(index + 2, end -start);
				}
			}
			// Built the same way as in GetExtendedTextFromKey, so the two match as long as both
			// use this resource text.
			if (a_key == '<' + Resource.ConfigurationHotKey_SpaceKey + '>')
			{
				return Key.Space.ToString();
			}
			// For example "F5" or KeyConverter text. The caller then parses the whole string.
			return null;
		}

		/// <summary>
		/// Builds the localized "already registered" message for a combination. A key whose name
		/// contains "Oem" leaves the placeholder empty. Otherwise Ctrl, Alt and Shift are joined
		/// with "+" in that order before the key, so Control | Shift with Key.A gives the Ctrl
		/// text, "+", the Shift text, "+" and "A".
		/// </summary>
		private static String GetHotkeyErrorMessage(ModifierKeys a_modifierKeys, Key a_key)
		{
			var pressedKey = String.Empty;

			if (a_key.ToString().IndexOf("Oem", StringComparison.OrdinalIgnoreCase) == -1)
			{
				// With no modifiers the text is just the key name, for example "F5".
				if (a_modifierKeys == ModifierKeys.None)
				{
					pressedKey = a_key.ToString();
				}
				var completeKey = String.Empty;
				// pressedKey is rebuilt after each modifier from the completeKey collected so far,
				// so the last rebuild holds every modifier that is set.
				if (a_modifierKeys.HasFlag(ModifierKeys.Control))
				{
					completeKey = Resource.ConfigurationHotkey_ControlKey;
					pressedKey = String.Format("{0}{1}{2}", completeKey, '+', a_key);
				}

				if (a_modifierKeys.HasFlag(ModifierKeys.Alt))
				{
					if (String.IsNullOrEmpty(completeKey))
					{
						completeKey = Resource.ConfigurationHotkey_AltKey;
					}
					else
					{
						// Adds "+" and the Alt text after Ctrl. Without Ctrl the Alt text starts
						// the string.
						completeKey += '+' + Resource.ConfigurationHotkey_AltKey;
					}
					pressedKey = String.Format("{0}{1}{2}", completeKey, '+', a_key);
				}

				if (a_modifierKeys.HasFlag(ModifierKeys.Shift))
				{
					if (String.IsNullOrEmpty(completeKey))
					{
						completeKey = Resource.ConfigurationHotkey_ShiftKey;
					}
					else
					{
						completeKey += '+' + Resource.ConfigurationHotkey_ShiftKey;
					}
					pressedKey = String.Format("{0}{1}{2}", completeKey, '+', a_key);
				}
			}
			// If the modifiers contain none of Control, Alt or Shift but are not None, pressedKey
			// stays empty.
			return String.Format(
				Resource.ConfigurationHotkey_HotkeyAlreadyRegistered,
				pressedKey);
		}

		/// <summary>
		/// Looks up the system text for a Win32 error code in the language of
		/// CultureInfo.DefaultThreadCurrentUICulture, using a buffer of 101 characters. Any
		/// exception, including one from reading the culture, is logged and gives an empty message.
		/// </summary>
		private static String GetErrorMessage(Int32 a_errorCode)
		{
			try
			{
				// Create a new stringbuilder with a capacity of 101 characters.
				var stringBuilder = new StringBuilder(101);

				// Perform a call to FormatMessage.
				NativeMethods.FormatMessage(
					FormatMessageFromSystem, IntPtr.Zero, (UInt32)a_errorCode, (UInt32)CultureInfo.DefaultThreadCurrentUICulture.TextInfo.LCID, stringBuilder, 101, null);

				// Return the created string message.
				return stringBuilder.ToString();
			}
			catch (Exception ex)
			{
				// The empty string becomes the stored hotkey error and the thrown message, so the
				// save still stops.
				XPConfigLog.Main.ERROR(ex);
				return String.Empty;
			}
		}

		#endregion

		#region IViewModel Members



		/// <summary>
		/// Removes this model's Boolean registration on the configuration token before the base
		/// cleanup, so later save or reload messages no longer reach it.
		/// </summary>
		public override void Cleanup()
		{
			// Matches the Register call in the constructor by recipient, message type and token.
			Messenger.Default.Unregister <Boolean>(
				 this,
				 MessengerToken.Configuration);
			base.Cleanup();
			XPConfigLog.Main.TRACE("CtrlHotkeyViewModel cleaned up");
		}

		#endregion

		#region IDataErrorInfo Members

		/// <summary>
		/// No object-level error is reported. Bindings get errors only through the indexer.
		/// </summary>
		public String Error
		{
			get { return null; }
		}

		/// <summary>
		/// Returns the stored error text when asked for one of the twelve error property names and
		/// that text is not blank. Any other name, or a blank text, gives null. The keys are the
		/// error properties' own names, not the names of the hotkey text properties.
		/// </summary>
		public String this[String a_name]
		{
			get
			{
				// nameof keeps these cases tied to the property names when the properties are
				// renamed.
				switch (a_name)
				{
					case nameof(ActivateWindowHotkeyError):
						if (!String.IsNullOrWhiteSpace(this.ActivateWindowHotkeyError))
						{
							return this.ActivateWindowHotkeyError;
						}
						break;

                    case nameof(MakeCallHotkeyError):
                        if (!String.IsNullOrWhiteSpace(this.MakeCallHotkeyError))
                        {
                            return this.MakeCallHotkeyError;
                        }
                        break;

                    case nameof(AnswerCallHotkeyError):
                        if (!String.IsNullOrWhiteSpace(this.AnswerCallHotkeyError))
                        {
                            return this.AnswerCallHotkeyError;
                        }
                        break;

                    case nameof(DropCallHotkeyError):
                        if (!String.IsNullOrWhiteSpace(this.DropCallHotkeyError))
                        {
                            return this.DropCallHotkeyError;
                        }
                        break;

                    case nameof(HoldCallHotkeyError):
						if (!String.IsNullOrWhiteSpace(this.HoldCallHotkeyError))
						{
							return this.HoldCallHotkeyError;
						}
						break;

                    case nameof(BlindTransferHotkeyError):
						if (!String.IsNullOrWhiteSpace(this.BlindTransferHotkeyError))
						{
							return this.BlindTransferHotkeyError;
						}
                        break;

                    case nameof(ConsultationHotkeyError):
                        if (!String.IsNullOrWhiteSpace(this.ConsultationHotkeyError))
                        {
                            return this.ConsultationHotkeyError;
                        }
                        break;

                    case nameof(ConsultationConferenceHotkeyError):
                        if (!String.IsNullOrWhiteSpace(this.ConsultationConferenceHotkeyError))
                        {
                            return this.ConsultationConferenceHotkeyError;
                        }
                        break;

                    case nameof(SwapHoldHotkeyError):
                        if (!String.IsNullOrWhiteSpace(this.SwapHoldHotkeyError))
                        {
                            return this.SwapHoldHotkeyError;
                        }
                        break;

                    case nameof(ShiftNavigationItemsHotkeyError):
						if (!String.IsNullOrWhiteSpace(this.ShiftNavigationItemsHotkeyError))
						{
							return this.ShiftNavigationItemsHotkeyError;
						}
						break;

					case nameof(TeamDeskAvailableNotAvailableHotkeyError):
						if (!String.IsNullOrWhiteSpace(this.TeamDeskAvailableNotAvailableHotkeyError))
						{
							return this.TeamDeskAvailableNotAvailableHotkeyError;
						}
						break;

					case nameof(TeamDeskWrapUpHotkeyError):
						if (!String.IsNullOrWhiteSpace(this.TeamDeskWrapUpHotkeyError))
						{
							return this.TeamDeskWrapUpHotkeyError;
						}
						break;

                }
				// Reached for a blank message or for a name that is not one of the error
				// properties.
				return null;
			}
		}

		#endregion


	}
}

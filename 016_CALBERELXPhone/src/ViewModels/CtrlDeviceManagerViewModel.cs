/*
 * Loads the user's visible devices, the valid master-data call numbers, the voicemail number and
 * the softphone options from the configuration component, exposes them as bindable properties, and
 * writes them back on request. InitializeAsync fills this state once; only after it finishes does
 * m_isInitialized let the property setters set m_isDirty, so loaded values never count as user
 * edits. A bool message on the Configuration token saves the device settings when it is true and
 * something is dirty, then answers with this instance. OpenExtendedSettings maps the forwarding
 * rules onto the Selected* properties and shows a modal dialog bound to this object.
 * SaveExtendedAnyDeviceSettingsData maps those choices back onto the rules, validates the numbers
 * and saves them, and failures reach the messenger's ErrorMessage token instead of propagating.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Fmc;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Threading;

namespace CALBEREL.XPhone.ViewModels
{
    /// <summary>
    /// View model class for control showing a list of user's devices
    /// </summary>
    internal sealed class CtrlDeviceManagerViewModel : ViewModelBase
    {
        #region public Properties

        /// <summary>
        /// Copied from the device configuration by InitializeAsync and refreshed each time
        /// OpenExtendedSettings runs. The setter raises a change on every assignment and leaves
        /// m_isDirty alone, so a refresh does not count as an edit.
        /// </summary>
        public bool HasSoftphoneDesktopDevice
        {
            get => m_hasSoftphoneDesktopDevice;
            set
            {
                m_hasSoftphoneDesktopDevice = value;
                // The MvvmLight lambda overload resolves the property name from the expression, so
                // renaming the property keeps the notification correct.
                RaisePropertyChanged(() => HasSoftphoneDesktopDevice);
            }
        }

        /// <summary>
        /// Assigned only in OpenExtendedSettings, from the device configuration, so it stays false
        /// until the extended settings dialog has been opened at least once.
        /// </summary>
        public bool HasSoftphoneMobileDevice
        {
            get => m_hasSoftphoneMobileDevice;
            set
            {
                m_hasSoftphoneMobileDevice = value;
                RaisePropertyChanged(() => HasSoftphoneMobileDevice);
            }
        }

        /// <summary>
        /// Gets XPhone command manager
        /// </summary>
        public XPCommandManager XPhoneCommandManager => XPConfigModel.Instance.Main.CommandManager;

        /// <summary>
        /// Gets/sets whether user has any Anydevice device registered
        /// </summary>
        public bool IsAnyDeviceOnly
        {
            // InitializeAsync sets this to true when at least one visible device reports
            // IsAnyDeviceStandalone, and false when none does or the list is empty.
            get => m_isAnydeviceOnly;
            set
            {
                m_isAnydeviceOnly = value;
                RaisePropertyChanged(() => IsAnyDeviceOnly);
            }
        }

        /// <summary>
        /// Gets/sets the error message to show
        /// </summary>
        public string ErrorMessage
        {
            // Also holds the result of validating the extended settings. OpenExtendedSettings and
            // the save method clear it first, each failed check stores a resource text, and the
            // save goes ahead and the window closes only if it is still empty.
            get => m_errorMessage;
            set
            {
                m_errorMessage = value;
                RaisePropertyChanged(() => ErrorMessage);
            }
        }

        /// <summary>
        /// Gets/sets the list of user's devices
        /// </summary>
        public ATObservableCollection<XPDevice> Devices
        {
            // Holds only the devices whose IsVisible was true when InitializeAsync built the
            // collection; it is null until then.
            get => m_devices;
            private set
            {
                // Replacing the collection notifies bindings only. The item observer is attached
                // separately through AddCollectionSource in InitializeAsync, so a new collection
                // set elsewhere would have no per-device dirty tracking.
                m_devices = value;
                RaisePropertyChanged(() => Devices);
            }
        }

        /// <summary>
        /// Gets the list of available icons
        /// </summary>
        public IReadOnlyList<ATTDeviceSymbol> Icons
        {
            get
            {
                // Builds a new six-item list on every read. The order of the items is the order
                // the view shows them in.
                return new List<ATTDeviceSymbol>()
                {
                    ATTDeviceSymbol.Custom,
                    ATTDeviceSymbol.Office,
                    ATTDeviceSymbol.HomeOffice,
                    ATTDeviceSymbol.Mobile,
                    ATTDeviceSymbol.Softphone,
                    ATTDeviceSymbol.SoftphoneMobile
                };
            }
        }

        /// <summary>
        /// Specifies whether any device supports follow me
        /// </summary>
        public bool CanUseFollowMe
        {
            // True when at least one visible device has CanSetFollowMe, computed once in
            // InitializeAsync.
            get => m_canUseFollowMe;
            private set
            {
                m_canUseFollowMe = value;
                RaisePropertyChanged(() => CanUseFollowMe);
            }
        }

        /// <summary>
        /// Returns whether user has CTI device
        /// </summary>
        public bool HasCTILine
        {
            // Copied from the device configuration's HasCTIDevice during InitializeAsync.
            get => m_hasCTILine;
            private set
            {
                m_hasCTILine = value;
                RaisePropertyChanged(() => HasCTILine);
            }
        }

        /// <summary>
        /// Returns whether user has AnyDevice device
        /// </summary>
        public bool HasAnyDeviceLine
        {
            // Copied from the device configuration's HasFMCDevice during InitializeAsync.
            get => m_hasAnyDeviceLine;
            private set
            {
                m_hasAnyDeviceLine = value;
                RaisePropertyChanged(() => HasAnyDeviceLine);
            }
        }

        /// <summary>
        /// Returns whether user has Softphone device
        /// </summary>
        public bool HasSoftphoneDevice
        {
            // Copied from the device configuration during InitializeAsync. The setter is internal,
            // so other classes in the assembly can also change it.
            get => m_hasSoftphoneDevice;
            internal set
            {
                m_hasSoftphoneDevice = value;
                RaisePropertyChanged(() => HasSoftphoneDevice);
            }
        }

        /// <summary>
        /// Returns whether user has available credentials for SIP Softphone in Configuration
        /// </summary>
        public bool IsFmcSipSoftphoneConfigAvailable
        {
            // InitializeAsync reads the SIP credentials only when this is true. The Configuration
            // save checks the device configuration's own flag, not this property, before writing
            // them back.
            get => m_isFmcSipSoftphoneConfigAvailable;
            private set
            {
                m_isFmcSipSoftphoneConfigAvailable = value;
                RaisePropertyChanged(() => IsFmcSipSoftphoneConfigAvailable);
            }
        }

        /// <summary>
        /// InitializeAsync loads this from the stored SIP softphone data. The Configuration save
        /// sends it, together with SipPassword, as an ATTFmcSipSoftphoneData.
        /// </summary>
        public string SipUserName
        {
            get => m_sipUserName;
            set
            {
                m_sipUserName = value;
                RaisePropertyChanged(() => SipUserName);

                // This guard is shared by every editable property. Values assigned while
                // InitializeAsync is loading do not mark the view model dirty, and only changes
                // made after loading cause a save.
                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
            }
        }

        /// <summary>
        /// Loaded and saved in pairs with SipUserName. This setter has no equality check, so
        /// assigning the same text again after initialization still marks the view model dirty.
        /// </summary>
        public string SipPassword
        {
            get => m_sipPassword;
            set
            {
                m_sipPassword = value;
                RaisePropertyChanged(() => SipPassword);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets/sets whether user can save devices
        /// </summary>
        public bool CanSaveDevices
        {
            // Copied from the device configuration's CanSaveDevices during InitializeAsync.
            get => m_canSaveDevices;
            private set
            {
                m_canSaveDevices = value;
                RaisePropertyChanged(() => CanSaveDevices);
            }
        }

        /// <summary>
        /// Gets main number
        /// </summary>
        public string MainNumber
        {
            get => m_mainNumber;
            private set
            {
                // The equality check skips the change event when the same number is assigned
                // again. The raw master-data number is stored even when it fails
                // IsValidPhoneNumber.
                if (m_mainNumber == value) return;
                m_mainNumber = value;
                RaisePropertyChanged(() => MainNumber);
            }
        }

        /// <summary>
        /// Gets call numbers for any device/ softphone settings
        /// </summary>
        public IReadOnlyList<string> MasterDataCallNumbers => m_masterDataCallNumbers?.ToList().AsReadOnly();

        /// <summary>
        /// Selectable delay seconds for FWDMODE_NOANSWER
        /// </summary>
        public IReadOnlyList<int> ForwardDelaySeconds => m_forwardDelaySeconds?.ToList().AsReadOnly();

        /// <summary>
        /// Returns a fresh read-only copy of a list that InitializeAsync builds with exactly one
        /// entry. It is null when no voicemail configuration was loaded, and then
        /// OpenExtendedSettings has no voicemail number to match against.
        /// </summary>
        public IReadOnlyList<string> CurrentVoicemailNumbers => m_currentVoicemailNumbers?.ToList().AsReadOnly();

        /// <summary>
        /// OpenExtendedSettings loads this from a NOANSWER rule's Delay. The save copies it to the
        /// Delay of every NOANSWER rule, for internal and external calls alike.
        /// </summary>
        public int SelectedForwardDelaySeconds
        {
            get => m_selectedForwardDelaySeconds;
            set
            {
                // Returning on an unchanged value means that loading the delay already held
                // neither raises a change nor marks the view model dirty.
                if (m_selectedForwardDelaySeconds == value) return;
                m_selectedForwardDelaySeconds = value;
                RaisePropertyChanged(() => SelectedForwardDelaySeconds);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
            }
        }

        /// <summary>
        /// InitializeAsync sets this to the single voicemail number. Every Voicemail choice saved
        /// in the extended settings uses it as the forward number, and an empty value stops the
        /// save with the empty-number message.
        /// </summary>
        public string SelectedVoicemailNumber
        {
            get => m_selectedVoicemailNumber;
            set
            {
                if (m_selectedVoicemailNumber == value) return;
                m_selectedVoicemailNumber = value;
                RaisePropertyChanged(() => SelectedVoicemailNumber);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
            }
        }

        /// <summary>
        /// OpenExtendedSettings sets this to true when the combined modes include FWDMODE_NOANSWER.
        /// NOANSWER rules are read and written only while it is true.
        /// </summary>
        public bool SupportFwdmodeNoAnswer
        {
            get => m_supportFwdmodeNoAnswer;
            internal set
            {
                m_supportFwdmodeNoAnswer = value;
                RaisePropertyChanged(() => SupportFwdmodeNoAnswer);
            }
        }

        /// <summary>
        /// Holds the no-answer target for internal calls: Aus, Voicemail or Rufnummer. The save
        /// turns Aus into a switched-off rule with no number, and the other two values into a
        /// switched-on rule with a number.
        /// </summary>
        public AnyDeviceForwardTarget SelectedAnyDeviceForwardTargetInternalCalls
        {
            get => m_selectedAnyDeviceForwardTargetInternalCalls;
            set
            {
                // The equality check matters during OpenExtendedSettings. Writing back the target
                // already held neither raises a change nor sets m_isDirty.
                if (m_selectedAnyDeviceForwardTargetInternalCalls == value) return;
                m_selectedAnyDeviceForwardTargetInternalCalls = value;
                RaisePropertyChanged(() => SelectedAnyDeviceForwardTargetInternalCalls);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
            }
        }

        /// <summary>
        /// Holds the number the internal no-answer rule forwards to. OpenExtendedSettings fills it
        /// from the rule's current number whatever the target is, and the save uses it only when
        /// the target is Rufnummer.
        /// </summary>
        public string SelectedForwardTargetInternalCallNumber
        {
            get => m_selectedForwardTargetInternalCallNumber;
            set
            {
                if (m_selectedForwardTargetInternalCallNumber == value) return;
                m_selectedForwardTargetInternalCallNumber = value;
                RaisePropertyChanged(() => SelectedForwardTargetInternalCallNumber);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
            }
        }

        /// <summary>
        /// The external-call counterpart of SelectedAnyDeviceForwardTargetInternalCalls. It is
        /// derived from rules flagged FWDFLAG_EXTERNAL and saved back to them the same way.
        /// </summary>
        public AnyDeviceForwardTarget SelectedAnyDeviceForwardTargetExternalCalls
        {
            get => m_selectedAnyDeviceForwardTargetExternalCalls;
            set
            {
                if (m_selectedAnyDeviceForwardTargetExternalCalls == value) return;
                m_selectedAnyDeviceForwardTargetExternalCalls = value;
                RaisePropertyChanged(() => SelectedAnyDeviceForwardTargetExternalCalls);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
            }
        }

        /// <summary>
        /// Holds the number the external no-answer rule forwards to. The save reads it only for the
        /// Rufnummer target, and an empty value then stops the save.
        /// </summary>
        public string SelectedForwardTargetExternalCallNumber
        {
            get => m_selectedForwardTargetExternalCallNumber;
            set
            {
                if (m_selectedForwardTargetExternalCallNumber == value) return;
                m_selectedForwardTargetExternalCallNumber = value;
                RaisePropertyChanged(() => SelectedForwardTargetExternalCallNumber);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
            }
        }

        /// <summary>
        /// OpenExtendedSettings sets this to true when the combined modes include FWDMODE_BUSY. It
        /// gates loading and saving of the busy targets that are not tied to a softphone.
        /// </summary>
        public bool SupportFwdmodeBusy
        {
            get => m_supportFwdmodeBusy;
            internal set
            {
                m_supportFwdmodeBusy = value;
                RaisePropertyChanged(() => SupportFwdmodeBusy);
            }
        }

        /// <summary>
        /// Holds the busy target for internal calls. Abweisen adds FWDFLAG_REJECT and drops the
        /// number on save, while Voicemail and Rufnummer remove that flag and set a number.
        /// </summary>
        public AnyDeviceBusyTarget SelectedBusyTargetInternal
        {
            get => m_selectedBusyTargetInternal;
            set
            {
                if (m_selectedBusyTargetInternal == value) return;
                m_selectedBusyTargetInternal = value;
                RaisePropertyChanged(() => SelectedBusyTargetInternal);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
            }
        }

        /// <summary>
        /// Holds the number that internal busy calls are forwarded to. After initialization it also
        /// seeds the internal unavailable numbers for both softphones.
        /// </summary>
        public string SelectedForwardBusyTargetInternalCallNumber
        {
            get => m_selectedForwardBusyTargetInternalCallNumber;
            set
            {
                if (m_selectedForwardBusyTargetInternalCallNumber == value) return;
                m_selectedForwardBusyTargetInternalCallNumber = value;
                RaisePropertyChanged(() => SelectedForwardBusyTargetInternalCallNumber);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                    // These public setters mark the view model dirty and raise their own change
                    // events. Loading a busy rule in OpenExtendedSettings also overwrites both
                    // unavailable numbers, until an unavailable rule that comes later in the list
                    // sets its own number.
                    SelectedUnavailableTargetSoftphoneDesktopInternalCallNumber = value;
                    SelectedUnavailableTargetSoftphoneMobileInternalCallNumber = value;
                }
            }
        }

        /// <summary>
        /// The external-call counterpart of SelectedBusyTargetInternal, applied to BUSY rules
        /// flagged FWDFLAG_EXTERNAL.
        /// </summary>
        public AnyDeviceBusyTarget SelectedBusyTargetExternal
        {
            get => m_selectedBusyTargetExternal;
            set
            {
                if (m_selectedBusyTargetExternal == value) return;
                m_selectedBusyTargetExternal = value;
                RaisePropertyChanged(() => SelectedBusyTargetExternal);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
            }
        }

        /// <summary>
        /// Holds the number that external busy calls are forwarded to. After initialization,
        /// assigning it also copies the value into the external unavailable numbers for the desktop
        /// and mobile softphones.
        /// </summary>
        public string SelectedForwardBusyTargetExternalCallNumber
        {
            get => m_selectedForwardBusyTargetExternalCallNumber;
            set
            {
                if (m_selectedForwardBusyTargetExternalCallNumber == value) return;
                m_selectedForwardBusyTargetExternalCallNumber = value;
                RaisePropertyChanged(() => SelectedForwardBusyTargetExternalCallNumber);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                    // Because it is copied through the setters, a value equal to the current
                    // unavailable number causes no further change there.
                    SelectedUnavailableTargetSoftphoneDesktopExternalCallNumber = value;
                    SelectedUnavailableTargetSoftphoneMobileExternalCallNumber = value;
                }
            }
        }

        /// <summary>
        /// OpenExtendedSettings sets this to true when the combined modes include FWDMODE_BUSY_2.
        /// The code maps that mode onto the SoftphoneDesktop busy properties.
        /// </summary>
        public bool SupportFwdmodeBusy2
        {
            get => m_supportFwdmodeBusy2;
            internal set
            {
                m_supportFwdmodeBusy2 = value;
                RaisePropertyChanged(() => SupportFwdmodeBusy2);
            }
        }

        /// <summary>
        /// OpenExtendedSettings sets this to true when the combined modes include FWDMODE_BUSY_3.
        /// The code maps that mode onto the SoftphoneMobile busy properties.
        /// </summary>
        public bool SupportFwdmodeBusy3
        {
            get => m_supportFwdmodeBusy3;
            internal set
            {
                m_supportFwdmodeBusy3 = value;
                RaisePropertyChanged(() => SupportFwdmodeBusy3);
            }
        }

        /// <summary>
        /// Holds the BUSY_2 target for internal calls: Abweisen, Anklopfen, Voicemail or Rufnummer.
        /// When saved, FWDFLAG_REJECT and FWDFLAG_CAMP_ON are kept mutually exclusive, and both are
        /// removed whenever a number is the target.
        /// </summary>
        public AnyDeviceBusySoftphoneTarget SelectedBusyTargetSoftphoneDesktopInternal
        {
            get => m_selectedBusyTargetSoftphoneDesktopInternal;
            set
            {
                if (m_selectedBusyTargetSoftphoneDesktopInternal == value) return;
                m_selectedBusyTargetSoftphoneDesktopInternal = value;
                RaisePropertyChanged(() => SelectedBusyTargetSoftphoneDesktopInternal);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
            }
        }

        /// <summary>
        /// Holds the BUSY_3 target for internal calls. The save handles Abweisen, Voicemail and
        /// Rufnummer, and each of them removes FWDFLAG_CAMP_ON from the rule.
        /// </summary>
        public AnyDeviceBusySoftphoneMobileTarget SelectedBusyTargetSoftphoneMobileInternal
        {
            get => m_selectedBusyTargetSoftphoneMobileInternal;
            set
            {
                if (m_selectedBusyTargetSoftphoneMobileInternal == value) return;
                m_selectedBusyTargetSoftphoneMobileInternal = value;
                RaisePropertyChanged(() => SelectedBusyTargetSoftphoneMobileInternal);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
            }
        }

        /// <summary>
        /// Holds the number used when SelectedBusyTargetSoftphoneDesktopInternal is Rufnummer.
        /// OpenExtendedSettings fills it only from BUSY_2 rules that are neither rejected nor
        /// camp-on.
        /// </summary>
        public string SelectedBusyTargetSoftphoneDesktopInternalCallNumber
        {
            get => m_selectedBusyTargetSoftphoneDesktopInternalCallNumber;
            set
            {
                if (m_selectedBusyTargetSoftphoneDesktopInternalCallNumber == value) return;
                m_selectedBusyTargetSoftphoneDesktopInternalCallNumber = value;
                RaisePropertyChanged(() => SelectedBusyTargetSoftphoneDesktopInternalCallNumber);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
            }
        }

        /// <summary>
        /// Holds the number used when SelectedBusyTargetSoftphoneMobileInternal is Rufnummer. An
        /// empty value with that target stops the whole save with the empty-number message.
        /// </summary>
        public string SelectedBusyTargetSoftphoneMobileInternalCallNumber
        {
            get => m_selectedBusyTargetSoftphoneMobileInternalCallNumber;
            set
            {
                if (m_selectedBusyTargetSoftphoneMobileInternalCallNumber == value) return;
                m_selectedBusyTargetSoftphoneMobileInternalCallNumber = value;
                RaisePropertyChanged(() => SelectedBusyTargetSoftphoneMobileInternalCallNumber);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
            }
        }

        /// <summary>
        /// The external-call counterpart of the desktop BUSY_2 target, read from and written to
        /// BUSY_2 rules flagged FWDFLAG_EXTERNAL.
        /// </summary>
        public AnyDeviceBusySoftphoneTarget SelectedBusyTargetSoftphoneDesktopExternal
        {
            get => m_selectedBusyTargetSoftphoneDesktopExternal;
            set
            {
                if (m_selectedBusyTargetSoftphoneDesktopExternal == value) return;
                m_selectedBusyTargetSoftphoneDesktopExternal = value;
                RaisePropertyChanged(() => SelectedBusyTargetSoftphoneDesktopExternal);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
            }
        }

        /// <summary>
        /// The external-call counterpart of the mobile BUSY_3 target. It has the same three saved
        /// choices as the internal one.
        /// </summary>
        public AnyDeviceBusySoftphoneMobileTarget SelectedBusyTargetSoftphoneMobileExternal
        {
            get => m_selectedBusyTargetSoftphoneMobileExternal;
            set
            {
                if (m_selectedBusyTargetSoftphoneMobileExternal == value) return;
                m_selectedBusyTargetSoftphoneMobileExternal = value;
                RaisePropertyChanged(() => SelectedBusyTargetSoftphoneMobileExternal);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
            }
        }

        /// <summary>
        /// Holds the number for the external BUSY_2 rule when its target is Rufnummer. The
        /// resulting number must pass CheckPhoneNumber or the save stops.
        /// </summary>
        public string SelectedBusyTargetSoftphoneDesktopExternalCallNumber
        {
            get => m_selectedBusyTargetSoftphoneDesktopExternalCallNumber;
            set
            {
                if (m_selectedBusyTargetSoftphoneDesktopExternalCallNumber == value) return;
                m_selectedBusyTargetSoftphoneDesktopExternalCallNumber = value;
                RaisePropertyChanged(() => SelectedBusyTargetSoftphoneDesktopExternalCallNumber);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
            }
        }

        /// <summary>
        /// Holds the number for the external BUSY_3 rule when its target is Rufnummer.
        /// </summary>
        public string SelectedBusyTargetSoftphoneMobileExternalCallNumber
        {
            get => m_selectedBusyTargetSoftphoneMobileExternalCallNumber;
            set
            {
                if (m_selectedBusyTargetSoftphoneMobileExternalCallNumber == value) return;
                m_selectedBusyTargetSoftphoneMobileExternalCallNumber = value;
                RaisePropertyChanged(() => SelectedBusyTargetSoftphoneMobileExternalCallNumber);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
            }
        }

        /// <summary>
        /// OpenExtendedSettings sets this to true when the combined modes include
        /// FWDMODE_UNAVAILABLE. The code maps that mode onto the SoftphoneDesktop unavailable
        /// properties.
        /// </summary>
        public bool SupportFwdmodeUnavailable
        {
            get => m_supportFwdmodeUnavailable;
            internal set
            {
                m_supportFwdmodeUnavailable = value;
                RaisePropertyChanged(() => SupportFwdmodeUnavailable);
            }
        }

        /// <summary>
        /// OpenExtendedSettings sets this to true when the combined modes include
        /// FWDMODE_UNAVAILABLE_2. The code maps that mode onto the SoftphoneMobile unavailable
        /// properties.
        /// </summary>
        public bool SupportFwdmodeUnavailable2
        {
            get => m_supportFwdmodeUnavailable2;
            internal set
            {
                m_supportFwdmodeUnavailable2 = value;
                RaisePropertyChanged(() => SupportFwdmodeUnavailable2);
            }
        }

        /// <summary>
        /// Holds the UNAVAILABLE target for internal calls. Abweisen adds FWDFLAG_REJECT and drops
        /// the number on save, while Voicemail and Rufnummer remove that flag.
        /// </summary>
        public AnyDeviceUnavailableTarget SelectedUnavailableTargetInternalSoftphoneDesktop
        {
            get => m_selectedUnavailableTargetInternalSoftphoneDesktop;
            set
            {
                if (m_selectedUnavailableTargetInternalSoftphoneDesktop == value) return;
                m_selectedUnavailableTargetInternalSoftphoneDesktop = value;
                RaisePropertyChanged(() => SelectedUnavailableTargetInternalSoftphoneDesktop);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
            }
        }

        /// <summary>
        /// Holds the UNAVAILABLE_2 target for internal calls, saved with the same flag handling as
        /// the desktop one.
        /// </summary>
        public AnyDeviceUnavailableTarget SelectedUnavailableTargetInternalSoftphoneMobile
        {
            get => m_selectedUnavailableTargetInternalSoftphoneMobile;
            set
            {
                if (m_selectedUnavailableTargetInternalSoftphoneMobile == value) return;
                m_selectedUnavailableTargetInternalSoftphoneMobile = value;
                RaisePropertyChanged(() => SelectedUnavailableTargetInternalSoftphoneMobile);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
            }
        }

        /// <summary>
        /// Besides its own rule, this number is overwritten whenever
        /// SelectedForwardBusyTargetInternalCallNumber changes after initialization.
        /// </summary>
        public string SelectedUnavailableTargetSoftphoneDesktopInternalCallNumber
        {
            get => m_selectedUnavailableTargetSoftphoneDesktopInternalCallNumber;
            set
            {
                if (m_selectedUnavailableTargetSoftphoneDesktopInternalCallNumber == value) return;
                m_selectedUnavailableTargetSoftphoneDesktopInternalCallNumber = value;
                RaisePropertyChanged(() => SelectedUnavailableTargetSoftphoneDesktopInternalCallNumber);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
            }
        }

        /// <summary>
        /// Shares its value with the desktop internal unavailable number whenever the internal busy
        /// number is edited. It is read on save only for the Rufnummer target.
        /// </summary>
        public string SelectedUnavailableTargetSoftphoneMobileInternalCallNumber
        {
            get => m_selectedUnavailableTargetSoftphoneMobileInternalCallNumber;
            set
            {
                if (m_selectedUnavailableTargetSoftphoneMobileInternalCallNumber == value) return;
                m_selectedUnavailableTargetSoftphoneMobileInternalCallNumber = value;
                RaisePropertyChanged(() => SelectedUnavailableTargetSoftphoneMobileInternalCallNumber);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
            }
        }

        /// <summary>
        /// Holds the UNAVAILABLE target for external calls. A rule whose number equals the
        /// voicemail number loads as Voicemail even when FWDFLAG_REJECT is set.
        /// </summary>
        public AnyDeviceUnavailableTarget SelectedUnavailableTargetSoftphoneDesktopExternal
        {
            get => m_selectedUnavailableTargetSoftphoneDesktopExternal;
            set
            {
                if (m_selectedUnavailableTargetSoftphoneDesktopExternal == value) return;
                m_selectedUnavailableTargetSoftphoneDesktopExternal = value;
                RaisePropertyChanged(() => SelectedUnavailableTargetSoftphoneDesktopExternal);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
            }
        }

        /// <summary>
        /// Holds the UNAVAILABLE_2 target for external calls, with the same load precedence: a
        /// voicemail match first, then reject, then Rufnummer.
        /// </summary>
        public AnyDeviceUnavailableTarget SelectedUnavailableTargetSoftphoneMobileExternal
        {
            get => m_selectedUnavailableTargetSoftphoneMobileExternal;
            set
            {
                if (m_selectedUnavailableTargetSoftphoneMobileExternal == value) return;
                m_selectedUnavailableTargetSoftphoneMobileExternal = value;
                RaisePropertyChanged(() => SelectedUnavailableTargetSoftphoneMobileExternal);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
            }
        }

        /// <summary>
        /// Copied from SelectedForwardBusyTargetExternalCallNumber on every change after
        /// initialization, as well as being loaded from its own rule.
        /// </summary>
        public string SelectedUnavailableTargetSoftphoneDesktopExternalCallNumber
        {
            get => m_selectedUnavailableTargetSoftphoneDesktopExternalCallNumber;
            set
            {
                if (m_selectedUnavailableTargetSoftphoneDesktopExternalCallNumber == value) return;
                m_selectedUnavailableTargetSoftphoneDesktopExternalCallNumber = value;
                RaisePropertyChanged(() => SelectedUnavailableTargetSoftphoneDesktopExternalCallNumber);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
            }
        }

        /// <summary>
        /// Holds the number for the external UNAVAILABLE_2 rule. It also receives copies of the
        /// external busy number.
        /// </summary>
        public string SelectedUnavailableTargetSoftphoneMobileExternalCallNumber
        {
            get => m_selectedUnavailableTargetSoftphoneMobileExternalCallNumber;
            set
            {
                if (m_selectedUnavailableTargetSoftphoneMobileExternalCallNumber == value) return;
                m_selectedUnavailableTargetSoftphoneMobileExternalCallNumber = value;
                RaisePropertyChanged(() => SelectedUnavailableTargetSoftphoneMobileExternalCallNumber);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
            }
        }

        /// <summary>
        /// Holds a nullable flag loaded from the device configuration's OneNumberServiceDisabled in
        /// OpenExtendedSettings. It is null when there is no device configuration, and the
        /// Configuration save passes it unchanged to SaveDeviceConfigAsync.
        /// </summary>
        public bool? OneNumberIsDeactivated
        {
            get => m_oneNumberIsDeactivated;
            set
            {
                // Nullable comparison counts null and false as different. Loading false over the
                // initial null therefore marks the view model dirty once initialization is done.
                if (m_oneNumberIsDeactivated == value) return;
                m_oneNumberIsDeactivated = value;
                RaisePropertyChanged(() => OneNumberIsDeactivated);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
            }
        }

        /// <summary>
        /// Loaded from the device configuration in InitializeAsync and passed to
        /// SaveDeviceConfigAsync when a Configuration save message arrives.
        /// </summary>
        public bool? SoftphoneParallelRinging
        {
            get => m_softphoneParallelRinging;
            set
            {
                if (m_softphoneParallelRinging == value) return;
                m_softphoneParallelRinging = value;
                RaisePropertyChanged(() => SoftphoneParallelRinging);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
            }
        }

        /// <summary>
        /// Exposes the shared static list, so every instance binds to the same five options.
        /// </summary>
        public IReadOnlyList<ATTFmcAutoDeviceSelection> SoftphoneAutoDeviceSelectionValues => m_softphoneAutoDeviceSelectionValues;

        /// <summary>
        /// Loaded in InitializeAsync and saved through SaveDeviceConfigAsync together with the
        /// device list. It is null when the configuration provides no value.
        /// </summary>
        public ATTFmcAutoDeviceSelection? SoftphoneAutoDeviceSelection
        {
            get => m_softphoneAutoDeviceSelection;
            set
            {
                if (m_softphoneAutoDeviceSelection == value) return;
                m_softphoneAutoDeviceSelection = value;
                RaisePropertyChanged(() => SoftphoneAutoDeviceSelection);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
            }
        }

        /// <summary>
        /// ICommand object that receives the tap event
        /// </summary>
        public ICommand OpenExtendedSettingsCommand
        {
            get
            {
                // Created on first access and reused afterwards. The command parameter is the
                // window that will own the modal extended-settings dialog.
                return m_openExtendedSettingsCommand ?? (m_openExtendedSettingsCommand
                        = new RelayCommand<Window>(OpenExtendedSettings));
            }
        }

        public ICommand SaveExtendedAnyDeviceSettingsDataCommand
        {
            get
            {
                // The command parameter is the dialog window, which is closed only after a save
                // without validation errors. A null window skips closing.
                return m_saveExtendedAnyDeviceSettingsDataCommand ?? (m_saveExtendedAnyDeviceSettingsDataCommand
                        = new RelayCommand<Window>(SaveExtendedAnyDeviceSettingsData));
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Constructs the ViewModel
        /// </summary>
        public CtrlDeviceManagerViewModel() : base()
        {
            // In the designer the constructor stops here, so no observer handlers or messenger
            // registrations exist for design-time instances.
            if (IsInDesignModeStatic) return;

            // Registers per-item handlers for collections added later through AddCollectionSource.
            // The null arguments and the default source reference are passed on as given.
            m_observer.RegisterObservableCollectionHandler<ATObservableCollection<XPDevice>, XPDevice>(
                null,
                null,
                default(ATPropertyObserver.SourceReference),
                a_itemObserver =>
                {
                    // Any change to one of these five device properties marks the view model
                    // dirty. They match the five values copied into m_initialDevices.
                    a_itemObserver.RegisterHandler<XPDevice>(XPDevice.DisplayNameProperty, OnDevicesCollectionChanged);
                    a_itemObserver.RegisterHandler<XPDevice>(XPDevice.DisplayNumberProperty, OnDevicesCollectionChanged);
                    a_itemObserver.RegisterHandler<XPDevice>(XPDevice.FollowMeProperty, OnDevicesCollectionChanged);
                    a_itemObserver.RegisterHandler<XPDevice>(XPDevice.IsUsedProperty, OnDevicesCollectionChanged);
                    a_itemObserver.RegisterHandler<XPDevice>(XPDevice.SymbolProperty, OnDevicesCollectionChanged);
                });

            // The handler stays registered until Cleanup unregisters it. It listens only for bool
            // payloads with the Configuration token, so the reply sent below with this instance as
            // payload does not re-enter it.
            Messenger.Default.Register<bool>
            (
                this,
                MessengerToken.Configuration,
                a_o =>
                {
                    try
                    {
                        // A false message skips saving but still sends the reply below, so the
                        // sender gets an answer either way.
                        if (a_o)
                        {
                            // Nothing is written when no edits were recorded. For example, opening
                            // and closing the page without changes only sends the reply.
                            if (m_isDirty)
                            {
                                // Only OnlineAndRunning and Reconnected count as connected. In any
                                // other state the exception below skips the save and the reply,
                                // and m_isDirty stays set so a later message can try again.
                                if (XPConfigModel.Instance.State != XPClientState.OnlineAndRunning
                                    && XPConfigModel.Instance.State != XPClientState.Reconnected)
                                {
                                    XPConfigLog.Main.WARNING("Model state is {0} - throwing ServerNotAvailable exception.",
                                        XPConfigModel.Instance.State);

                                    // Thrown inside the try so that the ATConnectionException
                                    // handler turns it into the no-connection message.
                                    throw ATConnectionException.ServerNotAvailable();
                                }

                                // When there is no configuration component or no device
                                // configuration, nothing is saved, m_isDirty stays true, and the
                                // reply is still sent.
                                var config = XPConfigModel.Instance.GetComponent<XPComponentConfiguration>();

                                if (config?.Device != null)
                                {
                                    // Clears any earlier message before saving.
                                    ErrorMessage = string.Empty;

                                    //remove unused used devices
                                    foreach (var device in Devices.Where(a_device => a_device.CanSetIsUsed))
                                    {
                                        // Applies the same rule as InitializeAsync: a device
                                        // counts as used only when its display name has a
                                        // non-whitespace character. For example, a name edited to
                                        // "  " marks the device as unused before the save.
                                        device.IsUsed = !string.IsNullOrWhiteSpace(device.DisplayName);
                                    }

                                    // Sends the whole visible device list together with the three
                                    // softphone and one-number options in a single call.
                                    config.Device
                                        .SaveDeviceConfigAsync(Devices, OneNumberIsDeactivated, SoftphoneParallelRinging, SoftphoneAutoDeviceSelection);

                                    // The device configuration's own flag decides whether the SIP
                                    // credentials are written. The false argument matches the one
                                    // used when they were loaded.
                                    if (config.Device.IsFmcSipSoftphoneConfigAvailable)
                                    {
                                        Task.Run(async () => await config.Device.SaveFMCSipSoftphoneDataAsync(
                                                    new ATTFmcSipSoftphoneData(SipUserName, SipPassword), false));
                                    }

                                    // Clearing the flag means the next true message does not save
                                    // the same data again.
                                    m_isDirty = false;
                                }
                            }
                        }

                        // This reply carries this instance on the Configuration token. It is
                        // skipped when any step above throws.
                        Messenger.Default.Send(this, MessengerToken.Configuration);
                    }
                    catch (ATConnectionException ex)
                    {
                        // A lost server connection is logged and reported with the generic
                        // no-connection text, whose Source is the Configuration token's name.
                        XPConfigLog.Main.ERROR(ex);

                        Messenger.Default.Send(new Exception(Resource.Configuration_NoServerConnection)
                        { Source = MessengerToken.Configuration.ToString() },
                            MessengerToken.ErrorMessage);
                    }
                    catch (Exception ex)
                    {
                        XPConfigLog.Main.ERROR(ex);

                        // Any other failure is reported with the detailed message built from the
                        // exception, using the same token and Source as the connection case.
                        Messenger.Default.Send(new Exception(ex.GetDetailedMessage(XPConfigLog.Main))
                        { Source = MessengerToken.Configuration.ToString() },
                            MessengerToken.ErrorMessage);
                    }
                }
            );
        }

        /// <summary>
        /// Async initialize of properties
        /// </summary>
        /// <returns>Promise of void result</returns>
        public async Task InitializeAsync()
        {
            // Calling this again after a successful run does nothing. After a failed run
            // m_isInitialized is still false, so the whole load can be tried again.
            if (m_isInitialized)
            {
                return;
            }

            try
            {
                // These are the default no-answer delays in seconds. They are replaced below when
                // the client template enables extended times.
                m_forwardDelaySeconds = new List<int>() { 25, 30, 45, 60 };

                if (XPConfigModel.Instance != null)
                {
                    // Startup is awaited before any component is read, because every value below
                    // comes from that model.
                    await XPConfigModel.Instance.StartAsync();

                    var clientConfigClientSection = XPConfigModel.Instance.GetComponent<XPComponentConfiguration>().ClientTemplate;

                    // The setting is read with 0 as its default, so a missing entry keeps the four
                    // default values. Only the value 1 switches to the six-entry list that starts
                    // at 15.
                    if (clientConfigClientSection != null && clientConfigClientSection.Get(nameof(CCServerSectionClientTemplate.ExtendedCallForwardingTimes), 0) == 1)
                    {
                        m_forwardDelaySeconds = new List<int>() { 15, 20, 25, 30, 45, 60 };
                    }

                    // The same component is read again here and checked for null before its
                    // sections are used.
                    var conf = XPConfigModel.Instance.GetComponent<XPComponentConfiguration>();

                    if (conf != null)
                    {
                        var masterData = conf.MasterData;

                        if (masterData != null)
                        {
                            // MainNumber keeps the master-data telephone number as given, while
                            // the list below keeps only numbers that pass validation.
                            MainNumber = masterData.TelephoneNumber;
                            // The list is filled in a fixed order: telephone, mobile, home, home
                            // office. For example, a valid telephone number, an empty mobile
                            // number, an invalid home number and a valid home office number give
                            // two entries. Duplicate numbers are kept.
                            m_masterDataCallNumbers = new List<string>();

                            if (!string.IsNullOrEmpty(masterData.TelephoneNumber) && masterData.TelephoneNumber.IsValidPhoneNumber())
                            {
                                m_masterDataCallNumbers.Add(masterData.TelephoneNumber);
                            }

                            if (!string.IsNullOrEmpty(masterData.MobileTelephoneNumber) && masterData.MobileTelephoneNumber.IsValidPhoneNumber())
                            {
                                m_masterDataCallNumbers.Add(masterData.MobileTelephoneNumber);
                            }

                            if (!string.IsNullOrEmpty(masterData.HomePhoneNumber) && masterData.HomePhoneNumber.IsValidPhoneNumber())
                            {
                                m_masterDataCallNumbers.Add(masterData.HomePhoneNumber);
                            }

                            if (!string.IsNullOrEmpty(masterData.HomeOfficeNumber) && masterData.HomeOfficeNumber.IsValidPhoneNumber())
                            {
                                m_masterDataCallNumbers.Add(masterData.HomeOfficeNumber);
                            }

                            // MasterDataCallNumbers wraps a private field, so its change has to be
                            // raised by hand after the list is rebuilt.
                            RaisePropertyChanged(() => MasterDataCallNumbers);
                        }

                        if (conf.Voicemail != null)
                        {
                            // The list always holds one entry. It prefers the display number of
                            // the user's default voicemail number and falls back to the voicemail
                            // configuration's display number, and that entry may itself be null.
                            m_currentVoicemailNumbers = new List<string> { conf.Self?.DefaultVoicemailNumber != null ? conf.Self.DefaultVoicemailNumber.DisplayNumber : conf.Voicemail.VoiceMailNumberDisplay };
                            // This runs before m_isInitialized is set, so choosing the voicemail
                            // number here does not mark the view model dirty.
                            SelectedVoicemailNumber = m_currentVoicemailNumbers.First();

                            XPConfigLog.Main.TRACE($"SelectedVoicemailNumber={SelectedVoicemailNumber}. Display={conf.Voicemail.VoiceMailNumberDisplay}. E164={conf.Voicemail.VoiceMailNumberE164}. Info={conf.Voicemail.VoiceMailNumberInfo}");
                        }

                        var deviceConfig = conf.Device;

                        if (deviceConfig != null)
                        {
                            // Every value below is assigned before m_isInitialized is set, so none
                            // of them marks the view model dirty.
                            CanSaveDevices = deviceConfig.CanSaveDevices;
                            HasSoftphoneDesktopDevice = deviceConfig.HasSoftphoneDesktopDevice;

                            // Only visible devices are shown and saved. Hidden devices from the
                            // configuration never reach the collection.
                            Devices = new ATObservableCollection<XPDevice>(deviceConfig.Devices.Where(a_d => a_d.IsVisible), true);
                            SoftphoneParallelRinging = deviceConfig.SoftphoneParallelRinging;
                            SoftphoneAutoDeviceSelection = deviceConfig.SoftphoneAutoDeviceSelection;

                            // Attaching the collection here activates the item handlers registered
                            // in the constructor for every device it holds.
                            m_observer.AddCollectionSource(Devices, default(ATPropertyObserver.SourceReference));

                            // The result is taken from the filtered collection, so a hidden
                            // standalone device does not count.
                            IsAnyDeviceOnly = Devices.Any(a => a.IsAnyDeviceStandalone());
                            // This snapshot keeps each device's state as loaded. Cleanup clears
                            // it.
                            m_initialDevices = new List<XPDevice>(Devices.Count);

                            foreach (var dev in Devices)
                            {
                                if (dev.CanSetIsUsed)
                                {
                                    // Applies the same name-based used rule as the save, so the
                                    // snapshot records values that are already normalised.
                                    dev.IsUsed = !string.IsNullOrWhiteSpace(dev.DisplayName);
                                }
                                // Fresh XPDevice objects hold copies of the five watched values,
                                // so later edits to Devices do not change the snapshot.
                                m_initialDevices.Add(new XPDevice
                                {
                                    DisplayName = dev.DisplayName,
                                    DisplayNumber = dev.DisplayNumber,
                                    Symbol = dev.Symbol,
                                    IsUsed = dev.IsUsed,
                                    FollowMe = dev.FollowMe
                                });
                            }

                            // Like the other loaded values, these come from the visible devices
                            // and the device configuration only.
                            CanUseFollowMe = Devices.Any(a_d => a_d.CanSetFollowMe);
                            RaisePropertyChanged(() => CanUseFollowMe);
                            HasCTILine = deviceConfig.HasCTIDevice;
                            HasAnyDeviceLine = deviceConfig.HasFMCDevice;
                            RaisePropertyChanged(() => HasCTILine);

                            HasSoftphoneDevice = deviceConfig.HasSoftphoneDevice;
                            RaisePropertyChanged(() => HasSoftphoneDevice);

                            IsFmcSipSoftphoneConfigAvailable = deviceConfig.IsFmcSipSoftphoneConfigAvailable;

                            // The credentials are read only when the configuration reports them
                            // available. Otherwise both SIP properties stay null.
                            if (IsFmcSipSoftphoneConfigAvailable)
                            {
                                // A null result leaves both credentials null instead of failing.
                                var sipSoftphoneData = await deviceConfig.GetFMCSipSoftphoneDataAsync(false);
                                SipUserName = sipSoftphoneData?.UserName;
                                SipPassword = sipSoftphoneData?.Password;
                            }
                        }
                    }
                }

                // This is set only after every load step has succeeded. It is also set when
                // XPConfigModel.Instance is null, in which case nothing was loaded.
                m_isInitialized = true;

                XPConfigLog.Main.TRACE("CtrlDeviceManagerViewModel initialized");
            }
            catch (ATConnectionException cex)
            {
                // A connection failure leaves m_isInitialized false and reports the generic
                // no-connection text on the ErrorMessage token.
                XPConfigLog.Main.ERROR(cex);
                Messenger.Default.Send(
                    new Exception(Resource.Configuration_NoServerConnection) { Source = MessengerToken.Configuration.ToString() },
                    MessengerToken.ErrorMessage);
            }
            catch (Exception ex)
            {
                // Any other failure is logged and reported with a detailed message. The partly
                // loaded properties keep whatever values they reached.
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(
                    new Exception(ex.GetDetailedMessage(XPConfigLog.Main)) { Source = MessengerToken.Configuration.ToString() },
                    MessengerToken.ErrorMessage);
            }
        }

        #endregion

        #region private methods
        /// <summary>
        /// Called by the item observer for any watched device property. It does not check
        /// m_isInitialized.
        /// </summary>
        private void OnDevicesCollectionChanged(XPDevice a_device, PropertyChangedEventArgs a_e)
        {
            m_isDirty = true;
        }

        /// <summary>
        /// Works in two phases: first it maps the server's forwarding rules onto the Selected*
        /// properties, then it shows the dialog modally, and the call returns only after the dialog
        /// closes. Because m_isInitialized is normally already true, every loaded value that
        /// differs from the current one also sets m_isDirty.
        /// </summary>
        private void OpenExtendedSettings(Window a_owner)
        {
            try
            {
                // Clears any message left over from a previous opening.
                ErrorMessage = string.Empty;

                var conf = XPConfigModel.Instance.GetComponent<XPComponentConfiguration>();
                var deviceConfig = conf?.Device;

                // The softphone flags are refreshed on every opening, so later configuration
                // changes show up here.
                if (conf?.Device != null)
                {
                    HasSoftphoneDesktopDevice = conf.Device.HasSoftphoneDesktopDevice;
                    HasSoftphoneMobileDevice = conf.Device.HasSoftphoneMobileDevice;
                }

                // Uses the null-conditional operator, so a missing device configuration leaves
                // OneNumberIsDeactivated null.
                OneNumberIsDeactivated = deviceConfig?.OneNumberServiceDisabled;

                // The tuple holds the rule list in Item1 and the combined mode flags in Item2. A
                // null result skips all mapping, but the dialog still opens.
                var result = deviceConfig?.GetFMCForwarding();
                if (result != null)
                {
                    var forwardingRules = result.Item1;
                    var totalModes = result.Item2;

                    // Each mode flag switches on its Support* property. Properties already true
                    // stay true, because this code only assigns true.
                    if (totalModes.HasFlag(enumFeatureForwardFlags.FWDMODE_NOANSWER))
                    {
                        SupportFwdmodeNoAnswer = true;
                    }

                    if (totalModes.HasFlag(enumFeatureForwardFlags.FWDMODE_BUSY))
                    {
                        SupportFwdmodeBusy = true;
                    }

                    if (totalModes.HasFlag(enumFeatureForwardFlags.FWDMODE_BUSY_2))
                    {
                        SupportFwdmodeBusy2 = true;
                    }

                    if (totalModes.HasFlag(enumFeatureForwardFlags.FWDMODE_BUSY_3))
                    {
                        SupportFwdmodeBusy3 = true;
                    }

                    if (totalModes.HasFlag(enumFeatureForwardFlags.FWDMODE_UNAVAILABLE))
                    {
                        SupportFwdmodeUnavailable = true;
                    }

                    if (totalModes.HasFlag(enumFeatureForwardFlags.FWDMODE_UNAVAILABLE_2))
                    {
                        SupportFwdmodeUnavailable2 = true;
                    }

                    // When none of the six modes is supported, the dialog still opens and shows
                    // the no-features message.
                    if (!SupportFwdmodeNoAnswer && !SupportFwdmodeBusy && !SupportFwdmodeBusy2 && !SupportFwdmodeUnavailable && !SupportFwdmodeBusy3 && !SupportFwdmodeUnavailable2)
                    {
                        ErrorMessage = Resource.ConfigurationDevices_ExtendedNoFeaturesSupported;
                    }

                    // The first voicemail number is null when no voicemail configuration was
                    // loaded. The string checks beside each Equals below then prevent any
                    // Voicemail match.
                    var currentVoicemailNumber = CurrentVoicemailNumbers?.FirstOrDefault();

                    if (forwardingRules != null && forwardingRules.Any())
                    {
                        // Rules are mapped in list order. When several rules match the same mode
                        // and direction, the last one decides the property values.
                        foreach (var forwardingRule in forwardingRules)
                        {
                            if (forwardingRule.Mode.HasFlag(enumFeatureForwardFlags.FWDMODE_NOANSWER) && SupportFwdmodeNoAnswer)
                            {
                                // A stored delay of 0 is shown as 5. Any other value is copied as
                                // it is, so 45 stays 45.
                                SelectedForwardDelaySeconds = forwardingRule.Delay == 0 ? 5 : forwardingRule.Delay;

                                if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_INTERNAL))
                                {
                                    // A rule that is off loads as Aus. A non-empty forward number
                                    // checked afterwards still overrides that, so an off rule with
                                    // a number loads as Voicemail or Rufnummer.
                                    if (forwardingRule.State == enumFeatureStates.FEATURESTATE_OFF)
                                    {
                                        SelectedAnyDeviceForwardTargetInternalCalls = AnyDeviceForwardTarget.Aus;
                                    }

                                    // For a rule that is on but has no number, neither check
                                    // assigns a target, so the target keeps its previous value.
                                    if (!ATTCallNumber.IsNullOrEmpty(forwardingRule.ForwardNumber))
                                    {
                                        if (forwardingRule.ForwardNumber.Equals(currentVoicemailNumber) && !string.IsNullOrEmpty(currentVoicemailNumber))
                                        {
                                            SelectedAnyDeviceForwardTargetInternalCalls = AnyDeviceForwardTarget.Voicemail;
                                        }
                                        else
                                        {
                                            SelectedAnyDeviceForwardTargetInternalCalls = AnyDeviceForwardTarget.Rufnummer;
                                        }
                                    }

                                    // The number is copied whatever target was chosen, so
                                    // switching the dialog to Rufnummer shows the rule's current
                                    // number.
                                    SelectedForwardTargetInternalCallNumber = forwardingRule.ForwardNumber.GetCallNumber();
                                }

                                // The same mapping for rules flagged FWDFLAG_EXTERNAL. A rule
                                // flagged both internal and external fills both sets of
                                // properties.
                                if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_EXTERNAL))
                                {
                                    if (forwardingRule.State == enumFeatureStates.FEATURESTATE_OFF)
                                    {
                                        SelectedAnyDeviceForwardTargetExternalCalls = AnyDeviceForwardTarget.Aus;
                                    }

                                    if (!ATTCallNumber.IsNullOrEmpty(forwardingRule.ForwardNumber))
                                    {
                                        if (forwardingRule.ForwardNumber.Equals(currentVoicemailNumber) && !string.IsNullOrEmpty(currentVoicemailNumber))
                                        {
                                            SelectedAnyDeviceForwardTargetExternalCalls = AnyDeviceForwardTarget.Voicemail;
                                        }
                                        else
                                        {
                                            SelectedAnyDeviceForwardTargetExternalCalls = AnyDeviceForwardTarget.Rufnummer;
                                        }
                                    }

                                    SelectedForwardTargetExternalCallNumber = forwardingRule.ForwardNumber.GetCallNumber();
                                }
                            }

                            // Busy rules are mapped without looking at their State. A rule with
                            // FWDFLAG_REJECT loads as Abweisen and leaves the number properties as
                            // they were.
                            if (forwardingRule.Mode.HasFlag(enumFeatureForwardFlags.FWDMODE_BUSY) && SupportFwdmodeBusy)
                            {
                                if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_INTERNAL))
                                {
                                    if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_REJECT))
                                    {
                                        SelectedBusyTargetInternal = AnyDeviceBusyTarget.Abweisen;
                                    }
                                    else
                                    {
                                        if (forwardingRule.ForwardNumber.Equals(currentVoicemailNumber) && !string.IsNullOrEmpty(currentVoicemailNumber))
                                        {
                                            SelectedBusyTargetInternal = AnyDeviceBusyTarget.Voicemail;
                                        }
                                        else
                                        {
                                            SelectedBusyTargetInternal = AnyDeviceBusyTarget.Rufnummer;
                                        }
                                        // Assigning through the setter also overwrites both
                                        // internal unavailable numbers, because m_isInitialized is
                                        // already true.
                                        SelectedForwardBusyTargetInternalCallNumber = forwardingRule.ForwardNumber.GetCallNumber();
                                    }
                                }

                                if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_EXTERNAL))
                                {
                                    if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_REJECT))
                                    {
                                        SelectedBusyTargetExternal = AnyDeviceBusyTarget.Abweisen;
                                    }
                                    else
                                    {
                                        if (forwardingRule.ForwardNumber.Equals(currentVoicemailNumber) && !string.IsNullOrEmpty(currentVoicemailNumber))
                                        {
                                            SelectedBusyTargetExternal = AnyDeviceBusyTarget.Voicemail;
                                        }
                                        else
                                        {
                                            SelectedBusyTargetExternal = AnyDeviceBusyTarget.Rufnummer;
                                        }
                                        SelectedForwardBusyTargetExternalCallNumber = forwardingRule.ForwardNumber.GetCallNumber();
                                    }
                                }
                            }

                            // BUSY_2 fills the desktop softphone busy properties. FWDFLAG_REJECT
                            // is checked before FWDFLAG_CAMP_ON, so a rule carrying both loads as
                            // Abweisen.
                            if (forwardingRule.Mode.HasFlag(enumFeatureForwardFlags.FWDMODE_BUSY_2) && SupportFwdmodeBusy2)
                            {
                                if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_INTERNAL))
                                {
                                    if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_REJECT))
                                    {
                                        SelectedBusyTargetSoftphoneDesktopInternal = AnyDeviceBusySoftphoneTarget.Abweisen;
                                    }
                                    else if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_CAMP_ON))
                                    {
                                        SelectedBusyTargetSoftphoneDesktopInternal = AnyDeviceBusySoftphoneTarget.Anklopfen;
                                    }
                                    else
                                    {
                                        if (forwardingRule.ForwardNumber.Equals(currentVoicemailNumber) && !string.IsNullOrEmpty(currentVoicemailNumber))
                                        {
                                            SelectedBusyTargetSoftphoneDesktopInternal = AnyDeviceBusySoftphoneTarget.Voicemail;
                                        }
                                        else
                                        {
                                            SelectedBusyTargetSoftphoneDesktopInternal = AnyDeviceBusySoftphoneTarget.Rufnummer;
                                        }
                                        SelectedBusyTargetSoftphoneDesktopInternalCallNumber = forwardingRule.ForwardNumber.GetCallNumber();
                                    }
                                }

                                if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_EXTERNAL))
                                {
                                    if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_REJECT))
                                    {
                                        SelectedBusyTargetSoftphoneDesktopExternal = AnyDeviceBusySoftphoneTarget.Abweisen;
                                    }
                                    else if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_CAMP_ON))
                                    {
                                        SelectedBusyTargetSoftphoneDesktopExternal = AnyDeviceBusySoftphoneTarget.Anklopfen;
                                    }
                                    else
                                    {
                                        if (forwardingRule.ForwardNumber.Equals(currentVoicemailNumber) && !string.IsNullOrEmpty(currentVoicemailNumber))
                                        {
                                            SelectedBusyTargetSoftphoneDesktopExternal = AnyDeviceBusySoftphoneTarget.Voicemail;
                                        }
                                        else
                                        {
                                            SelectedBusyTargetSoftphoneDesktopExternal = AnyDeviceBusySoftphoneTarget.Rufnummer;
                                        }
                                        SelectedBusyTargetSoftphoneDesktopExternalCallNumber = forwardingRule.ForwardNumber.GetCallNumber();
                                    }
                                }
                            }


                            // BUSY_3 fills the mobile softphone busy properties. A number is
                            // copied only for rules that are neither rejected nor camp-on.
                            if (forwardingRule.Mode.HasFlag(enumFeatureForwardFlags.FWDMODE_BUSY_3) && SupportFwdmodeBusy3)
                            {
                                if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_INTERNAL))
                                {
                                    if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_REJECT))
                                    {
                                        SelectedBusyTargetSoftphoneMobileInternal = AnyDeviceBusySoftphoneMobileTarget.Abweisen;
                                    }
                                    else if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_CAMP_ON))
                                    {
                                        SelectedBusyTargetSoftphoneMobileInternal = AnyDeviceBusySoftphoneMobileTarget.Abweisen;
                                    }
                                    else
                                    {
                                        if (forwardingRule.ForwardNumber.Equals(currentVoicemailNumber) && !string.IsNullOrEmpty(currentVoicemailNumber))
                                        {
                                            SelectedBusyTargetSoftphoneMobileInternal = AnyDeviceBusySoftphoneMobileTarget.Voicemail;
                                        }
                                        else
                                        {
                                            SelectedBusyTargetSoftphoneMobileInternal = AnyDeviceBusySoftphoneMobileTarget.Rufnummer;
                                        }
                                        SelectedBusyTargetSoftphoneMobileInternalCallNumber = forwardingRule.ForwardNumber.GetCallNumber();
                                    }
                                }

                                if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_EXTERNAL))
                                {
                                    if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_REJECT))
                                    {
                                        SelectedBusyTargetSoftphoneMobileExternal = AnyDeviceBusySoftphoneMobileTarget.Abweisen;
                                    }
                                    else if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_CAMP_ON))
                                    {
                                        SelectedBusyTargetSoftphoneMobileExternal = AnyDeviceBusySoftphoneMobileTarget.Abweisen;
                                    }
                                    else
                                    {
                                        if (forwardingRule.ForwardNumber.Equals(currentVoicemailNumber) && !string.IsNullOrEmpty(currentVoicemailNumber))
                                        {
                                            SelectedBusyTargetSoftphoneMobileExternal = AnyDeviceBusySoftphoneMobileTarget.Voicemail;
                                        }
                                        else
                                        {
                                            SelectedBusyTargetSoftphoneMobileExternal = AnyDeviceBusySoftphoneMobileTarget.Rufnummer;
                                        }
                                        SelectedBusyTargetSoftphoneMobileExternalCallNumber = forwardingRule.ForwardNumber.GetCallNumber();
                                    }
                                }
                            }

                            // UNAVAILABLE fills the desktop softphone unavailable properties. A
                            // voicemail match is checked before FWDFLAG_REJECT, so a rejecting
                            // rule with the voicemail number loads as Voicemail.
                            if (forwardingRule.Mode.HasFlag(enumFeatureForwardFlags.FWDMODE_UNAVAILABLE) && SupportFwdmodeUnavailable)
                            {
                                if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_INTERNAL))
                                {
                                    if (forwardingRule.ForwardNumber.Equals(currentVoicemailNumber) && !string.IsNullOrEmpty(currentVoicemailNumber))
                                    {
                                        SelectedUnavailableTargetInternalSoftphoneDesktop = AnyDeviceUnavailableTarget.Voicemail;
                                    }
                                    else if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_REJECT))
                                    {
                                        SelectedUnavailableTargetInternalSoftphoneDesktop = AnyDeviceUnavailableTarget.Abweisen;
                                    }
                                    else
                                    {
                                        if (forwardingRule.ForwardNumber.Equals(currentVoicemailNumber) && !string.IsNullOrEmpty(currentVoicemailNumber))
                                        {
                                            SelectedUnavailableTargetInternalSoftphoneDesktop = AnyDeviceUnavailableTarget.Voicemail;
                                        }
                                        else
                                        {
                                            SelectedUnavailableTargetInternalSoftphoneDesktop = AnyDeviceUnavailableTarget.Rufnummer;
                                        }
                                        // The number is copied only on the non-reject,
                                        // non-voicemail path, so a voicemail rule leaves the
                                        // number property unchanged.
                                        SelectedUnavailableTargetSoftphoneDesktopInternalCallNumber = forwardingRule.ForwardNumber.GetCallNumber();
                                    }
                                }

                                if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_EXTERNAL))
                                {
                                    if (forwardingRule.ForwardNumber.Equals(currentVoicemailNumber) && !string.IsNullOrEmpty(currentVoicemailNumber))
                                    {
                                        SelectedUnavailableTargetSoftphoneDesktopExternal = AnyDeviceUnavailableTarget.Voicemail;
                                    }
                                    else if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_REJECT))
                                    {
                                        SelectedUnavailableTargetSoftphoneDesktopExternal = AnyDeviceUnavailableTarget.Abweisen;
                                    }
                                    else
                                    {
                                        if (forwardingRule.ForwardNumber.Equals(currentVoicemailNumber) && !string.IsNullOrEmpty(currentVoicemailNumber))
                                        {
                                            SelectedUnavailableTargetSoftphoneDesktopExternal = AnyDeviceUnavailableTarget.Voicemail;
                                        }
                                        else
                                        {
                                            SelectedUnavailableTargetSoftphoneDesktopExternal = AnyDeviceUnavailableTarget.Rufnummer;
                                        }
                                        SelectedUnavailableTargetSoftphoneDesktopExternalCallNumber = forwardingRule.ForwardNumber.GetCallNumber();
                                    }
                                }
                            }

                            // UNAVAILABLE_2 fills the mobile softphone unavailable properties with
                            // the same precedence as UNAVAILABLE.
                            if (forwardingRule.Mode.HasFlag(enumFeatureForwardFlags.FWDMODE_UNAVAILABLE_2) && SupportFwdmodeUnavailable2)
                            {
                                if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_INTERNAL))
                                {
                                    if (forwardingRule.ForwardNumber.Equals(currentVoicemailNumber) && !string.IsNullOrEmpty(currentVoicemailNumber))
                                    {
                                        SelectedUnavailableTargetInternalSoftphoneMobile = AnyDeviceUnavailableTarget.Voicemail;
                                    }
                                    else if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_REJECT))
                                    {
                                        SelectedUnavailableTargetInternalSoftphoneMobile = AnyDeviceUnavailableTarget.Abweisen;
                                    }
                                    else
                                    {
                                        if (forwardingRule.ForwardNumber.Equals(currentVoicemailNumber) && !string.IsNullOrEmpty(currentVoicemailNumber))
                                        {
                                            SelectedUnavailableTargetInternalSoftphoneMobile = AnyDeviceUnavailableTarget.Voicemail;
                                        }
                                        else
                                        {
                                            SelectedUnavailableTargetInternalSoftphoneMobile = AnyDeviceUnavailableTarget.Rufnummer;
                                        }
                                        SelectedUnavailableTargetSoftphoneMobileInternalCallNumber = forwardingRule.ForwardNumber.GetCallNumber();
                                    }
                                }

                                if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_EXTERNAL))
                                {
                                    if (forwardingRule.ForwardNumber.Equals(currentVoicemailNumber) && !string.IsNullOrEmpty(currentVoicemailNumber))
                                    {
                                        SelectedUnavailableTargetSoftphoneMobileExternal = AnyDeviceUnavailableTarget.Voicemail;
                                    }
                                    else if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_REJECT))
                                    {
                                        SelectedUnavailableTargetSoftphoneMobileExternal = AnyDeviceUnavailableTarget.Abweisen;
                                    }
                                    else
                                    {
                                        if (forwardingRule.ForwardNumber.Equals(currentVoicemailNumber) && !string.IsNullOrEmpty(currentVoicemailNumber))
                                        {
                                            SelectedUnavailableTargetSoftphoneMobileExternal = AnyDeviceUnavailableTarget.Voicemail;
                                        }
                                        else
                                        {
                                            SelectedUnavailableTargetSoftphoneMobileExternal = AnyDeviceUnavailableTarget.Rufnummer;
                                        }
                                        SelectedUnavailableTargetSoftphoneMobileExternalCallNumber = forwardingRule.ForwardNumber.GetCallNumber();
                                    }
                                }
                            }
                        }
                    }

                }

                // The dialog is bound to this view model, so its controls edit the properties
                // loaded above, and ShowDialog blocks until it closes.
                new ConfigurationExtendedAnyDeviceSettings { DataContext = this, Owner = a_owner }.ShowDialog();
            }
            catch (Exception ex)
            {
                // Any failure during mapping or while showing the dialog is reported on the
                // ErrorMessage token with a detailed message.
                Messenger.Default.Send(new Exception(ex.GetDetailedMessage(XPConfigLog.Main))
                { Source = MessengerToken.Configuration.ToString() },
                MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// This is the command handler, so it is async void. Every exception, including one from
        /// the awaited save, is caught inside and sent to the messenger.
        /// </summary>
        private async void SaveExtendedAnyDeviceSettingsData(Window a_window)
        {
            try
            {
                // Without recorded edits nothing is validated or saved, and the method goes
                // straight to closing the window.
                if (m_isDirty)
                {
                    ErrorMessage = string.Empty;
                    var conf = XPConfigModel.Instance.GetComponent<XPComponentConfiguration>();

                    if (conf?.Device != null)
                    {
                        var deviceConfig = conf.Device;
                        // Fresh rule objects are fetched, changed in place from the selections,
                        // and the whole list is saved. Rules of unsupported modes go back
                        // unchanged.
                        var allCallForwardings = deviceConfig.GetFMCForwarding()?.Item1;

                        // A null or empty rule list means there is nothing to save, and the window
                        // closes.
                        if (allCallForwardings != null && allCallForwardings.Any())
                        {
                            // Each rule can match several mode blocks below. They run in the order
                            // NOANSWER, BUSY, BUSY_2, BUSY_3, UNAVAILABLE, UNAVAILABLE_2.
                            foreach (var forwardingRule in allCallForwardings)
                            {
                                //FWDMODE_NOANSWER
                                if (forwardingRule.Mode.HasFlag(enumFeatureForwardFlags.FWDMODE_NOANSWER) && SupportFwdmodeNoAnswer)
                                {
                                    // The selected delay is written before the direction checks,
                                    // so rules flagged internal and rules flagged external get the
                                    // same value.
                                    forwardingRule.Delay = SelectedForwardDelaySeconds;

                                    if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_INTERNAL))
                                    {
                                        // Aus clears the number and switches the rule off.
                                        // Voicemail and Rufnummer switch it on with a number,
                                        // which is the reverse of the load mapping.
                                        if (SelectedAnyDeviceForwardTargetInternalCalls == AnyDeviceForwardTarget.Aus)
                                        {
                                            forwardingRule.ForwardNumber = null;
                                            forwardingRule.State = enumFeatureStates.FEATURESTATE_OFF;
                                        }

                                        // The selection checks are separate ifs rather than
                                        // else-ifs. Because the target holds a single value, at
                                        // most one of them applies.
                                        if (SelectedAnyDeviceForwardTargetInternalCalls == AnyDeviceForwardTarget.Voicemail)
                                        {
                                            if (string.IsNullOrEmpty(SelectedVoicemailNumber))
                                            {
                                                ErrorMessage = Resource.ConfigurationDevices_ExtendedEmptyNumber;
                                                // The break leaves the whole foreach loop. Rules
                                                // after this one are not processed, and because
                                                // ErrorMessage is now set, the save below is skipped
                                                // and the dialog stays open.
                                                break;
                                            }

                                            forwardingRule.ForwardNumber = new ATTCallNumber(SelectedVoicemailNumber);
                                            forwardingRule.State = enumFeatureStates.FEATURESTATE_ON;
                                        }

                                        if (SelectedAnyDeviceForwardTargetInternalCalls == AnyDeviceForwardTarget.Rufnummer)
                                        {
                                            if (string.IsNullOrEmpty(SelectedForwardTargetInternalCallNumber))
                                            {
                                                ErrorMessage = Resource.ConfigurationDevices_ExtendedEmptyNumber;
                                                break;
                                            }

                                            forwardingRule.ForwardNumber = new ATTCallNumber(SelectedForwardTargetInternalCallNumber);
                                            forwardingRule.State = enumFeatureStates.FEATURESTATE_ON;
                                        }

                                        // An empty resulting number passes this check, so Aus with
                                        // its null number is accepted. A Rufnummer entry such as
                                        // "abc" fails CheckPhoneNumber and stops the save with the
                                        // wrong-number message.
                                        if (!string.IsNullOrEmpty(forwardingRule.ForwardNumber.GetCallNumber())
                                            && !CheckPhoneNumber(forwardingRule.ForwardNumber.GetCallNumber()))
                                        {
                                            ErrorMessage = Resource.ConfigurationDevices_ExtendedWrongNumber;
                                            break;
                                        }
                                    }

                                    // External-call handling mirrors the internal block but reads
                                    // the external selection and number properties.
                                    if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_EXTERNAL))
                                    {
                                        if (SelectedAnyDeviceForwardTargetExternalCalls == AnyDeviceForwardTarget.Aus)
                                        {
                                            forwardingRule.ForwardNumber = null;
                                            forwardingRule.State = enumFeatureStates.FEATURESTATE_OFF;
                                        }

                                        if (SelectedAnyDeviceForwardTargetExternalCalls == AnyDeviceForwardTarget.Voicemail)
                                        {
                                            if (string.IsNullOrEmpty(SelectedVoicemailNumber))
                                            {
                                                ErrorMessage = Resource.ConfigurationDevices_ExtendedEmptyNumber;
                                                break;
                                            }

                                            forwardingRule.ForwardNumber = new ATTCallNumber(SelectedVoicemailNumber);
                                            forwardingRule.State = enumFeatureStates.FEATURESTATE_ON;
                                        }


                                        if (SelectedAnyDeviceForwardTargetExternalCalls == AnyDeviceForwardTarget.Rufnummer)
                                        {
                                            if (string.IsNullOrEmpty(SelectedForwardTargetExternalCallNumber))
                                            {
                                                ErrorMessage = Resource.ConfigurationDevices_ExtendedEmptyNumber;
                                                break;
                                            }

                                            forwardingRule.ForwardNumber = new ATTCallNumber(SelectedForwardTargetExternalCallNumber);
                                            forwardingRule.State = enumFeatureStates.FEATURESTATE_ON;
                                        }

                                        if (!string.IsNullOrEmpty(forwardingRule.ForwardNumber.GetCallNumber())
                                            && !CheckPhoneNumber(forwardingRule.ForwardNumber.GetCallNumber()))
                                        {
                                            ErrorMessage = Resource.ConfigurationDevices_ExtendedWrongNumber;
                                            break;
                                        }
                                    }
                                }

                                //FWDMODE_BUSY
                                if (forwardingRule.Mode.HasFlag(enumFeatureForwardFlags.FWDMODE_BUSY) && SupportFwdmodeBusy)
                                {
                                    // Busy rules are switched on whatever the selection is. The
                                    // target is expressed only through FWDFLAG_REJECT and the
                                    // forward number.
                                    if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_INTERNAL))
                                    {
                                        forwardingRule.State = enumFeatureStates.FEATURESTATE_ON;

                                        // Abweisen adds the reject flag and drops the number,
                                        // which is the reverse of loading a REJECT rule as
                                        // Abweisen.
                                        if (SelectedBusyTargetInternal == AnyDeviceBusyTarget.Abweisen)
                                        {
                                            forwardingRule.AddFlags(enumFeatureForwardFlags.FWDFLAG_REJECT);
                                            forwardingRule.ForwardNumber = null;
                                        }

                                        if (SelectedBusyTargetInternal == AnyDeviceBusyTarget.Voicemail)
                                        {
                                            if (string.IsNullOrEmpty(SelectedVoicemailNumber))
                                            {
                                                ErrorMessage = Resource.ConfigurationDevices_ExtendedEmptyNumber;
                                                break;
                                            }

                                            // Removing the reject flag before setting a number
                                            // keeps a rule from carrying both.
                                            forwardingRule.RemoveFlags(enumFeatureForwardFlags.FWDFLAG_REJECT);
                                            forwardingRule.ForwardNumber = new ATTCallNumber(SelectedVoicemailNumber);
                                        }

                                        if (SelectedBusyTargetInternal == AnyDeviceBusyTarget.Rufnummer)
                                        {
                                            if (string.IsNullOrEmpty(SelectedForwardBusyTargetInternalCallNumber))
                                            {
                                                ErrorMessage = Resource.ConfigurationDevices_ExtendedEmptyNumber;
                                                break;
                                            }

                                            forwardingRule.RemoveFlags(enumFeatureForwardFlags.FWDFLAG_REJECT);
                                            forwardingRule.ForwardNumber = new ATTCallNumber(SelectedForwardBusyTargetInternalCallNumber);
                                        }

                                        if (!string.IsNullOrEmpty(forwardingRule.ForwardNumber.GetCallNumber())
                                            && !CheckPhoneNumber(forwardingRule.ForwardNumber.GetCallNumber()))
                                        {
                                            ErrorMessage = Resource.ConfigurationDevices_ExtendedWrongNumber;
                                            break;
                                        }
                                    }

                                    // External busy rules follow the same mapping, using
                                    // SelectedBusyTargetExternal and its number.
                                    if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_EXTERNAL))
                                    {
                                        forwardingRule.State = enumFeatureStates.FEATURESTATE_ON;

                                        if (SelectedBusyTargetExternal == AnyDeviceBusyTarget.Abweisen)
                                        {
                                            forwardingRule.AddFlags(enumFeatureForwardFlags.FWDFLAG_REJECT);
                                            forwardingRule.ForwardNumber = null;
                                        }

                                        if (SelectedBusyTargetExternal == AnyDeviceBusyTarget.Voicemail)
                                        {
                                            if (string.IsNullOrEmpty(SelectedVoicemailNumber))
                                            {
                                                ErrorMessage = Resource.ConfigurationDevices_ExtendedEmptyNumber;
                                                break;
                                            }

                                            forwardingRule.RemoveFlags(enumFeatureForwardFlags.FWDFLAG_REJECT);
                                            forwardingRule.ForwardNumber = new ATTCallNumber(SelectedVoicemailNumber);
                                        }


                                        if (SelectedBusyTargetExternal == AnyDeviceBusyTarget.Rufnummer)
                                        {
                                            if (string.IsNullOrEmpty(SelectedForwardBusyTargetExternalCallNumber))
                                            {
                                                ErrorMessage = Resource.ConfigurationDevices_ExtendedEmptyNumber;
                                                break;
                                            }

                                            forwardingRule.RemoveFlags(enumFeatureForwardFlags.FWDFLAG_REJECT);
                                            forwardingRule.ForwardNumber = new ATTCallNumber(SelectedForwardBusyTargetExternalCallNumber);
                                        }

                                        if (!string.IsNullOrEmpty(forwardingRule.ForwardNumber.GetCallNumber())
                                            && !CheckPhoneNumber(forwardingRule.ForwardNumber.GetCallNumber()))
                                        {
                                            ErrorMessage = Resource.ConfigurationDevices_ExtendedWrongNumber;
                                            break;
                                        }
                                    }
                                }

                                //FWDMODE_BUSY2
                                if (forwardingRule.Mode.HasFlag(enumFeatureForwardFlags.FWDMODE_BUSY_2) && SupportFwdmodeBusy2)
                                {
                                    // For BUSY_2 every branch sets REJECT and CAMP_ON so that at
                                    // most one of them remains. For example, Anklopfen over a rule
                                    // that had REJECT ends with only CAMP_ON and no number.
                                    if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_INTERNAL))
                                    {
                                        forwardingRule.State = enumFeatureStates.FEATURESTATE_ON;

                                        if (SelectedBusyTargetSoftphoneDesktopInternal == AnyDeviceBusySoftphoneTarget.Abweisen)
                                        {
                                            forwardingRule.AddFlags(enumFeatureForwardFlags.FWDFLAG_REJECT);
                                            forwardingRule.RemoveFlags(enumFeatureForwardFlags.FWDFLAG_CAMP_ON);
                                            forwardingRule.ForwardNumber = null;
                                        }

                                        // Anklopfen is the only choice that adds FWDFLAG_CAMP_ON.
                                        // It exists only for the desktop softphone busy mode.
                                        if (SelectedBusyTargetSoftphoneDesktopInternal == AnyDeviceBusySoftphoneTarget.Anklopfen)
                                        {
                                            forwardingRule.AddFlags(enumFeatureForwardFlags.FWDFLAG_CAMP_ON);
                                            forwardingRule.RemoveFlags(enumFeatureForwardFlags.FWDFLAG_REJECT);
                                            forwardingRule.ForwardNumber = null;
                                        }

                                        if (SelectedBusyTargetSoftphoneDesktopInternal == AnyDeviceBusySoftphoneTarget.Voicemail)
                                        {
                                            if (string.IsNullOrEmpty(SelectedVoicemailNumber))
                                            {
                                                ErrorMessage = Resource.ConfigurationDevices_ExtendedEmptyNumber;
                                                break;
                                            }

                                            // Both flags are removed before the voicemail number
                                            // is set, so the rule becomes a plain forward.
                                            forwardingRule.RemoveFlags(enumFeatureForwardFlags.FWDFLAG_REJECT);
                                            forwardingRule.RemoveFlags(enumFeatureForwardFlags.FWDFLAG_CAMP_ON);
                                            forwardingRule.ForwardNumber = new ATTCallNumber(SelectedVoicemailNumber);
                                        }

                                        if (SelectedBusyTargetSoftphoneDesktopInternal == AnyDeviceBusySoftphoneTarget.Rufnummer)
                                        {
                                            if (string.IsNullOrEmpty(SelectedBusyTargetSoftphoneDesktopInternalCallNumber))
                                            {
                                                ErrorMessage = Resource.ConfigurationDevices_ExtendedEmptyNumber;
                                                break;
                                            }

                                            forwardingRule.RemoveFlags(enumFeatureForwardFlags.FWDFLAG_REJECT);
                                            forwardingRule.RemoveFlags(enumFeatureForwardFlags.FWDFLAG_CAMP_ON);
                                            forwardingRule.ForwardNumber = new ATTCallNumber(SelectedBusyTargetSoftphoneDesktopInternalCallNumber);
                                        }

                                        if (!string.IsNullOrEmpty(forwardingRule.ForwardNumber.GetCallNumber())
                                            && !CheckPhoneNumber(forwardingRule.ForwardNumber.GetCallNumber()))
                                        {
                                            ErrorMessage = Resource.ConfigurationDevices_ExtendedWrongNumber;
                                            break;
                                        }
                                    }

                                    if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_EXTERNAL))
                                    {
                                        forwardingRule.State = enumFeatureStates.FEATURESTATE_ON;

                                        if (SelectedBusyTargetSoftphoneDesktopExternal == AnyDeviceBusySoftphoneTarget.Abweisen)
                                        {
                                            forwardingRule.AddFlags(enumFeatureForwardFlags.FWDFLAG_REJECT);
                                            forwardingRule.RemoveFlags(enumFeatureForwardFlags.FWDFLAG_CAMP_ON);
                                            forwardingRule.ForwardNumber = null;
                                        }

                                        if (SelectedBusyTargetSoftphoneDesktopExternal == AnyDeviceBusySoftphoneTarget.Anklopfen)
                                        {
                                            forwardingRule.AddFlags(enumFeatureForwardFlags.FWDFLAG_CAMP_ON);
                                            forwardingRule.RemoveFlags(enumFeatureForwardFlags.FWDFLAG_REJECT);
                                            forwardingRule.ForwardNumber = null;
                                        }

                                        if (SelectedBusyTargetSoftphoneDesktopExternal == AnyDeviceBusySoftphoneTarget.Voicemail)
                                        {
                                            if (string.IsNullOrEmpty(SelectedVoicemailNumber))
                                            {
                                                ErrorMessage = Resource.ConfigurationDevices_ExtendedEmptyNumber;
                                                break;
                                            }

                                            forwardingRule.RemoveFlags(enumFeatureForwardFlags.FWDFLAG_REJECT);
                                            forwardingRule.RemoveFlags(enumFeatureForwardFlags.FWDFLAG_CAMP_ON);
                                            forwardingRule.ForwardNumber = new ATTCallNumber(SelectedVoicemailNumber);
                                        }


                                        if (SelectedBusyTargetSoftphoneDesktopExternal == AnyDeviceBusySoftphoneTarget.Rufnummer)
                                        {
                                            if (string.IsNullOrEmpty(SelectedBusyTargetSoftphoneDesktopExternalCallNumber))
                                            {
                                                ErrorMessage = Resource.ConfigurationDevices_ExtendedEmptyNumber;
                                                break;
                                            }

                                            forwardingRule.RemoveFlags(enumFeatureForwardFlags.FWDFLAG_REJECT);
                                            forwardingRule.RemoveFlags(enumFeatureForwardFlags.FWDFLAG_CAMP_ON);
                                            forwardingRule.ForwardNumber = new ATTCallNumber(SelectedBusyTargetSoftphoneDesktopExternalCallNumber);
                                        }

                                        if (!string.IsNullOrEmpty(forwardingRule.ForwardNumber.GetCallNumber())
                                            && !CheckPhoneNumber(forwardingRule.ForwardNumber.GetCallNumber()))
                                        {
                                            ErrorMessage = Resource.ConfigurationDevices_ExtendedWrongNumber;
                                            break;
                                        }
                                    }
                                }



                                //FWDMODE_BUSY3
                                if (forwardingRule.Mode.HasFlag(enumFeatureForwardFlags.FWDMODE_BUSY_3) && SupportFwdmodeBusy3)
                                {
                                    // BUSY_3 has no Anklopfen branch. Abweisen, Voicemail and
                                    // Rufnummer each remove FWDFLAG_CAMP_ON.
                                    if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_INTERNAL))
                                    {
                                        forwardingRule.State = enumFeatureStates.FEATURESTATE_ON;

                                        // Same reject handling as BUSY_2, but applied to the
                                        // mobile softphone internal selection.
                                        if (SelectedBusyTargetSoftphoneMobileInternal == AnyDeviceBusySoftphoneMobileTarget.Abweisen)
                                        {
                                            forwardingRule.AddFlags(enumFeatureForwardFlags.FWDFLAG_REJECT);
                                            forwardingRule.RemoveFlags(enumFeatureForwardFlags.FWDFLAG_CAMP_ON);
                                            forwardingRule.ForwardNumber = null;
                                        }

                                        if (SelectedBusyTargetSoftphoneMobileInternal == AnyDeviceBusySoftphoneMobileTarget.Voicemail)
                                        {
                                            if (string.IsNullOrEmpty(SelectedVoicemailNumber))
                                            {
                                                ErrorMessage = Resource.ConfigurationDevices_ExtendedEmptyNumber;
                                                break;
                                            }

                                            forwardingRule.RemoveFlags(enumFeatureForwardFlags.FWDFLAG_REJECT);
                                            forwardingRule.RemoveFlags(enumFeatureForwardFlags.FWDFLAG_CAMP_ON);
                                            forwardingRule.ForwardNumber = new ATTCallNumber(SelectedVoicemailNumber);
                                        }

                                        if (SelectedBusyTargetSoftphoneMobileInternal == AnyDeviceBusySoftphoneMobileTarget.Rufnummer)
                                        {
                                            if (string.IsNullOrEmpty(SelectedBusyTargetSoftphoneMobileInternalCallNumber))
                                            {
                                                ErrorMessage = Resource.ConfigurationDevices_ExtendedEmptyNumber;
                                                break;
                                            }

                                            forwardingRule.RemoveFlags(enumFeatureForwardFlags.FWDFLAG_REJECT);
                                            forwardingRule.RemoveFlags(enumFeatureForwardFlags.FWDFLAG_CAMP_ON);
                                            forwardingRule.ForwardNumber = new ATTCallNumber(SelectedBusyTargetSoftphoneMobileInternalCallNumber);
                                        }

                                        if (!string.IsNullOrEmpty(forwardingRule.ForwardNumber.GetCallNumber())
                                            && !CheckPhoneNumber(forwardingRule.ForwardNumber.GetCallNumber()))
                                        {
                                            ErrorMessage = Resource.ConfigurationDevices_ExtendedWrongNumber;
                                            break;
                                        }
                                    }

                                    if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_EXTERNAL))
                                    {
                                        forwardingRule.State = enumFeatureStates.FEATURESTATE_ON;

                                        if (SelectedBusyTargetSoftphoneMobileExternal == AnyDeviceBusySoftphoneMobileTarget.Abweisen)
                                        {
                                            forwardingRule.AddFlags(enumFeatureForwardFlags.FWDFLAG_REJECT);
                                            forwardingRule.RemoveFlags(enumFeatureForwardFlags.FWDFLAG_CAMP_ON);
                                            forwardingRule.ForwardNumber = null;
                                        }

                                        if (SelectedBusyTargetSoftphoneMobileExternal == AnyDeviceBusySoftphoneMobileTarget.Voicemail)
                                        {
                                            if (string.IsNullOrEmpty(SelectedVoicemailNumber))
                                            {
                                                ErrorMessage = Resource.ConfigurationDevices_ExtendedEmptyNumber;
                                                break;
                                            }

                                            forwardingRule.RemoveFlags(enumFeatureForwardFlags.FWDFLAG_REJECT);
                                            forwardingRule.RemoveFlags(enumFeatureForwardFlags.FWDFLAG_CAMP_ON);
                                            forwardingRule.ForwardNumber = new ATTCallNumber(SelectedVoicemailNumber);
                                        }


                                        if (SelectedBusyTargetSoftphoneMobileExternal == AnyDeviceBusySoftphoneMobileTarget.Rufnummer)
                                        {
                                            if (string.IsNullOrEmpty(SelectedBusyTargetSoftphoneMobileExternalCallNumber))
                                            {
                                                ErrorMessage = Resource.ConfigurationDevices_ExtendedEmptyNumber;
                                                break;
                                            }

                                            forwardingRule.RemoveFlags(enumFeatureForwardFlags.FWDFLAG_REJECT);
                                            forwardingRule.RemoveFlags(enumFeatureForwardFlags.FWDFLAG_CAMP_ON);
                                            forwardingRule.ForwardNumber = new ATTCallNumber(SelectedBusyTargetSoftphoneMobileExternalCallNumber);
                                        }

                                        if (!string.IsNullOrEmpty(forwardingRule.ForwardNumber.GetCallNumber())
                                            && !CheckPhoneNumber(forwardingRule.ForwardNumber.GetCallNumber()))
                                        {
                                            ErrorMessage = Resource.ConfigurationDevices_ExtendedWrongNumber;
                                            break;
                                        }
                                    }
                                }

                                //FWDMODE_UNAVAILABLE
                                if (forwardingRule.Mode.HasFlag(enumFeatureForwardFlags.FWDMODE_UNAVAILABLE) && SupportFwdmodeUnavailable)
                                {
                                    // UNAVAILABLE rules are switched on and handle only
                                    // FWDFLAG_REJECT. Camp-on does not apply here.
                                    if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_INTERNAL))
                                    {
                                        forwardingRule.State = enumFeatureStates.FEATURESTATE_ON;

                                        if (SelectedUnavailableTargetInternalSoftphoneDesktop == AnyDeviceUnavailableTarget.Abweisen)
                                        {
                                            // Abweisen keeps the rule on with the reject flag and
                                            // no number.
                                            forwardingRule.AddFlags(enumFeatureForwardFlags.FWDFLAG_REJECT);
                                            forwardingRule.ForwardNumber = null;
                                        }

                                        if (SelectedUnavailableTargetInternalSoftphoneDesktop == AnyDeviceUnavailableTarget.Voicemail)
                                        {
                                            if (string.IsNullOrEmpty(SelectedVoicemailNumber))
                                            {
                                                ErrorMessage = Resource.ConfigurationDevices_ExtendedEmptyNumber;
                                                break;
                                            }

                                            forwardingRule.RemoveFlags(enumFeatureForwardFlags.FWDFLAG_REJECT);
                                            forwardingRule.ForwardNumber = new ATTCallNumber(SelectedVoicemailNumber);
                                        }

                                        if (SelectedUnavailableTargetInternalSoftphoneDesktop == AnyDeviceUnavailableTarget.Rufnummer)
                                        {
                                            if (string.IsNullOrEmpty(SelectedUnavailableTargetSoftphoneDesktopInternalCallNumber))
                                            {
                                                ErrorMessage = Resource.ConfigurationDevices_ExtendedEmptyNumber;
                                                break;
                                            }

                                            forwardingRule.RemoveFlags(enumFeatureForwardFlags.FWDFLAG_REJECT);
                                            forwardingRule.ForwardNumber = new ATTCallNumber(SelectedUnavailableTargetSoftphoneDesktopInternalCallNumber);
                                        }

                                        if (!string.IsNullOrEmpty(forwardingRule.ForwardNumber.GetCallNumber())
                                            && !CheckPhoneNumber(forwardingRule.ForwardNumber.GetCallNumber()))
                                        {
                                            ErrorMessage = Resource.ConfigurationDevices_ExtendedWrongNumber;
                                            break;
                                        }
                                    }

                                    if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_EXTERNAL))
                                    {
                                        forwardingRule.State = enumFeatureStates.FEATURESTATE_ON;

                                        if (SelectedUnavailableTargetSoftphoneDesktopExternal == AnyDeviceUnavailableTarget.Abweisen)
                                        {
                                            forwardingRule.AddFlags(enumFeatureForwardFlags.FWDFLAG_REJECT);
                                            forwardingRule.ForwardNumber = null;
                                        }

                                        if (SelectedUnavailableTargetSoftphoneDesktopExternal == AnyDeviceUnavailableTarget.Voicemail)
                                        {
                                            if (string.IsNullOrEmpty(SelectedVoicemailNumber))
                                            {
                                                ErrorMessage = Resource.ConfigurationDevices_ExtendedEmptyNumber;
                                                break;
                                            }

                                            forwardingRule.RemoveFlags(enumFeatureForwardFlags.FWDFLAG_REJECT);
                                            forwardingRule.ForwardNumber = new ATTCallNumber(SelectedVoicemailNumber);
                                        }


                                        if (SelectedUnavailableTargetSoftphoneDesktopExternal == AnyDeviceUnavailableTarget.Rufnummer)
                                        {
                                            if (string.IsNullOrEmpty(SelectedUnavailableTargetSoftphoneDesktopExternalCallNumber))
                                            {
                                                ErrorMessage = Resource.ConfigurationDevices_ExtendedEmptyNumber;
                                                break;
                                            }

                                            forwardingRule.RemoveFlags(enumFeatureForwardFlags.FWDFLAG_REJECT);
                                            forwardingRule.ForwardNumber = new ATTCallNumber(SelectedUnavailableTargetSoftphoneDesktopExternalCallNumber);
                                        }

                                        if (!string.IsNullOrEmpty(forwardingRule.ForwardNumber.GetCallNumber())
                                            && !CheckPhoneNumber(forwardingRule.ForwardNumber.GetCallNumber()))
                                        {
                                            ErrorMessage = Resource.ConfigurationDevices_ExtendedWrongNumber;
                                            break;
                                        }
                                    }
                                }

                                //FWDMODE_UNAVAILABLE2
                                if (forwardingRule.Mode.HasFlag(enumFeatureForwardFlags.FWDMODE_UNAVAILABLE_2) && SupportFwdmodeUnavailable2)
                                {
                                    // UNAVAILABLE_2 repeats the UNAVAILABLE mapping, using the
                                    // mobile softphone selections and numbers.
                                    if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_INTERNAL))
                                    {
                                        forwardingRule.State = enumFeatureStates.FEATURESTATE_ON;

                                        if (SelectedUnavailableTargetInternalSoftphoneMobile == AnyDeviceUnavailableTarget.Abweisen)
                                        {
                                            forwardingRule.AddFlags(enumFeatureForwardFlags.FWDFLAG_REJECT);
                                            forwardingRule.ForwardNumber = null;
                                        }

                                        if (SelectedUnavailableTargetInternalSoftphoneMobile == AnyDeviceUnavailableTarget.Voicemail)
                                        {
                                            if (string.IsNullOrEmpty(SelectedVoicemailNumber))
                                            {
                                                ErrorMessage = Resource.ConfigurationDevices_ExtendedEmptyNumber;
                                                break;
                                            }

                                            forwardingRule.RemoveFlags(enumFeatureForwardFlags.FWDFLAG_REJECT);
                                            forwardingRule.ForwardNumber = new ATTCallNumber(SelectedVoicemailNumber);
                                        }

                                        if (SelectedUnavailableTargetInternalSoftphoneMobile == AnyDeviceUnavailableTarget.Rufnummer)
                                        {
                                            if (string.IsNullOrEmpty(SelectedUnavailableTargetSoftphoneMobileInternalCallNumber))
                                            {
                                                ErrorMessage = Resource.ConfigurationDevices_ExtendedEmptyNumber;
                                                break;
                                            }

                                            forwardingRule.RemoveFlags(enumFeatureForwardFlags.FWDFLAG_REJECT);
                                            forwardingRule.ForwardNumber = new ATTCallNumber(SelectedUnavailableTargetSoftphoneMobileInternalCallNumber);
                                        }

                                        if (!string.IsNullOrEmpty(forwardingRule.ForwardNumber.GetCallNumber())
                                            && !CheckPhoneNumber(forwardingRule.ForwardNumber.GetCallNumber()))
                                        {
                                            ErrorMessage = Resource.ConfigurationDevices_ExtendedWrongNumber;
                                            break;
                                        }
                                    }

                                    if (forwardingRule.Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_EXTERNAL))
                                    {
                                        forwardingRule.State = enumFeatureStates.FEATURESTATE_ON;

                                        if (SelectedUnavailableTargetSoftphoneMobileExternal == AnyDeviceUnavailableTarget.Abweisen)
                                        {
                                            forwardingRule.AddFlags(enumFeatureForwardFlags.FWDFLAG_REJECT);
                                            forwardingRule.ForwardNumber = null;
                                        }

                                        if (SelectedUnavailableTargetSoftphoneMobileExternal == AnyDeviceUnavailableTarget.Voicemail)
                                        {
                                            if (string.IsNullOrEmpty(SelectedVoicemailNumber))
                                            {
                                                ErrorMessage = Resource.ConfigurationDevices_ExtendedEmptyNumber;
                                                break;
                                            }

                                            forwardingRule.RemoveFlags(enumFeatureForwardFlags.FWDFLAG_REJECT);
                                            forwardingRule.ForwardNumber = new ATTCallNumber(SelectedVoicemailNumber);
                                        }


                                        if (SelectedUnavailableTargetSoftphoneMobileExternal == AnyDeviceUnavailableTarget.Rufnummer)
                                        {
                                            if (string.IsNullOrEmpty(SelectedUnavailableTargetSoftphoneMobileExternalCallNumber))
                                            {
                                                ErrorMessage = Resource.ConfigurationDevices_ExtendedEmptyNumber;
                                                break;
                                            }

                                            forwardingRule.RemoveFlags(enumFeatureForwardFlags.FWDFLAG_REJECT);
                                            forwardingRule.ForwardNumber = new ATTCallNumber(SelectedUnavailableTargetSoftphoneMobileExternalCallNumber);
                                        }

                                        if (!string.IsNullOrEmpty(forwardingRule.ForwardNumber.GetCallNumber())
                                            && !CheckPhoneNumber(forwardingRule.ForwardNumber.GetCallNumber()))
                                        {
                                            ErrorMessage = Resource.ConfigurationDevices_ExtendedWrongNumber;
                                            break;
                                        }
                                    }
                                }
                            }

                            // The list is saved only when every rule passed its checks. Any
                            // message set in the loop means nothing is written.
                            if (string.IsNullOrEmpty(ErrorMessage))
                            {
                                // Awaited so that a failing save reaches the catch below and the
                                // window stays open.
                                await deviceConfig.SaveFMCForwardingAsync(allCallForwardings);
                            }
                        }
                    }
                }

                // The window closes only when no message is pending. Otherwise it stays open with
                // ErrorMessage shown.
                if (a_window != null && string.IsNullOrEmpty(ErrorMessage))
                {
                    a_window.Close();
                }
            }
            catch (Exception ex)
            {
                // Errors from fetching, mapping or saving are reported on the ErrorMessage token,
                // and the window is left open.
                Messenger.Default.Send(new Exception(ex.GetDetailedMessage(XPConfigLog.Main))
                { Source = MessengerToken.Configuration.ToString() },
                MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Callers check that the number is non-empty first. Validation itself is done entirely by
        /// IsValidPhoneNumber.
        /// </summary>
        private static bool CheckPhoneNumber(string a_value)
        {
            return a_value.IsValidPhoneNumber();
        }

        /// <summary>
        /// Cleanup the view model's properties
        /// </summary>
        public override void Cleanup()
        {
            // Unregisters the bool handler added in the constructor, so Configuration messages no
            // longer reach this instance.
            Messenger.Default.Unregister<bool>(this, MessengerToken.Configuration);

            // Disposing the observer removes the per-device dirty handlers.
            m_observer.SafeDispose();
            m_initialDevices?.Clear();

            // The base MvvmLight cleanup runs after this class's own teardown.
            base.Cleanup();

            XPConfigLog.Main.TRACE("CtrlDeviceManagerViewModel cleaned up");
        }

        #endregion

        #region private fields

        /// <summary>
        /// A single shared read-only list, in the order the selector shows the options.
        /// </summary>
        private static readonly IReadOnlyList<ATTFmcAutoDeviceSelection> m_softphoneAutoDeviceSelectionValues = new List<ATTFmcAutoDeviceSelection>()
        {
            ATTFmcAutoDeviceSelection.Off,
            ATTFmcAutoDeviceSelection.SoftphoneDesktopOfflineToMobile,
            ATTFmcAutoDeviceSelection.SoftphoneDesktopToMobile,
            ATTFmcAutoDeviceSelection.SoftphoneMobileToDesktop,
            ATTFmcAutoDeviceSelection.SoftphoneDialed
        }.AsReadOnly();

        /// <summary>
        /// Backing field for Devices, which is null until InitializeAsync loads the device
        /// configuration.
        /// </summary>
        private ATObservableCollection<XPDevice> m_devices;

        /// <summary>
        /// Command object for open extended settings
        /// </summary>
        private ICommand m_openExtendedSettingsCommand;

        private ICommand m_saveExtendedAnyDeviceSettingsDataCommand;

        /// <summary>
        /// Set by the editable setters after initialization and by the device observer. Only the
        /// Configuration save clears it; the extended save reads it but leaves it set.
        /// </summary>
        private bool m_isDirty;
        /// <summary>
        /// Set at the end of a successful InitializeAsync. It makes later calls return at once and
        /// allows setters to mark edits.
        /// </summary>
        private bool m_isInitialized;
        /// <summary>
        /// Backing field for IsAnyDeviceOnly.
        /// </summary>
        private bool m_isAnydeviceOnly;

        /// <summary>
        /// A value copy of the visible devices as loaded. Cleanup clears it.
        /// </summary>
        private IList<XPDevice> m_initialDevices;

        private bool m_canUseFollowMe;
        private bool m_canSaveDevices;
        private bool m_hasCTILine;
        private bool m_hasAnyDeviceLine;

        private bool m_hasSoftphoneDevice;

        private AnyDeviceForwardTarget m_selectedAnyDeviceForwardTargetInternalCalls;
        private AnyDeviceForwardTarget m_selectedAnyDeviceForwardTargetExternalCalls;

        /// <summary>
        /// Null until master data is loaded. After that it holds only the numbers that passed
        /// validation.
        /// </summary>
        private List<string> m_masterDataCallNumbers;
        /// <summary>
        /// Either four or six delay values, depending on the client template setting read in
        /// InitializeAsync.
        /// </summary>
        private List<int> m_forwardDelaySeconds;

        /// <summary>
        /// Holds one entry once a voicemail configuration has been loaded.
        /// </summary>
        private List<string> m_currentVoicemailNumbers;
        private string m_selectedForwardTargetInternalCallNumber;
        private string m_selectedForwardTargetExternalCallNumber;

        private AnyDeviceBusyTarget m_selectedBusyTargetInternal;
        private AnyDeviceBusyTarget m_selectedBusyTargetExternal;

        private AnyDeviceUnavailableTarget m_selectedUnavailableTargetInternalSoftphoneDesktop;
        private AnyDeviceUnavailableTarget m_selectedUnavailableTargetInternalSoftphoneMobile;
        private AnyDeviceUnavailableTarget m_selectedUnavailableTargetSoftphoneDesktopExternal;
        private AnyDeviceUnavailableTarget m_selectedUnavailableTargetSoftphoneMobileExternal;

        private string m_selectedVoicemailNumber;

        private string m_mainNumber;
        /// <summary>
        /// Holds 0 until a NOANSWER rule is loaded, and 5 when that rule's stored delay is 0.
        /// </summary>
        private int m_selectedForwardDelaySeconds;
        private string m_selectedForwardBusyTargetInternalCallNumber;
        private string m_selectedForwardBusyTargetExternalCallNumber;
        private string m_selectedBusyTargetSoftphoneDesktopInternalCallNumber;
        private string m_selectedBusyTargetSoftphoneMobileInternalCallNumber;
        private string m_selectedBusyTargetSoftphoneDesktopExternalCallNumber;
        private string m_selectedBusyTargetSoftphoneMobileExternalCallNumber;
        private string m_selectedUnavailableTargetSoftphoneDesktopInternalCallNumber;
        private string m_selectedUnavailableTargetSoftphoneMobileInternalCallNumber;
        private string m_selectedUnavailableTargetSoftphoneDesktopExternalCallNumber;
        private string m_selectedUnavailableTargetSoftphoneMobileExternalCallNumber;
        /// <summary>
        /// Backing field for ErrorMessage. Whether it is empty is what gates both saving and
        /// closing in the extended save.
        /// </summary>
        private string m_errorMessage;

        /// <summary>
        /// These six flags gate the mapping of each forwarding mode in both directions.
        /// </summary>
        private bool m_supportFwdmodeNoAnswer;
        private bool m_supportFwdmodeBusy;
        private bool m_supportFwdmodeBusy2;
        private bool m_supportFwdmodeBusy3;
        private bool m_supportFwdmodeUnavailable;
        private bool m_supportFwdmodeUnavailable2;

        /// <summary>
        /// The desktop fields use AnyDeviceBusySoftphoneTarget, which includes Anklopfen. The
        /// mobile fields use AnyDeviceBusySoftphoneMobileTarget.
        /// </summary>
        private AnyDeviceBusySoftphoneTarget m_selectedBusyTargetSoftphoneDesktopInternal;
        private AnyDeviceBusySoftphoneMobileTarget m_selectedBusyTargetSoftphoneMobileInternal;
        private AnyDeviceBusySoftphoneTarget m_selectedBusyTargetSoftphoneDesktopExternal;
        private AnyDeviceBusySoftphoneMobileTarget m_selectedBusyTargetSoftphoneMobileExternal;
        /// <summary>
        /// Backing fields for the SIP credentials, filled only when the configuration reports them
        /// available.
        /// </summary>
        private string m_sipUserName;
        private string m_sipPassword;
        private bool m_isFmcSipSoftphoneConfigAvailable;
        /// <summary>
        /// The nullable fields start as null, so the first loaded non-null value differs from them.
        /// </summary>
        private bool? m_oneNumberIsDeactivated;
        private bool? m_softphoneParallelRinging;
        private ATTFmcAutoDeviceSelection? m_softphoneAutoDeviceSelection;

        private bool m_hasSoftphoneDesktopDevice;
        private bool m_hasSoftphoneMobileDevice;

        /// <summary>
        /// Captures the synchronization context current when the instance is created and passes it
        /// to the property observer.
        /// </summary>
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Default, SynchronizationContext.Current);

        #endregion
    }
}

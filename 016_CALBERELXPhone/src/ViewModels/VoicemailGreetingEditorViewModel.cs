/*
 * Drives a WPF editor for voicemail announcements: it lists the announcements from the voicemail
 * configuration, loads the selected one into description, DTMF key and default-action properties,
 * and writes them back on save. Setting Tuple supplies the logger, configuration and client and
 * starts Initialize, which builds the list and preselects the announcement named in the tuple;
 * later selection changes go through ActiveAnnouncement, which may prompt to save pending edits
 * and then reloads values. Play, record and cancel commands drive phone calls through dialog
 * objects, either a personal announcement or the own-name recorder with a central announcement.
 * Their OnChanged reports feed back into the shared _canExecute flags, visibility properties and
 * RecordPhase. A list of recently used numbers, kept in client data and committed through
 * snapshots, supplies the number those calls dial.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.Collection;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.UMS;
using CALBEREL.Atlas.User;
using CALBEREL.Atlas.Log;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.Views;
using CALBEREL.XPhone.ViewControllerMessages;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Win32;

namespace CALBEREL.XPhone.ViewModels
{
    /// <summary>
    /// Sealed MVVM Light view model; RaisePropertyChanged and Cleanup come from ViewModelBase.
    /// Bound state sits in private fields behind change-notifying properties, while command
    /// availability lives in plain bool fields that RelayCommand predicates read, so any change to
    /// them needs CommandManager.InvalidateRequerySuggested before buttons refresh.
    /// </summary>
    internal sealed class VoicemailGreetingEditorViewModel : ViewModelBase
    {
        #region Private Variables


        // main log
        private IATLog _logger;

        /// <summary>
        /// Pending-edit flag. Only the IsDirty setter raises it; Save, SaveChangesPrompt and the
        /// configuration message handler clear it directly through the field, because the public
        /// setter cannot lower it.
        /// </summary>
        private bool _isDirty;

        /// <summary>
        /// Client model, set from Tuple.Item4; XPhoneCommandManager reads its command manager, so
        /// the file context menu works only after Tuple has been assigned.
        /// </summary>
        private XPhoneClient _model;

        /// <summary>
        /// Item1 logger, Item2 configuration and Item4 client are copied to fields by the Tuple
        /// setter; Item3 is read directly by Initialize to choose the announcement that starts
        /// selected and where the first null list entry goes.
        /// </summary>
        private Tuple<IATLog, XPComponentConfiguration, UMSVoicemailAnnouncement, XPhoneClient> _tuple;

        /// <summary>
        /// List bound to the view. Initialize fills it with null entries mixed in; Save replaces it
        /// with the configuration list as returned.
        /// </summary>
        private ATReadOnlyObservableCollectionVM<UMSVoicemailAnnouncement> _announcements;

        /// <summary>
        /// Selected announcement; its IsPersonalAnnouncement flag decides, through
        /// IsCentralAnnouncement, which dialog objects the play, record, save and download calls
        /// use.
        /// </summary>
        private UMSVoicemailAnnouncement _activeAnnouncement;
        private bool _prompt2NameActive;

        /// <summary>
        /// Copied from the voicemail user settings in central mode; OnChanged reads it to decide on
        /// phase 12.
        /// </summary>
        private bool _isNameRecorded;

        // keys

        private ExtendedDtmfKey _key0;

        private ExtendedDtmfKey _key1;

        private ExtendedDtmfKey _key2;

        private ExtendedDtmfKey _key3;

        private ExtendedDtmfKey _key4;

        private ExtendedDtmfKey _key5;

        private ExtendedDtmfKey _key6;

        private ExtendedDtmfKey _key7;

        private ExtendedDtmfKey _key8;

        private ExtendedDtmfKey _key9;

        private ExtendedDtmfKey _personalKey1;

        private ExtendedDtmfKey _defaultAction;

        private ExtendedDtmfKey _personalDefaultAction;

        private XPVoicemailConfiguration _voicemailConfig;

        private XPComponentConfiguration _config;

        private string _announcementDescription;

        private string _userMobilenumber;

        private string _userHomeofficenumber;

        private string _userPrivatenumber;

        /// <summary>
        /// True when the selected announcement is not personal; set in Initialize and
        /// GetAnnouncementValues and read by every call method to pick its dialog objects.
        /// </summary>
        private bool _isCentralAnnouncement;

        private double _screenResolutionHeight;

        /// <summary>
        /// After the constructor this refers to the same list object as _myActionList, so the
        /// number-bearing names written by the Tuple setter appear through both fields.
        /// </summary>
        private IList<ExtendedDtmfAction> _announcementActionList;

        /// <summary>
        /// Action id chosen for personal key 1; Save turns ids 1 to 7 into a DTMF action and
        /// destination (1 inactive exit, 2 exit, 3 record, 4 custom transfer, 5 home office, 6
        /// mobile, 7 private).
        /// </summary>
        private int _selectedAnnouncementActionId;

        private IList<ExtendedDtmfAction> _myActionList;

        /// <summary>
        /// Chosen no-input action for a personal announcement; only ids 2 (exit) and 3 (record)
        /// give an action in Save, any other id leaves the action empty.
        /// </summary>
        private int _selectedDefaultAnnouncementActionId;

        private IList<ExtendedDtmfAction> _announcementDefaultActionList;

        /// <summary>
        /// Raw bytes of the WAV file picked in Upload; nothing is sent until Save, and only while
        /// uploadAnnouncement is true.
        /// </summary>
        private byte[] AnnouncementToUpload;

        /// <summary>
        /// Set by Upload and cleared by GetAnnouncementValues, Record, SaveChangesPrompt and the
        /// finally block of Save, so switching announcements or recording drops a picked file.
        /// </summary>
        private bool uploadAnnouncement;

        private string _statusMessage;

        private string _errorMessage;

        private bool _announcementValuesLoaded;

        private bool _isAnnouncementPlaybackActive;

        private bool _isPlaybackActive;

        private bool _isConfigured;

        /// <summary>
        /// Re-entry guard for the async Save; a second call while the first is still awaiting
        /// returns at once.
        /// </summary>
        private bool _saveProcessInProgress;

        private ICommand _openPlaybackGreetingCommand;

        private ICommand _openOwnNameRecorderCommand;

        private ICommand _saveVoicemailGreetingCommand;

        private ICommand _openPrivateAnnouncmentRecorderCommand;

        private ICommand _cancelCommand;

        private ICommand _listenToNameOrAnnouncementCommand;

        private ICommand _playbackCentralAnnouncementCommand;

        private ICommand _openVoicemailFileContextMenuCommand;

        /// <summary>
        /// Predicate of SaveVoicemailGreetingCommand; IsPlayOrRecordActive sets it to its own
        /// inverse, so saving settings is blocked while a call runs.
        /// </summary>
        private bool _canExecuteSaveGreeting;

        private string _audioFormat;

        /// <summary>
        /// The _canExecute flags are read by command predicates and OnBeforeExecute; most writes go
        /// through DispatcherHelper so they happen on the UI thread.
        /// </summary>
        private bool _canExecuteUpload;

        private bool _canExecuteDownload;

        private bool _canExecutePlayback;

        private bool _canExecuteRecord;

        private bool _canExecuteStopRecording;

        private bool _canExecuteHangUp;

        /// <summary>
        /// Mirrors the Save button state reported through OnChanged. While true, Playback and
        /// Record send DTMF keys 1 or 2 into the running session instead of starting a new call.
        /// </summary>
        private bool _canExecuteSave;

        private ICommand _uploadCommand;

        private ICommand _downloadCommand;

        private ICommand _playbackCommand;

        private ICommand _recordCommand;

        private ICommand _stopRecordingCommand;

        private ICommand _hangUpCommand;

        private ICommand _recordAgainCommand;

        private ICommand _saveRecordCommand;

        private ICommand _playAnnouncementAgainCommand;

        private ICommand _playbackCancelCommand;

        private bool _isPlaybackVisible;

        private bool _isRecordVisible;

        private bool _isStopRecordingVisible;

        private bool _isHangUpVisible;

        /// <summary>
        /// Set by StopRecording and cleared when a recording starts; OnChanged uses it to choose
        /// phase 3 on recording-finished and to skip the reset on job-finished.
        /// </summary>
        private bool _stopButtonClicked;

        /// <summary>
        /// Set once a recording is saved; OnChanged skips phase 9 when a recording ends after a
        /// save.
        /// </summary>
        private bool _saveButtonClicked;

        /// <summary>
        /// Recent numbers from client data; UpdateLruList seeds it with the master telephone number
        /// when it is empty.
        /// </summary>
        private ATLeastRecentlyUsedList<string> _lastVmCalledLru;

        private string _phoneNumberForAnnouncement;

        /// <summary>
        /// Indexed copy of _lastVmCalledLru; its first entry is what PhoneNumberForAnnouncement
        /// returns and what every call dials.
        /// </summary>
        private List<VoicemailLruItem> _myLruList;

        /// <summary>
        /// Dialog object for a personal announcement; used for play, record, upload, download and
        /// DTMF keys while IsCentralAnnouncement is false.
        /// </summary>
        private XPVoicemailDlgModifyPersonalAnnouncement _personalAnnouncement;

        /// <summary>
        /// Dialog object for a central announcement; used for central playback, saving DTMF
        /// destinations and, next to _recordOwnName, for cancel and some DTMF keys.
        /// </summary>
        private XPVoicemailDlgModifyCentralAnnouncement _centralAnnouncement;

        /// <summary>
        /// Own-name recorder used in central mode for record, play, upload, download and most DTMF
        /// keys.
        /// </summary>
        private XPVoicemailDlgRecordUserName _recordOwnName;

        /// <summary>
        /// True while a phone call for play or record is marked running; its setter also drives
        /// _canExecuteSaveGreeting.
        /// </summary>
        private bool _isPlayOrRecordActive;

        /// <summary>
        /// Phase 0 - none
        /// Phase 1 - user was in recording and is not allowed to edit, play and save
        /// </summary>
        private int _recordPhase;
        #endregion Private Variables

        #region Constructor

        /// <summary>
        /// Builds the action lists and subscribes to bool messages on the Configuration token; data
        /// loading waits until Tuple is set.
        /// </summary>
        public VoicemailGreetingEditorViewModel()
        {
            // Ids 1 to 7 are the values Save switches on and SetExtendedDtmfKey produces; keep the
            // three in step when adding an action.
            _myActionList = new List<ExtendedDtmfAction>();
            _myActionList.Add(new ExtendedDtmfAction { Id = 1, Name = Resource.ConfigurationVoicemail_GreetingEditorNoAction });
            _myActionList.Add(new ExtendedDtmfAction { Id = 2, Name = Resource.ConfigurationVoicemail_GreetingEditorHangUp });
            _myActionList.Add(new ExtendedDtmfAction { Id = 3, Name = Resource.ConfigurationVoicemail_GreetingEditorRecord });
            _myActionList.Add(new ExtendedDtmfAction { Id = 4, Name = Resource.ConfigurationVoicemail_GreetingEditorTransferToCustomnumber });
            _myActionList.Add(new ExtendedDtmfAction { Id = 5, Name = Resource.ConfigurationVoicemail_GreetingEditorTransferToHomeofficenumber });
            _myActionList.Add(new ExtendedDtmfAction { Id = 6, Name = Resource.ConfigurationVoicemail_GreetingEditorTransferToMobilenumber });
            _myActionList.Add(new ExtendedDtmfAction { Id = 7, Name = Resource.ConfigurationVoicemail_GreetingEditorTransferToPrivatenumber });

            _announcementActionList = new List<ExtendedDtmfAction>();
            // The list allocated on the previous line is replaced at once; both fields now share
            // one list.
            _announcementActionList = _myActionList;

            // The no-input action offers only hang up and record, the two ids Save maps for the
            // personal default action.
            var keyAction = new List<ExtendedDtmfAction>();
            keyAction.Add(new ExtendedDtmfAction { Id = 2, Name = Resource.ConfigurationVoicemail_GreetingEditorHangUp });
            keyAction.Add(new ExtendedDtmfAction { Id = 3, Name = Resource.ConfigurationVoicemail_GreetingEditorRecord });

            _announcementDefaultActionList = new List<ExtendedDtmfAction>();
            _announcementDefaultActionList = keyAction;

            // Primary screen height, read once here; the getter subtracts 40 from larger values.
            ScreenResolutionHeight = SystemParameters.PrimaryScreenHeight;

            // Each bool message on the Configuration token is answered by sending this view model
            // back on the same token; an error is logged and the exception sent instead.
            Messenger.Default.Register<bool>(this, MessengerToken.Configuration, o =>
            {
                try
                {
                    // A true message discards pending edits without saving; false leaves _isDirty
                    // as it is.
                    if (o && _isDirty)
                    {
                        _isDirty = false;
                    }
                    Messenger.Default.Send(this, MessengerToken.Configuration);
                }
                catch (Exception x)
                {
                    XPConfigLog.Main.ERROR(x);

                    // The inner exception is sent when present, otherwise the caught one.
                    Messenger.Default.Send((x.InnerException) ?? x, MessengerToken.Configuration);
                }
            });
        }
        #endregion Constructor

        #region Public Variables

        /// <summary>
        /// Tuple to transmit references
        /// </summary>
        public Tuple<IATLog, XPComponentConfiguration, UMSVoicemailAnnouncement, XPhoneClient> Tuple
        {
            get { return _tuple; }
            set
            {
                // Tuple.Equals compares the four items, so a new tuple holding the same references
                // is ignored and Initialize does not run again.
                if (Equals(_tuple, value)) return;

                _tuple = value;

                // A null tuple is stored but leaves the previous logger, configuration and model
                // in place.
                if (_tuple != null)
                {
                    _logger = _tuple.Item1;
                    _config = _tuple.Item2;
                    _model = _tuple.Item4;

                    // Missing numbers fall back to the not-configured resource text, which then
                    // appears in action names and DTMF destination texts.
                    _userMobilenumber = string.IsNullOrEmpty(_config.MasterData.MobileTelephoneNumber) ? Resource.ConfigurationVoicemail_NotConfigured : _config.MasterData.MobileTelephoneNumber;

                    _userHomeofficenumber = string.IsNullOrEmpty(_config.MasterData.HomeOfficeNumber) ? Resource.ConfigurationVoicemail_NotConfigured : _config.MasterData.HomeOfficeNumber;

                    _userPrivatenumber = string.IsNullOrEmpty(_config.MasterData.HomePhoneNumber) ? Resource.ConfigurationVoicemail_NotConfigured : _config.MasterData.HomePhoneNumber;

                    // Renames actions 5, 6 and 7 to include the number, e.g. the mobile entry
                    // becomes the mobile resource text, a space and the user's mobile number. Each
                    // name is rebuilt from the resource text, so repeated assignments do not stack
                    // numbers.
                    var homeOfficeAction = _announcementActionList.Select(s => s).FirstOrDefault(s => s.Id == 5);
                    if (homeOfficeAction != null)
                        homeOfficeAction.Name = string.Format("{0} {1}", Resource.ConfigurationVoicemail_GreetingEditorTransferToHomeofficenumber, _userHomeofficenumber);

                    var mobileAction = _announcementActionList.Select(s => s).FirstOrDefault(s => s.Id == 6);
                    if (mobileAction != null)
                        mobileAction.Name = string.Format("{0} {1}", Resource.ConfigurationVoicemail_GreetingEditorTransferToMobilenumber, _userMobilenumber);

                    var privateAction = _announcementActionList.Select(s => s).FirstOrDefault(s => s.Id == 7);
                    if (privateAction != null)
                        privateAction.Name = string.Format("{0} {1}", Resource.ConfigurationVoicemail_GreetingEditorTransferToPrivatenumber, _userPrivatenumber);

                    // Initialize is async void: it returns at its first await and finishes loading
                    // later.
                    if (_config != null)
                    {
                        Initialize();
                    }
                }
            }
        }

        /// <summary>
        /// XPhone command manager
        /// </summary>
        public XPCommandManager XPhoneCommandManager
        {
            // Valid only after Tuple has supplied the client model.
            get { return _model.Main.CommandManager; }
        }

        public double ScreenResolutionHeight
        {
            get
            {
                // Values above 100 are reduced by 40, e.g. 1080 gives 1040, while 90 is returned
                // unchanged.
                if (_screenResolutionHeight > 100) return (_screenResolutionHeight - 40);
                return _screenResolutionHeight;
            }

            private set
            {
                if (_screenResolutionHeight == value) return;
                _screenResolutionHeight = value;
                RaisePropertyChanged(() => ScreenResolutionHeight);
            }

        }

        public ATReadOnlyObservableCollectionVM<UMSVoicemailAnnouncement> Announcements
        {
            get { return _announcements; }

            private set
            {
                // Reference comparison: a new collection wrapper always raises, even when it holds
                // the same items.
                if (ReferenceEquals(_announcements, value)) return;

                _announcements = value;
                RaisePropertyChanged(() => Announcements);
            }
        }

        public UMSVoicemailAnnouncement ActiveAnnouncement
        {
            get { return _activeAnnouncement; }
            set
            {
                if (ReferenceEquals(_activeAnnouncement, value)) return;

                // SaveChangesPrompt returns true only when the user chose Save; the new selection
                // is then dropped while the async Save runs. On No it clears _isDirty and the
                // change goes ahead.
                if (_isDirty && SaveChangesPrompt(value))
                    return;

                // Cleared before the swap; GetAnnouncementValues sets it back to true only after
                // the new announcement's values are in place.
                AnnouncementValuesLoaded = false;

                _activeAnnouncement = value;

                ResetMessages();

                RaisePropertyChanged(() => ActiveAnnouncement);
                // Async void; property values arrive after its awaits, so code right after this
                // setter still sees the previous announcement's values.
                GetAnnouncementValues();
            }
        }

        /// <summary>
        /// No equality check: each assignment raises PropertyChanged, even with the same text.
        /// </summary>
        public string Description
        {
            get { return _announcementDescription; }
            set
            {
                _announcementDescription = value;
                RaisePropertyChanged(() => Description);
            }
        }

        public bool Prompt2NameActive
        {
            get { return _prompt2NameActive; }

            set
            {
                if (_prompt2NameActive == value) return;
                _prompt2NameActive = value;
                RaisePropertyChanged(() => Prompt2NameActive);
            }
        }

        public bool IsCentralAnnouncement
        {
            get { return _isCentralAnnouncement; }

            set
            {
                if (_isCentralAnnouncement == value) return;
                _isCentralAnnouncement = value;
                RaisePropertyChanged(() => IsCentralAnnouncement);
            }
        }

        public bool IsNameRecorded
        {
            get { return _isNameRecorded; }
            set
            {
                if (_isNameRecorded == value) return;
                _isNameRecorded = value;
                RaisePropertyChanged(() => IsNameRecorded);
            }
        }

        public ExtendedDtmfKey Key0
        {
            get { return _key0; }
            private set
            {
                if (ReferenceEquals(_key0, value)) return;

                _key0 = value;
                RaisePropertyChanged(() => Key0);
            }
        }

        public ExtendedDtmfKey Key1
        {
            get { return _key1; }
            private set
            {
                if (ReferenceEquals(_key1, value)) return;

                _key1 = value;
                RaisePropertyChanged(() => Key1);
            }
        }

        public ExtendedDtmfKey Key2
        {
            get { return _key2; }
            private set
            {
                if (ReferenceEquals(_key2, value)) return;

                _key2 = value;
                RaisePropertyChanged(() => Key2);
            }
        }

        public ExtendedDtmfKey Key3
        {
            get { return _key3; }
            private set
            {
                if (ReferenceEquals(_key3, value)) return;

                _key3 = value;
                RaisePropertyChanged(() => Key3);
            }
        }

        public ExtendedDtmfKey Key4
        {
            get { return _key4; }
            private set
            {
                if (ReferenceEquals(_key4, value)) return;

                _key4 = value;
                RaisePropertyChanged(() => Key4);
            }
        }

        public ExtendedDtmfKey Key5
        {
            get { return _key5; }
            private set
            {
                if (ReferenceEquals(_key5, value)) return;

                _key5 = value;
                RaisePropertyChanged(() => Key5);
            }
        }

        public ExtendedDtmfKey Key6
        {
            get { return _key6; }
            private set
            {
                if (ReferenceEquals(_key6, value)) return;

                _key6 = value;
                RaisePropertyChanged(() => Key6);
            }
        }

        public ExtendedDtmfKey Key7
        {
            get { return _key7; }
            private set
            {
                if (ReferenceEquals(_key7, value)) return;

                _key7 = value;
                RaisePropertyChanged(() => Key7);
            }
        }

        public ExtendedDtmfKey Key8
        {
            get { return _key8; }
            private set
            {
                if (ReferenceEquals(_key8, value)) return;

                _key8 = value;
                RaisePropertyChanged(() => Key8);
            }
        }

        public ExtendedDtmfKey Key9
        {
            get { return _key9; }
            private set
            {
                if (ReferenceEquals(_key9, value)) return;

                _key9 = value;
                RaisePropertyChanged(() => Key9);
            }
        }

        public ExtendedDtmfKey DefaultAction
        {
            get { return _defaultAction; }
            private set
            {
                if (ReferenceEquals(_defaultAction, value)) return;

                _defaultAction = value;
                RaisePropertyChanged(() => DefaultAction);
            }
        }

        public ExtendedDtmfKey PersonalKey1
        {
            get { return _personalKey1; }
            private set
            {
                if (ReferenceEquals(_personalKey1, value)) return;

                _personalKey1 = value;
                RaisePropertyChanged(() => PersonalKey1);
            }
        }

        public ExtendedDtmfKey PersonalDefaultAction
        {
            get { return _personalDefaultAction; }
            private set
            {
                if (ReferenceEquals(_personalDefaultAction, value)) return;

                _personalDefaultAction = value;
                RaisePropertyChanged(() => PersonalDefaultAction);

            }
        }

        /// <summary>
        /// A fresh read-only copy on every get, ids 1 to 7, with names 5 to 7 carrying numbers once
        /// Tuple is set.
        /// </summary>
        public IReadOnlyCollection<ExtendedDtmfAction> AnnouncementActions
        {
            get
            {
                return _announcementActionList != null ? _announcementActionList.ToList().AsReadOnly() : null;
            }
        }

        public int SelectedAnnouncementActionId
        {
            get { return _selectedAnnouncementActionId; }
            set
            {
                if (_selectedAnnouncementActionId == value) return;
                _selectedAnnouncementActionId = value;
                RaisePropertyChanged(() => SelectedAnnouncementActionId);
            }
        }

        /// <summary>
        /// Only ids 2 and 3; a key whose PersonalKeyActionID is neither has no entry here.
        /// </summary>
        public IReadOnlyCollection<ExtendedDtmfAction> DefaultAnnouncementActions
        {
            get
            {
                return _announcementDefaultActionList != null ? _announcementDefaultActionList.ToList().AsReadOnly() : null;
            }
        }

        public int SelectedDefaultAnnouncementActionId
        {
            get { return _selectedDefaultAnnouncementActionId; }
            set
            {
                if (_selectedDefaultAnnouncementActionId == value) return;
                _selectedDefaultAnnouncementActionId = value;
                RaisePropertyChanged(() => SelectedDefaultAnnouncementActionId);
            }
        }


        public string StatusMessage
        {
            get
            {
                return _statusMessage;
            }

            set
            {
                if (_statusMessage == value)
                    return;

                _statusMessage = value;

                RaisePropertyChanged(() => StatusMessage);
            }
        }

        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }

            set
            {
                if (_errorMessage == value)
                    return;

                _errorMessage = value;

                RaisePropertyChanged(() => ErrorMessage);
            }
        }

        /// <summary>
        /// Any assignment, true or false, sets the flag to true and raises only on the first
        /// change; clearing is done through _isDirty.
        /// </summary>
        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                if (_isDirty) return;
                _isDirty = true;
                RaisePropertyChanged(() => IsDirty);
            }

        }

        public bool AnnouncementValuesLoaded
        {
            get { return _announcementValuesLoaded; }
            set
            {
                if (_announcementValuesLoaded == value) return;

                _announcementValuesLoaded = value;
                RaisePropertyChanged(() => AnnouncementValuesLoaded);
            }
        }

        public string AudioFormat
        {
            get { return _audioFormat; }

            set
            {
                if (_audioFormat == value) return;
                _audioFormat = value;
                RaisePropertyChanged(() => AudioFormat);
            }
        }

        public bool IsPlaybackVisible
        {
            get { return _isPlaybackVisible; }

            set
            {
                if (_isPlaybackVisible == value) return;
                _isPlaybackVisible = value;
                RaisePropertyChanged(() => IsPlaybackVisible);
            }
        }

        public bool IsRecordVisible
        {
            get { return _isRecordVisible; }

            set
            {
                if (_isRecordVisible == value) return;
                _isRecordVisible = value;
                RaisePropertyChanged(() => IsRecordVisible);
            }
        }

        public bool IsStopRecordingVisible
        {
            get { return _isStopRecordingVisible; }

            set
            {
                if (_isStopRecordingVisible == value) return;
                _isStopRecordingVisible = value;
                RaisePropertyChanged(() => IsStopRecordingVisible);
            }
        }

        public bool IsHangUpVisible
        {
            get { return _isHangUpVisible; }

            set
            {
                if (_isHangUpVisible == value) return;
                _isHangUpVisible = value;
                RaisePropertyChanged(() => IsHangUpVisible);
            }
        }

        /// <summary>
        /// The number is added to the list read from the current client data. That list is assigned
        /// to the snapshot and committed, and only then is the local list rebuilt. Async void:
        /// a failed commit is logged and reported as an error message.
        /// </summary>
        public async void SaveToVoicemailCalledLru(string aNumber)
        {
            try
            {
                // Needs _config from Tuple; when there is no client data nothing is stored and no
                // error is sent.
                var clientData = _config.ClientData;

                if (clientData != null)
                {
                    var cloneClientData = clientData.GetSnapshot();
                    var newLru = clientData.VmcalledLru;
                    newLru.Add(aNumber);

                    cloneClientData.VmcalledLru = newLru;
                    await cloneClientData.CommitChangesAsync().ContinueWithThreadPool();

                    UpdateLruList();
                }
            }
            catch (Exception x)
            {
                XPConfigLog.Main.ERROR(x);
                Messenger.Default.Send(new Exception(x.GetDetailedMessage(_logger, "SaveToVoicemailCalledLru")) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        public IReadOnlyCollection<string> GetLastVoicemailCalledList
        {
            get
            {
                // Numbers only, in list order; null until UpdateLruList has run.
                return _myLruList != null ? _myLruList.Select(x => x.Number).ToList().AsReadOnly() : null;
            }
        }

        public string PhoneNumberForAnnouncement
        {
            // Returns the first entry of _myLruList, not the value last assigned; e.g. with stored
            // list 200, 300 it gives 200 even right after 400 is assigned, until UpdateLruList
            // rebuilds the list.
            get
            {
                if (_myLruList != null && _myLruList.Count > 0)
                    return _myLruList[0].Number;
                else
                    return null;
            }
            set
            {
                if (_phoneNumberForAnnouncement == value)
                    return;

                _phoneNumberForAnnouncement = value;
                // Async void: adds the number to the recent list and commits it as the configured
                // number; both commits finish after this setter returns.
                SavePhoneNumberIfChanged(_phoneNumberForAnnouncement);

                RaisePropertyChanged(() => PhoneNumberForAnnouncement);
            }
        }
        /// <summary>
        /// Also sets _canExecuteSaveGreeting to the inverse and asks WPF to re-query every command
        /// predicate.
        /// </summary>
        public bool IsPlayOrRecordActive
        {
            get { return _isPlayOrRecordActive; }
            set
            {
                if (_isPlayOrRecordActive == value) return;
                _isPlayOrRecordActive = value;
                _canExecuteSaveGreeting = !value;
                RaisePropertyChanged(() => IsPlayOrRecordActive);
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Set for central-announcement playback; OnChanged uses it to choose phase 11 on connect
        /// and to hang up if a recording starts.
        /// </summary>
        public bool IsAnnouncementPlaybackActive
        {
            get { return _isAnnouncementPlaybackActive; }
            set
            {
                if (_isAnnouncementPlaybackActive == value) return;
                _isAnnouncementPlaybackActive = value;

                RaisePropertyChanged(() => IsAnnouncementPlaybackActive);
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Set by Playback; on connect OnChanged combines it with IsCentralAnnouncement and
        /// IsNameRecorded to choose phase 11 or 12.
        /// </summary>
        public bool IsPlaybackActive
        {
            get { return _isPlaybackActive; }
            set
            {
                if (_isPlaybackActive == value) return;
                _isPlaybackActive = value;

                RaisePropertyChanged(() => IsPlaybackActive);
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Values set in this class: 0 none, 1 by Record, 2 when stop becomes enabled or recording
        /// starts, 3 after stop, 4 by RecordAgain, 9 when a recording job ends unsaved, 11 and 12
        /// on connect during playback.
        /// </summary>
        public int RecordPhase
        {
            get { return _recordPhase; }
            set
            {
                if (_recordPhase == value) return;
                _recordPhase = value;
                RaisePropertyChanged(() => RecordPhase);
            }
        }

        public bool IsConfigured
        {
            get { return _isConfigured; }
            set
            {
                if (_isConfigured == value) return;
                _isConfigured = value;
                RaisePropertyChanged(() => IsConfigured);
            }
        }

        #endregion Public Variables

        #region Commands

        /// <summary>
        /// Commands are created once, on first get; the Window-typed ones expect the view to pass
        /// its window as the command parameter.
        /// </summary>
        public ICommand OpenPlaybackGreetingCommand
        {
            get { return _openPlaybackGreetingCommand ?? (_openPlaybackGreetingCommand = new RelayCommand<Window>(OpenPlaybackGreeting)); }
        }


        public ICommand OpenOwnNameRecorderCommand
        {
            get { return _openOwnNameRecorderCommand ?? (_openOwnNameRecorderCommand = new RelayCommand<Window>(OpenOwnNameRecorder)); }
        }

        public ICommand OpenPrivateAnnouncmentRecorderCommand
        {
            get { return _openPrivateAnnouncmentRecorderCommand ?? (_openPrivateAnnouncmentRecorderCommand = new RelayCommand<Window>(OpenPrivateAnnouncmentRecorder)); }
        }

        public ICommand SaveVoicemailGreetingCommand
        {
            // Enabled only while no call is marked active, through _canExecuteSaveGreeting.
            get { return _saveVoicemailGreetingCommand ?? (_saveVoicemailGreetingCommand = new RelayCommand(Save, () => _canExecuteSaveGreeting)); }

        }
        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand<Window>(Cancel)); }
        }

        public ICommand OpenVoicemailFileContextMenuCommand
        {
            get { return _openVoicemailFileContextMenuCommand ?? (_openVoicemailFileContextMenuCommand = new RelayCommand<object>(OpenVoicemailFileContextMenu)); }
        }

        public ICommand UploadCommand
        {
            get { return _uploadCommand ?? (_uploadCommand = new RelayCommand(Upload, () => _canExecuteUpload)); }
        }

        public ICommand DownloadCommand
        {
            get { return _downloadCommand ?? (_downloadCommand = new RelayCommand(Download, () => _canExecuteDownload)); }
        }

        public ICommand PlaybackCommand
        {
            // Needs both the playback flag and a non-blank first recent number; RecordCommand
            // below uses the same number rule.
            get { return _playbackCommand ?? (_playbackCommand = new RelayCommand(Playback, () => (_canExecutePlayback && !string.IsNullOrWhiteSpace(PhoneNumberForAnnouncement)))); }
        }

        public ICommand RecordCommand
        {
            get { return _recordCommand ?? (_recordCommand = new RelayCommand(Record, () => (_canExecuteRecord && !string.IsNullOrWhiteSpace(PhoneNumberForAnnouncement)))); }
        }

        public ICommand StopRecordingCommand
        {
            get { return _stopRecordingCommand ?? (_stopRecordingCommand = new RelayCommand(StopRecording, () => _canExecuteStopRecording)); }
        }

        public ICommand HangUpCommand
        {
            get { return _hangUpCommand ?? (_hangUpCommand = new RelayCommand(HangUp, () => _canExecuteHangUp)); }
        }

        public ICommand RecordAgainCommand
        {
            get { return _recordAgainCommand ?? (_recordAgainCommand = new RelayCommand(RecordAgain, () => true)); }
        }

        public ICommand ListenToNameOrAnnouncementCommand
        {
            get { return _listenToNameOrAnnouncementCommand ?? (_listenToNameOrAnnouncementCommand = new RelayCommand(ListenToNameOrAnnouncement, () => true)); }
        }

        public ICommand SaveCommand
        {
            // No predicate, so SaveCommand is always executable; it runs SaveRecord, the recording
            // save step, not Save.
            get { return _saveRecordCommand ?? (_saveRecordCommand = new RelayCommand(SaveRecord)); }
        }

        public ICommand PlaybackCentralAnnouncementCommand
        {
            // Shares Playback's predicate; PlaybackCentralAnnouncement itself returns at once for
            // personal announcements.
            get { return _playbackCentralAnnouncementCommand ?? (_playbackCentralAnnouncementCommand = new RelayCommand(PlaybackCentralAnnouncement, () => (_canExecutePlayback && !string.IsNullOrWhiteSpace(PhoneNumberForAnnouncement)))); }
        }

        public ICommand PlayAnnouncementAgainCommand
        {
            get { return _playAnnouncementAgainCommand ?? (_playAnnouncementAgainCommand = new RelayCommand(PlayAnnouncementAgain, () => true)); }
        }

        public ICommand PlaybackCancelCommand
        {
            get { return _playbackCancelCommand ?? (_playbackCancelCommand = new RelayCommand(PlaybackCancel, () => true)); }
        }


        #endregion Commands

        #region Callback Functions

        /// <summary>
        /// Meant for the window's Closing event. HangUp is async void, so only its part up to the
        /// first await runs before the dirty check; choosing Save in the prompt cancels the close.
        /// </summary>
        public void OnWindowClosing(object sender, CancelEventArgs e)
        {
            if (IsPlayOrRecordActive || IsAnnouncementPlaybackActive)
            {
                HangUp();
            }


            if (IsDirty && SaveChangesPrompt(ActiveAnnouncement))
                e.Cancel = true;


        }
        /// <summary>
        /// Runs for each new Tuple. Fills display fields, reads the recent-number list, loads the
        /// voicemail configuration, builds the announcement list, selects the announcement from
        /// Tuple.Item3, subscribes OnChanged on the matching dialog object and sets all command
        /// flags to their idle values.
        /// </summary>
        private async void Initialize()
        {

            if (_config != null)
            {
                // Cleared first so text from a previous tuple does not stay visible while loading.
                Description = "";
                // Must run before commands are evaluated, since PhoneNumberForAnnouncement reads
                // the list it builds.
                UpdateLruList();

                if (_config.Voicemail != null)
                {
                    // Maps the configured audio format to label text; any other format leaves
                    // AudioFormat as it was.
                    switch (_config.Voicemail.AudioFormat)
                    {
                        case ATUserUmsAudioFormat.Alaw:
                            AudioFormat = string.Format("{0} ({1})", Resource.ConfigurationVoicemail_VoicemailAudioDataFormat, Resource.ConfigurationVoicemail_VoicemailAudioFormatALAW);
                            break;
                        case ATUserUmsAudioFormat.Mulaw:
                            AudioFormat = string.Format("{0} ({1})", Resource.ConfigurationVoicemail_VoicemailAudioDataFormat, Resource.ConfigurationVoicemail_VoicemailAudioFormatMULAW);
                            break;
                        case ATUserUmsAudioFormat.Pcm8:
                            AudioFormat = string.Format("{0} ({1})", Resource.ConfigurationVoicemail_VoicemailAudioDataFormat, Resource.ConfigurationVoicemail_VoicemailAudioFormatPCM8);
                            break;
                        case ATUserUmsAudioFormat.Pcm16:
                            AudioFormat = string.Format("{0} ({1})", Resource.ConfigurationVoicemail_VoicemailAudioDataFormat, Resource.ConfigurationVoicemail_VoicemailAudioFormatPCM16);
                            break;
                        case ATUserUmsAudioFormat.Gsm:
                            AudioFormat = string.Format("{0} ({1})", Resource.ConfigurationVoicemail_VoicemailAudioDataFormat, Resource.ConfigurationVoicemail_VoicemailAudioFormatGSM);
                            break;
                    }
                }

                // A blank or missing stored number leaves the recent list as UpdateLruList built
                // it.
                if (_config.ClientData != null && !string.IsNullOrWhiteSpace(_config.ClientData.VoicemailConfigurationNumber))
                {
                    // Goes through the setter, which adds the number to the recent list and
                    // commits; the configured-number commit is skipped because the value is
                    // unchanged.
                    PhoneNumberForAnnouncement = _config.ClientData.VoicemailConfigurationNumber;
                }

                // Every key property gets an empty key so no key from a previous announcement
                // stays bound.
                ResetExtendedKeys();

                _voicemailConfig = _config.GetVoicemailConfiguration();
                // The loaded configuration is kept in _voicemailConfig; GetAnnouncementValues
                // later reads its UserSettings and Save reloads it.
                await _voicemailConfig.InitAsync();

                // add additional entry for custom personal announcements
                bool personalDivider = false;
                bool doublette = false;
                // Builds the displayed list with null entries: one after the announcement from
                // Item3 and one before the first later personal announcement. Example: A(central),
                // B(Item3 id), C(personal), D(personal) gives A, B, null, null, C, D.
                var localAnnouncements = new ATObservableCollection<UMSVoicemailAnnouncement>(true);
                foreach (var ele in _voicemailConfig.Announcements)
                {
                    // doublette lets only the first announcement with that Id take this branch; a
                    // later duplicate is added as an ordinary item.
                    if (ele.Id == _tuple.Item3.Id && !doublette)
                    {
                        localAnnouncements.Add(ele);
                        localAnnouncements.Add(null);
                        doublette = true;
                        continue;
                    }

                    // The matching announcement skips this check through continue, so even when it
                    // is personal the next personal one still receives a null before it.
                    if (ele.IsPersonalAnnouncement && !personalDivider)
                    {
                        localAnnouncements.Add(null);
                        personalDivider = true;
                    }

                    localAnnouncements.Add(ele);
                }

                // Wraps the local collection; the view binds to this read-only wrapper.
                Announcements = new ATReadOnlyObservableCollectionVM<UMSVoicemailAnnouncement>(localAnnouncements);

                // set tree item selection
                DispatcherHelper.CheckBeginInvokeOnUI(() => ActiveAnnouncement = _voicemailConfig.Announcements.Select(d => d).FirstOrDefault(d => d.Id == _tuple.Item3.Id));


                // CheckBeginInvokeOnUI assigns at once on the UI thread and queues otherwise; in
                // that case ActiveAnnouncement may still be null here and this block is skipped.
                // The assignment itself runs GetAnnouncementValues.
                if (ActiveAnnouncement != null)
                {
                    if (ActiveAnnouncement.IsPersonalAnnouncement)
                    {
                        // check for central announcement
                        IsCentralAnnouncement = false;

                        // Unsubscribe then subscribe so repeated initialization never attaches
                        // OnChanged twice to the same object.
                        _personalAnnouncement = _config.GetVoicemailDlgModifyPersonalAnnouncement(_activeAnnouncement.Id);
                        _personalAnnouncement.OnChanged -= OnChanged;
                        _personalAnnouncement.OnChanged += OnChanged;

                    }
                    else
                    {
                        // check for central announcement
                        IsCentralAnnouncement = true;
                        // Central mode drives its calls through the own-name recorder;
                        // _centralAnnouncement is fetched by GetAnnouncementValues.
                        _recordOwnName = _config.GetVoicemailDlgRecordUserName();
                        _recordOwnName.OnChanged -= OnChanged;
                        _recordOwnName.OnChanged += OnChanged;

                        // check if name or announcement is recorded
                        if (_voicemailConfig.UserSettings != null)
                        {
                            // Decides in OnChanged whether a connected playback reaches phase 12.
                            IsNameRecorded = _voicemailConfig.UserSettings.IsNameRecorded;
                        }
                    }
                }

                // Idle values: upload, download, play, record and stop allowed; hang up and the
                // recording save step not. GetAnnouncementValues, HangUp, PlaybackCancel and
                // SaveRecord restore the same values.
                _canExecuteUpload = true;
                _canExecuteDownload = true;
                _canExecutePlayback = true;
                _canExecuteRecord = true;
                _canExecuteStopRecording = true;
                _canExecuteHangUp = false;
                _canExecuteSave = false;
                _canExecuteSaveGreeting = true;

                IsPlaybackVisible = true;
                IsRecordVisible = true;
                IsStopRecordingVisible = false;
                IsHangUpVisible = false;

                RecordPhase = 0;

                IsPlayOrRecordActive = false;

                // RelayCommand predicates read plain fields, so WPF is told to re-query them.
                CommandManager.InvalidateRequerySuggested();
            }

        }

        /// <summary>
        /// Opens the file drop-down for the clicked TextBlock. The toolbar is built with
        /// OnNewContext as its handler, so picking an entry runs Upload or Download; without
        /// commands the menu is emptied instead of opened.
        /// </summary>
        private void OpenVoicemailFileContextMenu(object param)
        {
            try
            {
                if (param is TextBlock)
                {
                    // The cast gives null when the context menu is another type; then nothing is
                    // shown.
                    var commandsMenu = ((TextBlock)param).ContextMenu as CommandsContextMenu;

                    var textBlock = param as TextBlock;

                    if (commandsMenu != null)
                    {
                        var cmdBar = XPhoneCommandManager.CreateCommandToolbar<XPEmptyContext>(XPCommandToolbarId.VoicemailFileDropDown, OnNewContext, null, null, null, SynchronizationContext.Current);
                        cmdBar.GetCommands(XPEmptyContext.Instance);

                        if (cmdBar.Collection != null && cmdBar.Collection.Count > 0)
                        {
                            // The handler detaches itself when the menu hides, so it is attached
                            // once per opening.
                            commandsMenu.IsVisibleChanged += CommandsMenuOnIsVisibleChanged;
                            commandsMenu.Initialize();
                            commandsMenu.ItemsSource = new ObservableCollection<XPCommand>(cmdBar.Collection);
                            commandsMenu.IsOpen = true;
                            commandsMenu.PlacementTarget = textBlock;
                            commandsMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                        }
                        else
                        {
                            commandsMenu.Initialize();
                            commandsMenu.ItemsSource = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send((ex), MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Turns off the animation of the menu's host popup on each visibility change and removes
        /// itself once the menu becomes hidden.
        /// </summary>
        private void CommandsMenuOnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            // NewValue of IsVisibleChanged is the boolean visibility.
            bool visible = (bool)args.NewValue;

            var w = sender as ContextMenu;
            if (w != null)
            {
                var popup = w.Parent as System.Windows.Controls.Primitives.Popup;
                if (popup != null)
                {
                    popup.PopupAnimation = System.Windows.Controls.Primitives.PopupAnimation.None;
                }
            }

            if (!visible && w != null)
            {
                w.IsVisibleChanged -= CommandsMenuOnIsVisibleChanged;
            }
        }

        /// <summary>
        /// Toolbar handler for the two file commands; any other command id is ignored. Always
        /// completes with true, also after an error that was logged and sent.
        /// </summary>
        private System.Threading.Tasks.Task<bool> OnNewContext(XPCommandToolbar commandToolbar, XPCommand command)
        {
            try
            {
                switch (command.CommandId)
                {
                    case ATCommandId.UploadVoicemailFileCommand:
                        Upload();
                        return System.Threading.Tasks.Task.FromResult(true);

                    case ATCommandId.DownloadVoicemailFileCommand:
                        Download();
                        return System.Threading.Tasks.Task.FromResult(true);
                }
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send((ex), MessengerToken.ErrorMessage);
            }
            return System.Threading.Tasks.Task.FromResult(true);
        }

        /// <summary>
        /// Sets each file command's enabled state from _canExecuteUpload or _canExecuteDownload;
        /// other commands are left unchanged.
        /// </summary>
        private void OnBeforeExecute(XPCommandToolbar commandToolbar, XPCommand command)
        {
            try
            {
                switch (command.CommandId)
                {
                    case ATCommandId.UploadVoicemailFileCommand:
                        command.CanExecute(_canExecuteUpload);
                        break;
                    case ATCommandId.DownloadVoicemailFileCommand:
                        command.CanExecute(_canExecuteDownload);
                        break;
                }
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send((ex), MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Loads the selected announcement into the bound properties. Personal announcements fill
        /// PersonalKey1 and PersonalDefaultAction and pick matching action ids; central ones fill
        /// Prompt2NameActive, DefaultAction and Key0 to Key9. It also resets command flags to idle
        /// and rewires OnChanged so only the current mode's dialog objects report.
        /// </summary>
        private async void GetAnnouncementValues()
        {
            // Set false again here because Save reaches this method through the setter as well.
            AnnouncementValuesLoaded = false;

            // Goes through the setter, which also re-enables SaveVoicemailGreetingCommand.
            IsPlayOrRecordActive = false;

            // set all actions active
            DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteUpload = true);
            // Called off the UI thread, these writes are queued and may land after the
            // invalidation below.
            DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteDownload = true);
            DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecutePlayback = true);
            DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteRecord = true);
            DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteStopRecording = true);
            DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteHangUp = false);
            DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteSave = false);

            DispatcherHelper.CheckBeginInvokeOnUI(() => IsPlaybackVisible = true);
            DispatcherHelper.CheckBeginInvokeOnUI(() => IsRecordVisible = true);
            DispatcherHelper.CheckBeginInvokeOnUI(() => IsStopRecordingVisible = false);
            DispatcherHelper.CheckBeginInvokeOnUI(() => IsHangUpVisible = false);

            CommandManager.InvalidateRequerySuggested();

            RecordPhase = 0;

            if (ActiveAnnouncement != null)
            {
                // Read again so a change in master data since Tuple shows in the destination texts
                // SetExtendedDtmfKey builds below; the action list names keep the values set by
                // the Tuple setter.
                _userMobilenumber = string.IsNullOrEmpty(_config.MasterData.MobileTelephoneNumber) ? Resource.ConfigurationVoicemail_NotConfigured : _config.MasterData.MobileTelephoneNumber;

                _userHomeofficenumber = string.IsNullOrEmpty(_config.MasterData.HomeOfficeNumber) ? Resource.ConfigurationVoicemail_NotConfigured : _config.MasterData.HomeOfficeNumber;

                _userPrivatenumber = string.IsNullOrEmpty(_config.MasterData.HomePhoneNumber) ? Resource.ConfigurationVoicemail_NotConfigured : _config.MasterData.HomePhoneNumber;

                // A WAV picked for the previous announcement is not uploaded for this one.
                uploadAnnouncement = false;

                if (ActiveAnnouncement.IsPersonalAnnouncement)
                {
                    IsCentralAnnouncement = false;
                    Prompt2NameActive = false;

                    // A dialog object per selection; InitAsync must finish before Announcement is
                    // read.
                    _personalAnnouncement = _config.GetVoicemailDlgModifyPersonalAnnouncement(ActiveAnnouncement.Id);
                    await _personalAnnouncement.InitAsync();

                    // Detaching the central-mode objects stops their events from changing flags
                    // for this personal announcement; errors while detaching are ignored.
                    try
                    {
                        if (_recordOwnName != null)
                        {
                            _recordOwnName.OnChanged -= OnChanged;
                        }

                        if (_centralAnnouncement != null)
                        {
                            _centralAnnouncement.OnChanged -= OnChanged;
                        }
                    }
                    catch (Exception)
                    {
                    }

                    _personalAnnouncement.OnChanged -= OnChanged;
                    _personalAnnouncement.OnChanged += OnChanged;

                    // Personal announcements take their description from Description, central ones
                    // from Text.
                    Description = _personalAnnouncement.Announcement.Description;
                    IsConfigured = _personalAnnouncement.Announcement.IsConfigured;

                    // Initialize Personal Keys
                    ResetExtendedKeys();

                    // Converts DTMF key 1 with AllowPersonalDtmf as IsCustomNumberEditable. Below,
                    // an inactive key is shown active with action 1, which Save writes back as an
                    // inactive exit key, so the round trip keeps the key inactive.
                    var tempPersonalKey = SetExtendedDtmfKey(_personalAnnouncement.Announcement.Dtmf1, _personalAnnouncement.Announcement.AllowPersonalDtmf);

                    // In case a key is inactive, the selected action is set to "continue with announcement"
                    if (!_personalAnnouncement.Announcement.Dtmf1.Active)
                    {
                        // Set key active
                        tempPersonalKey.DtmfKey.Active = true;

                        // Set selected key action to "No Action"

                        if (AnnouncementActions != null && AnnouncementActions.Count > 0)
                            SelectedAnnouncementActionId = AnnouncementActions.Select(n => n).FirstOrDefault(n => n.Id == 1).Id;
                    }
                    else
                    {
                        // Set selected key action
                        if (AnnouncementActions != null && AnnouncementActions.Count > 0)
                            SelectedAnnouncementActionId = AnnouncementActions.Select(n => n).FirstOrDefault(n => n.Id == tempPersonalKey.PersonalKeyActionID).Id;
                    }

                    // Set Personal Key
                    PersonalKey1 = tempPersonalKey;

                    // Personal Default Dtmf Key
                    var tempPersonalDefaultKey = SetExtendedDtmfKey(_personalAnnouncement.Announcement.DefaultAction, _personalAnnouncement.Announcement.AllowPersonalDtmf);

                    // If default key is inactive, it is set active.
                    if (!tempPersonalDefaultKey.DtmfKey.Active)
                    {
                        // Set on the key object from the announcement, since SetExtendedDtmfKey
                        // stores the passed UMSDtmfKey as DtmfKey.
                        tempPersonalDefaultKey.DtmfKey.Active = true;
                    }

                    // Set Personal Default Key
                    PersonalDefaultAction = tempPersonalDefaultKey;

                    // Set the DefaultActionId
                    if (AnnouncementActions != null && AnnouncementActions.Count > 0)
                        SelectedDefaultAnnouncementActionId = DefaultAnnouncementActions.Select(n => n).FirstOrDefault(n => n.Id == tempPersonalDefaultKey.PersonalKeyActionID).Id;
                }
                else
                {
                    // get own name recorder dialog reference
                    IsCentralAnnouncement = true;
                    // Central mode uses the own-name recorder for calls and the central
                    // announcement object for its settings.
                    _recordOwnName = _config.GetVoicemailDlgRecordUserName();

                    // set is Name recorded flag
                    var userSettings = _voicemailConfig.UserSettings;

                    if (userSettings != null)
                        IsNameRecorded = userSettings.IsNameRecorded;

                    // Detaching the personal object stops its events from changing flags in
                    // central mode; errors here are ignored.
                    try
                    {
                        if (_personalAnnouncement != null)
                        {
                            _personalAnnouncement.OnChanged -= OnChanged;
                        }
                    }
                    catch (Exception)
                    {
                    }

                    _recordOwnName.OnChanged -= OnChanged;
                    _recordOwnName.OnChanged += OnChanged;

                    // Fetched after the recorder is wired; its InitAsync must finish before
                    // Announcement is read.
                    _centralAnnouncement = _config.GetVoicemailDlgModifyCentralAnnouncement(_activeAnnouncement.Id);
                    await _centralAnnouncement.InitAsync();


                    try
                    {
                        _centralAnnouncement.OnChanged -= OnChanged;
                        _centralAnnouncement.OnChanged += OnChanged;

                        Description = _centralAnnouncement.Announcement.Text;
                        IsConfigured = _centralAnnouncement.Announcement.IsConfigured;

                        // Only central announcements set this; personal ones clear it above.
                        Prompt2NameActive = _centralAnnouncement.Announcement.Prompt2NameActive;


                        // Set central default action

                        DefaultAction = SetExtendedDtmfKey(_centralAnnouncement.Announcement.DefaultAction, _centralAnnouncement.Announcement.AllowCentralDtmfDestinations);
                        // Admin keys are applied first; user keys, applied only when central
                        // destinations are allowed, overwrite keys with the same digit.
                        CheckDtmfKeyLists(_centralAnnouncement.Announcement.DtmfKeyListAdmin, _centralAnnouncement.Announcement.AllowCentralDtmfDestinations);

                        if (_centralAnnouncement.Announcement.AllowCentralDtmfDestinations)
                        {
                            CheckDtmfKeyLists(_centralAnnouncement.Announcement.DtmfKeyListUser, _centralAnnouncement.Announcement.AllowCentralDtmfDestinations);
                        }
                    }
                    catch (Exception x)
                    {
                        // Errors here are only logged; loading still ends with
                        // AnnouncementValuesLoaded set to true.
                        XPConfigLog.Main.ERROR(x);
                    }

                }
            }

            // Reached also when ActiveAnnouncement is null, leaving the reset keys in place.
            AnnouncementValuesLoaded = true;
        }

        /// <summary>
        /// Assigns each key in the list to Key0..Key9 by its ID. Example: admin key 3 transferring
        /// to the mobile number, then user key 3 transferring to 1234, leaves Key3 as a custom
        /// transfer to 1234. Other IDs are skipped; an exception stops the loop and is logged and
        /// sent.
        /// </summary>
        private void CheckDtmfKeyLists(List<UMSDtmfKey> keyList, bool isCustomNumberEditable)
        {
            try
            {
                foreach (var ele in keyList)
                {
                    var tempKey = SetExtendedDtmfKey(ele, isCustomNumberEditable);

                    switch (tempKey.DtmfKey.ID)
                    {
                        case "0":
                            Key0 = tempKey;
                            break;
                        case "1":
                            Key1 = tempKey;
                            break;
                        case "2":
                            Key2 = tempKey;
                            break;
                        case "3":
                            Key3 = tempKey;
                            break;
                        case "4":
                            Key4 = tempKey;
                            break;
                        case "5":
                            Key5 = tempKey;
                            break;
                        case "6":
                            Key6 = tempKey;
                            break;
                        case "7":
                            Key7 = tempKey;
                            break;
                        case "8":
                            Key8 = tempKey;
                            break;
                        case "9":
                            Key9 = tempKey;
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception x)
            {
                XPConfigLog.Main.ERROR(x);
                Messenger.Default.Send(new Exception(x.GetDetailedMessage(_logger, "CheckDtmfKeyLists")) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Turns a stored key into display form: action id, destination text and custom-number
        /// data. Returns null only after an exception, which is logged and sent.
        /// </summary>
        private ExtendedDtmfKey SetExtendedDtmfKey(UMSDtmfKey dtmfkey, bool isCustomNumberEditable)
        {

            try
            {
                // Stays true unless the destination is a workflow Guid or one of the three system
                // destinations.
                var isCustomNumber = true;
                var destinationText = "";
                // PersonalKeyActionID starts at 1, so an action other than transfer, record or
                // exit keeps id 1 and an empty DestinationText.
                var extendedkey = new ExtendedDtmfKey
                {
                    TransferToCustomNumber = false,
                    PersonalKeyActionID = 1
                };

                // Example: transfer to sysdest_user_mobile gives id 6 and the mobile text with
                // _userMobilenumber; transfer to 1234 gives id 4, TransferToCustomNumber true and
                // CustomNumber 1234; a Guid destination keeps id 1 with the workflow text.
                if (dtmfkey.Action == "transfer")
                {
                    if (dtmfkey.IsDestinationGuid())
                    {
                        destinationText = string.Format(Resource.ConfigurationVoicemail_GreetingEditorTransferToAnnouncement,
                            dtmfkey.DestinationWorkflowName);
                        isCustomNumber = false;
                    }
                    else
                    {
                        switch (dtmfkey.Destination)
                        {
                            case "sysdest_user_mobile":
                                destinationText = string.Format("{0} {1}", Resource.ConfigurationVoicemail_GreetingEditorTransferToMobilenumber,
                                    _userMobilenumber);
                                extendedkey.PersonalKeyActionID = 6;
                                isCustomNumber = false;
                                break;
                            case "sysdest_user_private":
                                destinationText = string.Format("{0} {1}", Resource.ConfigurationVoicemail_GreetingEditorTransferToPrivatenumber,
                                    _userPrivatenumber);
                                extendedkey.PersonalKeyActionID = 7;
                                isCustomNumber = false;
                                break;
                            case "sysdest_user_home_office":
                                destinationText = string.Format("{0} {1}", Resource.ConfigurationVoicemail_GreetingEditorTransferToHomeofficenumber,
                                    _userHomeofficenumber);
                                extendedkey.PersonalKeyActionID = 5;
                                isCustomNumber = false;
                                break;
                        }
                    }

                    if (isCustomNumber)
                    {
                        destinationText = string.Format("{0}", Resource.ConfigurationVoicemail_GreetingEditorTransferToCustomnumber);
                        extendedkey.TransferToCustomNumber = true;
                        extendedkey.PersonalKeyActionID = 4;
                        extendedkey.CustomNumber = dtmfkey.Destination;
                    }
                }

                // record maps to id 3 and exit to id 2, the same ids the action lists use.
                if (dtmfkey.Action == "record")
                {
                    destinationText = Resource.ConfigurationVoicemail_RecordMessage;
                    extendedkey.PersonalKeyActionID = 3;
                }

                if (dtmfkey.Action == "exit")
                {
                    destinationText = Resource.ConfigurationVoicemail_HangUp;
                    extendedkey.PersonalKeyActionID = 2;
                }

                extendedkey.IsCustomNumberEditable = isCustomNumberEditable;
                extendedkey.DtmfKey = dtmfkey;
                extendedkey.DestinationText = destinationText;

                return extendedkey;
            }
            catch (ATConnectionException x)
            {
                XPConfigLog.Main.ERROR(x);
                Messenger.Default.Send(new Exception(Resource.Configuration_NoServerConnection) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);

            }
            catch (Exception x)
            {
                XPConfigLog.Main.ERROR(x);
                Messenger.Default.Send(new Exception(x.GetDetailedMessage(_logger, "SetExtendedDtmfKey")) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
            // Callers read DtmfKey or PersonalKeyActionID on the result without a null check.
            return null;
        }

        /// <summary>
        /// Opens the playback dialog modally, passing the logger, a play dialog object for the
        /// selected announcement and the configuration in Tag; ShowDialog blocks until it closes.
        /// </summary>
        private void OpenPlaybackGreeting(Window window)
        {
            try
            {
                if (_config != null)
                {
                    var playbackGreeting = new VoicemailPlaybackGreeting
                    {
                        Owner = window,
                        Tag = new Tuple<IATLog, XPVoicemailDlgPlayAnnouncement, XPComponentConfiguration>(_logger, _config.GetVoicemailDlgPlayAnnouncement(ActiveAnnouncement.Id), _config)
                    };
                    // Modal: this command returns only after the dialog is closed.
                    playbackGreeting.ShowDialog();
                }
            }
            catch (ATConnectionException x)
            {
                XPConfigLog.Main.ERROR(x);
                Messenger.Default.Send(new Exception(Resource.Configuration_NoServerConnection) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
            catch (Exception x)
            {
                XPConfigLog.Main.ERROR(x);
                Messenger.Default.Send(new Exception(x.GetDetailedMessage(_logger, "OpenPlaybackGreeting")) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Opens the own-name recorder dialog modally with a fresh recorder object in Tag.
        /// </summary>
        private void OpenOwnNameRecorder(Window window)
        {
            try
            {
                if (_config != null)
                {
                    var ownNameRecorder = new VoicemailOwnNameRecorder
                    {
                        Owner = window,
                        Tag = new Tuple<IATLog, XPVoicemailDlgRecordUserName, XPComponentConfiguration>(_logger, _config.GetVoicemailDlgRecordUserName(), _config)
                    };

                    ownNameRecorder.ShowDialog();
                }
            }
            catch (Exception x)
            {
                XPConfigLog.Main.ERROR(x);
                Messenger.Default.Send(new Exception(x.GetDetailedMessage(_logger, "OpenOwnNameRecorder")) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Opens the personal recorder dialog modally; for central announcements nothing happens.
        /// </summary>
        private void OpenPrivateAnnouncmentRecorder(Window window)
        {
            try
            {
                // Reads ActiveAnnouncement.IsPersonalAnnouncement, so a selection is needed.
                if (_config != null && ActiveAnnouncement.IsPersonalAnnouncement)
                {
                    var personalAnnouncementRecorder = new VoicemailPersonalAnnouncementRecorder
                    {
                        Owner = window,
                        Tag = new Tuple<IATLog, XPVoicemailDlgModifyPersonalAnnouncement, XPComponentConfiguration>(_logger, _config.GetVoicemailDlgModifyPersonalAnnouncement(ActiveAnnouncement.Id), _config)
                    };

                    personalAnnouncementRecorder.ShowDialog();
                }
            }
            catch (ATConnectionException x)
            {
                XPConfigLog.Main.ERROR(x);
                Messenger.Default.Send(new Exception(Resource.Configuration_NoServerConnection) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);

            }
            catch (Exception x)
            {
                XPConfigLog.Main.ERROR(x);
                Messenger.Default.Send(new Exception(x.GetDetailedMessage(_logger, "OpenPrivateAnnouncmentRecorder")) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Writes the edited values of the selected announcement to the server, then reloads the
        /// configuration and reselects the same announcement by Id. Personal: description, optional
        /// WAV upload, key 1 and the no-input action. Central: optional upload through the own-name
        /// recorder and the user DTMF list. The finally block always allows the next save and
        /// clears the upload flag.
        /// </summary>
        private async void Save()
        {
            try
            {
                if (ActiveAnnouncement == null)
                    return;

                if (_saveProcessInProgress)
                    return;

                // Set before the first await so a second call during the save sees it.
                _saveProcessInProgress = true;
                _canExecuteSave = false;

                if (ActiveAnnouncement.IsPersonalAnnouncement)
                {
                    // A fresh dialog object; bound values are copied onto its Announcement below.
                    _personalAnnouncement = _config.GetVoicemailDlgModifyPersonalAnnouncement(ActiveAnnouncement.Id);
                    await _personalAnnouncement.InitAsync();

                    // Copied from the bound Description, which GetAnnouncementValues filled.
                    _personalAnnouncement.Announcement.Description = Description;

                    // Sends the file picked by Upload before the settings are saved.
                    if (uploadAnnouncement && AnnouncementToUpload != null)
                    {
                        await _personalAnnouncement.UploadAsync(AnnouncementToUpload);
                        uploadAnnouncement = false;
                    }


                    // Stop if "Allow Personal Dtmf" is false!
                    if (!_personalAnnouncement.Announcement.AllowPersonalDtmf)
                    {
                        // Without personal DTMF rights only description and upload are saved and
                        // keys stay as stored; SaveRecord then stops recording and sends key 3.
                        // This path does not reload the configuration.
                        await _personalAnnouncement.SaveAsync();
                        SaveRecord();
                        StatusMessage = Resource.ConfigurationVoicemail_GreetingEditorSettingsSaved;
                        _isDirty = false;
                        _saveProcessInProgress = false;
                        _canExecuteSave = false;
                        return;
                    }


                    // Personal Announcement
                    var keyToSave = new UMSDtmfKey("1", "", true);

                    // Example: id 6 gives transfer to sysdest_user_mobile; id 1 gives exit with
                    // Active false, which GetAnnouncementValues shows again as No Action. An id
                    // outside 1 to 7 leaves the action empty and the key active.
                    switch (SelectedAnnouncementActionId)
                    {
                        case 1:
                            keyToSave.Action = "exit";
                            keyToSave.Active = false;
                            break;
                        case 2:
                            keyToSave.Action = "exit";
                            break;
                        case 3:
                            keyToSave.Action = "record";
                            break;
                        case 5:
                            keyToSave.Action = "transfer";
                            keyToSave.Destination = "sysdest_user_home_office";
                            break;
                        case 4:
                            keyToSave.Action = "transfer";
                            // The custom number comes from the PersonalKey1 bound to the view.
                            keyToSave.Destination = PersonalKey1.CustomNumber;
                            break;
                        case 6:
                            keyToSave.Action = "transfer";
                            keyToSave.Destination = "sysdest_user_mobile";
                            break;
                        case 7:
                            keyToSave.Action = "transfer";
                            keyToSave.Destination = "sysdest_user_private";
                            break;
                    }

                    _personalAnnouncement.Announcement.Dtmf1.Action = keyToSave.Action;
                    _personalAnnouncement.Announcement.Dtmf1.Active = keyToSave.Active;
                    _personalAnnouncement.Announcement.Dtmf1.Destination = keyToSave.Destination;



                    // Personal Default Action
                    var keyDefaultToSave = new UMSDtmfKey("noinput", "", true);

                    // Ids other than 2 and 3 leave the no-input action empty.
                    switch (SelectedDefaultAnnouncementActionId)
                    {
                        case 2:
                            keyDefaultToSave.Action = "exit";
                            break;
                        case 3:
                            keyDefaultToSave.Action = "record";
                            break;

                    }

                    _personalAnnouncement.Announcement.DefaultAction.Action = keyDefaultToSave.Action;
                  _personalAnnouncement.Announcement.DefaultAction.Destination = keyDefaultToSave.Destination;

                   await _personalAnnouncement.SaveAsync();
                   SaveRecord();
                }
                else
                {
                    // Central path: the user DTMF list is rebuilt from Key0..Key9.
                    _centralAnnouncement = _config.GetVoicemailDlgModifyCentralAnnouncement(_activeAnnouncement.Id);
                    await _centralAnnouncement.InitAsync();

                    if (uploadAnnouncement && AnnouncementToUpload != null)
                    {
                        // Central mode uploads the picked file through the own-name recorder, not
                        // the central announcement object.
                        await _recordOwnName.UploadAsync(AnnouncementToUpload);
                        uploadAnnouncement = false;
                    }

                    
                    // Set Central Dtmf Destinations by User
                    // Stop if "Allow CentralDtmfDestinations" is false!
                    if (!_centralAnnouncement.Announcement.AllowCentralDtmfDestinations)
                    {
                        // Without central destination rights the upload is the only change: no
                        // SaveAsync, status message or reload, and _isDirty stays set.
                        _saveProcessInProgress = false;
                        _canExecuteSave = false;
                        return;
                    }
                    

                    // Rebuilt from scratch: only keys that are active, editable and transferring
                    // to a custom number are written. Example: Key3 active, editable, custom 1234
                    // adds key 3 with destination 1234; Key5 transferring to the mobile number is
                    // left out.
                    _centralAnnouncement.Announcement.DtmfKeyListUser.Clear();

                    // Each written key keeps its stored Action; only Destination comes from the
                    // edited CustomNumber.
                    if (Key0.DtmfKey.Active && Key0.IsCustomNumberEditable && Key0.TransferToCustomNumber)
                    {
                        UMSDtmfKey keyToAdd = new UMSDtmfKey("0", Key0.DtmfKey.Action, true);
                        keyToAdd.Destination = Key0.CustomNumber;
                        _centralAnnouncement.Announcement.DtmfKeyListUser.Add(keyToAdd);
                    }

                    if (Key1.DtmfKey.Active && Key1.IsCustomNumberEditable && Key1.TransferToCustomNumber)
                    {
                        UMSDtmfKey keyToAdd = new UMSDtmfKey("1", Key1.DtmfKey.Action, true);
                        keyToAdd.Destination = Key1.CustomNumber;
                        _centralAnnouncement.Announcement.DtmfKeyListUser.Add(keyToAdd);
                    }

                    if (Key2.DtmfKey.Active && Key2.IsCustomNumberEditable && Key2.TransferToCustomNumber)
                    {
                        UMSDtmfKey keyToAdd = new UMSDtmfKey("2", Key2.DtmfKey.Action, true);
                        keyToAdd.Destination = Key2.CustomNumber;
                        _centralAnnouncement.Announcement.DtmfKeyListUser.Add(keyToAdd);
                    }

                    if (Key3.DtmfKey.Active && Key3.IsCustomNumberEditable && Key3.TransferToCustomNumber)
                    {
                        UMSDtmfKey keyToAdd = new UMSDtmfKey("3", Key3.DtmfKey.Action, true);
                        keyToAdd.Destination = Key3.CustomNumber;
                        _centralAnnouncement.Announcement.DtmfKeyListUser.Add(keyToAdd);
                    }

                    if (Key4.DtmfKey.Active && Key4.IsCustomNumberEditable && Key4.TransferToCustomNumber)
                    {
                        UMSDtmfKey keyToAdd = new UMSDtmfKey("4", Key4.DtmfKey.Action, true);
                        keyToAdd.Destination = Key4.CustomNumber;
                        _centralAnnouncement.Announcement.DtmfKeyListUser.Add(keyToAdd);
                    }

                    if (Key5.DtmfKey.Active && Key5.IsCustomNumberEditable && Key5.TransferToCustomNumber)
                    {
                        UMSDtmfKey keyToAdd = new UMSDtmfKey("5", Key5.DtmfKey.Action, true);
                        keyToAdd.Destination = Key5.CustomNumber;
                        _centralAnnouncement.Announcement.DtmfKeyListUser.Add(keyToAdd);
                    }

                    if (Key6.DtmfKey.Active && Key6.IsCustomNumberEditable && Key6.TransferToCustomNumber)
                    {
                        UMSDtmfKey keyToAdd = new UMSDtmfKey("6", Key6.DtmfKey.Action, true);
                        keyToAdd.Destination = Key6.CustomNumber;
                        _centralAnnouncement.Announcement.DtmfKeyListUser.Add(keyToAdd);
                    }

                    if (Key7.DtmfKey.Active && Key7.IsCustomNumberEditable && Key7.TransferToCustomNumber)
                    {
                        UMSDtmfKey keyToAdd = new UMSDtmfKey("7", Key7.DtmfKey.Action, true);
                        keyToAdd.Destination = Key7.CustomNumber;
                        _centralAnnouncement.Announcement.DtmfKeyListUser.Add(keyToAdd);
                    }

                    if (Key8.DtmfKey.Active && Key8.IsCustomNumberEditable && Key8.TransferToCustomNumber)
                    {
                        UMSDtmfKey keyToAdd = new UMSDtmfKey("8", Key8.DtmfKey.Action, true);
                        keyToAdd.Destination = Key8.CustomNumber;
                        _centralAnnouncement.Announcement.DtmfKeyListUser.Add(keyToAdd);
                    }

                    if (Key9.DtmfKey.Active && Key9.IsCustomNumberEditable && Key9.TransferToCustomNumber)
                    {
                        UMSDtmfKey keyToAdd = new UMSDtmfKey("9", Key9.DtmfKey.Action, true);
                        keyToAdd.Destination = Key9.CustomNumber;
                        _centralAnnouncement.Announcement.DtmfKeyListUser.Add(keyToAdd);
                    }


                    // SaveRecord then stops any recording and sends key 3 on the own-name
                    // recorder.
                    await _centralAnnouncement.SaveAsync();
                    SaveRecord();
                }

                // Cleared before the reselect so the ActiveAnnouncement setter does not prompt.
                _isDirty = false;

                // Reload so the list and selection show the saved server state.
                _voicemailConfig = _config.GetVoicemailConfiguration();
                await _voicemailConfig.InitAsync();
                // Captured before the dispatcher call so the lambda looks up the announcement that
                // was saved.
                var selectedAnnouncement = ActiveAnnouncement;
                if (ActiveAnnouncement != null)
                {
                    // Unlike Initialize, this list gets no null entries.
                    Announcements = new ATReadOnlyObservableCollectionVM<UMSVoicemailAnnouncement>(_voicemailConfig.Announcements);
                    // A new instance with the same Id: with _isDirty false the setter skips the
                    // prompt and reloads values.
                    DispatcherHelper.CheckBeginInvokeOnUI(() => ActiveAnnouncement = _voicemailConfig.Announcements.Select(d => d).FirstOrDefault(d => d.Id == selectedAnnouncement.Id));
                }

                // Set before the reselect queued above may run, and GetAnnouncementValues does not
                // touch messages; the setter path through ResetMessages does.
                StatusMessage = Resource.ConfigurationVoicemail_GreetingEditorSettingsSaved;
                ErrorMessage = "";
            }
            catch (Exception x)
            {
                XPConfigLog.Main.ERROR(x);
                StatusMessage = "";
                ErrorMessage = Resource.ConfigurationVoicemail_GreetingEditorSettingsNotSaved;
                Messenger.Default.Send(new Exception(x.GetDetailedMessage(_logger, "Save")) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
            finally
            {
                // Runs on every path, including the early returns.
                _canExecuteSave = false;
                _saveProcessInProgress = false;
                uploadAnnouncement = false;
            }
        }

        /// <summary>
        /// Cancels the process
        /// </summary>
        private void Cancel(Window aWindow)
        {
            // If the user chooses Save, the window stays open while Save runs.
            if (IsDirty && SaveChangesPrompt(ActiveAnnouncement))
                return;

            if (IsPlayOrRecordActive || IsAnnouncementPlaybackActive)
            {
                // Not awaited; Close runs while the cancel calls may still be pending.
                HangUp();
            }

            aWindow.Close();
        }

        /// <summary>
        /// All thirteen key properties receive one shared empty key; a new instance per call keeps
        /// the ReferenceEquals checks from suppressing change notifications.
        /// </summary>
        private void ResetExtendedKeys()
        {
            var extendedkeyEmpty = new ExtendedDtmfKey
            {
                TransferToCustomNumber = false,
                CustomNumber = "",
                IsCustomNumberEditable = false,
                DtmfKey = new UMSDtmfKey("", "", false),
                DestinationText = ""
            };

            Key0 = extendedkeyEmpty;
            Key1 = extendedkeyEmpty;
            Key2 = extendedkeyEmpty;
            Key3 = extendedkeyEmpty;
            Key4 = extendedkeyEmpty;
            Key5 = extendedkeyEmpty;
            Key6 = extendedkeyEmpty;
            Key7 = extendedkeyEmpty;
            Key8 = extendedkeyEmpty;
            Key9 = extendedkeyEmpty;

            PersonalKey1 = extendedkeyEmpty;
            DefaultAction = extendedkeyEmpty;
            PersonalDefaultAction = extendedkeyEmpty;
        }

        private void ResetMessages()
        {
            StatusMessage = "";
            ErrorMessage = "";
        }

        /// <summary>
        /// Prompt that is shown if changes exist
        /// </summary>
        /// <returns>true if the user has pressed the save button or false if the user has pressed the no button</returns>
        private bool SaveChangesPrompt(UMSVoicemailAnnouncement value)
        {
            // Shows a Yes/No prompt through the messenger and reads the result right after Send,
            // so it relies on the dialog handler invoking the callback before Send returns;
            // otherwise result stays None and counts as No. Yes starts the async Save and returns
            // true; No discards edits and the pending upload and returns false; errors return
            // false.
            try
            {
                MessageBoxResult result = MessageBoxResult.None;
                Messenger.Default.Send(new MessageDialogMessage(Resource.ConfigurationVoicemail_GreetingEditorSaveSettingsPrompt, Resource.ConfigurationVoicemail_GreetingEditorSaveSettingsPromptTitle, MessageBoxButton.YesNo, null, Resource.MessageDialog_Cancel, Resource.MessageDialog_Save, null, a_result => result = a_result));

                if (result == MessageBoxResult.Yes)
                {
                    Save();
                    return true;
                }

                // Only the No path clears the flags; after an exception they stay as they were.
                _isDirty = false;
                this.uploadAnnouncement = false;

            }
            catch (ATConnectionException x)
            {
                XPConfigLog.Main.ERROR(x);
                Messenger.Default.Send(new Exception(Resource.Configuration_NoServerConnection) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
            catch (Exception x)
            {
                XPConfigLog.Main.ERROR(x);
                Messenger.Default.Send(new Exception(x.GetDetailedMessage(_logger, "SaveChangesPrompt")) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }

            return false;

        }

        /// <summary>
        /// Lets the user pick a WAV file and keeps its bytes in memory; nothing is sent until Save,
        /// and a cancelled dialog changes nothing.
        /// </summary>
        private void Upload()
        {
            try
            {
                var ofd = new OpenFileDialog { DefaultExt = ".wav", Filter = "Wave Files (*.wav)|*.wav" };

                var result = ofd.ShowDialog();

                if (result == true)
                {
                    var fileName = ofd.FileName;

                    // The whole file is read into memory; its content is not checked here.
                    AnnouncementToUpload = System.IO.File.ReadAllBytes(fileName);
                    uploadAnnouncement = true;
                }

                return;
            }
            catch (ATConnectionException x)
            {
                XPConfigLog.Main.ERROR(x);
                Messenger.Default.Send(new Exception(Resource.Configuration_NoServerConnection) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
            catch (Exception x)
            {
                XPConfigLog.Main.ERROR(x);

                Messenger.Default.Send(new Exception(x.GetDetailedMessage(_logger, "Upload")) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }

        }

        /// <summary>
        /// Fetches the current recording, from the own-name recorder in central mode or the
        /// personal announcement otherwise, and writes it to a file the user picks; a null result
        /// shows a message instead.
        /// </summary>
        private async void Download()
        {
            try
            {
                byte[] downloadAnnouncement = null;

                if (IsCentralAnnouncement)
                {
                    // The central branch downloads the own-name recording, the same object
                    // Upload's bytes go to in Save.
                    downloadAnnouncement = await _recordOwnName.DownloadAsync();
                }
                else
                {
                    downloadAnnouncement = await _personalAnnouncement.DownloadAsync();
                }

                // Null means nothing to download; an empty array still opens the save dialog.
                if (downloadAnnouncement != null)
                {
                    var ofd = new SaveFileDialog { DefaultExt = ".wav", Filter = "Wave Files (*.wav)|*.wav" };

                    var result = ofd.ShowDialog();

                    if (result == true)
                    {
                        System.IO.File.WriteAllBytes(ofd.FileName, downloadAnnouncement);
                    }
                }
                else
                {
                    // Show special system message
                    MessageBoxResult result = MessageBoxResult.None;
                    // The OK result is not used further.
                    Messenger.Default.Send(new MessageDialogMessage(Resource.ConfigurationVoicemail_NoAnnouncementToDownload, Resource.ConfigurationVoicemail_NoAnnouncementToDownloadTitle, MessageBoxButton.OK, a_result => result = a_result));
                }

            }
            catch (ATConnectionException x)
            {
                XPConfigLog.Main.ERROR(x);
                Messenger.Default.Send(new Exception(Resource.Configuration_NoServerConnection) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
            catch (Exception x)
            {
                XPConfigLog.Main.ERROR(x);

                Messenger.Default.Send(new Exception(x.GetDetailedMessage(_logger, "Download")) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }

        }

        /// <summary>
        /// Starts playback on a call to PhoneNumberForAnnouncement; while the recording save step
        /// is open, key 1 is sent into the running session instead.
        /// </summary>
        private async void Playback()
        {
            try
            {
                // change to playing process

                IsPlayOrRecordActive = true;
                // Marks the state OnChanged reads to choose phase 11 or 12 when the call connects.
                IsPlaybackActive = true;

                DispatcherHelper.CheckBeginInvokeOnUI(() => IsRecordVisible = false);
                DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecutePlayback = false);
                DispatcherHelper.CheckBeginInvokeOnUI(() => IsHangUpVisible = true);

                // Example: after a recording, once OnChanged has enabled Save, this sends key 1
                // rather than dialing again.
                if (_canExecuteSave) // press 1 to save (play recorded message)
                {
                    if (IsCentralAnnouncement)
                    {
                        await _recordOwnName.PressDtmfAsync("1");
                    }
                    else
                    {
                        await _personalAnnouncement.PressDtmfAsync("1");
                    }
                }
                else if (IsCentralAnnouncement)
                {
                    await _recordOwnName.PlayAsync(PhoneNumberForAnnouncement);
                }
                else
                {
                    await _personalAnnouncement.PlayAsync(PhoneNumberForAnnouncement);
                }

                CommandManager.InvalidateRequerySuggested();
            }
            catch (Exception x)
            {
                XPConfigLog.Main.ERROR(x);

                Messenger.Default.Send(new Exception(x.GetDetailedMessage(_logger, "Playback")) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Sends key 1 to the active session; in central mode it goes to the own-name recorder and
        /// then the central announcement object.
        /// </summary>
        private async void PlayAnnouncementAgain()
        {
            try
            {

                // change to playing process

                IsPlayOrRecordActive = true;

                // Unlike Playback, this also enables hang up directly instead of waiting for
                // OnChanged.
                DispatcherHelper.CheckBeginInvokeOnUI(() => IsRecordVisible = false);
                DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecutePlayback = false);
                DispatcherHelper.CheckBeginInvokeOnUI(() => IsHangUpVisible = true);
                DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteHangUp = true);

                if (IsCentralAnnouncement)
                {
                    await _recordOwnName.PressDtmfAsync("1");

                    await _centralAnnouncement.PressDtmfAsync("1");

                }
                else
                {
                    await _personalAnnouncement.PressDtmfAsync("1");

                }

                CommandManager.InvalidateRequerySuggested();
            }
            catch (Exception x)
            {
                XPConfigLog.Main.ERROR(x);

                Messenger.Default.Send(new Exception(x.GetDetailedMessage(_logger, "PlayAnnouncementAgain")) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Plays the central announcement on a call to the recent number, after committing that
        /// number as the configured voicemail number when it differs.
        /// </summary>
        private async void PlaybackCentralAnnouncement()
        {
            try
            {
                if (!IsCentralAnnouncement)
                    return;

                // Set before the call so OnChanged can hang up if a recording starts and choose
                // phase 11 on connect.
                IsAnnouncementPlaybackActive = true;
                IsPlayOrRecordActive = true;

                DispatcherHelper.CheckBeginInvokeOnUI(() => IsRecordVisible = false);
                DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecutePlayback = false);
                DispatcherHelper.CheckBeginInvokeOnUI(() => IsHangUpVisible = true);
                DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteHangUp = true);

                CommandManager.InvalidateRequerySuggested();

                // Save Phonenumber if we can.
                if (_config != null)
                {
                    // Committed through a client-data snapshot, the same way as
                    // SavePhoneNumberIfChanged.
                    CCServerSectionClientData cloneClientData = _config.ClientData.GetSnapshot();

                    if (cloneClientData != null && PhoneNumberForAnnouncement != cloneClientData.VoicemailConfigurationNumber)
                    {
                        cloneClientData.VoicemailConfigurationNumber = PhoneNumberForAnnouncement;
                        await cloneClientData.CommitChangesAsync().ContinueWithThreadPool();
                    }
                }

                if (_centralAnnouncement != null)
                {
                    // Without a central object loaded, no call starts, but the active flags stay
                    // set until HangUp or a job-finished event.
                    await _centralAnnouncement.PlayAsync(PhoneNumberForAnnouncement);
                }

            }
            catch (Exception x)
            {
                XPConfigLog.Main.ERROR(x);
                Messenger.Default.Send(new Exception(x.GetDetailedMessage(_logger, "PlaybackCentralAnnouncement")) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Sends * to the current session, in central mode to both objects, then returns all flags
        /// and visibility to idle. The active flags are cleared before the keys are sent.
        /// </summary>
        private async void PlaybackCancel()
        {
            try
            {
                // change to playing process

                IsPlayOrRecordActive = false;
                IsAnnouncementPlaybackActive = false;
                IsPlaybackActive = false;

                if (IsCentralAnnouncement)
                {
                    await _recordOwnName.PressDtmfAsync("*");

                    await _centralAnnouncement.PressDtmfAsync("*");
                }
                else
                {
                    await _personalAnnouncement.PressDtmfAsync("*");
                }

                // Reached only if both key presses succeed; an exception leaves the visibility
                // from the call in place.
                DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteUpload = true);
                DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteDownload = true);
                DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecutePlayback = true);
                DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteRecord = true);
                DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteStopRecording = true);
                DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteHangUp = false);
                DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteSave = false);

                DispatcherHelper.CheckBeginInvokeOnUI(() => IsPlaybackVisible = true);
                DispatcherHelper.CheckBeginInvokeOnUI(() => IsRecordVisible = true);
                DispatcherHelper.CheckBeginInvokeOnUI(() => IsStopRecordingVisible = false);
                DispatcherHelper.CheckBeginInvokeOnUI(() => IsHangUpVisible = false);

                CommandManager.InvalidateRequerySuggested();

                RecordPhase = 0;
            }
            catch (Exception x)
            {
                XPConfigLog.Main.ERROR(x);

                Messenger.Default.Send(new Exception(x.GetDetailedMessage(_logger, "PlaybackCancel")) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Starts a new recording call or, while the save step is open, sends key 2 into the
        /// running session. A new call sets phase 1 and clears the stop and save markers OnChanged
        /// reads.
        /// </summary>
        private async void Record()
        {
            try
            {
                IsPlayOrRecordActive = true;

                DispatcherHelper.CheckBeginInvokeOnUI(() => IsRecordVisible = false);
                DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecutePlayback = false);

                // Recording replaces any WAV picked for upload.
                uploadAnnouncement = false;

                // Key 2 in the open save step, a new RecordAsync call otherwise.
                if (_canExecuteSave) // press 2 to record again
                {
                    if (IsCentralAnnouncement)
                    {
                        await _recordOwnName.PressDtmfAsync("2");
                    }
                    else
                    {
                        await _personalAnnouncement.PressDtmfAsync("2");
                    }
                }
                else
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() => IsHangUpVisible = true);

                    // Phase 1 is set before dialing, so it holds until OnChanged reports stop
                    // enabled or recording start (phase 2).
                    RecordPhase = 1;
                    _saveButtonClicked = false;
                    _stopButtonClicked = false;

                    if (IsCentralAnnouncement)
                    {
                        await _recordOwnName.RecordAsync(PhoneNumberForAnnouncement);
                    }
                    else
                    {
                        await _personalAnnouncement.RecordAsync(PhoneNumberForAnnouncement);
                    }
                }

                CommandManager.InvalidateRequerySuggested();
            }
            catch (Exception x)
            {
                XPConfigLog.Main.ERROR(x);
                Messenger.Default.Send(new Exception(x.GetDetailedMessage(_logger, "Record")) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        private async void ListenToNameOrAnnouncement()
        {
            try
            {
                // Marks a call active, which also disables SaveVoicemailGreetingCommand.
                IsPlayOrRecordActive = true;

                // Sends key 1 to the recorder of the current mode without changing visibility.
                if (IsCentralAnnouncement)
                {
                    await _recordOwnName.PressDtmfAsync("1");
                }
                else
                {
                    await _personalAnnouncement.PressDtmfAsync("1");
                }

                CommandManager.InvalidateRequerySuggested();
            }
            catch (Exception x)
            {
                XPConfigLog.Main.ERROR(x);

                Messenger.Default.Send(new Exception(x.GetDetailedMessage(_logger, "ListenToNameOrAnnouncement")) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Sends key 2 in the running session, sets phase 4 and clears the stop and save markers so
        /// the next recording events are read fresh.
        /// </summary>
        private async void RecordAgain()
        {
            try
            {
                // change to playing process

                IsPlayOrRecordActive = true;

                DispatcherHelper.CheckBeginInvokeOnUI(() => IsRecordVisible = false);
                DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecutePlayback = false);
                DispatcherHelper.CheckBeginInvokeOnUI(() => IsHangUpVisible = true);
                DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteHangUp = true);

                RecordPhase = 4;

                _stopButtonClicked = false;
                _saveButtonClicked = false;

                if (IsCentralAnnouncement)
                {
                    await _recordOwnName.PressDtmfAsync("2");
                }
                else
                {
                    await _personalAnnouncement.PressDtmfAsync("2");
                }

                CommandManager.InvalidateRequerySuggested();
            }
            catch (Exception x)
            {
                XPConfigLog.Main.ERROR(x);

                Messenger.Default.Send(new Exception(x.GetDetailedMessage(_logger, "RecordAgain")) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Sends # to the recorder of the current mode, then sets phase 3 and _stopButtonClicked,
        /// which makes OnChanged skip the reset on the next job-finished event.
        /// </summary>
        private async void StopRecording()
        {
            try
            {
                IsPlayOrRecordActive = true;

                DispatcherHelper.CheckBeginInvokeOnUI(() => IsRecordVisible = false);
                DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecutePlayback = false);
                DispatcherHelper.CheckBeginInvokeOnUI(() => IsHangUpVisible = true);
                DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteHangUp = true);

                if (IsCentralAnnouncement)
                {
                    await _recordOwnName.PressDtmfAsync("#");
                }
                else
                {
                    await _personalAnnouncement.PressDtmfAsync("#");
                }

                // Set only after the key press succeeded; a failed # leaves the marker false.
                _stopButtonClicked = true;
                RecordPhase = 3;
                CommandManager.InvalidateRequerySuggested();
            }
            catch (ATConnectionException x)
            {
                XPConfigLog.Main.ERROR(x);
                Messenger.Default.Send(new Exception(Resource.Configuration_NoServerConnection) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
            catch (Exception x)
            {
                XPConfigLog.Main.ERROR(x);

                Messenger.Default.Send(new Exception(x.GetDetailedMessage(_logger, "StopRecording")) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Cancels the current call: in central mode both the own-name recorder and the central
        /// object, otherwise the personal object; null objects are skipped. Then every flag returns
        /// to idle with phase 0; an exception from a cancel skips that reset.
        /// </summary>
        private async void HangUp()
        {
            try
            {
                if (IsCentralAnnouncement)
                {
                    if (_recordOwnName != null)
                    {
                        await _recordOwnName.CancelAsync();
                    }
                    if (_centralAnnouncement != null)
                    {
                        await _centralAnnouncement.CancelAsync();
                    }
                }
                else
                {
                    if (_personalAnnouncement != null)
                    {
                        await _personalAnnouncement.CancelAsync();

                    }
                }

                // Cleared after cancelling, unlike PlaybackCancel, which clears them first.
                IsPlayOrRecordActive = false;
                IsAnnouncementPlaybackActive = false;
                IsPlaybackActive = false;

                DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteUpload = true);
                DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteDownload = true);
                DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecutePlayback = true);
                DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteRecord = true);
                DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteStopRecording = true);
                DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteHangUp = false);
                DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteSave = false);

                DispatcherHelper.CheckBeginInvokeOnUI(() => IsPlaybackVisible = true);
                DispatcherHelper.CheckBeginInvokeOnUI(() => IsRecordVisible = true);
                DispatcherHelper.CheckBeginInvokeOnUI(() => IsStopRecordingVisible = false);
                DispatcherHelper.CheckBeginInvokeOnUI(() => IsHangUpVisible = false);

                CommandManager.InvalidateRequerySuggested();

                RecordPhase = 0;
            }
            catch (Exception x)
            {
                XPConfigLog.Main.ERROR(x);

                Messenger.Default.Send(new Exception(x.GetDetailedMessage(_logger, "HangUp")) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Stops the recording and sends key 3, then returns flags to idle. StopRecording is async
        /// void, so only its part up to its first await runs before key 3 is sent here.
        /// </summary>
        private async void SaveRecord()
        {
            try
            {
                StopRecording();

                if (IsCentralAnnouncement)
                {
                    await _recordOwnName.PressDtmfAsync("3");
                }
                else
                {
                    await _personalAnnouncement.PressDtmfAsync("3");
                }

                // Marks the recording as saved so a later recording-finished event does not set
                // phase 9.
                _saveButtonClicked = true;
                IsPlayOrRecordActive = false;


                DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteUpload = true);
                DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteDownload = true);
                DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecutePlayback = true);
                DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteRecord = true);
                DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteStopRecording = true);
                DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteHangUp = false);
                DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteSave = false);

                DispatcherHelper.CheckBeginInvokeOnUI(() => IsPlaybackVisible = true);
                DispatcherHelper.CheckBeginInvokeOnUI(() => IsRecordVisible = true);
                DispatcherHelper.CheckBeginInvokeOnUI(() => IsStopRecordingVisible = false);
                DispatcherHelper.CheckBeginInvokeOnUI(() => IsHangUpVisible = false);

                CommandManager.InvalidateRequerySuggested();

                RecordPhase = 0;
            }
            catch (ATConnectionException x)
            {
                XPConfigLog.Main.ERROR(x);
                Messenger.Default.Send(new Exception(Resource.Configuration_NoServerConnection) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
            catch (Exception x)
            {
                XPConfigLog.Main.ERROR(x);
                Messenger.Default.Send(new Exception(x.GetDetailedMessage(_logger, "SaveRecord")) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Adds the number to the recent list. It stores the number as the configured voicemail
        /// number when it differs from the stored one.
        /// </summary>
        private async void SavePhoneNumberIfChanged(string aNumber)
        {
            // SaveToVoicemailCalledLru is not awaited, so its commit and the one below run
            // independently.
            try
            {
                SaveToVoicemailCalledLru(aNumber);

                if (_config != null)
                {
                    CCServerSectionClientData cloneClientData = _config.ClientData.GetSnapshot();

                    // Equal numbers skip the commit, e.g. when Initialize assigns the stored
                    // number.
                    if (cloneClientData != null && aNumber != cloneClientData.VoicemailConfigurationNumber)
                    {
                        cloneClientData.VoicemailConfigurationNumber = aNumber;
                        await cloneClientData.CommitChangesAsync().ContinueWithThreadPool();
                    }
                }
            }
            catch (Exception x)
            {
                XPConfigLog.Main.ERROR(x);
                Messenger.Default.Send(new Exception(x.GetDetailedMessage(_logger, "SavePhoneNumberIfChanged")) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Rebuilds _myLruList from client data and notifies the two properties that read it.
        /// Example: stored numbers 200 and 300 give items Id 0 with 200 and Id 1 with 300, so
        /// PhoneNumberForAnnouncement becomes 200.
        /// </summary>
        private void UpdateLruList()
        {
            try
            {
                // Returns early, keeping the previous list, when AppDataLocal is null.
                if (_config.AppDataLocal == null)
                    return;

                _lastVmCalledLru = _config.ClientData.VmcalledLru;

                // An empty stored list first receives the master telephone number, so a call
                // always has a number to dial when master data has one.
                if (_lastVmCalledLru.Count == 0)
                {
                    _lastVmCalledLru.Add(_config.MasterData.TelephoneNumber);
                }

                _myLruList = new List<VoicemailLruItem>();

                for (int i = 0; i < _lastVmCalledLru.Count; i++)
                {
                    _myLruList.Add(new VoicemailLruItem { Id = i, Number = _lastVmCalledLru[i] });
                }

                RaisePropertyChanged(() => GetLastVoicemailCalledList);
                RaisePropertyChanged(() => PhoneNumberForAnnouncement);
            }
            catch (Exception x)
            {
                XPConfigLog.Main.ERROR(x);
                Messenger.Default.Send(new Exception(x.GetDetailedMessage(_logger, "UpdateLruList")) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Handles state reports from the dialog objects. Each button state maps to one command
        /// flag: Enable wins when both bits are set, and neither bit leaves the flag unchanged. The
        /// EventBack string then moves RecordPhase, the active flags and visibility.
        /// </summary>
        private void OnChanged(object sender, XPVoicemailDlgEventArgs args)
        {
            try
            {
                // The Play enable branch does not invalidate here; the final call at the end
                // covers it.
                if ((args.Play.State & XPVoicemailDlgButton.EnState.Enable) == XPVoicemailDlgButton.EnState.Enable)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecutePlayback = true);
                }
                else if ((args.Play.State & XPVoicemailDlgButton.EnState.Disable) == XPVoicemailDlgButton.EnState.Disable)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecutePlayback = false);
                    CommandManager.InvalidateRequerySuggested();
                }

                if ((args.Cancel.State & XPVoicemailDlgButton.EnState.Enable) == XPVoicemailDlgButton.EnState.Enable)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteHangUp = true);
                    CommandManager.InvalidateRequerySuggested();
                }
                else if ((args.Cancel.State & XPVoicemailDlgButton.EnState.Disable) == XPVoicemailDlgButton.EnState.Disable)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteHangUp = false);
                    CommandManager.InvalidateRequerySuggested();
                }

                if ((args.Record.State & XPVoicemailDlgButton.EnState.Enable) == XPVoicemailDlgButton.EnState.Enable)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteRecord = true);
                    CommandManager.InvalidateRequerySuggested();
                }
                else if ((args.Record.State & XPVoicemailDlgButton.EnState.Disable) == XPVoicemailDlgButton.EnState.Disable)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteRecord = false);
                    CommandManager.InvalidateRequerySuggested();
                }

                // Stop becoming enabled also sets phase 2, the same phase a recording start sets.
                if ((args.Stop.State & XPVoicemailDlgButton.EnState.Enable) == XPVoicemailDlgButton.EnState.Enable)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteStopRecording = true);
                    CommandManager.InvalidateRequerySuggested();
                    RecordPhase = 2;
                }
                else if ((args.Stop.State & XPVoicemailDlgButton.EnState.Disable) == XPVoicemailDlgButton.EnState.Disable)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteStopRecording = false);
                    CommandManager.InvalidateRequerySuggested();
                }

                if ((args.Save.State & XPVoicemailDlgButton.EnState.Enable) == XPVoicemailDlgButton.EnState.Enable)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteSave = true);
                    CommandManager.InvalidateRequerySuggested();
                }
                else if ((args.Save.State & XPVoicemailDlgButton.EnState.Disable) == XPVoicemailDlgButton.EnState.Disable)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteSave = false);
                    CommandManager.InvalidateRequerySuggested();
                }

                if (args.EventBack.Equals("VXML_EVENT_BACK_I_PHONE_START_CALLING"))
                {
                    IsHangUpVisible = true;
                    CommandManager.InvalidateRequerySuggested();
                }

                // On connect: central playback gives phase 11; plain playback gives 12 for central
                // announcements with a recorded name, 11 for personal ones, and leaves the phase
                // unchanged for central ones without a name.
                if (args.EventBack.Equals("VXML_EVENT_BACK_I_PHONE_CONNECTED"))
                {
                    IsHangUpVisible = true;
                    if (IsAnnouncementPlaybackActive)
                    {
                        RecordPhase = 11;
                    }

                    if (IsPlaybackActive)
                    {
                        if (IsCentralAnnouncement)
                        {
                            if (IsNameRecorded)
                            {
                                RecordPhase = 12;
                            }

                        }
                        else
                        {
                            RecordPhase = 11;
                        }
                    }
                    CommandManager.InvalidateRequerySuggested();
                }

                if (args.EventBack.Equals("VXML_EVENT_BACK_I_FILE_START_RECORDING"))
                {
                    // During central playback a starting recording is ended by running
                    // HangUpCommand on the UI thread, and the rest of the handling is skipped.
                    if (IsAnnouncementPlaybackActive) // if playback should not be starten (record to personalannouncement)
                    {
                        DispatcherHelper.CheckBeginInvokeOnUI(() => HangUpCommand.Execute(null));
                        CommandManager.InvalidateRequerySuggested();
                        return;
                    }
                    RecordPhase = 2;
                    CommandManager.InvalidateRequerySuggested();
                }

                if (args.EventBack.Equals("VXML_EVENT_BACK_I_FILE_RECORDING_FINISHED"))
                {
                    // Only a stop from StopRecording moves to phase 3 here.
                    if (_stopButtonClicked == true && !IsAnnouncementPlaybackActive)
                    {
                        RecordPhase = 3;
                        CommandManager.InvalidateRequerySuggested();
                    }
                }

                if (args.EventBack.Equals("VXML_EVENT_BACK_I_JOB_FINISHED_FILE_SAVED"))
                {
                    // File saved: phase 0, saved marker set, record and play available again.
                    RecordPhase = 0;

                    _saveButtonClicked = true;
                    IsPlayOrRecordActive = false;


                    DispatcherHelper.CheckBeginInvokeOnUI(() => IsHangUpVisible = false);
                    DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteRecord = true);
                    DispatcherHelper.CheckBeginInvokeOnUI(() => IsRecordVisible = true);
                    DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecutePlayback = true);
                    DispatcherHelper.CheckBeginInvokeOnUI(() => IsPlaybackVisible = true);
                    CommandManager.InvalidateRequerySuggested();
                }

                if (args.EventBack.Equals("VXML_EVENT_BACK_I_JOB_FINISHED_RECORDING_FINISHED"))
                {
                    // A recording that ends with no save, outside central playback, gives phase 9
                    // and returns record and play to available.
                    if (!IsAnnouncementPlaybackActive)
                    {
                        if (!_saveButtonClicked)
                        {
                            RecordPhase = 9;

                            IsPlayOrRecordActive = false;


                            DispatcherHelper.CheckBeginInvokeOnUI(() => IsHangUpVisible = false);
                            DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteRecord = true);
                            DispatcherHelper.CheckBeginInvokeOnUI(() => IsRecordVisible = true);
                            DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecutePlayback = true);
                            DispatcherHelper.CheckBeginInvokeOnUI(() => IsPlaybackVisible = true);
                            CommandManager.InvalidateRequerySuggested();
                        }
                    }
                }

                if (args.EventBack.Equals("VXML_EVENT_BACK_I_JOB_FINISHED"))
                {
                    // Skipped after StopRecording, so the phase set there survives; otherwise
                    // phase 0 only if a call was marked active, and all three active flags are
                    // cleared.
                    if (!_stopButtonClicked)
                    {
                        if (IsPlayOrRecordActive)
                        {
                            RecordPhase = 0;
                        }
                        IsPlayOrRecordActive = false;
                        IsAnnouncementPlaybackActive = false;
                        IsPlaybackActive = false;

                        DispatcherHelper.CheckBeginInvokeOnUI(() => IsHangUpVisible = false);
                        DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecuteRecord = true);
                        DispatcherHelper.CheckBeginInvokeOnUI(() => IsRecordVisible = true);
                        DispatcherHelper.CheckBeginInvokeOnUI(() => _canExecutePlayback = true);
                        DispatcherHelper.CheckBeginInvokeOnUI(() => IsPlaybackVisible = true);
                        CommandManager.InvalidateRequerySuggested();
                    }
                }

                // Final re-query covers branches that changed flags without invalidating.
                CommandManager.InvalidateRequerySuggested();
            }
            catch (Exception exception)
            {
                XPConfigLog.Main.ERROR(exception);
                Messenger.Default.Send(new Exception(exception.GetDetailedMessage(_logger, "OnChanged")) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        #endregion  Callback Functions

        #region Dispose function

        /// <summary>
        /// Removes the bool message registration made in the constructor; OnChanged subscriptions
        /// on the dialog objects are not touched here.
        /// </summary>
        public override void Cleanup()
        {
            Messenger.Default.Unregister<bool>(this, MessengerToken.Configuration);

            base.Cleanup();
            _logger?.TRACE("VoicemailGreetingEditorViewModel cleaned up");
        }
        #endregion

    }
}

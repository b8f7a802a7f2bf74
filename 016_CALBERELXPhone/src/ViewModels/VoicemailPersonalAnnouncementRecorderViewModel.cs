/*
 * A WPF view model that drives a phone-based dialog for recording, playing back, uploading and
 * downloading a personal voicemail announcement, and that keeps a recently used list of voicemail
 * numbers in the client configuration. Setting Tuple supplies the logger, the dialog object and
 * the configuration; only then do the commands have anything to act on. Commands forward to the
 * dialog's async methods or send DTMF digits into a call in progress. The dialog's OnChanged event
 * feeds back button states and event names, which switch command availability, button visibility
 * and the status text. Errors are logged and sent over the default Messenger under the
 * ErrorMessage token rather than thrown.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Collection;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace CALBEREL.XPhone.ViewModels
{
    // ReSharper disable once InconsistentNaming
    internal sealed class VoicemailPersonalAnnouncementRecorderViewModel : ViewModelBase
    {
        #region Fields

        private IATLog _logger;
        /// <summary>
        /// True once OnChanged has been attached to the current dialog, so that a later Tuple
        /// assignment or Cleanup detaches it and the handler never runs twice per event.
        /// </summary>
        private bool _subscribedOnChanged;
        /// <summary>
        /// These flags back the CanExecute predicates of the commands below; OnChanged updates the
        /// Playback, HangUp and Save ones from the dialog's reported button states.
        /// </summary>
        private bool _canExecuteUpload;
        private bool _canExecuteDownload;
        private bool _canExecutePlayback;
        private bool _canExecuteRecord;
        private bool _canExecuteStopRecording;
        private bool _canExecuteHangUp;
        private bool _canExecuteSave;
        private ICommand _uploadCommand;
        private ICommand _downloadCommand;
        private ICommand _playbackCommand;
        private ICommand _recordCommand;
        private ICommand _stopRecordingCommand;
        private ICommand _hangUpCommand;
        private ICommand _saveCommand;
        private bool _isPlaybackVisible;
        private bool _isRecordVisible;
        private bool _isStopRecordingVisible;
        private bool _isHangUpVisible;
        private Tuple<IATLog, XPVoicemailDlgModifyPersonalAnnouncement, XPComponentConfiguration> _tuple;
        private XPVoicemailDlgModifyPersonalAnnouncement _recordPersonalAnnouncementDlg;
        private XPComponentConfiguration _config;
        /// <summary>
        /// Last value assigned through the PhoneNumber setter; the getter does not read it back but
        /// reads the head of the recently used list.
        /// </summary>
        private string _phoneNumber;

        /// <summary>
        /// Points at the recently used list held by the configuration's ClientData, so adding to it
        /// changes that same list object.
        /// </summary>
        private ATLeastRecentlyUsedList<string> _lastVmCalledLru;
        /// <summary>
        /// Projection of the recently used list into indexed items for the view; rebuilt in full by
        /// UpdateLruList.
        /// </summary>
        private List<VoicemailLruItem> _myLruList;
        private string _statusText;

        /// <summary>
        /// Set when the user pressed Stop, cleared when a new recording starts; OnChanged uses it
        /// to tell a recording ended by Stop from one that ended any other way.
        /// </summary>
        private bool _stopButtonClicked;

        #endregion

        #region Properties

        public Tuple<IATLog, XPVoicemailDlgModifyPersonalAnnouncement, XPComponentConfiguration> Tuple
        {
            get
            {
                return _tuple;
            }

            set
            {
                // Assigning the same tuple again returns here, so the dialog is not initialised a
                // second time.
                if (Equals(_tuple, value))
                {
                    return;
                }
                _tuple = value;
                if (_tuple != null)
                {
                    _logger = _tuple.Item1;
                    _recordPersonalAnnouncementDlg = _tuple.Item2;
                    _config = _tuple.Item3;
                    
                    if (_config != null)
                    {
                        // Rebuilding the list also assigns PhoneNumber from its head; the
                        // configured number below then takes over when one is set.
                        UpdateLruList();
                        
                        //check if the default number exist in the config, perhaps because of a new config load.
                        var part = _config.ClientData;
                        if (part != null && !string.IsNullOrWhiteSpace(part.VoicemailConfigurationNumber))
                        {
                            PhoneNumber = part.VoicemailConfigurationNumber;
                        }
                    }

                    if (_recordPersonalAnnouncementDlg != null)
                    {
                        // Removing before adding keeps exactly one subscription, even if the same
                        // dialog instance comes in again with a new tuple.
                        if (_subscribedOnChanged)
                        {
                            _recordPersonalAnnouncementDlg.OnChanged -= OnChanged;
                        }
                        _recordPersonalAnnouncementDlg.OnChanged += OnChanged;
                        _subscribedOnChanged = true;

                        // Wait blocks the calling thread until the dialog has finished
                        // initialising, so the flags below are set only on a ready dialog.
                        _recordPersonalAnnouncementDlg.InitAsync().Wait();

                        // Starting state: everything but HangUp and Save is available; those two,
                        // and the visibility of Record and Stop, change as the dialog reports its
                        // state through OnChanged.
                        _canExecuteUpload = true;
                        _canExecuteDownload = true;
                        _canExecutePlayback = true;
                        _canExecuteRecord = true;
                        _canExecuteStopRecording = true;
                        _canExecuteHangUp = false;
                        _canExecuteSave = false;
                        IsPlaybackVisible = true;
                        IsRecordVisible = true;
                        IsStopRecordingVisible = false;
                        IsHangUpVisible = true;
                    }
                }
            }
        }

        public string PhoneNumber
        {
            get
            {
                // Returns the most recent entry of the list, or an empty string when the list is
                // empty or not yet built, which disables Playback and Record.
                if (_myLruList != null && _myLruList.Count > 0)
                {
                    return _myLruList[0].Number;
                }
                return "";

            }
            set
            {
                // Returns early when the value equals the last one set, so assigning the same
                // number again does not persist anything.
                if (_phoneNumber == value)
                {
                    return;
                }
                _phoneNumber = value;
                // Fire-and-forget: the async void call returns at its first await, and
                // PropertyChanged is raised before the number has been saved.
                SavePhoneNumberIfChanged(_phoneNumber);
                RaisePropertyChanged(() => PhoneNumber);
            }
        }

        public bool IsPlaybackVisible
        {
            get
            {
                return _isPlaybackVisible;
            }
            set
            {
                if (_isPlaybackVisible == value)
                {
                    return;
                }
                _isPlaybackVisible = value;
                RaisePropertyChanged(() => IsPlaybackVisible);
            }
        }

        public bool IsRecordVisible
        {
            get
            {
                return _isRecordVisible;
            }
            set
            {
                if (_isRecordVisible == value)
                {
                    return;
                }
                _isRecordVisible = value;
                RaisePropertyChanged(() => IsRecordVisible);
            }
        }

        public bool IsStopRecordingVisible
        {
            get
            {
                return _isStopRecordingVisible;
            }
            set
            {
                if (_isStopRecordingVisible == value)
                {
                    return;
                }
                _isStopRecordingVisible = value;
                RaisePropertyChanged(() => IsStopRecordingVisible);
            }
        }

        public bool IsHangUpVisible
        {
            get
            {
                return _isHangUpVisible;
            }
            set
            {
                if (_isHangUpVisible == value)
                {
                    return;
                }
                _isHangUpVisible = value;
                RaisePropertyChanged(() => IsHangUpVisible);
            }
        }

        /// <summary>
        /// Entry point callable from outside; awaits the task version and turns any failure into a
        /// logged error message sent over the Messenger, because an async void method cannot return
        /// its exception to the caller.
        /// </summary>
        public async void SaveToVoicemailCalledLru(string a_number)
        {
            try
            {
                await SaveToVoicemailCalledLruAsync(a_number);
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                var exception = ex.GetDetailedMessage(_logger, memberName: "SaveToVoicemailCalledLru");
                var e = new Exception(exception) { Source = MessengerToken.ErrorMessage.ToString() };
                Messenger.Default.Send(e, MessengerToken.ErrorMessage);
            }
        }

        private async Task SaveToVoicemailCalledLruAsync(string a_number)
        {
            // Reads _config without a null check, so this must only run after Tuple has supplied a
            // configuration.
            var part01 = _config.ClientData;
            if (part01 != null)
            {   
                // The change is written through a snapshot: the list is taken from the live data,
                // the number added, the list assigned to the snapshot, and only CommitChangesAsync
                // persists it.
                var part01snapshot = part01.GetSnapshot();
                var lru = part01.VmcalledLru;
                lru.Add(a_number);
                part01snapshot.VmcalledLru = lru;
                await part01snapshot.CommitChangesAsync().ContinueWithThreadPool(false);
                // Rebuilt after the commit so the view's list and PhoneNumber follow the stored
                // order.
                UpdateLruList();
            }
        }

        public IReadOnlyCollection<VoicemailLruItem> GetLastVoicemailCalledList
        {
            get
            {
                // Hands out a read-only copy, so callers cannot change the internal list; null
                // before the list has been built.
                return (_myLruList != null) ? _myLruList.ToList().AsReadOnly(): null;
            }
        }

        public string StatusText
        {
            get
            {
                return _statusText;
            }
            set
            {
                if (_statusText == value)
                {
                    return;
                }
                _statusText = value;
                RaisePropertyChanged(() => StatusText);
            }
        }

        public ICommand UploadCommand
        {
            get
            {
                // Commands are created lazily on first access and cached; each CanExecute reads
                // the matching flag, which the WPF RelayCommand re-evaluates when the
                // CommandManager requeries.
                return _uploadCommand ?? (_uploadCommand = new RelayCommand(Upload, () => _canExecuteUpload));
            }
        }

        public ICommand DownloadCommand
        {
            get
            {
                // The command parameter is the owning window, used as the parent of the
                // information box shown when nothing can be downloaded.
                return _downloadCommand ?? (_downloadCommand = new RelayCommand<Window>(Download, a => _canExecuteDownload));
            }
        }

        public ICommand PlaybackCommand
        {
            get
            {
                // Playback and Record also need a non-blank PhoneNumber, because both start a call
                // to that number.
                return _playbackCommand ?? (_playbackCommand = new RelayCommand(Playback, () => _canExecutePlayback && !String.IsNullOrWhiteSpace(PhoneNumber)));
            }
        }

        public ICommand RecordCommand
        {
            get
            {
                return _recordCommand ?? (_recordCommand = new RelayCommand(Record, () => _canExecuteRecord && !String.IsNullOrWhiteSpace(PhoneNumber)));
            }
        }

        public ICommand StopRecordingCommand
        {
            get
            {
                return _stopRecordingCommand ?? (_stopRecordingCommand = new RelayCommand(StopRecording, () => _canExecuteStopRecording));
            }
        }

        public ICommand HangUpCommand
        {
            get
            {
                return _hangUpCommand ?? (_hangUpCommand = new RelayCommand(HangUp, () => _canExecuteHangUp));
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                // Takes the window as parameter so it can be closed once the save digit has been
                // sent.
                return _saveCommand ?? (_saveCommand = new RelayCommand<Window>(Save, a => _canExecuteSave));
            }
        }

        #endregion

        #region Methods

        private async void Upload()
        {
            try
            {
                // The dialog filters for .wav files; cancelling it leaves the method without
                // uploading anything.
                var fileDialog = new OpenFileDialog
                {
                    DefaultExt = ".wav",
                    Filter = "Wave Files (*.wav)|*.wav"
                };
                var result = fileDialog.ShowDialog();
                if (result == true)
                {
                    // The whole file is read into memory and passed to the dialog as one byte
                    // array.
                    var bytes = File.ReadAllBytes(fileDialog.FileName);
                    await _recordPersonalAnnouncementDlg.UploadAsync(bytes);
                }
            }
            catch (ATConnectionException e)
            {
                // A connection failure gets the fixed no-server-connection message; every other
                // exception is reported with the detailed message built by GetDetailedMessage. The
                // other handlers follow the same pattern.
                XPConfigLog.Main.ERROR(e);
                var ex = new Exception(Properties.Resource.Configuration_NoServerConnection) { Source = MessengerToken.ErrorMessage.ToString() };
                Messenger.Default.Send(ex, MessengerToken.ErrorMessage);
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                var exception = ex.GetDetailedMessage(_logger, memberName: "Upload");
                var e = new Exception(exception) { Source = MessengerToken.ErrorMessage.ToString() };
                Messenger.Default.Send(e, MessengerToken.ErrorMessage);
            }
        }

        private async void Download(Window window)
        {
            try
            {
                // The announcement is fetched before the save dialog opens; a null result means
                // there is none, and the user gets an information box instead of a file prompt.
                var bytes = await _recordPersonalAnnouncementDlg.DownloadAsync();
                if (bytes != null)
                {
                    var fileDialog = new SaveFileDialog
                    {
                        DefaultExt = ".wav",
                        Filter = "Wave Files (*.wav)|*.wav"
                    };
                    var result = fileDialog.ShowDialog();
                    if (result == true)
                    {
                        File.WriteAllBytes(fileDialog.FileName, bytes);
                    }
                }
                else
                {
                    MessageBoxEx.Show(window, Properties.Resource.ConfigurationVoicemail_NoAnnouncementToDownload, Properties.Resource.ConfigurationVoicemail_NoAnnouncementToDownloadTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (ATConnectionException e)
            {
                XPConfigLog.Main.ERROR(e);
                var ex = new Exception(Properties.Resource.Configuration_NoServerConnection) { Source = MessengerToken.ErrorMessage.ToString() };
                Messenger.Default.Send(ex, MessengerToken.ErrorMessage);
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                var exception = ex.GetDetailedMessage(_logger, memberName: "Download");
                var e = new Exception(exception) { Source = MessengerToken.ErrorMessage.ToString() };
                Messenger.Default.Send(e, MessengerToken.ErrorMessage);
            }
        }

        private async void Playback()
        {
            try
            {
                // While the dialog reports Save enabled, a call is already running, so playback is
                // requested by sending the digit 1 into it instead of starting a new call.
                if (_canExecuteSave)
                {
                    await _recordPersonalAnnouncementDlg.PressDtmfAsync("1");
                }
                else
                {
                    // Clears any previous status before a fresh call to the configured number
                    // begins.
                    StatusText = "";
                    await _recordPersonalAnnouncementDlg.PlayAsync(PhoneNumber);
                }
            }
            catch (ATConnectionException e)
            {
                XPConfigLog.Main.ERROR(e);
                var ex = new Exception(Properties.Resource.Configuration_NoServerConnection) { Source = MessengerToken.ErrorMessage.ToString() };
                Messenger.Default.Send(ex, MessengerToken.ErrorMessage);
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                var exception = ex.GetDetailedMessage(_logger, memberName: "Playback");
                var e = new Exception(exception) { Source = MessengerToken.ErrorMessage.ToString() };
                Messenger.Default.Send(e, MessengerToken.ErrorMessage);
            }
        }

        private async void Record()
        {
            try
            {
                // Same split as Playback: in an ongoing call the digit 2 asks for a new recording,
                // otherwise a new recording call is started.
                if (_canExecuteSave)
                {
                    await _recordPersonalAnnouncementDlg.PressDtmfAsync("2");
                }
                else
                {
                    StatusText = "";
                    // Reset so that a recording ending without Stop can be told apart in
                    // OnChanged.
                    _stopButtonClicked = false;
                    await _recordPersonalAnnouncementDlg.RecordAsync(PhoneNumber);
                }
            }
            catch (ATConnectionException e)
            {
                XPConfigLog.Main.ERROR(e);
                var ex = new Exception(Properties.Resource.Configuration_NoServerConnection) { Source = MessengerToken.ErrorMessage.ToString() };
                Messenger.Default.Send(ex, MessengerToken.ErrorMessage);
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                var exception = ex.GetDetailedMessage(_logger, memberName: "Record");
                var e = new Exception(exception) { Source = MessengerToken.ErrorMessage.ToString() };
                Messenger.Default.Send(e, MessengerToken.ErrorMessage);
            }
        }

        private async void StopRecording()
        {
            try
            {
                // Sends # into the call to end the recording; the flag is only set after the digit
                // went out, so a failed send leaves it false.
                await _recordPersonalAnnouncementDlg.PressDtmfAsync("#");
                _stopButtonClicked = true;
                StatusText = "";
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                var exception = ex.GetDetailedMessage(_logger, memberName: "StopRecording");
                var e = new Exception(exception) { Source = MessengerToken.ErrorMessage.ToString() };
                Messenger.Default.Send(e, MessengerToken.ErrorMessage);
            }
        }

        private async void HangUp()
        {
            try
            {
                // Asks the dialog to cancel the running call; its state changes then come back
                // through OnChanged.
                await _recordPersonalAnnouncementDlg.CancelAsync();
            }
            catch (ATConnectionException e)
            {
                XPConfigLog.Main.ERROR(e);
                var ex = new Exception(Properties.Resource.Configuration_NoServerConnection) { Source = MessengerToken.ErrorMessage.ToString() };
                Messenger.Default.Send(ex, MessengerToken.ErrorMessage);
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                var exception = ex.GetDetailedMessage(_logger, memberName: "HangUp");
                var e = new Exception(exception) { Source = MessengerToken.ErrorMessage.ToString() };
                Messenger.Default.Send(e, MessengerToken.ErrorMessage);
            }
        }

        private async void Save(Window window)
        {
            try
            {
                // StopRecording is async void and is not awaited here, so its # digit and the 3
                // below are both started in this order without waiting for the first to finish.
                StopRecording();
                await _recordPersonalAnnouncementDlg.PressDtmfAsync("3");
                // A null window parameter is accepted; the digit is then sent but nothing is
                // closed.
                if (window != null)
                {
                    window.Close();
                }
            }
            catch (ATConnectionException e)
            {
                XPConfigLog.Main.ERROR(e);
                var ex = new Exception(Properties.Resource.Configuration_NoServerConnection) { Source = MessengerToken.ErrorMessage.ToString() };
                Messenger.Default.Send(ex, MessengerToken.ErrorMessage);
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                var exception = ex.GetDetailedMessage(_logger, memberName: "Save");
                var e = new Exception(exception) { Source = MessengerToken.ErrorMessage.ToString() };
                Messenger.Default.Send(e, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Runs in response to the dialog's events; each button state is a flag value, and the
        /// Enable bit is tested before the Disable bit, so Enable wins if both are set and nothing
        /// changes if neither is.
        /// </summary>
        private void OnChanged(object sender, XPVoicemailDlgEventArgs args)
        {
            try
            {
                if ((args.Play.State & XPVoicemailDlgButton.EnState.Enable) == XPVoicemailDlgButton.EnState.Enable)
                {
                    // Flag and visibility changes are marshalled to the UI thread through
                    // DispatcherHelper, which runs them at once when already on it.
                    DispatcherHelper.CheckBeginInvokeOnUI(() => { _canExecutePlayback = true; });
                }
                else if ((args.Play.State & XPVoicemailDlgButton.EnState.Disable) == XPVoicemailDlgButton.EnState.Disable)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() => { _canExecutePlayback = false; });
                }
                if ((args.Cancel.State & XPVoicemailDlgButton.EnState.Enable) == XPVoicemailDlgButton.EnState.Enable)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() => { _canExecuteHangUp = true; });
                }
                else if ((args.Cancel.State & XPVoicemailDlgButton.EnState.Disable) == XPVoicemailDlgButton.EnState.Disable)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() => { _canExecuteHangUp = false; });
                }
                // Record and Stop are driven through visibility rather than CanExecute, so the
                // view swaps the two buttons as recording starts and ends.
                if ((args.Record.State & XPVoicemailDlgButton.EnState.Enable) == XPVoicemailDlgButton.EnState.Enable)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() => { IsRecordVisible = true; });
                }
                else if ((args.Record.State & XPVoicemailDlgButton.EnState.Disable) == XPVoicemailDlgButton.EnState.Disable)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() => { IsRecordVisible = false; });
                }
                if ((args.Stop.State & XPVoicemailDlgButton.EnState.Enable) == XPVoicemailDlgButton.EnState.Enable)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() => { IsStopRecordingVisible = true; });
                }
                else if ((args.Stop.State & XPVoicemailDlgButton.EnState.Disable) == XPVoicemailDlgButton.EnState.Disable)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() => { IsStopRecordingVisible = false; });
                }
                if ((args.Save.State & XPVoicemailDlgButton.EnState.Enable) == XPVoicemailDlgButton.EnState.Enable)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() => { _canExecuteSave = true; });
                }
                else if ((args.Save.State & XPVoicemailDlgButton.EnState.Disable) == XPVoicemailDlgButton.EnState.Disable)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() => { _canExecuteSave = false; });
                }
                // The status text depends on the event name: recording started asks the user to
                // press Stop.
                if (args.EventBack.Equals("VXML_EVENT_BACK_I_FILE_START_RECORDING"))
                {
                    StatusText = Properties.Resource.ConfigurationVoicemail_PersonalAnnouncementStatusPressStop;
                }
                // A finished recording prompts for Save only when the user ended it with Stop; for
                // example Record resets the flag, Stop sets it, and the finished event then shows
                // the save prompt.
                if (args.EventBack.Equals("VXML_EVENT_BACK_I_FILE_RECORDING_FINISHED") && _stopButtonClicked)
                {
                    StatusText = Properties.Resource.ConfigurationVoicemail_PersonalAnnouncementStatusPressSave;
                }
                // A job that finished while the stop flag is still false is reported as cancelled.
                if (args.EventBack.Equals("VXML_EVENT_BACK_I_JOB_FINISHED_RECORDING_FINISHED") && !_stopButtonClicked)
                {
                    StatusText = Properties.Resource.ConfigurationVoicemail_PesonalAnnouncementStatusCanceled;
                }
            }
            catch (ATConnectionException e)
            {
                XPConfigLog.Main.ERROR(e);
                var ex = new Exception(Properties.Resource.Configuration_NoServerConnection) { Source = MessengerToken.ErrorMessage.ToString() };
                Messenger.Default.Send(ex, MessengerToken.ErrorMessage);
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                var exception = ex.GetDetailedMessage(_logger, memberName: "OnChanged");
                var e = new Exception(exception) { Source = MessengerToken.ErrorMessage.ToString() };
                Messenger.Default.Send(e, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Records the number as recently used, then stores it as the configured voicemail
        /// number.
        /// </summary>
        private async void SavePhoneNumberIfChanged(string a_number)
        {
            try
            {
                await SaveToVoicemailCalledLruAsync(a_number);
                // Unlike the list update above, the configuration is checked for null here before
                // the number is written.
                if (_config != null)
                {
                    var part = _config.ClientData.GetSnapshot();
                    // Only commits when the snapshot holds a different number, which avoids a
                    // write when the stored value already matches.
                    if (part != null && a_number != part.VoicemailConfigurationNumber)
                    {
                        part.VoicemailConfigurationNumber = a_number;
                        await part.CommitChangesAsync().ContinueWithThreadPool(false);
                    }
                }
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                var exception = ex.GetDetailedMessage(_logger, memberName: "SavePhoneNumberIfChanged");
                var e = new Exception(exception) { Source = MessengerToken.ErrorMessage.ToString() };
                Messenger.Default.Send(e, MessengerToken.ErrorMessage);
            }
        }

        private void UpdateLruList()
        {
            try
            {
                // Without local application data nothing is rebuilt, and the previous list and
                // PhoneNumber stay as they were.
                if (_config.AppDataLocal == null)
                {
                    return;
                }
                  
                _lastVmCalledLru = _config.ClientData.VmcalledLru;

                // An empty list is seeded with the master telephone number, so there is always at
                // least one entry to offer.
                if (_lastVmCalledLru.Count == 0)
                {
                    _lastVmCalledLru.Add(_config.MasterData.TelephoneNumber);
                }
                
                _myLruList = new List<VoicemailLruItem>();
                // Each item's Id is its position in the list; for example a list holding 200 then
                // 100 gives items with Id 0 and 200, and Id 1 and 100, and PhoneNumber becomes
                // 200.
                for (int i = 0; i < _lastVmCalledLru.Count; i++)
                {
                    _myLruList.Add(new VoicemailLruItem() { Id = i, Number = _lastVmCalledLru[i] });
                }
                
                if (_myLruList.Count > 0)
                {
                    PhoneNumber = _myLruList[0].Number;
                }
                
                // Raised by name so the view rereads the list property, which returns a new
                // read-only copy each time.
                RaisePropertyChanged(() => GetLastVoicemailCalledList);
            }
            catch (ATConnectionException e)
            {
                XPConfigLog.Main.ERROR(e);
                var ex = new Exception(Properties.Resource.Configuration_NoServerConnection) { Source = MessengerToken.ErrorMessage.ToString() };
                Messenger.Default.Send(ex, MessengerToken.ErrorMessage);
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                var exception = ex.GetDetailedMessage(_logger, memberName: "UpdateLruList");
                var e = new Exception(exception) { Source = MessengerToken.ErrorMessage.ToString() };
                Messenger.Default.Send(e, MessengerToken.ErrorMessage);
            }
        }
        #endregion

        #region ViewModelBase

        public override void Cleanup()
        {
            // Detaches from the dialog only if the subscription was made; the dialog reference is
            // not cleared here.
            if (_subscribedOnChanged)
            {
                _recordPersonalAnnouncementDlg.OnChanged -= OnChanged;
            }
            base.Cleanup();
            _logger?.TRACE("VoicemailPersonalAnnouncementRecorderViewModel cleaned up");
        }

        #endregion
    }
}

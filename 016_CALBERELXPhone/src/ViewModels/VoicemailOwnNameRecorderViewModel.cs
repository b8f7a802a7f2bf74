using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.Collection;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace CALBEREL.XPhone.ViewModels
{
    /// <summary>
    /// Represents the view-model
    /// </summary>
    /// <seealso cref="GalaSoft.MvvmLight.ViewModelBase" />
    internal sealed class VoicemailOwnNameRecorderViewModel : ViewModelBase
    {
        #region Data members

        /// <summary>
        /// Holds the logger
        /// </summary>
        private IATLog _logger;

        /// <summary>
        /// Determines whether this instance subscribed the <code>OnChanged</code> event
        /// </summary>
        private bool _subscribedOnChanged;

        /// <summary>
        /// Determines whether the command may be executed
        /// </summary>
        private bool _canExecuteUpload;

        /// <summary>
        /// Determines whether the command may be executed
        /// </summary>
        private bool _canExecuteDownload;

        /// <summary>
        /// Determines whether the command may be executed
        /// </summary>
        private bool _canExecutePlayback;

        /// <summary>
        /// Determines whether the command may be executed
        /// </summary>
        private bool _canExecuteRecord;

        /// <summary>
        /// Determines whether the command may be executed
        /// </summary>
        private bool _canExecuteStopRecording;

        /// <summary>
        /// Determines whether the command may be executed
        /// </summary>
        private bool _canExecuteHangUp;

        /// <summary>
        /// Determines whether the command may be executed
        /// </summary>
        private bool _canExecuteSave;


        /// <summary>
        /// Holds the command
        /// </summary>
        private ICommand _uploadCommand;

        /// <summary>
        /// Holds the command
        /// </summary>
        private ICommand _downloadCommand;

        /// <summary>
        /// Holds the command
        /// </summary>
        private ICommand _playbackCommand;

        /// <summary>
        /// Holds the command
        /// </summary>
        private ICommand _recordCommand;

        /// <summary>
        /// Holds the command
        /// </summary>
        private ICommand _stopRecordingCommand;

        /// <summary>
        /// Holds the command
        /// </summary>
        private ICommand _hangUpCommand;

        /// <summary>
        /// Holds the command
        /// </summary>
        private ICommand _saveCommand;

        /// <summary>
        /// Determines whether the control is visible
        /// </summary>
        private bool _isPlaybackVisible;

        /// <summary>
        /// Determines whether the control is visible
        /// </summary>
        private bool _isRecordVisible;

        /// <summary>
        /// Determines whether the control is visible
        /// </summary>
        private bool _isStopRecordingVisible;

        /// <summary>
        /// Determines whether the control is visible
        /// </summary>
        private bool _isHangUpVisible;

        /// <summary>
        /// Holds the tuple
        /// </summary>
        private Tuple<IATLog, XPVoicemailDlgRecordUserName, XPComponentConfiguration> _tuple;

        /// <summary>
        /// Holds the record user name dialog
        /// </summary>
        private XPVoicemailDlgRecordUserName _recordUserNameDlg;

        /// <summary>
        /// Holds the configuration
        /// </summary>
        private XPComponentConfiguration _config;

        /// <summary>
        /// Holds the private ATLeastRecentlyUsedList
        /// </summary>
        private ATLeastRecentlyUsedList<string> _lastVmCalledLru;

        /// <summary>
        /// Holds the private phone number
        /// </summary>
        private string _phoneNumber;

        /// <summary>
        /// Holds the list with the selectable phone numbers by the user
        /// </summary>
        private List<VoicemailLruItem> _myLruList;

        /// <summary>
        /// Holds the status
        /// </summary>
        private string _statusText;

        /// <summary>
        /// Determines whether the recording was stopped with <see cref="StopRecordingCommand"/> control
        /// </summary>
        private bool _stopButtonClicked;

        #endregion


        #region Public properties

        /// <summary>
        /// Gets or sets the tuple
        /// </summary>
        public Tuple<IATLog, XPVoicemailDlgRecordUserName, XPComponentConfiguration> Tuple
        {
            get => _tuple;
            set
            {
                // Tuple.Equals compares the three items, not the reference, so assigning a new
                // tuple that holds the same logger, dialog and configuration does nothing.
                if (Equals(_tuple, value)) return;

                _tuple = value;

                // Assigning null only clears _tuple; the logger, dialog and configuration taken
                // from the previous tuple stay in their fields.
                if (_tuple != null)
                {
                    _logger = _tuple.Item1;
                    _recordUserNameDlg = _tuple.Item2;
                    _config = _tuple.Item3;

                    if (_config != null)
                    {
                        // The list must be built before PhoneNumber is assigned below, because
                        // both the PhoneNumber getter and the save path triggered by its setter
                        // work on it.
                        UpdateLruList();

                        var clientData = _config.ClientData;

                        if (clientData != null &&
                            !string.IsNullOrWhiteSpace(clientData.VoicemailConfigurationNumber))
                        {
                            // On the first call _phoneNumber is still null, so this assignment
                            // passes the setter's guard: the number goes through
                            // SaveToVoicemailCalledLru and is committed, while
                            // SavePhoneNumberIfChanged skips the configuration-number commit
                            // because the snapshot already holds the same number.
                            this.PhoneNumber = clientData.VoicemailConfigurationNumber;
                        }
                    }

                    if (_recordUserNameDlg != null)
                    {
                        // The handler is removed before it is added again, so setting Tuple again
                        // with the same dialog does not make OnChanged run twice per event.
                        if (this._subscribedOnChanged)
                            _recordUserNameDlg.OnChanged -= OnChanged;

                        _recordUserNameDlg.OnChanged += OnChanged;
                        _subscribedOnChanged = true;

                        // Wait blocks the calling thread until the dialog is initialised; this
                        // setter has no try block, so a failure here comes out of the property
                        // assignment as an AggregateException.
                        _recordUserNameDlg.InitAsync().Wait();

                        // Starting state: play, record, stop, upload and download are allowed,
                        // while hang-up and save stay off until the dialog enables them through
                        // OnChanged. These are plain fields, so the commands see them only when
                        // WPF re-queries CanExecute.
                        _canExecuteUpload = true;
                        _canExecuteDownload = true;
                        _canExecutePlayback = true;
                        _canExecuteRecord = true;
                        _canExecuteStopRecording = true;
                        _canExecuteHangUp = false;
                        _canExecuteSave = false;

                        // Playback and hang-up visibility are set only here; OnChanged later
                        // switches only the record and stop visibility.
                        IsPlaybackVisible = true;
                        IsRecordVisible = true;
                        IsStopRecordingVisible = false;
                        IsHangUpVisible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the actual phone number which shall be saved
        /// </summary>
        public string PhoneNumber
        {
            // The getter does not return _phoneNumber; it reads element 0 of the list built by
            // UpdateLruList. With items {0,"100"} and {1,"200"} it returns "100"; before the list
            // is built, or when it is empty, it returns "".
            get => _myLruList != null && _myLruList.Count > 0
                 ? _myLruList[0].Number
                 : "";

            set
            {
                // The guard compares against the stored backing field, not the getter's list head,
                // so repeating the last assigned value does nothing even if the list head differs.
                if (_phoneNumber == value) return;

                _phoneNumber = value;
                // SavePhoneNumberIfChanged is async void and is not awaited, so the setter returns
                // before any commit finishes; the getter changes only once
                // SaveToVoicemailCalledLru reaches UpdateLruList.
                SavePhoneNumberIfChanged(_phoneNumber);
                // The notification announces the current list head, which may still be the
                // previous number; UpdateLruList raises PhoneNumber again once the asynchronous
                // save has rebuilt the list.
                RaisePropertyChanged(() => this.PhoneNumber);
            }
        }

        /// <summary>
        /// Determines whether the playback control is visible
        /// </summary>
        public bool IsPlaybackVisible
        {
            get => _isPlaybackVisible;
            set
            {
                // Each visibility setter raises PropertyChanged only on a real change, so the
                // repeated values OnChanged posts for every dialog event do not cause extra
                // notifications.
                if (_isPlaybackVisible == value) return;
                _isPlaybackVisible = value;
                RaisePropertyChanged(() => this.IsPlaybackVisible);
            }
        }

        /// <summary>
        /// Determines whether the record control is visible
        /// </summary>
        public bool IsRecordVisible
        {
            get => _isRecordVisible;
            set
            {
                if (_isRecordVisible == value) return;
                _isRecordVisible = value;
                RaisePropertyChanged(() => this.IsRecordVisible);
            }
        }

        /// <summary>
        /// Determines whether the stop recording control is visible
        /// </summary>
        public bool IsStopRecordingVisible
        {
            get => _isStopRecordingVisible;
            set
            {
                if (_isStopRecordingVisible == value) return;
                _isStopRecordingVisible = value;
                RaisePropertyChanged(() => this.IsStopRecordingVisible);
            }
        }

        /// <summary>
        /// Determines whether the hangup control is visible
        /// </summary>
        public bool IsHangUpVisible
        {
            get => _isHangUpVisible;
            set
            {
                if (_isHangUpVisible == value) return;
                _isHangUpVisible = value;
                RaisePropertyChanged(() => this.IsHangUpVisible);
            }
        }

        /// <summary>
        /// Saves the configuration for the last dialled voicemail
        /// </summary>
        /// <param name="a_number">The number which was dialled</param>
        public async void SaveToVoicemailCalledLru(string a_number)
        {
            try
            {
                // _config must already be set; when it is null this access throws and the failure
                // ends up in the catch block below.
                var clientData = _config.ClientData;

                if (clientData != null)
                {
                    // The change is written into a snapshot of the client data and committed from
                    // there, while the list itself is read from the live ClientData.
                    var clientDataSnapshot = clientData.GetSnapshot() as CCServerSectionClientData;
                    var lruList = clientData.VmcalledLru;

                    // The number is added to the list read above, and that list is assigned to the
                    // snapshot so that committing the snapshot persists it.
                    lruList.Add(a_number);
                    clientDataSnapshot.VmcalledLru = lruList;

                    // The commit is awaited before UpdateLruList runs, so the rebuilt list and the
                    // PhoneNumber notification follow the committed data.
                    await clientDataSnapshot.CommitChangesAsync(true).ContinueWithThreadPool();

                    UpdateLruList();
                }
            }
            catch (Exception e)
            {
                // Errors are logged, then wrapped in a new Exception with a detailed message whose
                // Source is the Configuration token, and sent under the ErrorMessage token for
                // display elsewhere.
                XPConfigLog.Main.ERROR(e);
                Messenger.Default.Send(new Exception(e.GetDetailedMessage(_logger))
                { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Gets a read-only collection of list with the selectable numbers
        /// </summary>
        public IReadOnlyCollection<VoicemailLruItem> GetLastVoicemailCalledList
        {
            // Returns a copy wrapped read-only, so callers cannot change _myLruList; before
            // UpdateLruList has built the list it returns null.
            get { return _myLruList?.ToList().AsReadOnly(); }
        }

        /// <summary>
        /// Gets or sets the status text
        /// </summary>
        public string StatusText
        {
            get => _statusText;
            set
            {
                // Raises only on a real change; Playback and Record clear the text and OnChanged
                // sets it from dialog events.
                if (_statusText == value) return;

                _statusText = value;
                RaisePropertyChanged(() => this.StatusText);
            }
        }

        #endregion


        #region Implementation of ICommand

        /// <summary>
        /// Gets the UploadCommand
        /// </summary>
        /// <value>The UploadCommand</value>
        public ICommand UploadCommand => _uploadCommand ??
            (
                _uploadCommand = new RelayCommand(Upload, ()
                    => _canExecuteUpload)
            );

        /// <summary>
        /// Gets the DownloadCommand
        /// </summary>
        /// <value>The DownloadCommand</value>
        public ICommand DownloadCommand => _downloadCommand ??
            (
                _downloadCommand = new RelayCommand<Window>(Download, (_) =>
                    _canExecuteDownload)
            );

        /// <summary>
        /// Gets the PlaybackCommand
        /// </summary>
        /// <value>The PlaybackCommand</value>
        public ICommand PlaybackCommand => _playbackCommand ??
            (
                _playbackCommand = new RelayCommand(Playback, ()
                    => _canExecutePlayback && !string.IsNullOrWhiteSpace(this.PhoneNumber))
            );

        /// <summary>
        /// Gets the RecordCommand
        /// </summary>
        /// <value>The RecordCommand</value>
        public ICommand RecordCommand => _recordCommand ??
            (
                _recordCommand = new RelayCommand(Record, ()
                    => _canExecuteRecord && !string.IsNullOrWhiteSpace(this.PhoneNumber))
            );

        /// <summary>
        /// Gets the StopRecordingCommand
        /// </summary>
        /// <value>The StopRecordingCommand</value>
        public ICommand StopRecordingCommand => _stopRecordingCommand ??
            (
                _stopRecordingCommand = new RelayCommand(StopRecording, ()
                    => _canExecuteStopRecording)
            );

        /// <summary>
        /// Gets the HangUpCommand
        /// </summary>
        /// <value>The HangUpCommand</value>
        public ICommand HangUpCommand => _hangUpCommand ??
            (
                _hangUpCommand = new RelayCommand(HangUp, ()
                    => _canExecuteHangUp)
            );
        
        /// <summary>
        /// Gets the SaveCommand
        /// </summary>
        /// <value>The SaveCommand</value>
        public ICommand SaveCommand => _saveCommand ??
            (
                _saveCommand = new RelayCommand<Window>(Save, (_) 
                    => _canExecuteSave)
            );
        #endregion

        #region Private methods

        /// <summary>
        /// Upload
        /// </summary>
        /// <exception cref="ATConnectionException"></exception>
        private async void Upload()
        {
            try
            {
                // Only .wav files are offered, and a typed name with no extension gets .wav
                // appended.
                OpenFileDialog openFileDialog = new OpenFileDialog
                {
                    DefaultExt = ".wav",
                    Filter = "Wave Files (*.wav)|*.wav"
                };

                // ShowDialog returns true only when the user confirms a file; false or null means
                // the dialog was dismissed, and nothing is uploaded.
                bool? result = openFileDialog.ShowDialog();

                if (result == true)
                {
                    // The whole file is read into memory and handed to the dialog as one byte
                    // array.
                    byte[] rr = File.ReadAllBytes(openFileDialog.FileName);
                    await _recordUserNameDlg.UploadAsync(rr);
                }
            }
            catch (ATConnectionException ex)
            {
                // ATConnectionException must be caught before the general Exception clause; it is
                // reported with the fixed no-server-connection text instead of the detailed
                // exception message.
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(new Exception(Resource.Configuration_NoServerConnection)
                { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
            catch (Exception e)
            {
                XPConfigLog.Main.ERROR(e);
                Messenger.Default.Send(new Exception(e.GetDetailedMessage(_logger))
                { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Download
        /// </summary>
        /// <exception cref="ATConnectionException"></exception>
        private async void Download(Window window)
        {
            try
            {
                // A null result means there is no stored announcement to download, which leads to
                // the information box in the else branch.
                var rr = await _recordUserNameDlg.DownloadAsync();

                if (rr != null)
                {
                    SaveFileDialog saveFileDialog = new SaveFileDialog()
                    {
                        DefaultExt = ".wav",
                        Filter = "Wave Files (*.wav)|*.wav"
                    };

                    // The download runs first, so the save dialog appears only when there is data
                    // to write.
                    bool? result = saveFileDialog.ShowDialog();

                    if (result == true)
                    {
                        // WriteAllBytes creates the chosen file or overwrites it if it exists.
                        File.WriteAllBytes(saveFileDialog.FileName, rr);
                    }
                }
                else
                {
                    // The message box is owned by the command's window parameter, and its result
                    // is discarded because only OK is offered.
                    _ = MessageBoxEx.Show(window,
                              Resource.ConfigurationVoicemail_NoAnnouncementToDownload,
                              Resource.ConfigurationVoicemail_NoAnnouncementToDownloadTitle,
                              MessageBoxButton.OK,
                              MessageBoxImage.Asterisk);
                }
            }
            catch (ATConnectionException ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(new Exception(Resource.Configuration_NoServerConnection)
                { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
            catch (Exception e)
            {
                XPConfigLog.Main.ERROR(e);
                Messenger.Default.Send(new Exception(e.GetDetailedMessage(_logger))
                { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Playback
        /// </summary>
        private async void Playback()
        {
            try
            {
                // While the dialog reports Save as enabled, this button does not start a new play
                // job; it sends keypress "1" to the dialog that is already running.
                if (_canExecuteSave)
                {
                    await _recordUserNameDlg.PressDtmfAsync("1");
                    return;
                }

                // The status is cleared before a new job so that text from an earlier recording
                // does not stay on screen.
                this.StatusText = "";
                // The number played is the PhoneNumber getter's value, the head of the list, not
                // the last value assigned to the setter.
                await _recordUserNameDlg.PlayAsync(this.PhoneNumber);
            }
            catch (Exception e)
            {
                XPConfigLog.Main.ERROR(e);
                Messenger.Default.Send(new Exception(e.GetDetailedMessage(_logger))
                { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Record
        /// </summary>
        private async void Record()
        {
            try
            {
                if (_canExecuteSave)
                {
                    // As in Playback, the save-enabled state turns this button into keypress "2"
                    // on the running dialog instead of a new recording.
                    await _recordUserNameDlg.PressDtmfAsync("2");
                    return;
                }

                this.StatusText = "";
                // The flag is reset for each new recording, so the finishing events handled in
                // OnChanged count as a cancel unless StopRecording succeeds afterwards.
                _stopButtonClicked = false;
                await _recordUserNameDlg.RecordAsync(this.PhoneNumber);
            }
            catch (Exception e)
            {
                XPConfigLog.Main.ERROR(e);
                Messenger.Default.Send(new Exception(e.GetDetailedMessage(_logger))
                { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Stop recording
        /// </summary>
        /// <exception cref="ATConnectionException"></exception>
        private async void StopRecording()
        {
            try
            {
                // Stopping is sent as keypress "#" to the running dialog.
                await _recordUserNameDlg.PressDtmfAsync("#");
                // The flag is set only after the keypress was sent; if sending throws it stays
                // false, and the job-finished event later shows the canceled status.
                _stopButtonClicked = true;
                this.StatusText = "";
            }
            catch (ATConnectionException ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(new Exception(Resource.Configuration_NoServerConnection)
                { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
            catch (Exception e)
            {
                XPConfigLog.Main.ERROR(e);
                Messenger.Default.Send(new Exception(e.GetDetailedMessage(_logger))
                { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Hang up
        /// </summary>
        private async void HangUp()
        {
            try
            {
                // Hang-up cancels the running dialog job; whether it is allowed is decided by the
                // Cancel button state that OnChanged mirrors into _canExecuteHangUp.
                await _recordUserNameDlg.CancelAsync();
            }
            catch (Exception e)
            {
                XPConfigLog.Main.ERROR(e);
                Messenger.Default.Send(new Exception(e.GetDetailedMessage(_logger))
                { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// As long as no keypad is available, this makes sure that the record gets ended and saved
        /// </summary>
        /// <exception cref="ATConnectionException"></exception>
        private async void Save(Window window)
        {
            try
            {
                // StopRecording is async void, so it returns at its first await and "3" is sent
                // without waiting for "#" to complete; errors inside StopRecording are handled
                // there and never reach the catch blocks of this method.
                StopRecording();
                await _recordUserNameDlg.PressDtmfAsync("3");

                // The window closes only after "3" was sent; if sending throws, the window stays
                // open and the error is reported. A null window parameter is allowed.
                window?.Close();
            }
            catch (ATConnectionException ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(new Exception(Resource.Configuration_NoServerConnection)
                { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
            catch (Exception e)
            {
                XPConfigLog.Main.ERROR(e);
                Messenger.Default.Send(new Exception(e.GetDetailedMessage(_logger))
                { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Handles the event
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="args">The dialog event arguments</param>
        private void OnChanged(object sender, XPVoicemailDlgEventArgs args)
        {
            try
            {
                // For each button the Enable bit is tested first in an if/else-if, so when both
                // Enable and Disable are set Enable wins, and when neither is set the current
                // value stays as it is.
                if ((args.Play.State & XPVoicemailDlgButton.EnState.Enable) == XPVoicemailDlgButton.EnState.Enable)
                {
                    // CheckBeginInvokeOnUI runs the write at once on the UI thread and posts it
                    // otherwise, so from a background thread the flag may change after this
                    // handler has returned.
                    DispatcherHelper.CheckBeginInvokeOnUI(() => { _canExecutePlayback = true; });
                }
                else if ((args.Play.State & XPVoicemailDlgButton.EnState.Disable) == XPVoicemailDlgButton.EnState.Disable)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() => { _canExecutePlayback = false; });
                }

                if ((args.Cancel.State & XPVoicemailDlgButton.EnState.Enable) == XPVoicemailDlgButton.EnState.Enable)
                {
                    // The dialog's Cancel button state decides whether the hang-up command can
                    // run.
                    DispatcherHelper.CheckBeginInvokeOnUI(() => { _canExecuteHangUp = true; });
                }
                else if ((args.Cancel.State & XPVoicemailDlgButton.EnState.Disable) == XPVoicemailDlgButton.EnState.Disable)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() => { _canExecuteHangUp = false; });
                }

                if ((args.Record.State & XPVoicemailDlgButton.EnState.Enable) == XPVoicemailDlgButton.EnState.Enable)
                {
                    // Record and Stop are mapped to visibility, not to can-execute, so their
                    // buttons appear and disappear as the dialog changes state.
                    DispatcherHelper.CheckBeginInvokeOnUI(() => IsRecordVisible = true);
                }
                else if ((args.Record.State & XPVoicemailDlgButton.EnState.Disable) == XPVoicemailDlgButton.EnState.Disable)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() => IsRecordVisible = false);
                }

                if ((args.Stop.State & XPVoicemailDlgButton.EnState.Enable) == XPVoicemailDlgButton.EnState.Enable)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() => IsStopRecordingVisible = true);
                }
                else if ((args.Stop.State & XPVoicemailDlgButton.EnState.Disable) == XPVoicemailDlgButton.EnState.Disable)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() => IsStopRecordingVisible = false);
                }

                if ((args.Save.State & XPVoicemailDlgButton.EnState.Enable) == XPVoicemailDlgButton.EnState.Enable)
                {
                    // Save enabled also switches Playback and Record into keypress mode ("1" and
                    // "2") until the dialog disables it.
                    DispatcherHelper.CheckBeginInvokeOnUI(() => { _canExecuteSave = true; });
                }
                else if ((args.Save.State & XPVoicemailDlgButton.EnState.Disable) == XPVoicemailDlgButton.EnState.Disable)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() => { _canExecuteSave = false; });
                }

                // EventBack is compared with exact, case-sensitive string equality, and a null
                // EventBack throws into the catch block. StatusText is set on the calling thread,
                // not through the dispatcher like the flags above.
                if (args.EventBack.Equals("VXML_EVENT_BACK_I_FILE_START_RECORDING"))
                {
                    this.StatusText = Resource.ConfigurationVoicemail_OwnNameRecorderStatusPressStop;
                }

                // Trace: Record sets _stopButtonClicked to false, StopRecording sets it to true
                // after sending "#", and the recording-finished event then shows the press-save
                // text. Without the stop button the flag stays false and only the job-finished
                // event below, showing the canceled text, applies.
                if (args.EventBack.Equals("VXML_EVENT_BACK_I_FILE_RECORDING_FINISHED") && _stopButtonClicked)
                {
                    this.StatusText = Resource.ConfigurationVoicemail_OwnNameRecorderStatusPressSave;
                }

                if (args.EventBack.Equals("VXML_EVENT_BACK_I_JOB_FINISHED_RECORDING_FINISHED") && !_stopButtonClicked)
                {
                    this.StatusText = Resource.ConfigurationVoicemail_OwnNameRecorderStatusCanceled;
                }
            }
            catch (Exception e)
            {
                // Any failure while reading the event arguments is logged and reported instead of
                // escaping to the dialog that raised the event.
                XPConfigLog.Main.ERROR(e);
                Messenger.Default.Send(new Exception(e.GetDetailedMessage(_logger))
                { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Sets the phone number if the number has changed
        /// </summary>
        private async void SavePhoneNumberIfChanged(string a_number)
        {
            try
            {
                // The number is added to the LRU first; the configuration number below is then
                // compared against the given number, because the LRU head may not yet reflect it.
                this.SaveToVoicemailCalledLru(a_number);

                // SaveToVoicemailCalledLru runs asynchronously and is not awaited, so its commit
                // and the commit below are started independently.
                if (_config != null)
                {
                    // The stored number is compared on a snapshot, and only a number that differs
                    // is written and committed; passing the same number again adds it to the list
                    // but skips this commit.
                    var clientData = _config.ClientData.GetSnapshot() as CCServerSectionClientData;

                    if (clientData != null && a_number != clientData.VoicemailConfigurationNumber)
                    {
                        clientData.VoicemailConfigurationNumber = a_number;
                        await clientData.CommitChangesAsync(true).ContinueWithThreadPool();
                    }
                }
            }
            catch (Exception e)
            {
                XPConfigLog.Main.ERROR(e);
                Messenger.Default.Send(new Exception(e.GetDetailedMessage(_logger))
                { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Updates the LRU list for the numbers
        /// </summary>
        private void UpdateLruList()
        {
            try
            {
                // Without AppDataLocal the method returns early and leaves _myLruList as it was,
                // which may still be null.
                if (_config.AppDataLocal is null)
                {
                    return;
                }

                // The list is taken from the live client data, so the Add below acts on that list
                // object.
                _lastVmCalledLru = _config.ClientData.VmcalledLru;

                if (_lastVmCalledLru.Count == 0)
                {
                    // An empty list is seeded with the master-data telephone number, so the picker
                    // and PhoneNumber have at least one entry.
                    _lastVmCalledLru.Add(_config.MasterData.TelephoneNumber);
                }

                _myLruList = new List<VoicemailLruItem>();

                // Each item's Id is its index: a list of "100" and "200" becomes {0,"100"} and
                // {1,"200"}, and the PhoneNumber getter then returns "100".
                for (int i = 0; i < _lastVmCalledLru.Count; i++)
                {
                    _myLruList.Add(new VoicemailLruItem()
                    {
                        Id = i,
                        Number = _lastVmCalledLru[i]
                    });
                }

                // Both notifications are raised because PhoneNumber is derived from the rebuilt
                // list.
                this.RaisePropertyChanged(() => this.GetLastVoicemailCalledList);
                this.RaisePropertyChanged(() => this.PhoneNumber);
            }
            catch (Exception e)
            {
                XPConfigLog.Main.ERROR(e);
                Messenger.Default.Send(new Exception(e.GetDetailedMessage(_logger))
                { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        #endregion

        #region Overridden ViewModelBase members

        /// <summary>
        /// Unregisters this instance from the Messenger class.
        /// <para>To cleanup additional resources, override this method, clean
        /// up and then call base.Cleanup().</para>
        /// </summary>
        public override void Cleanup()
        {
            // The handler is removed only if the Tuple setter subscribed it; otherwise
            // _recordUserNameDlg may never have been set.
            if (this._subscribedOnChanged)
                _recordUserNameDlg.OnChanged -= this.OnChanged;

            // The base Cleanup unregisters this instance from the Messenger.
            base.Cleanup();

            // The null-conditional call is needed because _logger is set only by the Tuple setter.
            _logger?.TRACE("VoicemailOwnNameRecorderViewModel cleaned up");
        }

        #endregion
    }
}

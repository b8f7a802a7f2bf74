/*
 * View model for a voicemail greeting playback screen, fed by assigning a tuple of logger,
 * playback dialog and component configuration. That assignment loads the recently called voicemail
 * numbers from the client settings into a list of numbered items, subscribes to the dialog's
 * change event and blocks until the dialog has initialised. The start command stores the chosen
 * number in the settings if it differs, then asks the dialog to play. The stop command cancels it.
 * The dialog's change events toggle the two can-execute flags on the UI thread. Failures are
 * logged and sent as error messages through the default messenger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using CALBEREL.Atlas.Collection;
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
using CALBEREL.XPhone.Properties;


namespace CALBEREL.XPhone.ViewModels
{
    internal sealed class VoicemailPlaybackGreetingViewModel : ViewModelBase
    {
        private IATLog _logger;
        private bool _subscribedOnChanged;

        /// <summary>
        /// Set only from OnChanged after initialisation; the stop command's can-execute predicate
        /// reads it directly.
        /// </summary>
        private bool _canExecuteStopPlayback;

        private ICommand _startPlaybackCommand;
        private ICommand _stopPlaybackCommand;

        private Tuple<IATLog, XPVoicemailDlgPlayAnnouncement, XPComponentConfiguration> _tuple;
        private XPVoicemailDlgPlayAnnouncement _playAnnouncementDlg;

        /// <summary>
        /// True only when running in the designer, so the start command stays disabled at runtime
        /// until a dialog has been initialised.
        /// </summary>
        private bool _canExecuteStartPlayback = IsInDesignModeStatic;

        private XPComponentConfiguration _config;
        private string _announcementText;
        private string _phoneNumber;

        /// <summary>
        /// Holds the list object read from the client settings, not a copy made here. _myLruList is
        /// rebuilt from it on every update.
        /// </summary>
        private ATLeastRecentlyUsedList<string> _lastVmCalledLru;
        private List<VoicemailLruItem> _myLruList;

        public Tuple<IATLog, XPVoicemailDlgPlayAnnouncement, XPComponentConfiguration> Tuple
        {
           
            get => _tuple; 
            set
            {
                // Tuple<> compares its items, so assigning a new tuple with the same three objects
                // changes nothing. Assigning null stores null but keeps the previous logger,
                // dialog and config.
                if (Equals(_tuple, value))
                    return;

                _tuple = value;

                if (_tuple == null)
                    return;

                _logger = _tuple.Item1;
                _playAnnouncementDlg = _tuple.Item2;
                _config = _tuple.Item3;

                if (_config != null)
                {
                    // Runs before PhoneNumber is set, because the PhoneNumber setter adds to the
                    // recent list and its getter reads that list.
                    UpdateLruList();

                    var settings = _config.ClientData;
                    if (settings != null)
                    {
                        if (!string.IsNullOrWhiteSpace(settings.VoicemailConfigurationNumber))
                            PhoneNumber = settings.VoicemailConfigurationNumber;
                    }
                }

                if (_playAnnouncementDlg == null)
                    return;

                // Removing the handler first keeps a repeated assignment of the same dialog from
                // adding a second handler.
                if (_subscribedOnChanged)
                    _playAnnouncementDlg.OnChanged -= OnChanged;
                _playAnnouncementDlg.OnChanged += OnChanged;
                _subscribedOnChanged = true;
                // Blocks the calling thread until initialisation finishes, so AnnouncementText
                // below reads the initialised text.
                _playAnnouncementDlg.InitAsync().Wait();

                if (string.IsNullOrEmpty(_playAnnouncementDlg.AnnouncementText))
                    AnnouncementText = Resource.ConfigurationVoicemail_GreetingEditorNoPreviewAvailable;
                else
                    AnnouncementText = _playAnnouncementDlg.AnnouncementText;

                // Set directly as fields after initialisation; later dialog events adjust them
                // through OnChanged.
                _canExecuteStartPlayback = true;
                _canExecuteStopPlayback = false;
            }
        }

        public string AnnouncementText
        {
            get => _announcementText;
            internal set
            {
                // Change notification is raised only when the text actually differs.
                if (_announcementText == value)
                    return;

                _announcementText = value;
                RaisePropertyChanged(() => AnnouncementText);
            }
        }

        public string PhoneNumber
        {
            get
            {
                // The getter ignores _phoneNumber and returns the head of the numbered list. It
                // returns an empty string before the list exists or while it is empty. What a set
                // shows therefore depends on the list order produced by UpdateLruList.
                if (_myLruList != null)
                {
                    if (_myLruList.Count > 0)
                    {
                        return _myLruList[0].Number; 
                    }
                }
                return "";
            }
            set
            {
                // Compares with the last value set through this property, not with what the getter
                // returns.
                if (_phoneNumber == value)
                    return;

                _phoneNumber = value;

                SavePhoneNumberIfChanged(_phoneNumber);

                RaisePropertyChanged(() => PhoneNumber);
            }
        }
        /// <summary>
        /// Reads the recent list from the live settings, adds the number, puts it on a snapshot and
        /// commits it, then rebuilds the item list. As async void, it returns to its caller at the
        /// first await, and its exceptions are handled here only.
        /// </summary>
        public async void SaveToVoicemailCalledLru(string a_number)
        {
            try
            {
                var settings = _config.ClientData;

                if (settings != null)
                {
                    var snapShot = settings.GetSnapshot(); 
                    var lruList = settings.VmcalledLru;
                    lruList.Add(a_number);
                    snapShot.VmcalledLru = lruList;
                    await snapShot.CommitChangesAsync().ContinueWithThreadPool();// save snapshot
                    UpdateLruList();
                }
            }
            catch (Exception e)
            {
                XPConfigLog.Main.ERROR(e);
                Messenger.Default.Send(new Exception(e.GetDetailedMessage(_logger)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Returns a read-only copy made by ToList, so callers cannot alter the internal list. It
        /// is null until UpdateLruList has built one.
        /// </summary>
        public IReadOnlyCollection<VoicemailLruItem> GetLastVoicemailCalledList
        {
            get
            {
                if (_myLruList != null)
                {
                    return _myLruList.ToList().AsReadOnly();
                }

                return null;
            }
        }

        public ICommand StartPlaybackCommand
        {
            get
            {
                // Created once on first access. It can execute only while the start flag is set
                // and the recent-list head is not blank. Before the list loads, PhoneNumber is
                // empty, so the command stays disabled.
                return _startPlaybackCommand ?? (_startPlaybackCommand = new RelayCommand(StartPlayback, () => _canExecuteStartPlayback && !string.IsNullOrWhiteSpace(PhoneNumber)));
            }
        }

        public ICommand StopPlaybackCommand
        {
            get { return _stopPlaybackCommand ?? (_stopPlaybackCommand = new RelayCommand(StopPlayback, () => _canExecuteStopPlayback)); }
        }

        /// <summary>
        /// The own number defaults to empty when no config or master data is present. It is passed
        /// to the dialog as the second argument of PlayAsync.
        /// </summary>
        private async void StartPlayback()
        {
            try
            {
                string ownNumber = string.Empty;

                if (_config != null)
                {
                    var masterData = _config.MasterData;

                    if (masterData != null)
                        ownNumber = masterData.TelephoneNumber;

                    var snapShot = _config.ClientData.GetSnapshot();

                    if (snapShot != null)
                    {
                        // The settings commit is awaited before playback starts, so the stored
                        // number is updated first.
                        if (PhoneNumber != snapShot.VoicemailConfigurationNumber) // No need to save number if its the same as previous one
                        {
                            snapShot.VoicemailConfigurationNumber = PhoneNumber;
                            await snapShot.CommitChangesAsync().ContinueWithThreadPool();
                        }
                    }
                }

                await _playAnnouncementDlg.PlayAsync(PhoneNumber, ownNumber);
               
            }
            catch (Exception e)
            {
                XPConfigLog.Main.ERROR(e);
                Messenger.Default.Send(new Exception(e.GetDetailedMessage(_logger)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Unlike the other handlers, a failure here is only reported through the messenger, not
        /// written to the configuration log.
        /// </summary>
        private async void StopPlayback()
        {
            try
            {
                await _playAnnouncementDlg.CancelAsync();
            }
            catch (Exception e)
            {
                Messenger.Default.Send(new Exception(e.GetDetailedMessage(_logger)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Each button's state is tested as a bit flag. If neither the Enable bit nor the Disable
        /// bit is set, that button's flag keeps its value. For example, Play with Enable and Cancel
        /// with Disable give start true and stop false.
        /// </summary>
        private void OnChanged(object sender, XPVoicemailDlgEventArgs args)
        {
            // Enable is checked before Disable, so if both bits are set the Enable branch
            // wins.
            if ((args.Play.State & XPVoicemailDlgButton.EnState.Enable) == XPVoicemailDlgButton.EnState.Enable)
            {
                // Flag changes are posted to the UI thread. CheckBeginInvokeOnUI runs the action
                // at once when already on that thread.
                DispatcherHelper.CheckBeginInvokeOnUI(new Action(() =>
                                                                 {
                                                                     _canExecuteStartPlayback = true;
                                                                 }));
            }
            else if ((args.Play.State & XPVoicemailDlgButton.EnState.Disable) == XPVoicemailDlgButton.EnState.Disable)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(new Action(() =>
                                                                 {
                                                                     _canExecuteStartPlayback = false;
                                                                 }));
            }

            if ((args.Cancel.State & XPVoicemailDlgButton.EnState.Enable) == XPVoicemailDlgButton.EnState.Enable)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(new Action(() =>
                                                                 {
                                                                     _canExecuteStopPlayback = true;
                                                                 }));
            }
            else if ((args.Cancel.State & XPVoicemailDlgButton.EnState.Disable) == XPVoicemailDlgButton.EnState.Disable)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(new Action(() =>
                {
                    _canExecuteStopPlayback = false;
                }));
            }
        }

        /// <summary>
        /// Called from the PhoneNumber setter. The recent-list save runs without being awaited, so
        /// its commit and the number commit below each run from their own settings snapshot.
        /// </summary>
        private async void SavePhoneNumberIfChanged(string a_number)
        {
            try
            {
                // The number is added to the recent list first; the settings number is then compared
                // against the given number, because the head of that list may not yet reflect it.
                SaveToVoicemailCalledLru(a_number);


                if (_config != null)
                {
                    var snapShot = _config.ClientData.GetSnapshot();

                    if (snapShot != null)
                    {
                        if (a_number != snapShot.VoicemailConfigurationNumber) // No need to save number if its the same as previous one
                        {
                            snapShot.VoicemailConfigurationNumber = a_number;
                            await snapShot.CommitChangesAsync().ContinueWithThreadPool();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                XPConfigLog.Main.ERROR(e);
                Messenger.Default.Send(new Exception(e.GetDetailedMessage(_logger)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        private void UpdateLruList()

        {
            try
            {
                // Without local application data, nothing is rebuilt and no change notifications
                // are raised.
                if (_config.AppDataLocal == null)
                {
                    return;
                }

                _lastVmCalledLru = _config.ClientData.VmcalledLru;

                // An empty recent list is seeded with the user's own telephone number. The add
                // goes into the list object held by the settings.
                if (_lastVmCalledLru.Count == 0)
                {
                    _lastVmCalledLru.Add(_config.MasterData.TelephoneNumber);
                }

                // Each entry gets its list index as Id. A list of "100" and "200" yields items (0,
                // "100") and (1, "200"), and PhoneNumber then returns "100".
                _myLruList = new List<VoicemailLruItem>();
                
                for (int i = 0; i < _lastVmCalledLru.Count; i++)
                {
                    _myLruList.Add(
                        new VoicemailLruItem
                        {
                            Id = i,
                            Number = _lastVmCalledLru[i]
                        });
                }


                // Both properties derive from the rebuilt list, so both are announced.
                RaisePropertyChanged(() => GetLastVoicemailCalledList);
                RaisePropertyChanged(() => PhoneNumber);

            }
            catch (Atlas.Connection.ATConnectionException ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(new Exception(Resource.Configuration_NoServerConnection) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);

            }
            catch (Exception e)
            {
                XPConfigLog.Main.ERROR(e);
                Messenger.Default.Send(new Exception(e.GetDetailedMessage(_logger)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Detaches from the dialog only if a handler was attached. The subscription flag is left
        /// set.
        /// </summary>
        public override void Cleanup()
        {
            if (_subscribedOnChanged)
                _playAnnouncementDlg.OnChanged -= OnChanged;

            base.Cleanup();

            _logger?.TRACE("VoicemailPlaybackGreetingViewModel cleaned up");
        }
    }
}

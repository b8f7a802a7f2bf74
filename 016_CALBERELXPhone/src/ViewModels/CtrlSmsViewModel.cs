/*
 * Backs an SMS settings panel: two notification switches plus a sender number and a notification
 * number, each chosen from a source. A source of Other takes the number from the SMS configuration
 * section; any other source takes the mobile number from master data. Initialize reads everything
 * from the configuration component before m_isInitialized is set, so loading never marks the view
 * model dirty. Selection setters cascade into the enabled flags and the number properties, so one
 * assignment can rewrite a number several times. A true bool on the Configuration token with
 * pending edits writes the values into a snapshot of the SMS section and commits it
 * asynchronously. A handled request that does not fail is answered with this instance on the same
 * token.
 */
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.Atlas.TPL;
using System;
using CALBEREL.Atlas;
using Atlas = CALBEREL.Atlas;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Properties;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

namespace CALBEREL.XPhone.ViewModels
{
    internal sealed class CtrlSmsViewModel : ViewModelBase
    {
        #region === Fields ===

        /// <summary>
        /// Set by any public setter once initialized, including the number rewrites caused by a
        /// selection change, and cleared after a save attempt that raised no exception.
        /// </summary>
        private bool m_isDirty;
        private bool m_isInitialized;
        private bool m_allowSucceededNotification;
        private bool m_allowFailureNotification;
        /// <summary>
        /// Holds whichever number the current sender source resolves to; it is written back as-is
        /// on save.
        /// </summary>
        private string m_smsSenderCallingNumber;
        private string m_smsNotificationCallingNumber;
        private Atlas.User.ATUserUmsCallingNumberSource m_selectedSmsSenderCallingNumber;
        private Atlas.User.ATUserUmsCallingNumberSource m_selectedSmsNotificationCallingNumber;
        private bool m_isSmsSenderCallingNumberEnabled;
        private bool m_isSmsNotificationCallingNumberEnabled;
        /// <summary>
        /// Read only from configuration in Initialize; SaveConfiguration never writes it back.
        /// </summary>
        private bool m_allowEditSenderNumber;

        #endregion

        #region === Constructor ===

        /// <summary>
        /// Every bool sent on the Configuration token reaches SaveConfiguration until Cleanup
        /// unregisters this instance.
        /// </summary>
        public CtrlSmsViewModel()
        {
            // Register for save trigger
            Messenger.Default.Register<bool>(
                this,
                MessengerToken.Configuration,
                SaveConfiguration);
        }
        #endregion

        #region === Properties ===

        /// <summary>
        /// Gets or sets whether to send SMS notifications when sending is successful.
        /// </summary>
        public bool AllowSucceededNotification
        {
            get => m_allowSucceededNotification;
            set
            {
                if (m_allowSucceededNotification == value)
                {
                    return;
                }
                
                m_allowSucceededNotification = value;
                RaisePropertyChanged(() => AllowSucceededNotification);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether to send SMS notifications when sending fails.
        /// </summary>
        public bool AllowFailureNotification
        {
            get => m_allowFailureNotification;
            set
            {
                if (m_allowFailureNotification == value)
                {
                    return;
                }
                
                m_allowFailureNotification = value;
                RaisePropertyChanged(() => AllowFailureNotification);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the sender number for SMS (applicated only if SelectedSmsSenderCallingNumber is set to ConfigValue).
        /// </summary>
        public string SmsSenderCallingNumber
        {
            get => m_smsSenderCallingNumber;
            set
            {
                if (m_smsSenderCallingNumber == value)
                {
                    return;
                }
                
                m_smsSenderCallingNumber = value;
                RaisePropertyChanged(() => SmsSenderCallingNumber);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the notification number for SMS (applicated only if SelectedSmsNotificationCallingNumber is set to ConfigValue).
        /// </summary>
        public string SmsNotificationCallingNumber
        {
            get => m_smsNotificationCallingNumber;
            set
            {
                if (m_smsNotificationCallingNumber == value)
                {
                    return;
                }
                
                m_smsNotificationCallingNumber = value;
                RaisePropertyChanged(() => SmsNotificationCallingNumber);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected SMS sender calling number.
        /// </summary>
        public Atlas.User.ATUserUmsCallingNumberSource SelectedSmsSenderCallingNumber
        {
            get => m_selectedSmsSenderCallingNumber;
            set
            {
                // Equals on the enum values; an unchanged selection returns early, skipping the
                // enabled-flag update and the number sync below.
                if (Equals(m_selectedSmsSenderCallingNumber, value))
                {
                    return;
                }
                
                m_selectedSmsSenderCallingNumber = value;
                RaisePropertyChanged(() => SelectedSmsSenderCallingNumber);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
                
                // The field is only editable when the number does not come from master data.
                // Changing this flag already rewrites the number (configuration value or empty),
                // and the sync below then overwrites it again.
                IsSmsSenderCallingNumberEnabled = (value != Atlas.User.ATUserUmsCallingNumberSource.UserMasterData);
                // Example: switching from Other to UserMasterData disables the field, which
                // empties the number, then sets it to the master data mobile number. Without
                // master data the number stays empty.
                if (XPConfigModel.Instance != null)
                {
                    var cfg = XPConfigModel.Instance.GetComponent<Model.XPComponentConfiguration>();
                    var sec = cfg?.Sms;
                    if (sec is not null)
                    {
                        // Only Other reads the configured sender number; every other source, not
                        // just UserMasterData, takes the master data mobile number.
                        if (value == Atlas.User.ATUserUmsCallingNumberSource.Other)
                        {
                            // Sync from configuration
                            SmsSenderCallingNumber = sec.SmsSenderCallingNumber;
                        }
                        else
                        {
                            // Sync from master data
                            var md = cfg.MasterData;
                            if (md is not null)
                            {
                                SmsSenderCallingNumber = md.MobileTelephoneNumber;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected SMS notification calling number.
        /// </summary>
        public Atlas.User.ATUserUmsCallingNumberSource SelectedSmsNotificationCallingNumber
        {
            get => m_selectedSmsNotificationCallingNumber;
            set
            {
                if (Equals(m_selectedSmsNotificationCallingNumber, value))
                {
                    return;
                }
                
                m_selectedSmsNotificationCallingNumber = value;
                RaisePropertyChanged(() => SelectedSmsNotificationCallingNumber);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
                
                // Same cascade as the sender selection: the enabled flag rewrites the notification
                // number first, then the sync below sets its final value.
                IsSmsNotificationCallingNumberEnabled = (value != Atlas.User.ATUserUmsCallingNumberSource.UserMasterData);
                if (XPConfigModel.Instance != null)
                {
                    var cfg = XPConfigModel.Instance.GetComponent<Model.XPComponentConfiguration>();
                    var sec = cfg?.Sms;
                    if (sec is not null)
                    {
                        // Only Other reads the configured notification number; any other source
                        // uses the master data mobile number when master data exists.
                        if (value == Atlas.User.ATUserUmsCallingNumberSource.Other)
                        {
                            // Sync from configuration
                            SmsNotificationCallingNumber = sec.SmsNotificationCallingNumber;
                        }
                        else
                        {
                            // Sync from master data
                            var md = cfg.MasterData;
                            if (md is not null)
                            {
                                SmsNotificationCallingNumber = md.MobileTelephoneNumber;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets whether the SMS sender calling number field is enabled.
        /// </summary>
        public bool IsSmsSenderCallingNumberEnabled
        {
            get => m_isSmsSenderCallingNumberEnabled;
            private set
            {
                if (m_isSmsSenderCallingNumberEnabled == value)
                {
                    return;
                }
                
                m_isSmsSenderCallingNumberEnabled = value;
                RaisePropertyChanged(() => IsSmsSenderCallingNumberEnabled);

                // Enabling restores the configured number, disabling clears it; the setter runs
                // only on an actual change, so equal writes leave the number alone.
                if (value)
                {
                    // Reached from the selection setters, which have already checked the
                    // configuration model for null before changing this flag.
                    var cfg = XPConfigModel.Instance.GetComponent<Model.XPComponentConfiguration>();
                    if (cfg?.Sms is not null)
                    {
                        SmsSenderCallingNumber = cfg.Sms.SmsSenderCallingNumber;
                    }
                }
                else
                {
                    SmsSenderCallingNumber = string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets whether the SMS notification calling number field is enabled.
        /// </summary>
        public bool IsSmsNotificationCallingNumberEnabled
        {
            get => m_isSmsNotificationCallingNumberEnabled;
            private set
            {
                if (m_isSmsNotificationCallingNumberEnabled == value)
                {
                    return;
                }
                
                m_isSmsNotificationCallingNumberEnabled = value;
                RaisePropertyChanged(() => IsSmsNotificationCallingNumberEnabled);

                // Mirrors the sender flag: enabling restores the configured notification number,
                // disabling clears it.
                if (value)
                {
                    var cfg = XPConfigModel.Instance.GetComponent<Model.XPComponentConfiguration>();
                    if (cfg?.Sms is not null)
                    {
                        SmsNotificationCallingNumber = cfg.Sms.SmsNotificationCallingNumber;
                    }
                }
                else
                {
                    SmsNotificationCallingNumber = string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets whether editing of the SMS sender number is allowed (from master data).
        /// </summary>
        public bool AllowEditSenderNumber
        {
            get => m_allowEditSenderNumber;
            private set
            {
                if (m_allowEditSenderNumber == value)
                {
                    return;
                }
                
                m_allowEditSenderNumber = value;
                RaisePropertyChanged(() => AllowEditSenderNumber);

                // Revoking edit permission forces the sender back to master data, which in turn
                // disables the sender field and replaces its number.
                if (!value)
                {
                    SelectedSmsSenderCallingNumber = Atlas.User.ATUserUmsCallingNumberSource.UserMasterData;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes the SMS control with current configuration.
        /// </summary>
        public void Initialize()
        {
            // A successful run makes further calls no-ops; after an exception the flag stays false
            // and a later call loads again.
            if (m_isInitialized)
            {
                return;
            }

            try
            {
                // Make sure we have a valid configuration
                if (XPConfigModel.Instance is not null)
                {
                    var cfg = XPConfigModel.Instance.GetComponent<Model.XPComponentConfiguration>();
                    var sec = cfg?.Sms;
                    // Without a configuration model or SMS section, nothing is loaded and the view
                    // model is still marked initialized with its defaults.
                    if(sec is not null)
                    {
                        AllowSucceededNotification = sec.NotificationIfSuccessSend;
                        AllowFailureNotification = sec.NotificationIfFailed;
                        // Assigning the selections already triggers the enabled-flag and number
                        // cascades; the explicit number assignments below set the same final
                        // values directly.
                        SelectedSmsSenderCallingNumber = sec.SmsSenderCallingNumberSource;
                        SelectedSmsNotificationCallingNumber = sec.SmsNotificationCallingNumberSource;
                        // The field starts false, so assigning false here is a no-op and the
                        // setter's enforcement does not run; the explicit check after the number
                        // loading covers that case.
                        AllowEditSenderNumber = cfg.Sms.AllowEditSenderNumber;
                        // Reads the property back, so it tests the source just assigned.
                        if (SelectedSmsSenderCallingNumber == Atlas.User.ATUserUmsCallingNumberSource.Other)
                        {
                            SmsSenderCallingNumber = sec.SmsSenderCallingNumber;
                        }
                        else
                        {
                            var md = cfg.MasterData;
                            if (md is not null)
                            {
                                SmsSenderCallingNumber = md.MobileTelephoneNumber;
                            }
                        }
                        if (SelectedSmsNotificationCallingNumber == Atlas.User.ATUserUmsCallingNumberSource.Other)
                        {
                            SmsNotificationCallingNumber = sec.SmsNotificationCallingNumber;
                        }
                        else
                        {
                            var md = cfg.MasterData;
                            if (md is not null)
                            {
                                SmsNotificationCallingNumber = md.MobileTelephoneNumber;
                            }
                        }
                        // Enforce sender selection when editing is not allowed
                        if (!AllowEditSenderNumber)
                        {
                            // Example: a stored sender source of Other with editing disallowed
                            // ends as UserMasterData, with the master data mobile number and the
                            // field disabled.
                            SelectedSmsSenderCallingNumber = Atlas.User.ATUserUmsCallingNumberSource.UserMasterData;
                        }
                    }
                }

                // Initialization is flagged only after all loads succeed, so none of the
                // assignments above counted as edits.
                XPConfigLog.Main.TRACE("CtrlSmsViewModel initialized");
                m_isInitialized = true;
            }
            catch (Atlas.Connection.ATConnectionException eConnEx)
            {
                XPConfigLog.Main.ERROR(eConnEx);
                // Connection errors get a fixed resource text and other errors the detailed
                // message, both tagged with the Configuration token as Source.
                Messenger.Default.Send<Exception>(
                        new Exception(Resource.Configuration_NoServerConnection)
                        { Source = MessengerToken.Configuration.ToString() },
                        MessengerToken.ErrorMessage);
            }
            catch (Exception eEx)
            {
                XPConfigLog.Main.ERROR(eEx);
                Messenger.Default.Send<Exception>(
                        new Exception(eEx.GetDetailedMessage(XPConfigLog.Main))
                        { Source = MessengerToken.Configuration.ToString() },
                        MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Saves the SMS configuration to XPhone backend.
        /// </summary>
        /// <param name="a_o">Objects as used in events.</param>
        private async void SaveConfiguration(bool a_o)
        {
            // The method is async void, so the sender of the save request does not wait for it;
            // every exception is handled inside, including those raised after the await.
            try
            {
                // Update model only in case of setting/data set changes
                if (a_o && m_isDirty)
                {
                    // Check connection status first
                    if (XPConfigModel.Instance.State != Model.XPClientState.OnlineAndRunning
                        && XPConfigModel.Instance.State != Model.XPClientState.Reconnected)
                    {
                        // The throw lands in this method's own connection handler: the error is
                        // reported, the dirty flag stays set and no confirmation goes out.
                        XPConfigLog.Main.WARNING("Model state is {0} - throwing ServerNotAvailable exception.", XPConfigModel.Instance.State);
                        throw Atlas.Connection.ATConnectionException.ServerNotAvailable();
                    }

                    // Get SMS configuration from XPConfigModel
                    var cfg = XPConfigModel.Instance.GetComponent<Model.XPComponentConfiguration>();
                    // Values are written into a snapshot of the SMS section rather than the
                    // section itself, and only reach the backend through the commit below.
                    var smsSnapshot = cfg?.Sms.GetSnapshot();

                    if (smsSnapshot is not null)
                    {
                        smsSnapshot.NotificationIfSuccessSend = AllowSucceededNotification;
                        smsSnapshot.NotificationIfFailed = AllowFailureNotification;
                        smsSnapshot.SmsSenderCallingNumber = SmsSenderCallingNumber;
                        smsSnapshot.SmsNotificationCallingNumber = SmsNotificationCallingNumber;
                        smsSnapshot.SmsSenderCallingNumberSource = SelectedSmsSenderCallingNumber;
                        smsSnapshot.SmsNotificationCallingNumberSource = SelectedSmsNotificationCallingNumber;

                        // The commit is awaited, so the dirty reset and the confirmation only
                        // happen once it has completed without an exception.
                        await smsSnapshot.CommitChangesAsync().ContinueWithThreadPool();
                    }

                    // Reset dirty flag after successful save
                    m_isDirty = false;
                }

                // Also sent when nothing needed saving; because the payload is this view model and
                // not a bool, this instance's save handler is not triggered again.
                Messenger.Default.Send(this, MessengerToken.Configuration);
            }
            catch (Atlas.Connection.ATConnectionException eConnEx)
            {
                XPConfigLog.Main.ERROR(eConnEx);
                Messenger.Default.Send<Exception>(
                    new Exception(Resource.Configuration_NoServerConnection)
                        { Source = MessengerToken.Configuration.ToString() },
                    MessengerToken.ErrorMessage);
            }
            catch (Exception eEx)
            {
                XPConfigLog.Main.ERROR(eEx);
                Messenger.Default.Send<Exception>(
                    new Exception(eEx.GetDetailedMessage(XPConfigLog.Main))
                        { Source = MessengerToken.Configuration.ToString() },
                    MessengerToken.ErrorMessage);
            }
        }

        public override void Cleanup()
        {
            // Unregistering before the base cleanup ends save requests for this instance; the log
            // call tolerates a missing logger.
            Messenger.Default.Unregister<bool>(this, MessengerToken.Configuration);
            base.Cleanup();
            XPConfigLog.Main?.TRACE("CtrlSmsViewModel cleaned up");
        }

        #endregion
    }
}

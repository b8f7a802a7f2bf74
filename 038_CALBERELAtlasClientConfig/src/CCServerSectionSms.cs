/*
 * Exposes the SMS settings group as typed accessors over the section cache. The sender, SMTP and
 * message-limit values are read-only, while the notification flags and calling-number choices have
 * setters. Every setter throws while IsReadOnly is set, and enum values are stored as ints and
 * cast back on read. GetSnapshot builds a separate copy while holding the shared config-file lock
 * and clears IsReadOnly, which gives a section whose setters don't throw.
 */
using System;
using System.Configuration;
using CALBEREL.Atlas.User;


namespace CALBEREL.Atlas.ClientConfig
{

    [System.Configuration.SettingsProvider("System.Configuration.LocalFileSettingsProvider")]
    [SettingsGroupName("Sms")]
    public class CCServerSectionSms : CCServerSectionBase
    {
        #region Construction

        internal CCServerSectionSms(string aSettingsKey, CCUserSettings aUserSettings) : base(aSettingsKey, aUserSettings)
        {
        }


        public CCServerSectionSms GetSnapshot()
        {
            // return synchronized snapshot of section

            lock (CCUserSettings.SyncConfigFileAccess)
            {
                // The new instance is marked synchronized and given its own CCCache object, built
                // from this section's CacheAccess.
                CCServerSectionSms section = (CCServerSectionSms)SettingsBase.Synchronized(new CCServerSectionSms(SettingsKey, UserSettings));
                section.Cache = new CCCache(CacheAccess);
                // Cleared so that the setters on the snapshot accept writes.
                section.IsReadOnly = false;
                return section;
            }
        }


        public override CCSectionBase GetBaseSnapshot()
        {
            return GetSnapshot();
        }


        public override CCServerSectionType GetServerSectionType()
        {
            return CCServerSectionType.Sms;
        }

        #endregion


        #region Transmission

        public string SmtpDomain
        {
            get { return GetString("SmtpDomain", string.Empty); }
        }

        public bool AllowEditSmtpDomain
        {
            get { return GetBool("AllowEditSmtpDomain", false); }
        }


        public string SenderNumber
        {
            get { return GetString("SenderNumber", string.Empty); }
        }

        public bool AllowEditSenderNumber
        {
            get { return GetBool("AllowEditSenderNumber", false); }
        }


        public int LongSmsMaxNumberOfCombinedSms
        {
            // Falls back to 1 when not configured. Like MaxNumberOfCharacters with its default of
            // 160, the value is returned unchecked, so 0 or a negative number reaches callers as
            // stored.
            get { return GetInt("LongSmsMaxNumberOfCombinedSms", 1); }
        }

        public int MaxNumberOfCharacters
        {
            get { return GetInt("MaxNumberOfCharacters", 160); }
        }


        /// <summary>
        /// Send a message to the user, when the SMS was successfully sent.
        /// </summary>
        public bool NotificationIfSuccessSend
        {
            get { return GetBool("NotificationIfSuccessSend", false); }
            set
            {
                // Every setter in this class uses the same guard: a read-only section throws
                // InvalidOperationException before anything is stored.
                if (IsReadOnly)
                {
                    throw new InvalidOperationException("Section is read only.");
                }

                Set("NotificationIfSuccessSend", value);
            }
        }

        /// <summary>
        /// Send a message to the user if the SMS was not successfully sent.
        /// </summary>
        public bool NotificationIfFailed
        {
            get { return GetBool("NotificationIfFailed", false); }
            set
            {
                if (IsReadOnly)
                {
                    throw new InvalidOperationException("Section is read only.");
                }

                Set("NotificationIfFailed", value);
            }
        }

        /// <summary>
        /// The calling number for sending sms.
        /// </summary>
        public string SmsSenderCallingNumber
        {
            get { return GetString("SmsSenderCallingNumber", string.Empty); }
            set
            {
                if (IsReadOnly)
                {
                    throw new InvalidOperationException("Section is read only.");
                }

                Set("SmsSenderCallingNumber", value);
            }
        }

        /// <summary>
        /// The selection option for the calling number for the sms sender.
        /// </summary>
        public ATUserUmsCallingNumberSource SmsSenderCallingNumberSource
        {
            // Returns UserMasterData when nothing is stored. A stored int with no matching enum
            // member is still cast and returned.
            get { return (ATUserUmsCallingNumberSource)GetInt("SmsSenderCallingNumberSource", (int)ATUserUmsCallingNumberSource.UserMasterData); }
            set
            {
                if (IsReadOnly)
                {
                    throw new InvalidOperationException("Section is read only.");
                }

                // Stored as an int so that the getter's GetInt and cast read it back.
                Set("SmsSenderCallingNumberSource", (int)value);
            }
        }


        /// <summary>
        /// The calling number for sms notification.
        /// </summary>
        public string SmsNotificationCallingNumber
        {
            get { return GetString("SmsNotificationCallingNumber", string.Empty); }
            set
            {
                if (IsReadOnly)
                {
                    throw new InvalidOperationException("Section is read only.");
                }

                Set("SmsNotificationCallingNumber", value);
            }
        }

        /// <summary>
        /// The selection option for the calling number for the sms notification
        /// </summary>
        public ATUserUmsCallingNumberSource SmsNotificationCallingNumberSource
        {
            get { return (ATUserUmsCallingNumberSource)GetInt("SmsNotificationCallingNumberSource", (int)ATUserUmsCallingNumberSource.UserMasterData); }
            set
            {
                if (IsReadOnly)
                {
                    throw new InvalidOperationException("Section is read only.");
                }

                // Written as an int to match the getter. The sender and notification sources use
                // separate keys, so changing one leaves the other unchanged.
                Set("SmsNotificationCallingNumberSource", (int)value);
            }
        }

        #endregion
    }
}

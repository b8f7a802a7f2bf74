/*
 * Exposes the server-provided voicemail settings of a user as typed properties over the base
 * section's string, int and bool readers, with a default for each missing value. Settings the user
 * may change have setters that throw InvalidOperationException while IsReadOnly is true and
 * otherwise write through Set. The Allow* switches, the addresses and the port have only getters.
 * GetSnapshot builds a new, writable section for the same settings key under the shared
 * config-file lock, and GetBaseSnapshot and GetServerSectionType let code that handles sections
 * through the base type reach it.
 */
using CALBEREL.Atlas.User;

namespace CALBEREL.Atlas.ClientConfig
{

    /// <summary>
    /// These attributes tell System.Configuration to persist this section with the local file
    /// provider and to group its values under the name Voicemail.
    /// </summary>
    [System.Configuration.SettingsProvider("System.Configuration.LocalFileSettingsProvider")]
    [System.Configuration.SettingsGroupName("Voicemail")]
    public class CCServerSectionVoicemail : CCServerSectionBase
    {
        #region ●●● construction/destruction ---------------------------------
        /// <summary>
        /// Internal, so only code in this assembly creates sections; the key and the owning
        /// CCUserSettings go to the base as given.
        /// </summary>
        internal CCServerSectionVoicemail(string aSettingsKey, CCUserSettings aUserSettings)
            : base(aSettingsKey, aUserSettings)
        { }
        #endregion ●●● construction/destruction ---------------------------------


        #region ●●● accessors ------------------------------------------
        /// <summary>
        /// Builds a new section on the same settings key and CCUserSettings, gives it a new CCCache
        /// made from CacheAccess and makes it writable. The whole construction runs under
        /// CCUserSettings.SyncConfigFileAccess, so it cannot interleave with other code holding
        /// that lock.
        /// </summary>
        public CCServerSectionVoicemail GetSnapshot()
        {
            lock (CCUserSettings.SyncConfigFileAccess)
            {
                // SettingsBase.Synchronized marks the instance it is given and returns that same
                // instance, so the cast back to CCServerSectionVoicemail holds.
                CCServerSectionVoicemail lVoiceMail = (CCServerSectionVoicemail)System.Configuration.SettingsBase.Synchronized(new CCServerSectionVoicemail(SettingsKey, UserSettings));
                lVoiceMail.Cache = new CCCache(CacheAccess);
                // The setters below throw while IsReadOnly is true, so this line is what lets
                // callers edit the snapshot.
                lVoiceMail.IsReadOnly = false;
                return lVoiceMail;
            }
        }


        /// <summary>
        /// Lets callers that hold only a CCSectionBase get a voicemail snapshot without knowing the
        /// concrete type.
        /// </summary>
        public override CCSectionBase GetBaseSnapshot()
        {
            return GetSnapshot();
        }
        public override CCServerSectionType GetServerSectionType()
        {
            return CCServerSectionType.Voicemail;
        }

        public string VmpAddress { get { return GetString("VmpAddress", string.Empty); } }
        /// <summary>
        /// A missing port reads as 0.
        /// </summary>
        public int VmpPort { get { return GetInt("VmpPort", 0); } }

        private string VoiceMailPrefix { get { return GetString("VoiceMailPrefix", string.Empty); } }
        /// <summary>
        /// Falls back to the private VoiceMailPort value when the display number is null or empty.
        /// For example, an empty VoiceMailNumberDisplay with VoiceMailPort "200" returns "200";
        /// with both empty the result is the empty string.
        /// </summary>
        public string VoiceMailNumberDisplay
        {
            get
            {
                string lValue = GetString("VoiceMailNumberDisplay", string.Empty);
                if (string.IsNullOrEmpty(lValue)) lValue = VoiceMailPort;
                return lValue;
            }
        }
        /// <summary>
        /// Uses the same fallback to VoiceMailPort as VoiceMailNumberDisplay, so both numbers come
        /// out equal when neither has its own value.
        /// </summary>
        public string VoiceMailNumberE164
        {
            get
            {
                string lValue = GetString("VoiceMailNumberE164", string.Empty);
                if (string.IsNullOrEmpty(lValue)) lValue = VoiceMailPort;
                return lValue;
            }
        }
        public string VoiceMailNumberInfo { get { return GetString("VoiceMailNumberInfo", string.Empty); } }
        /// <summary>
        /// Private; it is read only as the fallback for the two voicemail numbers above.
        /// </summary>
        private string VoiceMailPort { get { return GetString("VoiceMailPort", string.Empty); } }
        public string VoiceMailCallingNumber { get { return GetString("VoiceMailCallingNumber", string.Empty); } }
        /// <summary>
        /// Stored as an int, and a missing value reads as Other. Unlike
        /// RemoteAccessCallingNumberSource, it has no setter.
        /// </summary>
        public ATUserUmsCallingNumberSource VoiceMailCallingNumberSource { get { return (ATUserUmsCallingNumberSource)GetInt("VoiceMailCallingNumberSource", (int)ATUserUmsCallingNumberSource.Other); } }

        /// <summary>
        /// The Allow* flags have only getters and default to false. The matching user settings next
        /// to them can be written, and their setters do not consult the Allow* values.
        /// </summary>
        public bool AllowSmsNotification { get { return GetBool("AllowSmsNotification", false); } }
        public bool SmsNotification { get { return GetBool("SmsNotification", false); } set { if (IsReadOnly) { throw new System.InvalidOperationException("Section is read only."); } Set("SmsNotification", value); } }
        public bool SmsNotificationIfNoMessage { get { return GetBool("SmsNotificationIfNoMessage", false); } set { if (IsReadOnly) { throw new System.InvalidOperationException("Section is read only."); } Set("SmsNotificationIfNoMessage", value); } }
        public bool AllowMailNotification { get { return GetBool("AllowMailNotification", false); } }
        public bool MailNotification { get { return GetBool("MailNotification", false); } set { if (IsReadOnly) { throw new System.InvalidOperationException("Section is read only."); } Set("MailNotification", value); } }
        public bool MailNotificationIfNoMessage { get { return GetBool("MailNotificationIfNoMessage", false); } set { if (IsReadOnly) { throw new System.InvalidOperationException("Section is read only."); } Set("MailNotificationIfNoMessage", value); } }

        public bool AllowForwardToOwnMail { get { return GetBool("AllowForwardToOwnMail", false); } }
        public bool AllowForwardToOtherMail { get { return GetBool("AllowForwardToOtherMail", false); } }
        /// <summary>
        /// The key string must stay exactly as written, because it names the stored setting.
        /// </summary>
        public string MailForwardingAdress { get { return GetString("MailForwardingAdress", string.Empty); } set { if (IsReadOnly) { throw new System.InvalidOperationException("Section is read only."); } Set("MailForwardingAdress", value); } }
        /// <summary>
        /// A missing value reads as None. The enum is stored as its int value.
        /// </summary>
        public ATUserUmsMailForwardingSource MailForwardingSource { get { return (ATUserUmsMailForwardingSource)GetInt("MailForwardingSource", (int)ATUserUmsMailForwardingSource.None); } set { if (IsReadOnly) { throw new System.InvalidOperationException("Section is read only."); } Set("MailForwardingSource", (int)value); } }

        /// <summary>
        /// In the remote-access group, the two Allow flags are read-only. ActivateRemoteAccess,
        /// PinEnforceUser, the calling number and its source can be set on a writable section.
        /// </summary>
        public bool AllowUserToModifyRemoteAccess { get { return GetBool("AllowUserToModifyRemoteAccess", false); } }
        public bool AllowRemoteAccess { get { return GetBool("AllowRemoteAccess", false); } }
        public bool ActivateRemoteAccess { get { return GetBool("ActivateRemoteAccess", false); } set { if (IsReadOnly) { throw new System.InvalidOperationException("Section is read only."); } Set("ActivateRemoteAccess", value); } }
        public bool PinEnforceUser { get { return GetBool("PinEnforceUser", false); } set { if (IsReadOnly) { throw new System.InvalidOperationException("Section is read only."); } Set("PinEnforceUser", value); } }
        /// <summary>
        /// Unlike the other flags here, a missing value reads as true.
        /// </summary>
        public bool PinEnforceTemplateSetting { get { return GetBool("PinEnforceTemplateSetting", true); } }
        public string RemoteAccessCallingNumber { get { return GetString("RemoteAccessCallingNumber", string.Empty); } set { if (IsReadOnly) { throw new System.InvalidOperationException("Section is read only."); } Set("RemoteAccessCallingNumber", value); } }
        /// <summary>
        /// The setter stores the enum as its int value, matching the cast in the getter. A missing
        /// value reads as Other.
        /// </summary>
        public ATUserUmsCallingNumberSource RemoteAccessCallingNumberSource { get { return (ATUserUmsCallingNumberSource)GetInt("RemoteAccessCallingNumberSource", (int)ATUserUmsCallingNumberSource.Other); } set { if (IsReadOnly) { throw new System.InvalidOperationException("Section is read only."); } Set("RemoteAccessCallingNumberSource", (int)value); } }

        /// <summary>
        /// This permission flag is read-only. RoutingActive below is the user-settable switch, and
        /// its setter does not check this flag.
        /// </summary>
        public bool AllowUserToActivateRouting { get { return GetBool("AllowUserToActivateRouting", false); } }
        public bool RoutingActive { get { return GetBool("RoutingActive", false); } set { if (IsReadOnly) { throw new System.InvalidOperationException("Section is read only."); } Set("RoutingActive", value); } }

        /// <summary>
        /// Reads as the empty string when not set, and is writable like the other user settings.
        /// </summary>
        public string ActiveAnnouncement { get { return GetString("ActiveAnnouncement", string.Empty); } set { if (IsReadOnly) { throw new System.InvalidOperationException("Section is read only."); } Set("ActiveAnnouncement", value); } }
        /// <summary>
        /// A missing value reads as Alaw (G.711). There is no setter, so only the server can change it.
        /// </summary>
        public ATUserUmsAudioFormat AudioFormat { get { return (ATUserUmsAudioFormat)GetInt("AudioFormat", (int)(ATUserUmsAudioFormat.Alaw)); } }


        #endregion --- accessors ---
    }


}

/*
 * Wraps one journal entry for UI binding, re-raising its read and new flag changes as this
 * object's own notifications and building the time, duration, partner and call-history strings on
 * demand. The constructor registers the observer handlers and then attaches the entry through
 * InitBaseJournalEntry. That step fills the UM info, resolves the partner contact through the
 * supplied lookup delegate, and computes the partner and call-state texts through the display
 * helper. Assigning BaseEntry later swaps the observed source and raises changes for every derived
 * string. Chat text and the running-on-other-client flag are swapped under a lock and feed
 * GetChatMessage, and Dispose releases the observer.
 */
namespace CALBEREL.XPhone.Model
{
    using CALBEREL.Atlas;
    using CALBEREL.Atlas.IM;
    using CALBEREL.Atlas.Journal;
    using CALBEREL.Atlas.Model;
    using CALBEREL.Atlas.Telephony;
    using CALBEREL.XPhone.Model.Converter;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Threading;

    public class XPJournalEntry : ATPropertyChangedBase, IDisposable
    {
        /// <summary>
        /// Descriptors passed to RaisePropertyChanged so that bound listeners are told which
        /// property changed; each is created from a lambda that selects the property.
        /// </summary>
        public static readonly ATPropertyInfo BaseEntryProperty = ATPropertyInfo.Create<XPJournalEntry>(a_prop => a_prop.BaseEntry);
        public static readonly ATPropertyInfo TimeStartedDisplayStringProperty = ATPropertyInfo.Create<XPJournalEntry>(a_prop => a_prop.TimeStartedDisplayString);
        public static readonly ATPropertyInfo TimeStartedDisplayStringSecondProperty = ATPropertyInfo.Create<XPJournalEntry>(a_prop => a_prop.TimeStartedDisplayStringSecond);
        public static readonly ATPropertyInfo TimeAndDurationDisplayStringProperty = ATPropertyInfo.Create<XPJournalEntry>(a_prop => a_prop.TimeAndDurationDisplayString);
        public static readonly ATPropertyInfo DurationShortDisplayStringProperty = ATPropertyInfo.Create<XPJournalEntry>(a_prop => a_prop.DurationShortDisplayString);
        public static readonly ATPropertyInfo DurationLongDisplayStringProperty = ATPropertyInfo.Create<XPJournalEntry>(a_prop => a_prop.DurationLongDisplayString);
        public static readonly ATPropertyInfo IsReadProperty = ATPropertyInfo.Create<XPJournalEntry>(a_prop => a_prop.IsRead);
        public static readonly ATPropertyInfo IsNewProperty = ATPropertyInfo.Create<XPJournalEntry>(a_prop => a_prop.IsNew);
        public static readonly ATPropertyInfo IsSystemMessageProperty = ATPropertyInfo.Create<XPJournalEntry>(a_prop => a_prop.IsSystemMessage);
        public static readonly ATPropertyInfo PartnerContactProperty = ATPropertyInfo.Create<XPJournalEntry>(a_prop => a_prop.PartnerContact);
        public static readonly ATPropertyInfo PartnerDisplayNameFirstProperty = ATPropertyInfo.Create<XPJournalEntry>(a_prop => a_prop.PartnerDisplayNameFirst);
        public static readonly ATPropertyInfo PartnerDisplayNameSecondProperty = ATPropertyInfo.Create<XPJournalEntry>(a_prop => a_prop.PartnerDisplayNameSecond);
        public static readonly ATPropertyInfo AdditionalCallStateDescriptionProperty = ATPropertyInfo.Create<XPJournalEntry>(a_prop => a_prop.AdditionalCallStateDescription);
        public static readonly ATPropertyInfo SubEntriesCountProperty = ATPropertyInfo.Create<XPJournalEntry>(a_prop => a_prop.SubEntriesCount);
        public static readonly ATPropertyInfo UMInfosProperty = ATPropertyInfo.Create<XPJournalEntry>(a_prop => a_prop.UMInfos);

        /// <summary>
        /// Guards the paired write of m_chatMessage and m_chatIsRunningOnOtherClient in
        /// SetChatMessageAndStatus, so old and new values are compared as one consistent pair.
        /// </summary>
        private readonly object m_setChatMessageSync = new object();
        /// <summary>
        /// Created with a weak source reference; its handlers are registered in the constructor,
        /// and the observed source is added or replaced whenever the base entry changes.
        /// </summary>
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak, default(SynchronizationContext), true, true);
        private XPContact m_partnerContact;
        private JournalEntry m_baseEntry;
        private string m_chatMessage;
        private bool m_chatIsRunningOnOtherClient;
        /// <summary>
        /// When non-null, these texts are returned as they are by UsedDevice and ShortHistory
        /// instead of the computed values.
        /// </summary>
        private string m_overrideUsedDevice;
        private string m_overrideHistory;

        /// <summary>
        /// DisplayHelper, ComponentJournal and GetPartnerContactFunc are assigned before
        /// InitBaseJournalEntry runs, because that call refreshes the partner contact through the
        /// delegate and the texts through the helper.
        /// </summary>
        internal XPJournalEntry(JournalEntry a_journalEntry, XPJournalDisplayHelper a_displayHelper, Func<Guid, XPContact> a_getPartnerContactFunc, XPComponentJournal a_componentJournal, string a_overrideUsedDevice = null, string a_overrideHistory = null)
        {
            // Rejects a null entry before any observer registration or state change happens.
            if (a_journalEntry == null)
            {
                throw new ArgumentNullException(nameof(a_journalEntry));
            }

            this.ComponentJournal = a_componentJournal;
            this.DisplayHelper = a_displayHelper;

            // Handlers are registered and CompleteRegistration is called before the entry is added
            // as a source, so read and new changes on the entry reach the virtual raise methods
            // from the start.
            this.m_observer.RegisterHandler<JournalEntry>(JournalEntry.IsReadProperty, (a_j, a_e) => this.RaisePropertyChanged_IsRead());
            this.m_observer.RegisterHandler<JournalEntry>(JournalEntry.IsNewProperty, (a_j, a_e) => this.RaisePropertyChanged_IsNew());
            this.m_observer.CompleteRegistration();

            this.GetPartnerContactFunc = a_getPartnerContactFunc;

            this.InitBaseJournalEntry(a_journalEntry);

            this.m_overrideUsedDevice = a_overrideUsedDevice;

            this.m_overrideHistory = a_overrideHistory;
        }

        internal XPJournalDisplayHelper DisplayHelper { get; }
        internal Func<Guid, XPContact> GetPartnerContactFunc { get; }

        [ATSupportPropertyChanged]
        public JournalEntry BaseEntry
        {
            get => this.m_baseEntry;
            // Delegates to UpdateBaseJournalEntry, which throws on null and ignores the instance
            // that is already set.
            internal set => this.UpdateBaseJournalEntry(value);
        }

        /// <summary>
        /// Local string version of <see cref="XPJournalEntry.BaseEntry"/>..<see cref="XPJournalEntry.BaseEntry.TimeStarted"/>
        /// for fast binding.
        /// </summary>
        [ATSupportPropertyChanged]
        public string TimeStartedDisplayString
        {
            get
            {
                // Computed on every get from TimeStarted in the root's local time zone and never
                // cached, so bindings refresh only when TimeStartedDisplayStringProperty is
                // raised.
                return XPDateTimeToDisplayStringConverter.GetLocalDateString(this.BaseEntry.TimeStarted, this.ComponentJournal.Root.LocalTimeZone, true);
            }
        }

        /// <summary>
        /// Local string version of <see cref="XPJournalEntry.BaseEntry"/>..<see cref="XPJournalEntry.BaseEntry.TimeStarted"/>
        /// for fast binding.
        /// </summary>
        [ATSupportPropertyChanged]
        public string TimeStartedDisplayStringSecond
        {
            get
            {
                // Raised together with TimeStartedDisplayString by UpdateBaseJournalEntry and
                // RaiseTimeStartedDisplayStringChanged.
                return XPDateTimeToDisplayStringConverter.GetLocalTimeStringIfNotToday(this.BaseEntry.TimeStarted, this.ComponentJournal.Root.LocalTimeZone);
            }
        }

        [ATSupportPropertyChanged]
        public string TimeAndDurationDisplayString
        {
            get
            {
                return XPJournalDateTimeAndDurationToDisplayStringConverter.GetDisplayString(this.BaseEntry);
            }
        }

        [ATSupportPropertyChanged]
        public string DurationShortDisplayString
        {
            get
            {
                // Phone entries show the total Duration, and every other com type shows
                // SecondsConnected.
                var value = this.BaseEntry.ComState.GetComType() == ATComType.Phone
                    ? this.BaseEntry.Duration
                    : this.BaseEntry.SecondsConnected;

                return XPDurationToDisplayStringConverter.GetDurationStringShort(value);
            }
        }

        [ATSupportPropertyChanged]
        public string DurationLongDisplayString
        {
            get
            {
                // Uses the same selection as DurationShortDisplayString, so both strings format
                // the same quantity.
                var value = this.BaseEntry.ComState.GetComType() == ATComType.Phone
                   ? this.BaseEntry.Duration
                   : this.BaseEntry.SecondsConnected;

                return XPDurationToDisplayStringConverter.GetDurationStringLong(value);
            }
        }

        [ATSupportPropertyChanged]
        public string PartnerDisplayNameFirst
        {
            get
            {
                // Returns the null default until RefreshAdditionalInfos first sets a value, which
                // does not happen while the base entry is empty.
                return this.AutoGet((string)null);
            }
            private set
            {
                // Null is stored as an empty string, so once set, the getter no longer returns
                // null.
                value = value ?? string.Empty;
                this.AutoSet(value);
            }
        }

        [ATSupportPropertyChanged]
        public string PartnerDisplayNameSecond
        {
            get
            {
                return this.AutoGet((string)null);
            }
            private set
            {
                value = value ?? string.Empty;
                this.AutoSet(value);
            }
        }

        [ATSupportPropertyChanged]
        public string AdditionalCallStateDescription
        {
            get
            {
                return this.AutoGet((string)null);
            }
            private set
            {
                value = value ?? string.Empty;
                this.AutoSet(value);
            }
        }

        /// <summary>
        /// Intended for fast UI-Binding; getting and setting is wait free
        /// </summary>
        [ATSupportPropertyChanged]
        public virtual bool IsRead
        {
            get
            {
                return this.BaseEntry.IsRead;
            }
        }

        /// <summary>
        /// Intended for fast UI-Binding; getting and setting is wait free
        /// </summary>
        [ATSupportPropertyChanged]
        public virtual bool IsNew
        {
            get
            {
                return this.BaseEntry.IsNew;
            }
        }

        [ATSupportPropertyChanged]
        public virtual bool IsSystemMessage
        {
            get
            {
                // Set from the display helper's call-state result in RefreshAdditionalInfos.
                return this.AutoGet(false);
            }
            private set
            {
                this.AutoSet(value);
            }
        }

        [ATSupportPropertyChanged]
        public XPContact PartnerContact
        {
            get => this.m_partnerContact;
            internal set
            {
                // The cast to object forces a reference comparison; assigning the same instance
                // again raises nothing and skips the text refresh.
                if ((object)value == this.m_partnerContact)
                {
                    return;
                }

                this.m_partnerContact = value;
                this.RaisePropertyChanged<XPContact>(PartnerContactProperty);

                // The partner display texts depend on the contact, so they are recomputed after
                // each real change.
                this.RefreshAdditionalInfos();
            }
        }

        [ATSupportPropertyChanged]
        public virtual int SubEntriesCount
        {
            get
            {
                // The base class has no sub entries, so this is 0 unless a derived class overrides
                // SubEntries; RefreshSubEntriesCount raises the change.
                return this.SubEntries?.Count ?? 0;
            }
        }

        [ATSupportPropertyChanged]
        public virtual XPJournalEntryUMInfo UMInfos
        {
            get
            {
                // Stays null until RefreshUmInfosIfRequired sets it for fax or SMS entries.
                return this.AutoGet<XPJournalEntryUMInfo>(default(XPJournalEntryUMInfo));
            }

            private set
            {
                // Null is rejected, so once set the value can only be replaced and never cleared;
                // a later base entry of another com type keeps the earlier UM info.
                if (value == null)
                {
                    throw new ArgumentNullException();
                }

                this.AutoSet(value);
            }
        }

        [ATSupportPropertyChanged]
        public string UsedDevice
        {
            get
            {
                // Any exception from the device lookup is logged as a warning and the property
                // falls back to an empty string.
                try
                {
                    if (this.m_overrideUsedDevice != null)
                    {
                        return this.m_overrideUsedDevice;
                    }

                    string device = this.FindUsedDevice()?.DisplayName;

                    if (!string.IsNullOrEmpty(device))
                    {
                        // Produces the localized label, a space, and then the device's display
                        // name.
                        return ResX.Ids_Journal_UsedDevice + " " + device;
                    }

                    return string.Empty;
                }
                catch (Exception e)
                {
                    XPLog.Journal.WARNING(e);
                }

                return string.Empty;
            }
        }

        public string ShortHistory
        {
            get
            {
                try
                {
                    if (this.m_overrideHistory != null)
                    {
                        return this.m_overrideHistory;
                    }

                    // Without a call serial, only the partner's long display value is shown.
                    if (this.BaseEntry.CallSerial != null)
                    {
                        switch (this.BaseEntry.ComState)
                        {
                            // The three incoming call-center states always show the formatted call
                            // history.
                            case ATComStateEnum.Incall_CallCenter_Connect_Self:
                            case ATComStateEnum.Incall_CallCenter_NoConnect:
                            case ATComStateEnum.Incall_CallCenter_Connect_Others:
                            {
                                return this.BaseEntry.CallSerial.FormatCallHistory(true);
                            }

                            default:
                            {
                                // Every other state shows the history only when the serial holds
                                // numbers other than the partner's; otherwise the partner's long
                                // value is enough.
                                if (this.BaseEntry.CallSerial.FindDifferentNonPartnerNumbers().Length == 0)
                                {
                                    return this.BaseEntry.PartnerComIdLongDisplayValue;
                                }

                                return this.BaseEntry.CallSerial.FormatCallHistory(true);
                            }
                        }
                    }

                    return this.BaseEntry.PartnerComIdLongDisplayValue;
                }
                catch (Exception e)
                {
                    // Errors are logged at error level, and the property returns an empty string.
                    XPLog.Journal.ERROR(e);
                }

                return string.Empty;
            }
        }

        public override string ToString()
        {
            JournalEntry je = this.BaseEntry;

            if (je == null)
            {
                return "XPJournalEntry(<null>)";
            }

            string sessionId = je.SessionId.HasValue ? je.SessionId.Value.ToString(CultureInfo.InvariantCulture) : "<none>";

            return $"XPJournalEntry({je.Guid}): ComState={je.ComState}, Partner={je.PartnerComIdDisplayValue}, SessionId={sessionId}, PartnerContactGuid={je.PartnerContactGuid}";
        }

        public string CallTime
        {
            get
            {
                return XPDateTimeToDisplayStringConverter.Convert(this.BaseEntry.TimeStarted, "TimeOnly", this.ComponentJournal.Root.LocalTimeZone);
            }
        }

        public string CallDate
        {
            get
            {
                return XPDateTimeToDisplayStringConverter.Convert(this.BaseEntry.TimeStarted, "DateLong", this.ComponentJournal.Root.LocalTimeZone);
            }
        }

        public string CallDescription
        {
            get
            {
                return XPJournalDisplayHelper.GetComStateDescription(this.BaseEntry.ComState);
            }
        }

        /// <summary>
        /// The base class returns null, which SubEntriesCount and the filter helper treat as having
        /// no sub entries.
        /// </summary>
        public virtual IReadOnlyList<XPJournalEntry> SubEntries
        {
            get
            {
                return null;
            }
        }

        public virtual bool IsSelectable
        {
            get
            {
                return true;
            }
        }

        protected virtual void RaisePropertyChanged_IsNew()
        {
            this.RaisePropertyChanged<bool>(IsNewProperty);
        }

        protected virtual void RaisePropertyChanged_IsRead()
        {
            this.RaisePropertyChanged<bool>(IsReadProperty);
        }

        /// <summary>
        /// Only valid once, while no base entry is set; a second call throws
        /// InvalidOperationException.
        /// </summary>
        private void InitBaseJournalEntry(JournalEntry a_journalEntry)
        {
            if (a_journalEntry == null)
            {
                throw new ArgumentNullException();
            }

            if (this.m_baseEntry != null)
            {
                throw new InvalidOperationException();
            }

            this.m_observer.AddOrReplaceSource(a_journalEntry);

            this.m_baseEntry = a_journalEntry;

            // UM info is filled before the partner contact and the texts are refreshed.
            this.RefreshUmInfosIfRequired();

            // The PartnerContact setter refreshes the texts only when the contact instance
            // changes, so a contact that stays null triggers no refresh here.
            this.RefreshPartnerContact();

            // Called explicitly so the texts are computed even when the previous step left the
            // contact unchanged.
            this.RefreshAdditionalInfos();
        }

        private void UpdateBaseJournalEntry(JournalEntry a_journalEntry)
        {
            if (a_journalEntry == null)
            {
                throw new ArgumentNullException();
            }

            if (a_journalEntry == this.m_baseEntry)
            {
                return;
            }

            JournalEntry oldEntry = this.m_baseEntry;

            // The old entry is removed as a source before the new one is added, so flag changes on
            // the old entry stop reaching this wrapper.
            if (oldEntry != null)
            {
                this.m_observer.RemoveSource(oldEntry);
            }

            this.m_observer.AddOrReplaceSource(a_journalEntry);

            this.m_baseEntry = a_journalEntry;

            // Passes both the old and the new entry to listeners of BaseEntry.
            this.RaisePropertyChanged(BaseEntryProperty, oldEntry, a_journalEntry);

            this.RefreshUmInfosIfRequired();

            this.RefreshPartnerContact();

            this.RefreshAdditionalInfos();

            // These strings are computed from BaseEntry on each get, so listeners are told to read
            // them again after the swap.
            this.RaisePropertyChanged<string>(TimeAndDurationDisplayStringProperty);
            this.RaisePropertyChanged<string>(TimeStartedDisplayStringProperty);
            this.RaisePropertyChanged<string>(TimeStartedDisplayStringSecondProperty);
            this.RaisePropertyChanged<string>(TimeStartedDisplayStringSecondProperty);
            this.RaisePropertyChanged<string>(DurationLongDisplayStringProperty);
            this.RaisePropertyChanged<string>(DurationShortDisplayStringProperty);
            this.RaisePropertyChanged_IsNew();
            this.RaisePropertyChanged_IsRead();
        }

        /// <summary>
        /// Only fax and SMS entries get a UM info built from the base entry; other com types leave
        /// the current value untouched.
        /// </summary>
        private void RefreshUmInfosIfRequired()
        {
            ATComStateEnum state = this.m_baseEntry.ComState;

            ATComType type = state.GetComType();

            switch (type)
            {
                case ATComType.Fax:
                case ATComType.Sms:
                    this.UMInfos = new XPJournalEntryUMInfo(this.m_baseEntry);
                    break;

                default:
                    // Do nothing

                    break;
            }
        }

        /// <summary>
        /// Chooses the text in this order: the running-on-other-client flag gives a localized
        /// system text, then a stored chat message, then the base entry's message. With
        /// attachments, the base entry's message is combined with a summary of their count and
        /// first MIME type. The result is then cut to its first line.
        /// </summary>
        internal void GetChatMessage(out string a_chatMessage, out bool a_isSystemMessage)
        {
            if (this.m_chatIsRunningOnOtherClient)
            {
                a_chatMessage = ResX.Ids_Journal_ChatRunningOnOtherClient;
                a_isSystemMessage = true;
            }
            else if (this.m_chatMessage != null)
            {
                a_chatMessage = this.m_chatMessage;
                a_isSystemMessage = false;
            }
            else
            {
                if (this.BaseEntry.NumberOfAttachments.Equals(0))
                {
                    a_chatMessage = this.BaseEntry.Message;
                }
                else
                {
                    string attachmentsSummary = IMAttachment.GetAttachmentsSummary(this.BaseEntry.NumberOfAttachments, this.BaseEntry.FirstAttachmentMimeType);
                    a_chatMessage = IMAttachment.GetAttachmentsSummaryAndMessage(attachmentsSummary, this.BaseEntry.Message);
                }

                a_isSystemMessage = false;
            }

            a_chatMessage = GetFirstMessageLine(a_chatMessage);
        }

        /// <summary>
        /// Cuts the text at the first Environment.NewLine. For example, "Hi" followed by a newline
        /// and "there" becomes "Hi". Null passes through, and a text with no newline or one that
        /// starts with a newline is returned whole, because the index must be greater than 0.
        /// </summary>
        private static string GetFirstMessageLine(string a_chatMessage)
        {
            int? lineEndingIndex = a_chatMessage?.IndexOf(Environment.NewLine);

            if (lineEndingIndex.HasValue && lineEndingIndex.Value > 0)
            {
                a_chatMessage = a_chatMessage.Substring(0, lineEndingIndex.Value);
            }

            return a_chatMessage;
        }

        /// <summary>
        /// The lock covers only the swap and the comparison; the text refresh runs outside it, and
        /// only when the message or the flag actually changed.
        /// </summary>
        internal void SetChatMessageAndStatus(string a_newChatMessage, bool a_chatIsRunningOnOtherClient)
        {
            bool isNewMessage;
            bool chatIsRunningOnOtherClientChanged;

            lock (this.m_setChatMessageSync)
            {
                string oldMessage = this.m_chatMessage;
                bool oldIsRunningOnOtherClient = this.m_chatIsRunningOnOtherClient;

                this.m_chatMessage = a_newChatMessage;
                this.m_chatIsRunningOnOtherClient = a_chatIsRunningOnOtherClient;

                // String equality compares values, so setting an equal message again counts as no
                // change.
                isNewMessage = this.m_chatMessage != oldMessage;
                chatIsRunningOnOtherClientChanged = !(this.m_chatIsRunningOnOtherClient == oldIsRunningOnOtherClient);
            }

            if (isNewMessage || chatIsRunningOnOtherClientChanged)
            {
                this.RefreshAdditionalInfos();
            }
        }

        /// <summary>
        /// Returns null when the entry has no call serial; otherwise the telephony component looks
        /// the device up from the serial.
        /// </summary>
        public XPDevice FindUsedDevice()
        {
            var tel = this.ComponentJournal.Root.GetComponent<XPComponentTelephony>();

            ATTCallSerial callSerial = this.m_baseEntry.CallSerial;

            if (callSerial is null)
            {
                return null;
            }

            return tel.FindDevice(callSerial);
        }

        /// <summary>
        /// Lets a derived class announce a change in its sub entries; the texts are refreshed as
        /// well, since the display helper receives this entry.
        /// </summary>
        internal void RefreshSubEntriesCount()
        {
            this.RaisePropertyChanged<int>(SubEntriesCountProperty);
            this.RefreshAdditionalInfos();
        }

        /// <summary>
        /// Any exception from the notification is traced and swallowed.
        /// </summary>
        internal void RaiseTimeStartedDisplayStringChanged()
        {
            try
            {
                this.RaisePropertyChanged<string>(TimeStartedDisplayStringProperty);
                this.RaisePropertyChanged<string>(TimeStartedDisplayStringSecondProperty);
            }
            catch (Exception e)
            {
                XPLog.Journal.TRACE(e);
            }
        }

        private void RefreshAdditionalInfos()
        {
            // Empty base entries are skipped, which leaves the previous texts and flag in place.
            if (this.BaseEntry.IsEmpty)
            {
                return;
            }

            string partnerFirst, partnerSecond;

            this.DisplayHelper.GetPartnerDisplayName(this, out partnerFirst, out partnerSecond);

            string additionalCallStateDescription = this.DisplayHelper.GetAdditionalCallStateDescription(this, out bool isSystemMessage);

            // When both parts are present, the second part is trimmed and prefixed with "| ", for
            // example " Y " becomes "| Y". If the first part is empty, the second part stays
            // untrimmed.
            if (!string.IsNullOrEmpty(partnerFirst) && !string.IsNullOrEmpty(partnerSecond))
            {
                partnerSecond = "| " + partnerSecond.Trim();
            }

            // A null first name stays null after the trim and is stored as an empty string by the
            // setter.
            this.PartnerDisplayNameFirst = partnerFirst?.Trim();
            this.PartnerDisplayNameSecond = partnerSecond;
            this.IsSystemMessage = isSystemMessage;

            this.AdditionalCallStateDescription = additionalCallStateDescription;
        }

        protected void RefreshPartnerContact()
        {
            Guid partnerGuid = this.BaseEntry.PartnerContactGuid;

            // An empty GUID gives a null contact without calling the lookup delegate.
            this.PartnerContact = partnerGuid != Guid.Empty
                ? this.GetPartnerContactFunc.Invoke(partnerGuid)
                : null;
        }

        /// <summary>
        /// The base implementation lists only its own entry's GUID; the method is virtual.
        /// </summary>
        internal virtual List<Guid> GetBaseEntryGuids()
        {
            return new List<Guid>()
            {
                this.BaseEntry.Guid
            };
        }

        /// <summary>
        /// The base implementation lists only its own entry; the method is virtual.
        /// </summary>
        internal virtual List<JournalEntry> GetBaseEntries()
        {
            return new List<JournalEntry>()
            {
                this.BaseEntry
            };
        }

        /// <summary>
        /// A no-op here, because the base class holds no sub entries.
        /// </summary>
        internal virtual void RemoveSubEntry(XPJournalEntry a_subEntry)
        {
            // Do nothing
        }

        public XPComponentJournal ComponentJournal { get; }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool a_disposing)
        {
            // The m_disposed flag makes repeated Dispose calls no-ops; the observer is disposed
            // with the same disposing flag.
            if (!this.m_disposed)
            {
                this.m_disposed = true;

                this.m_observer.SafeDispose(a_disposing);
            }
        }

        private bool m_disposed;
    }
}

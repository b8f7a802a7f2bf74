/*
 * Relays call events to an external client obtained through ROT.GetActiveObject, and keeps a
 * per-user file of call records so that entries made while that client is absent can be sent
 * later. Each public event converts an XPCallData into a DatevCallData and, if the lookup
 * succeeds, invokes the matching IDatevCtiNotification method. NewCall and CallStateChanged also
 * merge the record into allCallDataList by CallGuid and write that list to disk. A successful
 * write arms a one-shot 30-second timer whose callback reruns SetLatestJournalEntries with an
 * empty list, sending records still marked unsent. Three locks separate list replacement, file
 * access and timer creation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;
using System.Threading;
using XPDatevIntegrationInterface;
using CALBEREL.Atlas.Log;

namespace XPDatevIntegration
{
    /// <summary>
    /// ClassInterfaceType.None generates no class interface, so COM clients reach this object only
    /// through the interfaces it implements, creating it by the ProgId.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("XPDatevIntegration.BuddyHoster")]
    [Guid("080A3DC3-32C1-4B0C-A4C4-934979259AE3")]
    [ComVisible(true)]
    public class XPDatevIntegration : XPDatevIntegrationInterface.IDatevIntegrationBuddy, IDisposable
    {
        /// <summary>
        /// This field is static and every constructor call reassigns it, so all instances log
        /// through the most recently created client log.
        /// </summary>
        public static IATLog Logger;
        private IDatevIntegrationCTIClient _ctiClient;
        private BuddyController _buddyController;
        private Datev.Cti.Buddylib.IDatevCtiNotification _datevClient;
        /// <summary>
        /// Passed by ref to ROT.GetActiveObject in TryGetDatevClient, which requires a plain
        /// variable rather than a readonly field.
        /// </summary>
        internal System.Guid ClsIDDATEV = new System.Guid("A299D197-E7C3-43E2-8ACC-C608FC2A7806");
        /// <summary>
        /// Serializes reads and writes of the per-user file, so a save never overlaps a read.
        /// </summary>
        private object _sync = new object();
        /// <summary>
        /// Guards replacement of allCallDataList; the list is rebuilt and the field reassigned
        /// under this lock rather than edited in place.
        /// </summary>
        private object m_allCallDataListsync = new object();
        /// <summary>
        /// Guards only the check-and-create of the sync timer.
        /// </summary>
        private object _timerSync = new object();
        /// <summary>
        /// Non-null while a sync is pending. It is created only when null, and the callback clears
        /// it after a run that found the client or after an error.
        /// </summary>
        private Timer _syncPersistedCallDataTimer;
        private static readonly TimeSpan intervall = TimeSpan.FromSeconds(30);
        /// <summary>
        /// A period of -1 ms disables repetition, so each timer fires once after intervall.
        /// </summary>
        private static readonly TimeSpan intervallDisabled = TimeSpan.FromMilliseconds(-1);

        /// <summary>
        /// Roaming AppData subfolder; each user's records are stored in a file inside it named by
        /// that user's Guid.
        /// </summary>
        private readonly string CallDataToFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"CALBEREL\DatevIntegration");

        /// <summary>
        /// Merges assume CallGuid is unique here. ToDictionary throws on a duplicate, and the
        /// surrounding catch then only logs, leaving the list unchanged.
        /// </summary>
        private List<XPCallData> allCallDataList = new List<XPCallData>();

        public XPDatevIntegration()
        {
            ATLogManagerBase.Instance = new ATClientLogManagerUserRegistry();
            Logger = ATLogFactory.GetOrCreateClientLog("CALBEREL.DatevIntegration", ATLogLevelCategory.Debug);
        }

        /// <summary>
        /// Always returns true; the controller is rebuilt from the given client on every call.
        /// </summary>
        public bool Register(IDatevIntegrationCTIClient ctiClient)
        {
            this._ctiClient = ctiClient;
            this._buddyController = new BuddyController(this._ctiClient);
            return true;
        }

        public void Unregister()
        {
            this._ctiClient = null;
            this._buddyController = null;
        }

        /// <summary>
        /// Merges the incoming records with the persisted file and with memory, sends every record
        /// not yet flagged SentToDatev as a journal entry, then rewrites the file. An argument that
        /// is not a List&lt;XPCallData&gt;, including null, returns without effect.
        /// </summary>
        public void SetLatestJournalEntries(object callDataCollectionObject, System.Guid userGuid)
        {
            try
            {
                var callDataCollection = callDataCollectionObject as List<XPCallData>;

                if (callDataCollection == null)
                {
                    return;
                }

                if (!Directory.Exists(this.CallDataToFilePath))
                {
                    Directory.CreateDirectory(this.CallDataToFilePath);
                }

                // Null when no file exists or reading it fails. Both cases take the else branch,
                // where the incoming list replaces the in-memory records outright.
                var persistent_allCallDataList = this.ReadPersistedCallDataList(userGuid);

                // The 30-day filter below never removes records with a null Begin, because a
                // lifted <= against null yields false. For example, a record that began 31 days
                // ago is dropped, while one from 29 days ago stays.
                if (persistent_allCallDataList != null)
                {
                    // remove all entrys older than 30 Days
                    persistent_allCallDataList.RemoveAll(x => x.Begin <= System.DateTime.Now.AddDays(-30));

                    // Keyed by CallGuid, so an incoming record is added only when the file lacks
                    // it; on a shared CallGuid the file's record wins.
                    var callDataListDictionary = persistent_allCallDataList.ToDictionary(p => p.CallGuid);
                    foreach (var callData in callDataCollection)
                    {
                        if (!callDataListDictionary.ContainsKey(callData.CallGuid))
                        {
                            callDataListDictionary[callData.CallGuid] = callData;
                        }
                    }

                    lock (this.m_allCallDataListsync)
                    {
                        // Entries added in memory since the file was read are kept as well,
                        // unless they are older than 30 days.
                        foreach (var memoryCallData in this.allCallDataList)
                        {
                            if (!callDataListDictionary.ContainsKey(memoryCallData.CallGuid) && !(memoryCallData.Begin <= System.DateTime.Now.AddDays(-30)))
                            {
                                callDataListDictionary[memoryCallData.CallGuid] = memoryCallData;
                            }
                        }

                        this.allCallDataList = callDataListDictionary.Values.ToList();
                    }
                }
                else
                {
                    lock (this.m_allCallDataListsync)
                    {
                        this.allCallDataList = callDataCollection;
                    }
                }

                // Each record sent is flagged, so the timer-driven rerun and later calls skip it;
                // records are not flagged when the client is absent.
                if (this.TryGetDatevClient())
                {
                    foreach (var callData in this.allCallDataList)
                    {
                        if (!callData.SentToDatev)
                        {
                            var datevCallData = this.CreateDatevCallData(callData);
                            this._datevClient.NewJournal(datevCallData);
                            callData.SentToDatev = true;
                        }
                    }
                }
                else
                {
                    Logger.INFO("SetLatestJournalEntries: DatevClient not started, saving Data to File");
                }

                // The file is saved whether or not the client was reachable, so the SentToDatev
                // flags persist; this save also arms the sync timer.
                this.SaveCallDataListToFile(this.allCallDataList, userGuid);
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Sends one journal entry immediately but stores nothing: the record is neither added to
        /// allCallDataList nor flagged, so with no client the entry is only logged as failed.
        /// </summary>
        public void NewJournalEntry(XPCallData callData, System.Guid userGuid)
        {
            try
            {
                if (this.TryGetDatevClient())
                {
                    var datevCallData = this.CreateDatevCallData(callData, true);
                    this._datevClient.NewJournal(datevCallData);
                }
                else
                {
                    Logger.INFO($@"Sending New Call to Datev Client FAILED: Not connected to DatevClient");
                }
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Returns the object it received, even after an error. On success it carries the SyncID
        /// from the sent DatevCallData and the sent flag. The record is stored and saved either
        /// way, so a later SetLatestJournalEntries run sends an unsent one as a journal entry.
        /// </summary>
        public XPCallData NewCall(XPCallData callData, System.Guid userGuid)
        {
            try
            {
                if (this.TryGetDatevClient())
                {
                    var datevCallData = this.CreateDatevCallData(callData);
                    this._datevClient.NewCall(datevCallData);
                    Logger.INFO($@"Sent New Call to Datev Client: CallData = {datevCallData.ToString()}");
                    callData.SyncID = datevCallData.SyncID;
                    callData.SentToDatev = true;
                }
                else
                {
                    Logger.INFO($@"Sending New Call to Datev Client FAILED: Not connected to DatevClient");
                }

                this.AddEntryToCallDataCollection(callData, userGuid);
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }

            return callData;
        }

        /// <summary>
        /// Only forwards the change; unlike NewCall and CallStateChanged, it neither flags nor
        /// stores the record.
        /// </summary>
        public void CallAdressatChanged(XPCallData a_callData, System.Guid a_userGuid)
        {
            try
            {
                if (this.TryGetDatevClient())
                {
                    var datevCallData = this.CreateDatevCallData(a_callData);
                    this._datevClient.CallAdressatChanged(datevCallData);
                }
                else
                {
                    Logger.INFO($@"Sending CallAdressatChanged to Datev Client FAILED: Not connected to DatevClient");
                }
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Stores the record after forwarding, replacing any stored record with the same CallGuid,
        /// so its latest state is what gets persisted.
        /// </summary>
        public void CallStateChanged(XPCallData callData, System.Guid userGuid)
        {
            try
            {
                if (this.TryGetDatevClient())
                {
                    var datevCallData = this.CreateDatevCallData(callData);
                    this._datevClient.CallStateChanged(datevCallData);
                    Logger.INFO($@"Sent CallStateChanged to Datev Client: CallData = {datevCallData.ToString()}");
                    callData.SentToDatev = true;
                }
                else
                {
                    Logger.INFO($@"Sending CallStateChanged to Datev Client FAILED: Not connected to DatevClient");
                }

                this.AddEntryToCallDataCollection(callData, userGuid);
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// userGuid becomes the timer state at creation; while a timer is pending, saves for any
        /// other user leave it unchanged.
        /// </summary>
        private void StartSyncPersistedCallDataTimer(System.Guid userGuid)
        {
            lock (_timerSync)
            {
                if (_syncPersistedCallDataTimer == null)
                {
                    _syncPersistedCallDataTimer = new Timer(
                        new TimerCallback(SyncPersistedCallDataWithDatev), userGuid, intervall, intervallDisabled);
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. For example, a save arms the timer, and 30 s later, with
        /// the client up, SetLatestJournalEntries(empty list) merges file and memory, sends unsent
        /// records and saves. That save finds the timer field still set and arms nothing, and only
        /// afterwards is the field cleared.
        /// </summary>
        private void SyncPersistedCallDataWithDatev(object state)
        {
            try
            {
                if (!this.TryGetDatevClient())
                {
                    // The client is still absent, so the same timer is reused for another single
                    // 30-second wait.
                    _syncPersistedCallDataTimer.Change(intervall, intervallDisabled);
                    return;
                }

                Guid userguid = (System.Guid)state;
                // An empty Guid skips the resend but still clears the timer field.
                if (userguid != System.Guid.Empty)
                {
                    this.SetLatestJournalEntries(new List<XPCallData>(), userguid);
                }

                _syncPersistedCallDataTimer = null;
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
                _syncPersistedCallDataTimer = null;
            }
        }

        /// <summary>
        /// Looks the client up on every call instead of caching it, so a client started later is
        /// picked up. A found object replaces _datevClient and yields true.
        /// </summary>
        private bool TryGetDatevClient()
        {
            var result = false;

            object rotObjekt = null;
            uint pchEaten = 0;
            ROT.GetActiveObject(ref ClsIDDATEV, ref pchEaten, out rotObjekt);
            if (rotObjekt != null)
            {
                try
                {
                    this._datevClient = rotObjekt as Datev.Cti.Buddylib.IDatevCtiNotification;

                    result = true;
                }
                catch (Exception ex)
                {
                    Logger.ERROR(ex);
                }
            }

            return result;
        }

        /// <summary>
        /// The save runs after leaving the list lock and receives the freshly rebuilt list.
        /// </summary>
        private void AddEntryToCallDataCollection(XPCallData callData, System.Guid userGuid)
        {
            try
            {
                lock (this.m_allCallDataListsync)
                {
                    // Rebuilt as a dictionary so that an event for a known CallGuid replaces the
                    // entry in place. allCallDataList starts empty, so entries added before
                    // SetLatestJournalEntries has run are kept and saved.
                    var callDataListDictionary = this.allCallDataList.ToDictionary(p => p.CallGuid);
                    callDataListDictionary[callData.CallGuid] = callData;
                    this.allCallDataList = callDataListDictionary.Values.ToList();
                }

                this.SaveCallDataListToFile(this.allCallDataList, userGuid);
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Writes the whole list as DataContract XML to CallDataToFilePath\&lt;userGuid&gt;, with
        /// FileMode.Create overwriting any earlier file. Any failure is logged and leaves the sync
        /// timer unarmed.
        /// </summary>
        private void SaveCallDataListToFile(List<XPCallData> callDataCollection, System.Guid userGuid)
        {
            try
            {
                lock (this._sync)
                {
                    var _filePath = $@"{this.CallDataToFilePath}\{userGuid}";
                    if (!Directory.Exists(this.CallDataToFilePath))
                    {
                        Directory.CreateDirectory(this.CallDataToFilePath);
                    }

                    using (Stream stream = File.Open(_filePath, FileMode.Create))
                    {
                        var serializer = new DataContractSerializer(typeof(List<XPCallData>));
                        serializer.WriteObject(stream, callDataCollection);
                        stream.Close();
                        stream.Dispose();
                    }
                }

                this.StartSyncPersistedCallDataTimer(userGuid);
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Returns null when the file is missing or deserialization fails, which
        /// SetLatestJournalEntries treats the same as having no file.
        /// </summary>
        private List<XPCallData> ReadPersistedCallDataList(System.Guid a_userGuid)
        {
            List<XPCallData> persistant_allCallDataList = null;

            try
            {
                lock (this._sync)
                {
                    var _filePath = $@"{this.CallDataToFilePath}\{a_userGuid}";
                    if (File.Exists(_filePath))
                    {
                        using (Stream stream = File.Open(_filePath, FileMode.Open))
                        {
                            var serializer = new DataContractSerializer(typeof(List<XPCallData>));
                            persistant_allCallDataList =
                                (List<XPCallData>)serializer.ReadObject(stream);
                            stream.Close();
                            stream.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }

            return persistant_allCallDataList;
        }

        /// <summary>
        /// Copies fields one by one into a new DatevCallData; if a step throws, the partly filled
        /// object is still returned after logging.
        /// </summary>
        private DatevCallData CreateDatevCallData(XPCallData callData, bool a_newJournalEntry = false)
        {
            var datevCallData = new DatevCallData();
            try
            {
                datevCallData.AdressatenId = callData.AdressatenId;
                datevCallData.Adressatenname = callData.Adressatenname;
                // A missing Begin becomes the current time, so each conversion of such a record
                // stamps a fresh time.
                if (!callData.Begin.HasValue)
                {
                    datevCallData.Begin = System.DateTime.Now;
                }
                else
                {
                    datevCallData.Begin = callData.Begin.Value;
                }

                datevCallData.CallID = callData.CallID;
                // The enums are mapped by name rather than cast, so the two sets need not share
                // numeric values.
                switch (callData.CallState)
                {
                    case CallState.eCSAbsence:
                        datevCallData.CallState = Datev.Cti.Buddylib.ENUM_CALLSTATE.eCSAbsence;
                        break;
                    case CallState.eCSConnected:
                        datevCallData.CallState = Datev.Cti.Buddylib.ENUM_CALLSTATE.eCSConnected;
                        break;
                    case CallState.eCSFinished:
                        datevCallData.CallState = Datev.Cti.Buddylib.ENUM_CALLSTATE.eCSFinished;
                        break;
                    case CallState.eCSOffered:
                        datevCallData.CallState = Datev.Cti.Buddylib.ENUM_CALLSTATE.eCSOffered;
                        break;
                }

                datevCallData.CalledNumber = callData.CalledNumber;
                datevCallData.DataSource = callData.DataSource;
                switch (callData.Direction)
                {
                    case CallDirection.eDirIncoming:
                        datevCallData.Direction = Datev.Cti.Buddylib.ENUM_DIRECTION.eDirIncoming;
                        break;
                    case CallDirection.eDirOutgoing:
                        datevCallData.Direction = Datev.Cti.Buddylib.ENUM_DIRECTION.eDirOutgoing;
                        break;
                    case CallDirection.eDirUnknown:
                        datevCallData.Direction = Datev.Cti.Buddylib.ENUM_DIRECTION.eDirUnknown;
                        break;
                }

                // A missing End becomes default(DateTime), i.e. DateTime.MinValue, rather than the
                // current time.
                if (!callData.End.HasValue)
                {
                    datevCallData.End = new System.DateTime();
                }
                else
                {
                    datevCallData.End = callData.End.Value;
                }

                datevCallData.Note = callData.Note;
                datevCallData.SyncID = callData.SyncID;
                Logger.INFO(datevCallData.ToString);
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }

            return datevCallData;
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Performs only managed cleanup: it drops the controller reference and disposes any
        /// pending timer. Dispose() always passes true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this._buddyController = null;
                if (_syncPersistedCallDataTimer != null) _syncPersistedCallDataTimer.Dispose();
            }
        }
    }
}

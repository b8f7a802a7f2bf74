// Stand-in for the out-of-process MAPI server VDirClientAdapterMAPIProcess (Outlook MAPI; a COM server, not served):
// answers IMAPIMailbox from a small mailbox the caller gives it. Folders hold items as property tag -> value
// (strings; binary values as hex), and the search calls answer with the items of the configured folder in the
// protocol messages of 136, through the connection point of _IMAPIMailboxEvents; SearchEntry answers one item.
// The default profile and the default folders (store, contacts folder) are the ones the caller names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using CALBEREL.Atlas.VDir.Adapter.MAPI.Protocol;
using VDirClientAdapterMAPIProcessLib;

namespace VDirClientAdapterMAPIProcess
{
    [ComVisible(true)]
    [Guid(MAPIMailboxClient.SGuidMAPIMailboxClass)]
    [ProgId("VDirClientAdapterMAPIProcess.MAPIMailbox")]
    public class MAPIMailboxStandIn : MAPIMailbox, IConnectionPointContainer, IConnectionPoint
    {
        /// <summary>The mailbox the next created server answers from: folder id (hex) -> items.</summary>
        public static Dictionary<string, List<Dictionary<int, string>>> Mailbox = new Dictionary<string, List<Dictionary<int, string>>>(StringComparer.OrdinalIgnoreCase);

        private readonly Dictionary<string, List<Dictionary<int, string>>> m_mailbox = Mailbox;
        private readonly Dictionary<int, _IMAPIMailboxEvents> m_sinks = new Dictionary<int, _IMAPIMailboxEvents>();
        private int m_nextCookie = 1;

        public MAPIMessageAdminConfig Configuration { get; private set; }
        public int StartupMode { get; private set; } = -1;

        public void SetConfiguration(byte[] pMsgAdapterConfig) { Configuration = MAPIMessageAdminConfig.Deserialize(pMsgAdapterConfig); }
        public void Startup(int StartupMode) { this.StartupMode = StartupMode; }
        public void Close() { lock (m_sinks) m_sinks.Clear(); }
        public int AddAdapterTask(int TaskType) { return 0; }

        /// <summary>The mailbox's store and its default contacts folder (hex entry ids) that GetDefaultFolders names.</summary>
        public static string StoreId, ContactsFolderId;
        /// <summary>The user's default profile (GetDefaultProfile task).</summary>
        public static string DefaultProfile = "Outlook";

        /// <summary>The single item asked for (hexEntryId), as one search result; none when the folder has no such item.</summary>
        public void SearchEntry(byte[] pMsgSearchConfig, out byte[] ppMsgSearchResult)
        {
            MAPIMessageSearchResult result = search(MAPIMessageSearchConfig.Deserialize(pMsgSearchConfig)).SearchResults.FirstOrDefault();
            ppMsgSearchResult = result == null ? null : result.Serialize();
        }

        public void SearchEntriesAsync(byte[] pMsgSearchConfig)
        {
            MAPIMessageSearchResultSet.Serialize(search(MAPIMessageSearchConfig.Deserialize(pMsgSearchConfig)), out byte[] result);
            foreach (_IMAPIMailboxEvents sink in sinks()) { int state = 1; sink.OnSearchEntries(result, ref state); }
        }

        public void SearchIndexAsync(byte[] pMsgSearchConfig)
        {
            MAPIMessageSearchResultSet.Serialize(search(MAPIMessageSearchConfig.Deserialize(pMsgSearchConfig)), out byte[] result);
            foreach (_IMAPIMailboxEvents sink in sinks()) { int state = 1; sink.OnSearchIndex(result, ref state); }
        }

        /// <summary>The items of the folder (all folders without one; one entry with hexEntryId) with the asked columns.</summary>
        private MAPIMessageSearchResultSet search(MAPIMessageSearchConfig a_config)
        {
            var set = new MAPIMessageSearchResultSet { SearchResults = new List<MAPIMessageSearchResult>(), MessageId = a_config.MessageId, MessageTimestamp = a_config.MessageTimestamp };
            IEnumerable<Dictionary<int, string>> items = string.IsNullOrEmpty(a_config.hexFolderId)
                ? m_mailbox.Values.SelectMany(f => f)
                : (m_mailbox.TryGetValue(a_config.hexFolderId, out var folder) ? folder : Enumerable.Empty<Dictionary<int, string>>());
            foreach (var item in items)
            {
                if (!string.IsNullOrEmpty(a_config.hexEntryId) && !(item.TryGetValue(EntryIdTag, out string id) && string.Equals(id, a_config.hexEntryId, StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }
                IEnumerable<int> tags = a_config.ColumnTags != null && a_config.ColumnTags.Count > 0 ? (IEnumerable<int>)a_config.ColumnTags : item.Keys;
                set.SearchResults.Add(new MAPIMessageSearchResult
                {
                    ResultValues = tags.Where(item.ContainsKey).Select(t => new MAPIMessageSearchResultValue { TagName = t, TagValue = item[t] }).ToList()
                });
            }
            return set;
        }

        /// <summary>PR_ENTRYID</summary>
        public const int EntryIdTag = 0x0FFF0102;

        public byte[] GetFolders(byte[] pMsgFolders) { return null; }
        public byte[] GetSubFolders(byte[] pMsgFolders) { return null; }
        public byte[] GetParentFolders(byte[] pMsgFolders) { return null; }
        public byte[] GetDefaultFolders(byte[] pMsgFolders)
        {
            MAPIMessageFolders request = MAPIMessageFolders.Deserialize(pMsgFolders);
            if (request == null || string.IsNullOrEmpty(ContactsFolderId)) return null;
            return new MAPIMessageFolders { ProfileName = request.ProfileName, hexStoreEntryId = StoreId, IPMContactId = ContactsFolderId }.Serialize();
        }
        public byte[] GetMailboxFolders(byte[] pMsgFolders) { return null; }
        public byte[] GetSampleColumns(byte[] pMsgSearchConfig) { return null; }
        public byte[] GetSampleRecords(byte[] pMsgSearchConfig) { return null; }
        public void ExecuteTask(int MsgType, byte[] pMsg, out byte[] ppMsgResult)
        {
            ppMsgResult = null;
            MAPIMessageTask task = MAPIMessageTask.Deserialize(pMsg);
            if (task == null || task.TaskMessageType != MAPITaskMessageType.GetDefaultProfile || string.IsNullOrEmpty(DefaultProfile)) return;
            var answer = new MAPIMessageTask { TaskMessageType = task.TaskMessageType, WStringValue = DefaultProfile, BoolValue = true };
            ppMsgResult = new MAPIMessageTaskList { ResultList = new List<MAPIMessageTask> { answer } }.Serialize();
        }
        public byte[] GetWBLinks(byte[] pMsgMessage) { return null; }

        private List<_IMAPIMailboxEvents> sinks() { lock (m_sinks) return m_sinks.Values.ToList(); }

        // connection point of _IMAPIMailboxEvents
        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum) { throw new NotImplementedException(); }
        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            if (riid != typeof(_IMAPIMailboxEvents).GUID) throw new COMException("No such interface supported", unchecked((int)0x80040200));
            ppCP = this;
        }
        public void GetConnectionInterface(out Guid pIID) { pIID = typeof(_IMAPIMailboxEvents).GUID; }
        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC) { ppCPC = this; }
        public void Advise(object pUnkSink, out int pdwCookie)
        {
            lock (m_sinks) { pdwCookie = m_nextCookie++; m_sinks[pdwCookie] = (_IMAPIMailboxEvents)pUnkSink; }
        }
        public void Unadvise(int dwCookie) { lock (m_sinks) m_sinks.Remove(dwCookie); }
        public void EnumConnections(out IEnumConnections ppEnum) { throw new NotImplementedException(); }
    }
}

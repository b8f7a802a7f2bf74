/*
 * Gives admin-mode access to a MAPI mailbox client: reading folder trees, shared-folder links,
 * sample rows, column sets and profiles, and turning the protocol replies into the adapter's own
 * folder, column and profile types. Every call that talks to the client first goes through
 * initClient, which starts one MAPIMailboxClient lazily and keeps it in m_mapi until Close or
 * Dispose shuts it down. Overloads without a profile argument use the profile stored through the
 * Profile property. A null MAPIError means success; a null reply from the client becomes a
 * CallFailed error carrying the client's LastErrorDescription.
 */
namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Mailbox
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;

    using CALBEREL.Atlas.VDir.Adapter.MAPI.Protocol;
    using CALBEREL.Atlas.VDir.Mapping;
    using CALBEREL.Atlas.Log;

    public class CLTMAPIAdmin
    {
        private readonly object m_lock = new object();

        private readonly MAPIFieldMapping m_mapping;
        /// <summary>
        /// Set once by dispose and never cleared, so a second Dispose, Close or finalizer run does
        /// nothing.
        /// </summary>
        private bool m_disposed;
        /// <summary>
        /// Profile used by every overload that takes no profile name; it stays null until the
        /// Profile property is set.
        /// </summary>
        private string m_adminProfile;
        /// <summary>
        /// Lower-cased, de-duplicated message class names; null when no usable names were given.
        /// </summary>
        private HashSet<string> m_classFilter;

        /// <summary>
        /// Created and started on first use by initClient, and reset to null by close so a later
        /// call starts a new client.
        /// </summary>
        private MAPIMailboxClient m_mapi;

        public CLTMAPIAdmin(MAPIFieldMapping a_mapping)
        {
            this.m_mapping = a_mapping;
        }

        /// <summary>
        /// The finalizer goes through the same guarded Dispose path, so the client is closed even
        /// if the owner never disposes.
        /// </summary>
        ~CLTMAPIAdmin() {
            this.Dispose();
        }

        public void Dispose()
        {
            if (this.m_disposed)
                return;

            this.dispose();
            // Once cleanup has run there is nothing left for the finalizer to do, so it is taken
            // off the finalization queue.
            GC.SuppressFinalize(this);
        }

        public void Close() {
            this.Dispose();
        }

        #region Dispose methods

        private void dispose()
        {
            if (this.m_disposed)
                return;

            // The flag is set before cleanup starts, so an exception thrown while closing still
            // leaves the object marked as disposed.
            this.m_disposed = true;

            try
            {
                this.close();
                this.clear();
            }
            catch (Exception x)
            {
                this.logError("dispose", x);
            }
        }

        private void clear()
        {

        }

        private void close()
        {
            if (this.m_mapi != null)
            {
                this.m_mapi.Close();
                this.m_mapi = null;
            }
        }

        #endregion Dispose methods

        /// <summary>
        /// Returns true when a client is already held, since rc stays 0 in that case. Otherwise it
        /// starts a new client in AdminOnly mode. Any nonzero startup code closes that client and
        /// sets m_mapi back to null, so the next call tries the startup again.
        /// </summary>
        private bool initClient()
        {
            uint rc = 0;
            if (this.m_mapi == null)
            {
                this.m_mapi = new MAPIMailboxClient();
                rc = MAPIMailboxClientStarter.Startup(this.m_mapi, MAPIMailboxStartupMode.AdminOnly, null);
                if (rc != 0)
                {
                    this.close();
                }
            }
            return (rc == 0 ? true : false);
        }
        /// <summary>
        /// Resolves the default folders for a profile without touching m_mapi. A null result from
        /// CLTMAPIDefaultFolders becomes a NotFound error, and a_defaultFolders stays null in that
        /// case.
        /// </summary>
        public MAPIError GetDefaultFolders(string a_profile, out CLTMAPIDefaultFolders a_defaultFolders)
        {
            MAPIError merr = null;

            a_defaultFolders = null;
            CLTMAPIDefaultFolders df = CLTMAPIDefaultFolders.GetDefaultFolders(a_profile);
            if (df == null)
            {
                merr = new MAPIError(eMapiError.NotFound, "Unable to determine mapi default folders");
                return merr;
            }
            a_defaultFolders = df;
            return merr;
        }

        public MAPIError GetDefaultFolders(out CLTMAPIDefaultFolders a_folders)
        {
            return this.GetDefaultFolders(this.m_adminProfile, out a_folders);
        }

        /// <summary>
        /// Asks for the default folders inside an already loaded store. If that lookup fails, the
        /// error it reports is passed on as is; only when it reports none does the method build a
        /// generic NotFound error.
        /// </summary>
        public static MAPIError GetDefaultFolders(string a_profile, MAPIFolders a_store, out CLTMAPIDefaultFolders defaultFolders)
        {
            MAPIError merr = null;

            defaultFolders = null;
            defaultFolders = CLTMAPIDefaultFolders.GetDefaultFolders(a_profile, a_store, out merr);
            if (defaultFolders == null)
            {
                if(merr != null) {
                    return merr;
                }
                merr = new MAPIError(eMapiError.NotFound, "Unable to determine mapi store default folders");
                return merr;
            }

            return null;
        }

        public MAPIError GetDefaultFolders(MAPIFolders a_store, out CLTMAPIDefaultFolders a_folders)
        {
            return CLTMAPIAdmin.GetDefaultFolders(this.m_adminProfile, a_store, out a_folders);
        }

        public MAPIError GetMailboxFolders(out MAPIFolders a_folders)
        {
            return this.GetMailboxFolders(m_adminProfile, out a_folders);
        }
        /// <summary>
        /// If the client cannot start, this returns null with a_folders still null, so the caller
        /// sees neither an error nor folders. The same happens in every other method that begins
        /// with initClient.
        /// </summary>
        public MAPIError GetMailboxFolders(string a_profile, out MAPIFolders a_folders)
        {
            a_folders = null;

            if (!this.initClient())
                return null;

            MAPIMessageFolders request = new MAPIMessageFolders();
            request.ProfileName = a_profile;

            MAPIMessageFolders folders;
            MAPIError merr = null;

            folders = this.m_mapi.GetMailboxFolders(request);
            if (folders == null)
            {
                merr = new MAPIError(eMapiError.CallFailed, this.m_mapi.LastErrorDescription);
                return merr;
            }

            // The protocol folder reply is converted into the adapter's MAPIFolders form before it
            // is handed out, so callers never see MAPIMessageFolders.
            MAPIFolders converted = MAPIMessageConverter.Convert(folders);
            a_folders = converted;
            return merr;
        }

        public MAPIError GetFolders(out MAPIFolders a_folders)
        {
            return this.GetFolders(this.m_adminProfile, out a_folders);
        }
        /// <summary>
        /// Same flow as GetMailboxFolders, but asks the client for GetFolders instead of
        /// GetMailboxFolders.
        /// </summary>
        public MAPIError GetFolders(string a_profile, out MAPIFolders a_folders)
        {
            a_folders = null;

            if (!this.initClient())
                return null;

            MAPIMessageFolders request = new MAPIMessageFolders();
            request.ProfileName = a_profile;

            MAPIMessageFolders folders;
            MAPIError merr = null;

            folders = this.m_mapi.GetFolders(request);
            if (folders == null)
            {
                merr = new MAPIError(eMapiError.CallFailed, this.m_mapi.LastErrorDescription);
                return merr;
            }

            MAPIFolders converted = MAPIMessageConverter.Convert(folders);
            a_folders = converted;
            return merr;
        }

        public MAPIError GetSubFolders(MAPIFolders a_parentFolder, out MAPIFolders subFolders)
        {
            return this.GetSubFolders(this.m_adminProfile, a_parentFolder, out subFolders);
        }

        /// <summary>
        /// Nothing is asked of the client in two cases: a null parent gives null folders and no
        /// error, and a parent without subfolders is returned unchanged as subFolders. Only a
        /// parent with subfolders is converted back into a protocol request and expanded through
        /// GetSubfolders.
        /// </summary>
        public MAPIError GetSubFolders(string a_profile, MAPIFolders a_parentFolder, out MAPIFolders subFolders)
        {
            subFolders = null;

            if (a_parentFolder == null)
                return null;

            if (!a_parentFolder.HasSubfolders)
            {
                subFolders = a_parentFolder;
                return null;
            }

            if (!this.initClient())
                return null;

            MAPIMessageFolders request = MAPIMessageConverter.Convert(a_parentFolder);


            MAPIMessageFolders folders;
            MAPIError merr = null;

            folders = this.m_mapi.GetSubfolders(request);
            if (folders == null)
            {
                merr = new MAPIError(eMapiError.CallFailed, this.m_mapi.LastErrorDescription);
                return merr;
            }

            subFolders = MAPIMessageConverter.Convert(folders);
            return merr;
        }

        /// <summary>
        /// Always uses the stored admin profile. The store and folder entry ids are passed through
        /// as hex strings, unchanged.
        /// </summary>
        public MAPIError GetParentFolders(string a_storeId, string a_folderId, out MAPIFolders records)
        {
            records = null;

            if (!this.initClient())
                return null;

            MAPIError merr = null;

            MAPIMessageFolders request = new MAPIMessageFolders();
            request.ProfileName = this.m_adminProfile;
            request.hexStoreEntryId = a_storeId;
            request.hexFolderEntryId = a_folderId;

            MAPIMessageFolders folders = this.m_mapi.GetParentFolders(request);
            if (folders == null)
            {
                merr = new MAPIError(eMapiError.CallFailed, this.m_mapi.LastErrorDescription);
                return merr;
            }

            MAPIFolders r = MAPIMessageConverter.Convert(folders);
            records = r;

            return merr;
        }

        /// <summary>
        /// A null a_request still sends a request, with no profile and no link fields set. The link
        /// type enum is sent as its integer value.
        /// </summary>
        public MAPIError GetWBLinks(MAPIMessage a_request, out MAPIMessage a_message)
        {
            a_message = null;

            if (!this.initClient())
                return null;

            MAPIProtocolMessage request = new MAPIProtocolMessage();
            if (a_request != null) {
                request.ProfileName = a_request.ProfileName;
                request.IsWLink = a_request.IsWLink;
                request.WLinkType = (int)a_request.WLinkType;
            }

            MAPIProtocolMessage response;
            MAPIError merr = null;

            response = this.m_mapi.GetWBLinks(request);
            if (response == null)
            {
                merr = new MAPIError(eMapiError.CallFailed, this.m_mapi.LastErrorDescription);
                return merr;
            }

            MAPIMessage message = MAPIMessageConverter.Convert(response);
            a_message = message;
            return merr;
        }

        /// <summary>
        /// Builds a link request for the shared-folder link type and returns the raw reply message.
        /// Any exception thrown by GetWBLinks is turned into a CallFailed error.
        /// </summary>
        public MAPIError GetSharedFolders(string a_profileName, out MAPIMessage a_message)
        {
            a_message = null;

            MAPIError merr = null;
            MAPIMessage request = new MAPIMessage();
            request.ProfileName = a_profileName;
            request.IsWLink = true;
            request.WLinkType = eWLinkType.wblSharedFolder;

            try
            {
                merr = this.GetWBLinks(request, out a_message);
            }
            catch (Exception x)
            {
                string mapiMsg = m_mapi.LastErrorDescription;
                if (mapiMsg == null) mapiMsg = "";
                String.Format("{0},{1})", x.Message, mapiMsg);
                merr = new MAPIError(eMapiError.CallFailed, m_mapi.LastErrorDescription);
            }
            return merr;
        }
        /// <summary>
        /// Same request as the other overload, but on success the reply is turned into a
        /// MAPIFolders tree through convert. When the reply is null, a_folder stays null.
        /// </summary>
        public MAPIError GetSharedFolders(string a_profileName, out MAPIFolders a_folder)
        {
            a_folder = null;

            MAPIError merr = null;
            MAPIMessage message;
            MAPIMessage request = new MAPIMessage();
            request.ProfileName = a_profileName;
            request.IsWLink = true;
            request.WLinkType = eWLinkType.wblSharedFolder;
            try
            {
                merr = this.GetWBLinks(request, out message);
                if (merr == null)
                {
                    CLTMAPIAdmin.convert(message, out a_folder);
                }
            }
            catch (Exception x)
            {
                string mapiMsg = m_mapi.LastErrorDescription;
                if (mapiMsg == null) mapiMsg = "";
                String.Format("{0},{1})", x.Message, mapiMsg);
                merr = new MAPIError(eMapiError.CallFailed, this.m_mapi.LastErrorDescription);
            }
            return merr;
        }

        public MAPIError GetSharedFolders(out MAPIFolders a_folder)
        {
            return GetSharedFolders(this.m_adminProfile, out a_folder);
        }

        /// <summary>
        /// Loads sample rows for one folder of one store. The caller's counter is wrapped by
        /// CLTMAPISampleRowCounter.Create and handed to the converter together with a new
        /// DataTable, and the converter fills that table. The filled table is then returned through
        /// table.
        /// </summary>
        public MAPIError GetSampleRecords(string a_storeId, string a_folderId, out DataTable table, ref MAPIRowCounter a_counter)
        {
            table = null;

            if (!this.initClient())
                return null;

            MAPIMessageRecordSample sample;

            MAPIMessageSearchConfig request = new MAPIMessageSearchConfig();
            request.ProfileName = this.m_adminProfile;
            request.hexStoreId = a_storeId;
            request.hexFolderId = a_folderId;

            MAPIError merr = null;

            sample = this.m_mapi.GetRecordSample(request);
            if (sample == null)
            {
                merr = new MAPIError(eMapiError.CallFailed, this.m_mapi.LastErrorDescription);
                return merr;
            }

            CLTMAPISampleRowArguments args = new CLTMAPISampleRowArguments();
            args.RowCounter = CLTMAPISampleRowCounter.Create(a_counter);
            args.Table = new DataTable();
            MAPIMessageConverter.Convert(sample, args);
            table = args.Table;

            return merr;
        }

        /// <summary>
        /// The columns come back as a dictionary keyed by uint and are flattened into an ArrayList
        /// of their values. If the converter yields an empty dictionary, the result is an empty
        /// list. If it yields null, a_al stays null.
        /// </summary>
        public MAPIError GetColumns(string a_storeId, string a_folderId, out ArrayList a_al)
        {
            a_al = null;
            if (!this.initClient())
                return null;
            Dictionary<uint, IMAPIColumn> columns = null;
            MAPIError merr = null;

            MAPIMessageCols cols;

            MAPIMessageSearchConfig request = new MAPIMessageSearchConfig();
            request.ProfileName = this.m_adminProfile;
            request.hexStoreId = a_storeId;
            request.hexFolderId = a_folderId;

            cols = this.m_mapi.GetSampleColumns(request);
            if (cols == null)
            {
                merr = new MAPIError(eMapiError.CallFailed, this.m_mapi.LastErrorDescription);
                return merr;
            }
            MAPIMessageConverter.Convert(cols, out columns);
            if (columns != null)
                a_al = convertCols(columns);

            return merr;
        }

        /// <summary>
        /// Same request as the ArrayList overload. Here an empty column dictionary gives a null
        /// array instead of an empty one, because createArray returns null when the count is zero.
        /// </summary>
        public MAPIError GetColumns(string a_storeId, string a_folderId, out IVDColumn[] a_cols)
        {
            a_cols = null;
            if (!this.initClient())
                return null;
            Dictionary<uint, IMAPIColumn> columns = null;
            MAPIError merr = null;

            MAPIMessageCols cols;

            MAPIMessageSearchConfig request = new MAPIMessageSearchConfig();
            request.ProfileName = this.m_adminProfile;
            request.hexStoreId = a_storeId;
            request.hexFolderId = a_folderId;

            cols = this.m_mapi.GetSampleColumns(request);
            if (cols == null)
            {
                merr = new MAPIError(eMapiError.CallFailed, this.m_mapi.LastErrorDescription);
                return merr;
            }
            MAPIMessageConverter.Convert(cols, out columns);
            if (columns != null)
                a_cols = createArray(columns);
            return merr;
        }


        /// <summary>
        /// Checks are made in order, and the first one that fails decides the error: a null reply
        /// is CallFailed; a missing or empty result list, a blank name, or a name not flagged as
        /// default is NotFound. Only the first entry of the list is examined. For example, a first
        /// entry ("Work", false) gives "profile found, but not set as default", even if a later
        /// entry is flagged as default. If the client cannot start, both tuple items are null.
        /// </summary>
        public Tuple<MAPIError, string> GetDefaultProfile()
        {
            if (!this.initClient())
                return Tuple.Create((MAPIError)null, (string)null);

            string name = null;
            bool isDefault = false;

            MAPIMessageTask request = new MAPIMessageTask();
            request.TaskMessageType = MAPITaskMessageType.GetDefaultProfile;

            MAPIMessageTaskList response;

            response = this.m_mapi.ExecuteTask(request);
            if (response == null)
            {
                return Tuple.Create(new MAPIError(eMapiError.CallFailed, m_mapi.LastErrorDescription), (string)null);
            }

            if (response.ResultList == null)
            {
                return Tuple.Create(new MAPIError(eMapiError.NotFound, "No default profile available"), (string)null);
            }

            if (response.ResultList.Count < 1)
            {
                return Tuple.Create(new MAPIError(eMapiError.NotFound, "No default profile available"), (string)null);
            }
            MAPIMessageTask task = response.ResultList[0];
            name = task.WStringValue;
            isDefault = task.BoolValue;

            if (string.IsNullOrWhiteSpace(name))
            {
                return Tuple.Create(new MAPIError(eMapiError.NotFound, "no default profile available or invalid profile name"), (string)null);
            }

            if (!isDefault)
            {
                return Tuple.Create(new MAPIError(eMapiError.NotFound, "profile found, but not set as default"), (string)null);
            }
            return Tuple.Create((MAPIError)null, name);
        }
        /// <summary>
        /// Runs the same checks as the tuple overload, but reports each failure through the logger
        /// and returns null. Each error is built inside the callback handed to ERROR, so merr is
        /// only assigned if the logger invokes that callback. A null logger falls back to the class
        /// category through getLogger.
        /// </summary>
        public string GetDefaultProfile(IATLoggingEx a_logger)
        {
            if (!this.initClient())
                return null;

            string name = null;
            bool isDefault = false;

            MAPIError merr = null;

            MAPIMessageTask request = new MAPIMessageTask();
            request.TaskMessageType = MAPITaskMessageType.GetDefaultProfile;

            MAPIMessageTaskList response;

            response = this.m_mapi.ExecuteTask(request);
            if (response == null)
            {
                getLogger(a_logger).ERROR(() =>
                {
                    merr = new MAPIError(eMapiError.CallFailed, m_mapi.LastErrorDescription);
                    return merr.ToDisplayString();
                }, ATLogLevel.Error, "GetDefaultProfile");
                return null;
            }

            if (response.ResultList == null)
            {
                getLogger(a_logger).ERROR(() =>
                {
                    merr = new MAPIError(eMapiError.NotFound, "No default profile available");
                    return merr.ToDisplayString();
                }, ATLogLevel.Error, "GetDefaultProfile");
                return null;
            }

            if (response.ResultList.Count < 1)
            {
                getLogger(a_logger).ERROR(() =>
                {
                    merr = new MAPIError(eMapiError.NotFound, "No default profile available");
                    return merr.ToDisplayString();
                }, ATLogLevel.Error, "GetDefaultProfile");
                return null;
            }
            MAPIMessageTask task = response.ResultList[0];
            name = task.WStringValue;
            isDefault = task.BoolValue;

            if (string.IsNullOrWhiteSpace(name))
            {
                getLogger(a_logger).ERROR(() =>
                {
                    merr = new MAPIError(eMapiError.NotFound, "no default profile available or invalid profile name");
                    return merr.ToDisplayString();
                }, ATLogLevel.Error, "GetDefaultProfile");
                return null;
            }

            if (!isDefault)
            {
                getLogger(a_logger).ERROR(() =>
                {
                    merr = new MAPIError(eMapiError.NotFound, "profile found, but not set as default");
                    return merr.ToDisplayString();
                }, ATLogLevel.Error, "GetDefaultProfile");
                return null;
            }

            return name;
        }

        /// <summary>
        /// Here initClient runs inside the try block, so startup exceptions are logged like any
        /// other error and turn into a null result. An empty or missing result list is logged and
        /// returns null rather than an empty collection.
        /// </summary>
        public MAPIProfiles GetProfileList(IATLoggingEx a_logger, Func<List<MAPIProfile>, List<MAPIProfile>> a_filterFunc)
        {
            MAPIProfiles profiles = null;
            MAPIError merr = null;

            MAPIMessageTask request = new MAPIMessageTask();
            request.TaskMessageType = MAPITaskMessageType.ListProfiles;

            try
            {
                if (!this.initClient())
                    return null;

                MAPIMessageTaskList response;

                response = this.m_mapi.ExecuteTask(request);
                if (response == null)
                {
                    getLogger(a_logger).ERROR(() =>
                    {
                        merr = new MAPIError(eMapiError.CallFailed, m_mapi.LastErrorDescription);
                        return merr.ToDisplayString();
                    }, ATLogLevel.Error, "GetProfileList");
                    return null;
                }

                if (response.ResultList == null)
                {
                    getLogger(a_logger).ERROR(() =>
                    {
                        merr = new MAPIError(eMapiError.NotFound, "No profiles found.");
                        return merr.ToDisplayString();
                    }, ATLogLevel.Error, "GetProfileList");
                    return null;
                }

                if (response.ResultList.Count < 1)
                {
                    getLogger(a_logger).ERROR(() =>
                    {
                        merr = new MAPIError(eMapiError.NotFound, "No profiles found.");
                        return merr.ToDisplayString();
                    }, ATLogLevel.Error, "GetProfileList");
                    return null;
                }

                // Entries with a null task or a blank name are dropped during conversion. After
                // that, the filter, if one is given, is applied to the remaining profiles.
                profiles = convertToProfileList(response);
                if (a_filterFunc == null)
                    return profiles;

                return profiles.Filter(a_filterFunc);
            }
            catch (Exception x)
            {
                getLogger(a_logger).LOG_ERROR("GetProfileList()", x);
            }
            return null;
        }

        /// <summary>
        /// Uses the shared CLTMAPIProfileFilter.Filter as the filter function.
        /// </summary>
        public MAPIProfiles GetFilteredProfileList(IATLoggingEx a_logger)
        {
            return this.GetProfileList(a_logger, CLTMAPIProfileFilter.Filter);
        }
        /// <summary>
        /// The ids are compared locally as strings, ignoring case; neither the client nor a_profile
        /// is used for the comparison. For example, "0A1b" and "0a1B" give true. Two null ids also
        /// compare equal, because String.Compare ranks null equal to null. If the client cannot
        /// start, the method returns null with a_result still false.
        /// </summary>
        public MAPIError CompareEntryIds(string a_profile, string a_id1, string a_id2, out bool a_result)
        {
            a_result = false;

            MAPIError merr = null;

            if (!this.initClient())
                return null;

            if (String.Compare(a_id1, a_id2, true) == 0)
            {
                a_result = true;
            }

            return merr;
        }

        /// <summary>
        /// Any error, and the failed-start case, both come out as false, because result starts
        /// false and is only set by a successful comparison.
        /// </summary>
        public bool CompareEntryIds(string a_id1, string a_id2)
        {
            bool result = false;
            MAPIError merr = this.CompareEntryIds(this.m_adminProfile, a_id1, a_id2, out result);
            if (merr != null)
                return false;

            return result;
        }

        public bool CompareEntryIds(string a_id11, string a_id12, string a_id21, string a_id22) {
            bool result = false;
            if (!this.initClient())
                return false;

            return result;
        }


        /// <summary>
        /// Copies the dictionary values in enumeration order. A null dictionary gives null, and an
        /// empty one gives an empty list.
        /// </summary>
        private static ArrayList convertCols(Dictionary<uint, IMAPIColumn> a_cols)
        {
            ArrayList values = new ArrayList();
            if (a_cols == null)
                return null;

            foreach (KeyValuePair<uint, IMAPIColumn> kv in a_cols)
            {
                values.Add(kv.Value);
            }

            return values;
        }

        /// <summary>
        /// Fills the array in dictionary enumeration order, so its order matches what convertCols
        /// returns for the same dictionary.
        /// </summary>
        private static IVDColumn[] createArray(Dictionary<uint, IMAPIColumn> a_cols)
        {
            if (a_cols == null)
                return null;

            int count = a_cols.Count;
            if (count < 1)
                return null;

            IVDColumn[] cols = new IVDColumn[count];
            if (a_cols == null)
                return null;

            for (int i = 0; i < count; i++)
            {
                cols[i] = a_cols.ElementAt(i).Value;
            }

            return cols;
        }



        /// <summary>
        /// A null or empty list clears the filter to null. Otherwise names are lower-cased and
        /// duplicates are dropped, so ["Abc", "abc"] is stored as the single entry "abc". If
        /// nothing is left in the end, the filter is null again.
        /// </summary>
        private void setFilter(List<string> a_filterList)
        {
            if (a_filterList == null)
            {
                this.m_classFilter = null;
                return;
            }
            if (a_filterList.Count < 1)
            {
                this.m_classFilter = null;
                return;
            }


            this.m_classFilter = new HashSet<string>();
            foreach (string s in a_filterList)
            {
                string ls = s.ToLower();
                if (ls == null || this.m_classFilter.Contains(ls))
                    continue;
                this.m_classFilter.Add(ls);
            }
            if (this.m_classFilter.Count < 1)
                this.m_classFilter = null;

        }

        /// <summary>
        /// Builds a folder from a link message by mapping Subject to DisplayName, WLinkStoreId to
        /// StoreId, WLinkEntryId to FolderId and MessageClass to ContainerClass. It then calls
        /// itself on every MAPIMessage in MessageList, so nested link messages become nested
        /// subfolders. Items that are not MAPIMessage objects are skipped.
        /// </summary>
        private static void convert(MAPIMessage message, out MAPIFolders a_folder)
        {
            a_folder = null;
            if (message == null)
                return;

            MAPIFolders folder = new MAPIFolders();
            folder.ObjectType = message.ObjectType;
            folder.DisplayName = message.Subject;

            folder.StoreId = message.WLinkStoreId;
            folder.FolderId = message.WLinkEntryId;

            folder.ContainerClass = message.MessageClass;

            ArrayList msgList = message.MessageList;
            if (msgList == null)
            {
                a_folder = folder;
                return;
            }

            MAPIFolders newFolder;
            foreach (object o in msgList)
            {
                MAPIMessage m = o as MAPIMessage;
                if (m == null)
                    continue;
                CLTMAPIAdmin.convert(m, out newFolder);
                if (newFolder == null)
                    continue;
                folder.AddSubFolder(newFolder);
            }
            a_folder = folder;
        }

        /// <summary>
        /// A task with a blank profile name gives null, so convertToProfileList leaves it out of
        /// the list.
        /// </summary>
        private static MAPIProfile convertToProfile(MAPIMessageTask a_task)
        {
            if (a_task == null)
                return null;

            if (String.IsNullOrWhiteSpace(a_task.WStringValue))
                return null;


            return new MAPIProfile()
            {
                ProfileName = a_task.WStringValue,
                DefaultProfile = a_task.BoolValue,
            };
        }
        /// <summary>
        /// A null task list gives null. A list whose ResultList is missing gives an empty profile
        /// collection instead.
        /// </summary>
        private static MAPIProfiles convertToProfileList(MAPIMessageTaskList a_taskList)
        {
            if (a_taskList == null)
                return null;

            MAPIProfiles profiles = new MAPIProfiles();

            List<MAPIMessageTask> tasks = a_taskList.ResultList;
            if (tasks == null)
                return profiles;

            foreach (MAPIMessageTask task in tasks)
            {
                if (task == null)
                    continue;

                MAPIProfile profile = convertToProfile(task);
                if (profile == null)
                    continue;

                profiles.Add(profile);
            }
            return profiles;
        }

        /// <summary>
        /// Uses the class-wide CLTMAPI log category whenever the caller supplies no logger.
        /// </summary>
        protected static IATLoggingEx getLogger(IATLoggingEx a_logger) {
            if (a_logger == null)
                return Log.CLTMAPI;
            return a_logger;
        }


        /// <summary>
        /// Each log helper prefixes the function name with getLogClass, so a subclass that
        /// overrides it changes the prefix of every message. For example, "CLTMAPI.dispose".
        /// </summary>
        protected void logInfo(string a_func, string a_msg)
        {
            string sFunc = string.Format("{0}.{1}", this.getLogClass(), a_func);
            this.getLogCategory().LOG_INFO(sFunc, ResX.Log_GenericInfoObj(a_msg));
        }

        protected void logDebug(string a_func, string a_msg)
        {
            string sFunc = string.Format("{0}.{1}", this.getLogClass(), a_func);
            this.getLogCategory().LOG_DEBUG(sFunc, ResX.Log_GenericDebugObj(a_msg));
        }

        /// <summary>
        /// After logging, the builder is emptied so the caller can reuse it for the next message. A
        /// null builder logs nothing.
        /// </summary>
        protected void logDebug(string a_func, StringBuilder sb)
        {
            if (sb == null)
                return;

            string sFunc = string.Format("{0}.{1}", this.getLogClass(), a_func);
            this.getLogCategory().LOG_DEBUG(sFunc, ResX.Log_GenericDebugObj(sb.ToString()));
            sb.Length = 0;
        }

        protected void logWarning(string a_func, string a_msg)
        {
            string sFunc = string.Format("{0}.{1}", this.getLogClass(), a_func);
            this.getLogCategory().LOG_WARNING(sFunc, ResX.Log_GenericWarningObj(a_msg));
        }

        protected void logError(string a_func, string a_msg)
        {
            string sFunc = string.Format("{0}.{1}", this.getLogClass(), a_func);
            this.getLogCategory().LOG_ERROR(sFunc, ResX.Log_GenericErrorObj(a_msg));
        }

        /// <summary>
        /// Here the formatted error code takes the place of the function name. A missing
        /// description is logged as "UnknownError".
        /// </summary>
        protected void logError(MAPIError a_error)
        {
            if (a_error == null)
                return;

            string sFunc = string.Format("{0}.{1}", this.getLogClass(), this.format(a_error));
            string sMsg = (a_error.Description != null ? a_error.Description : "UnknownError");
            this.getLogCategory().LOG_ERROR(sFunc, ResX.Log_GenericErrorObj(sMsg));
        }
        /// <summary>
        /// The message holds both the exception text and a stack trace captured at logging time.
        /// That trace shows where the error was logged, which can differ from where it was thrown.
        /// </summary>
        protected void logError(string a_func, Exception x)
        {
            string sFunc = string.Format("{0}.{1}", this.getLogClass(), a_func);
            string sMsg = string.Format("Exception:\r\n{0}\r\nStackTrace:\r\n{1}", x, new System.Diagnostics.StackTrace());
            this.getLogCategory().LOG_ERROR(sFunc, ResX.Log_GenericExceptionObj(sMsg));
        }

        /// <summary>
        /// The result is cast to uint and printed in hex together with the description. For
        /// example, a Result of 255 with description "x" gives "Error 0xFF, x". A null error gives
        /// "ArgInvalid".
        /// </summary>
        protected string format(MAPIError a_error)
        {
            if (a_error == null)
                return "ArgInvalid";

            uint rc = (uint)a_error.Result;
            if (a_error.Result == eMapiError.Success)
                return "Success";

            string hr = rc.ToString("X");
            string hrMsg = a_error.Description ?? "";
            return string.Format("Error 0x{0}, {1}", hr, hrMsg);

        }

        /// <summary>
        /// Negative codes are shown in two's-complement hex after the uint cast, so -1 becomes
        /// "Error 0xFFFFFFFF". A value of 0 gives "Success".
        /// </summary>
        protected string format(int rc)
        {
            uint hr = (uint)rc;
            if (rc == 0)
                return "Success";

            string hrs = hr.ToString("X");
            return string.Format("Error 0x{0}", hrs);
        }

        /// <summary>
        /// Virtual, so a subclass can change the prefix used by all log helpers.
        /// </summary>
        protected virtual string getLogClass()
        {
            return "CLTMAPI";
        }

        /// <summary>
        /// Virtual, so a subclass can send the log helpers to another category; getLogger's
        /// fallback still uses Log.CLTMAPI.
        /// </summary>
        protected virtual IATLoggingEx getLogCategory()
        {
            return Log.CLTMAPI;
        }

        /// <summary>
        /// Changing this value changes the profile used by every overload that takes no profile
        /// argument, starting with the next call.
        /// </summary>
        public string Profile	
        {
            get
            {
                return this.m_adminProfile;
            }
            set
            {
                this.m_adminProfile = value;
            }
        }

        /// <summary>
        /// The getter returns a fresh list built from the set, so changing that list does not
        /// change the stored filter. The setter runs the list through setFilter, so it is
        /// lower-cased and de-duplicated, and an empty list clears the filter to null.
        /// </summary>
        public List<string> ClassFilter
        {
            get
            {
                if (this.m_classFilter == null)
                    return null;
                return this.m_classFilter.ToList();
            }
            set
            {
                List<string> list = value;
                this.setFilter(list);
            }
        }
    }
}

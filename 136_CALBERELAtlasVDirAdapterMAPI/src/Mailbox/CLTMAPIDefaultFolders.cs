using System;

using CALBEREL.Atlas.VDir.Adapter.MAPI.Protocol;


namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Mailbox
{
    /// <summary/>
    public class CLTMAPIDefaultFolders
    {
        /// <summary>
        /// Both Dispose and the finalizer end up in dispose(), and this flag keeps cleanup to a
        /// single run.
        /// </summary>
        private bool m_disposed = false;

        // m_adminProfile may differ from the name of the default profile of the current user
        private string m_adminProfile,
                       // the name of the users default profile
                       m_defaultProfileName;

        /// <summary>
        /// Raw folder reply from the last successful query. The GetDefault*Folder helpers read
        /// their ids from it and return null while it is unset.
        /// </summary>
        private MAPIMessageFolders m_msgFolders;
        /// <summary>
        /// Converted form of m_msgFolders, handed back as the cache when bExecuteQuery is false.
        /// Both fields are replaced together, and only after a non-null reply.
        /// </summary>
        private MAPIFolders m_defaultFolders;

        /// <summary>
        /// Null until initClient starts it. It becomes null again after close() or
        /// CloseConnection().
        /// </summary>
        private MAPIMailboxClient m_mapi;


        // ///////////////////////////////////////////////////////////////////////////
        //
        // Member methods
        //

        public CLTMAPIDefaultFolders(string a_profile)
        {
            m_adminProfile = a_profile;
        }

        /// <summary>
        /// The finalizer goes through Dispose, so a dropped instance still has its client closed,
        /// though on the finalizer thread.
        /// </summary>
        ~CLTMAPIDefaultFolders()
        {
            Dispose();
        }

        public void Dispose()
        {
            // handle invalid state
            if (m_disposed)
            {
                return;
            }

            dispose();
            // Once dispose() has run, the finalizer has nothing left to do.
            GC.SuppressFinalize(this);
        }

        public void Close()
        {
            Dispose();
        }

        private void dispose()
        {
            // handle invalid state
            if (m_disposed)
            {
                return;
            }
            // Set before the close calls, so an exception from close() still leaves the object
            // marked disposed and cleanup is not retried.
            m_disposed = true;

            try
            {
                close();
                // clear() runs only if close() did not throw.
                clear();
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed here. One escaping while finalizing would
                // end the process.
                logex("dispose", ex);
            }
        }

        private void clear()
        {
            m_msgFolders = null;
            m_defaultFolders = null;
        }

        private void close()
        {
            if (m_mapi != null)
            {
                m_mapi.Close();
                // Cleared after Close so that the next initClient starts a fresh client. Calling
                // close() twice is a no-op.
                m_mapi = null;
            }
        }

        /*
         * initializes mapi message client
         * the client is started in admin only mode
         */
        private bool initClient()
        {
            // Stays 0 when a client already exists, so an existing client counts as started
            // without another Startup call.
            uint rc = 0;

            if (m_mapi == null)
            {
                m_mapi = new MAPIMailboxClient();
                rc = MAPIMailboxClientStarter.Startup(m_mapi, MAPIMailboxStartupMode.AdminOnly, null);

                if (rc != 0)
                {
                    // A failed startup leaves m_mapi null, so the next call tries Startup again.
                    close();
                }
            }

            if (rc == 0)
            {
                return true;
            }

            return false;
        }

        /*
         * get or set profile name
         */
        public string Profile
        {
            get
            {
                return m_adminProfile;
            }
            set
            {
                m_adminProfile = value;
            }
        }

        /*
         * release connection
         * it is safe to call this function multiple times
         */
        public void CloseConnection()
        {
            close();
        }

        /*
         * executes a query to retriev default folders for the current profile
         * if requested, the query for profile name will be done prior to default folders query
         */
        public MAPIError GetDefaultFolders(out MAPIFolders a_folders, bool bCheckForDefaultProfile, bool bExecuteQuery)
        {
            // Set first so that every return leaves the out value null except the cache hit and a
            // successful query.
            a_folders = null;

            // Cache hit: neither the client nor the server is touched.
            if (!bExecuteQuery && m_defaultFolders != null)
            {
                a_folders = m_defaultFolders;
                return null;
            }

            if (!initClient())
            {
                return new MAPIError(eMapiError.NotInitialized, "mapi client startup failed");
            }

            MAPIError merr = null;

            // The profile lookup runs only while no name is cached. Once a non-empty name is
            // stored it is not repeated, even with bExecuteQuery true.
            if (bCheckForDefaultProfile && string.IsNullOrEmpty(m_defaultProfileName))
            {
                merr = getDefaultProfile(out m_defaultProfileName);

                if (merr != null)
                {
                    return merr;
                }
                if (string.IsNullOrEmpty(m_defaultProfileName))
                {
                    // unable to continue w/o the profile name
                    return new MAPIError(eMapiError.NotFound, "no mapi default profile retrieved");
                }
            }

            MAPIMessageFolders msgFolders = new MAPIMessageFolders();
            // The query is made for m_adminProfile. m_defaultProfileName is only checked for
            // presence above.
            msgFolders.ProfileName = m_adminProfile;

            MAPIMessageFolders newMsgFolders = m_mapi.GetDefaultFolders(msgFolders);

            // A null reply keeps the previous cache, and the error carries the client's last error
            // text.
            if (newMsgFolders == null)
            {
                merr = new MAPIError(eMapiError.Fail, m_mapi.LastErrorDescription);
                return merr;
            }

            m_msgFolders = newMsgFolders;
            m_defaultFolders = MAPIMessageConverter.Convert(newMsgFolders);
            a_folders = m_defaultFolders;

            return merr;
        }

        /*
         * execute a query if neccesary
         */
        public MAPIError GetDefaultFolders(out MAPIFolders a_folders, bool bCheckForDefaultProfile)
        {
            return GetDefaultFolders(out a_folders, bCheckForDefaultProfile, false);
        }

        /*
         * get all default folders. the query will be executed per default.
         * note that a profile name must be available at this point, either given
         * to the ctor or at a previous queries.
         *
         * the profile to be used will be the administrator profile, since the
         * mapi client is started in admin only mode.
         */
        public static CLTMAPIDefaultFolders GetDefaultFolders(string a_profile, out MAPIError merr)
        {
            merr = null;
            MAPIError err = null;

            CLTMAPIDefaultFolders client = new CLTMAPIDefaultFolders(a_profile);

            // if this startup etc throws, its not neccessary to call client.Dispose(), since
            // the local variable will be lost anyhow, so the GC will invoke a deconstructor
            // which itself will call dispose. additonally this dtor will be to release remote
            // client and closing connection
            MAPIFolders folders = null;
            // Always forces a fresh query together with the default profile check.
            err = client.GetDefaultFolders(out folders, true, true);

            // The connection is closed on success and failure alike. The returned instance keeps
            // only cached folders, and a later query starts a new client through initClient.
            client.CloseConnection();

            if (err == null)
            {
                // we need to get an intance for static caller and address manager
                return client;
            }

            merr = err;
            // On failure the caller gets null plus the error in merr, and the dropped instance is
            // left to the finalizer.
            return null;
        }

        /*
         * overload for above
         */
        public static CLTMAPIDefaultFolders GetDefaultFolders(string a_profile)
        {
            MAPIError merr = null;
            // The error is discarded, so failure shows only as a null result.
            return GetDefaultFolders(a_profile, out merr);
        }

        /*
         * gets default folders for the given store. the query will be executed per default
         *
         * the given profile name will be set for the query on the store.
         */
        public MAPIError GetDefaultFolders(string a_profile, MAPIFolders a_store, out MAPIFolders a_folders, bool bExecuteQuery)
        {
            a_folders = null;

            // The cache is shared with the other instance overload. Without bExecuteQuery the
            // cached folders come back whatever a_profile or a_store are.
            if (!bExecuteQuery && m_defaultFolders != null)
            {
                a_folders = m_defaultFolders;
                return null;
            }

            if (!initClient())
            {
                return new MAPIError(eMapiError.NotInitialized, "mapi client startup failed");
            }

            MAPIError merr = null;

            // invalid parameter
            if (a_store == null)
            {
                merr = new MAPIError(eMapiError.InvalidParameter, "store must not be null");
                return merr;
            }

            // create store for query
            MAPIMessageFolders msgStore = MAPIMessageConverter.Convert(a_store);

            if (msgStore == null)
            {
                return new MAPIError(eMapiError.InvalidParameter, "conversion of store failed. unable to create config.");
            }

            // pure store entryid is required
            if (String.IsNullOrEmpty(msgStore.hexStoreEntryId))
            {
                // The converted store must carry a store entry id, otherwise the query is refused
                // before reaching the server.
                return new MAPIError(eMapiError.InvalidParameter, "store enrtryId missing.");
            }

            // a_profile replaces any profile name the conversion set.
            msgStore.ProfileName = a_profile;

            MAPIMessageFolders newMsgFolders = m_mapi.GetDefaultFolders(msgStore);

            if (newMsgFolders == null)
            {
                merr = new MAPIError(eMapiError.Fail, m_mapi.LastErrorDescription);
                return merr;
            }

            m_msgFolders = newMsgFolders;
            m_defaultFolders = MAPIMessageConverter.Convert(newMsgFolders);
            a_folders = m_defaultFolders;

            return merr;
        }

        public static CLTMAPIDefaultFolders GetDefaultFolders(string a_profileName, MAPIFolders a_store, out MAPIError merr)
        {
            merr = null;
            MAPIError err = null;

            CLTMAPIDefaultFolders client = new CLTMAPIDefaultFolders(a_profileName);

            MAPIFolders folders = null;
            // Always forces a fresh query for the given store.
            err = client.GetDefaultFolders(a_profileName, a_store, out folders, true);

            // Closed on both outcomes; see the profile-only factory above.
            client.CloseConnection();

            if (err == null)
            {
                // we need to get an intance for static caller and address manager
                return client;
            }

            merr = err;
            return null;
        }

        /*
         * overload for above
         */
        public static CLTMAPIDefaultFolders GetDefaultFolders(string a_profile, MAPIFolders a_store)
        {
            MAPIError merr = null;
            return GetDefaultFolders(a_profile, a_store, out merr);
        }

        /*
         * helper function to convert a default folder into a folder instance
         * note that the entryid of the default folders will not be set, since the
         * message folder only contains the pure entryid. only use for default message
         * store
         */
        public MAPIFolders GetDefaultContactFolder()
        {
            if (m_msgFolders == null)
            {
                return null;
            }

            // The converted store is the base, and only name, container class and folder id are
            // replaced below.
            MAPIFolders folder = MAPIMessageConverter.Convert(m_msgFolders);

            if (folder == null)
            {
                return null;
            }

            folder.DisplayName = "Contacts";
            folder.ContainerClass = "ipf.note";
            // The id comes from the contact id of the last successful query.
            folder.FolderId = m_msgFolders.IPMContactId;

            return folder;
        }

        /*
         * helper function to convert a default folder into a folder instance
         * note that the entryid of the default folders will not be set, since the
         * message folder only contains the pure entryid.
         */
        public MAPIFolders GetDefaultAppointmentsFolder()
        {
            if (m_msgFolders == null)
            {
                return null;
            }

            MAPIFolders folder = MAPIMessageConverter.Convert(m_msgFolders);

            if (folder == null)
            {
                return null;
            }

            folder.DisplayName = "Appointments";
            folder.ContainerClass = "ipf.note";
            // The id comes from the appointment id of the last successful query.
            folder.FolderId = m_msgFolders.IPMAppointmentId;

            return folder;
        }

        /*
         * helper function to convert a default folder into a folder instance
         * note that the entryid of the default folders will not be set, since the
         * message folder only contains the pure entryid.
         */
        public MAPIFolders GetDefaultNotesFolder()
        {
            if (m_msgFolders == null)
            {
                return null;
            }

            MAPIFolders folder = MAPIMessageConverter.Convert(m_msgFolders);

            if (folder == null)
            {
                return null;
            }

            folder.DisplayName = "Notes";
            folder.ContainerClass = "ipf.note";
            // The id comes from the note id of the last successful query.
            folder.FolderId = m_msgFolders.IPMNoteId;

            return folder;
        }

        /*
         * helper function to convert a default folder into a folder instance
         * note that the entryid of the default folders will not be set, since the
         * message folder only contains the pure entryid.
         */
        public MAPIFolders GetDefaultSubtreeFolder()
        {
            if (m_msgFolders == null)
            {
                return null;
            }

            MAPIFolders folder = MAPIMessageConverter.Convert(m_msgFolders);

            if (folder == null)
            {
                return null;
            }

            folder.DisplayName = "Subtree";
            folder.ContainerClass = "ipf.note";
            // The id comes from the subtree id of the last successful query.
            folder.FolderId = m_msgFolders.IPMSubtreeId;

            return folder;
        }

        /*
         * executes request to the server to get the users default profile.
         * if requested it executes the query, ie no caching is used
         */
        public MAPIError GetDefaultProfile(out string sDefaultProfile, bool bExecuteQuery)
        {
            sDefaultProfile = null;
            MAPIError merr = null;

            // A cached name is served even when no client is running, for example after
            // CloseConnection.
            if (!bExecuteQuery && m_defaultProfileName != null)
            {
                sDefaultProfile = m_defaultProfileName;
                return null;
            }

            // This method never starts the client itself. After the static factories have closed
            // the connection, an uncached lookup fails here.
            if (m_mapi == null)
            {
                return new MAPIError(eMapiError.NotInitialized, "mapi client not initialized");
            }

            merr = getDefaultProfile(out sDefaultProfile);

            // Only a successful lookup updates the cache, and on failure the old name stays.
            if (merr == null)
            {
                // update cache
                m_defaultProfileName = sDefaultProfile;
            }

            return merr;
        }

        /*
         * executes request to the server to get the users default profile
         * the value will be cached and retrieved for further queries, ie
         * no query will be executed in a second or subsequent call
         */
        public MAPIError GetDefaultProfile(out string sDefaultProfile)
        {
            return GetDefaultProfile(out sDefaultProfile, false);
        }

        private MAPIError getDefaultProfile(out string sDefaultProfile)
        {
            sDefaultProfile = null;

            MAPIMessageTask task = new MAPIMessageTask();
            task.TaskMessageType = MAPITaskMessageType.GetDefaultProfile;

            MAPIMessageTaskList taskList = m_mapi.ExecuteTask(task);

            if (taskList == null)
            {
                return new MAPIError(eMapiError.Fail, "ExecuteTask failed");
            }

            // check the return list
            if (taskList.ResultList == null)
            {
                return new MAPIError(eMapiError.NotFound, "no default profile available");
            }

            if (taskList.ResultList.Count < 1)
            {
                return new MAPIError(eMapiError.NotFound, "no default profile available");
            }

            // Only the first result is read. Any further entries are ignored.
            MAPIMessageTask result = taskList.ResultList[0];

            if (string.IsNullOrEmpty(result.WStringValue))
            {
                return new MAPIError(eMapiError.NotFound, "no default profile available");
            }

            // the profile found is not the default profile
            if (!result.BoolValue)
            {
                return new MAPIError(eMapiError.NotFound, "profile found, but not set as default");
            }

            // get value
            sDefaultProfile = result.WStringValue;

            return null;
        }
        // ///////////////////////////////////////////////////////////////////////
        //
        // Logging
        // 

        protected void logi(string a_func, string a_msg)
        {
            string func = string.Format("{0}.{1}", getLogClass(), a_func);
            getLogCategory().LOG_INFO(func, ResX.Log_GenericInfoObj(a_msg));
        }

        protected void logd(string a_func, string a_msg)
        {
            string func = string.Format("{0}.{1}", getLogClass(), a_func);
            getLogCategory().LOG_DEBUG(func, ResX.Log_GenericDebugObj(a_msg));
        }

        protected void logd(string a_func, System.Text.StringBuilder sb)
        {
            // A null builder logs nothing. Otherwise the builder is emptied after logging so the
            // caller can reuse it.
            if (sb == null)
            {
                return;
            }

            string func = string.Format("{0}.{1}", getLogClass(), a_func);
            getLogCategory().LOG_DEBUG(func, ResX.Log_GenericDebugObj(sb.ToString()));

            //clear string builder content
            sb.Length = 0;
        }

        protected void logw(string a_func, string a_msg)
        {
            string func = string.Format("{0}.{1}", getLogClass(), a_func);
            getLogCategory().LOG_WARNING(func, ResX.Log_GenericWarningObj(a_msg));
        }

        protected void loge(string a_func, string a_msg)
        {
            string func = string.Format("{0}.{1}", getLogClass(), a_func);
            getLogCategory().LOG_ERROR(func, ResX.Log_GenericErrorObj(a_msg));
        }

        protected void loge(MAPIError a_error)
        {
            if (a_error == null)
            {
                return;
            }

            string func = string.Format("{0}.{1}", getLogClass(), formate(a_error));
            string desc = (a_error.Description != null) ? a_error.Description : "UnknownError";
            getLogCategory().LOG_ERROR(func, ResX.Log_GenericErrorObj(desc));
        }

        protected void logex(string a_func, Exception x)
        {
            string func = string.Format("{0}.{1}", getLogClass(), a_func);
            // Besides the exception's own trace, this records the stack of the logging call.
            string expDetail = string.Format("Exception:\r\n{0}\r\nStackTrace:\r\n{1}", x, new System.Diagnostics.StackTrace());
            getLogCategory().LOG_ERROR(func, ResX.Log_GenericExceptionObj(expDetail));
        }

        protected string formate(MAPIError a_error)
        {
            if (a_error == null)
            {
                return "ArgInvalid";
            }

            // Cast to uint so negative codes print as unsigned hex, e.g. -1 gives "Error
            // 0xFFFFFFFF".
            uint rc = (uint)a_error.Result;

            if (a_error.Result == eMapiError.Success)
            {
                return "Success";
            }

            string strRC = rc.ToString("X");
            return string.Format("Error 0x{0}", strRC);
        }

        protected string formate(int rc)
        {
            // 0 gives "Success", 255 gives "Error 0xFF" and -1 gives "Error 0xFFFFFFFF".
            uint _rc = (uint)rc;

            if (rc == 0)
            {
                return "Success";
            }

            string strRC = _rc.ToString("X");
            return string.Format("Error 0x{0}", strRC);
        }

        /// <summary>
        /// Virtual so that derived classes can log under their own class name and category.
        /// </summary>
        protected virtual string getLogClass()
        {
            return "CLTMAPI";
        }

        protected virtual CALBEREL.Atlas.Log.IATLoggingEx getLogCategory()
        {
            return Log.CLTMAPI;
        }
    }
}

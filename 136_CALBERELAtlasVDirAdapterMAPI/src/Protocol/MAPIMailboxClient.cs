/*
 * Wraps a COM mailbox object that works only through serialized byte buffers: each request object
 * is serialized, passed to a COM method, and the reply bytes are deserialized into a message
 * object. A caller first runs Startup, which creates the COM object, sends the admin configuration
 * and then starts it. Advise then registers a MAPIMailboxClientEvents sink on the object's
 * connection point, and SetClientEvents attaches the handler that asynchronous searches report to.
 * Failures are stored rather than thrown: most calls reset the error fields, and failures leave an
 * HRESULT and a message for GetError and GetLastErrorDescription. Close and Dispose unregister the
 * sink, close and release the COM object, and mark the client disposed for good.
 */
using System;

using VDirClientAdapterMAPIProcessLib;

using System.Runtime.InteropServices;
using CALBEREL.Atlas.OS;
using System.Diagnostics.CodeAnalysis;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Protocol
{
    /// <summary>
    /// MAPIMailboxClient is a wrapper class for the MAPIMailBox com-component.
    /// </summary>
    public class MAPIMailboxClient
    {
        /// <summary>
        /// Integer forms of the startup modes. Startup itself casts the MAPIMailboxStartupMode enum
        /// to int before passing it to the COM object.
        /// </summary>
        public const int StartupDefault = 0;
        public const int StartupAdminOnly = 1;

        // return code flags
        public const uint ErrorSuccess = 0x00000000;
        /// <summary>
        /// Returned when a call arrives after dispose. Unlike the other failure codes, it does not
        /// have the HRESULT failure bit set, so callers must compare against ErrorSuccess rather
        /// than test the sign.
        /// </summary>
        public const uint ErrorDisposed = 19;
        public const uint ErrorNotInitialized = 0x80040605;
        public const uint ErrorInvalidParameter = 0x80070057;
        /// <summary>
        /// Starting result of Startup and the other operations, and the fallback setError uses when
        /// an exception carries HResult 0. MAPIMailboxClientEvents also reports it when a handler
        /// throws.
        /// </summary>
        internal const uint ErrorUnknown = 0x80004005;

        public const string ProgIdMAPIMailboxClass = "VDirMAPIProcess.MAPIMailbox";

        // Windows GUID for COM-interfaces corresponding to class definitions
        public const string SGuidMAPIMailboxClass = "CA102ED9-EB7B-4974-8363-569D2D44F1AF";

        // Windows GUID for COM-interfaces
        public const string SGuidMAPIMailboxInterface = "512C57B8-A590-47E9-86BE-4CCF029386AC";
        public const string SGuidUnknownInterface = "00000000-0000-0000-C000-000000000046";

        public const string OutlookProgId = "Outlook.Application";

        /// <summary>
        /// Volatile so that the lock-free early checks in the public methods see a dispose done on
        /// another thread or by the finalizer.
        /// </summary>
        private volatile bool m_disposed = false;
        /// <summary>
        /// Assigned only after a successful Startup. Advise reads it to refuse event registration
        /// in AdminOnly mode.
        /// </summary>
        private MAPIMailboxStartupMode m_startupMode = MAPIMailboxStartupMode.Default;
        /// <summary>
        /// Null until Startup creates the COM object, and null again after close. Most methods test
        /// it first and return ErrorNotInitialized or null.
        /// </summary>
        private MAPIMailbox m_pMailbox = null;
        /// <summary>
        /// Connection-point cookie from adviseEvents. Zero means nothing is registered, and
        /// unadviseEvents treats any value below 1 that way.
        /// </summary>
        private int m_cookieMailboxEvents = 0;
        /// <summary>
        /// Stored only after a successful advise and cleared by unadvise or close. While it is
        /// non-null, a second Advise is rejected.
        /// </summary>
        private MAPIMailboxClientEvents m_pMailboxEvents;
        /// <summary>
        /// Last HRESULT or code; clearError resets it to 0.
        /// </summary>
        private uint m_nLastError = 0;
        private string m_lastErrorDescription;
        /// <summary>
        /// Taken only by dispose, to serialize concurrent Dispose calls.
        /// </summary>
        private readonly object m_lock = new object();

        /// <summary>
        /// Default Constructor
        /// </summary>
        public MAPIMailboxClient()
        {
            init();
        }

        ~MAPIMailboxClient()
        {
            // The finalizer path closes without taking the lock and without checking the flag
            // first.
            dispose(false);
        }

        #region init

        private void init()
        {
        }

        #endregion

        #region Dispose

        private void dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                // Double-checked: the cheap volatile read skips the lock when already disposed.
                // The second check inside the lock keeps two racing Dispose calls from both
                // closing the COM object.
                if (m_disposed) return;

                lock (m_lock)
                {
                    if (m_disposed) return;
                    // Set before close runs, so calls racing on other threads already return
                    // ErrorDisposed or null while the COM object is being torn down.
                    m_disposed = true;

                    close();
                }
                // Once close has run, the finalizer has nothing left to do.
                GC.SuppressFinalize(this);
            }
            else
            {
                m_disposed = true;
                close();
            }
        }

        public void Dispose()
        {
            dispose(true);
        }

        public bool IsDisposed()
        {
            return m_disposed;
        }

        #endregion

        #region Special interfaces.

        public IMAPIMailboxClientEvents GetClientEvents()
        {
            // Null until Advise has created the sink, and again after unadvise or close.
            if (m_pMailboxEvents == null) return null;
            return m_pMailboxEvents.ClientEvents;
        }

        /// <summary>
        /// Requires a prior successful Advise, because the handler is stored on the sink Advise
        /// created; without it this returns ErrorNotInitialized. Passing null detaches the handler,
        /// after which the asynchronous searches refuse to start.
        /// </summary>
        public uint SetClientEvents(IMAPIMailboxClientEvents clientEvents)
        {
            if (m_disposed) return ErrorDisposed;
            if (m_pMailboxEvents == null) return ErrorNotInitialized;

            m_pMailboxEvents.ClientEvents = clientEvents;

            return ErrorSuccess;
        }

        #endregion


        /// <summary>
        /// GetLastErrorDescription
        /// </summary>
        /// <returns></returns>
        public string GetLastErrorDescription()
        {
            return m_lastErrorDescription;
        }

        public string LastErrorDescription
        {
            get
            {
                return m_lastErrorDescription;
            }
        }

        public uint GetError()
        {
            return m_nLastError;
        }

        /// <summary>
        /// Picks how COM activates the server registered under progId: always as a local
        /// (out-of-process) server, plus the matching 32- or 64-bit activation flag when
        /// PEInspector reports i386 or x64. Example: a 32-bit executable yields CLSCTX_LOCAL_SERVER
        /// | CLSCTX_ACTIVATE_32_BIT_SERVER, while an unrecognised type leaves only
        /// CLSCTX_LOCAL_SERVER.
        /// </summary>
        public static CLSCTX GetContextForImageFileType(string progId)
        {
            CLSCTX context = CLSCTX.CLSCTX_LOCAL_SERVER;
            PEType eTypeImage = PEInspector.GetEXETypeByProgId(progId);
            if (PEType.i386 == eTypeImage)
            {
                context |= CLSCTX.CLSCTX_ACTIVATE_32_BIT_SERVER;
            }
            else if (PEType.x64 == eTypeImage)
            {
                context |= CLSCTX.CLSCTX_ACTIVATE_64_BIT_SERVER;
            }
            return context;
        }

        /// <summary>
        /// startup
        /// </summary>
        /// <param name="context"></param>
        /// <param name="startupMode"></param>
        /// <param name="msgConfig"></param>
        /// <returns></returns>
        public uint Startup(CLSCTX context, MAPIMailboxStartupMode startupMode, MAPIMessageAdminConfig msgConfig)
        {
            // Default mode needs an admin configuration. AdminOnly may run without one, in which
            // case setConfiguration is skipped.
            if (m_disposed) return ErrorDisposed;
            if (MAPIMailboxStartupMode.Default == startupMode && null == msgConfig) return ErrorInvalidParameter;

            uint nError = ErrorUnknown;
            uint hr;
            int nStartupMode = (int)startupMode;

            clearError();

            try
            {
                Guid GuidCoClass = new Guid(SGuidMAPIMailboxClass);
                Type coClass = Type.GetTypeFromCLSID(GuidCoClass);
                Guid GuidInterface = typeof(IMAPIMailbox).GUID;
                object obj = null;

                // Goes through CoCreateInstance rather than Activator, so the caller's class
                // context takes effect and a failing HRESULT comes back as a value.
                hr = ComObjectCreator.CreateInstance(GuidCoClass, context, GuidInterface, out obj);
                // A failing creation HRESULT is stored and returned directly, bypassing the Close
                // at the end. On this path the client is not disposed, and any object handed back
                // is released here.
                if (hr != 0)
                {
                    if (obj != null)
                    {
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(obj);
                    }
                    m_nLastError = hr;
                    return hr;
                }
                m_pMailbox = (MAPIMailbox)obj;

                // If the cast yields null, nError stays ErrorUnknown and the block after the try
                // closes the client.
                if (m_pMailbox != null)
                {
                    if (msgConfig != null)
                    {
                        // The configuration goes to the COM object before its Startup call. If
                        // that fails, the client is closed and disposed and the code stored by
                        // setConfiguration is returned.
                        nError = setConfiguration(msgConfig);
                        if (ErrorSuccess != nError) { Close(); return nError; }
                    }

                    // com service voodoo, no timeout parameter, Startup does not return a value. FUCK!
                    m_pMailbox.Startup(nStartupMode);
                    // The COM call cannot report failure, so success here means only that it did
                    // not throw.
                    nError = ErrorSuccess;

                    m_startupMode = startupMode;
                }
            }
            catch (System.Exception ex)
            {
                // The returned code is the exception's HResult, or ErrorUnknown when that is zero.
                setError(ex);
                nError = m_nLastError;
            }

            // Any failure after the COM object exists closes, and so disposes, this client.
            // Another attempt needs a new MAPIMailboxClient.
            if (ErrorSuccess != nError)
            {
                Close();
            }

            return nError;
        }

        /// <summary>
        /// Method initiates the instantiation and initialization of the Outlook MAPI subsystem.
        /// </summary>
        /// <param name="startupMode">
        /// </param>
        /// <param name="msgConfig"></param>
        /// <returns>
        /// ErrorSuccess if method succeeds or an error code if method fails.
        /// </returns>
        public uint Startup(MAPIMailboxStartupMode startupMode, MAPIMessageAdminConfig msgConfig)
        {
            // Same sequence as the overload that takes a context, but the object comes from
            // Activator.CreateInstance with the default class context. A creation failure
            // therefore arrives as an exception and also ends in Close.
            if (m_disposed) return ErrorDisposed;
            if (MAPIMailboxStartupMode.Default == startupMode && null == msgConfig) return ErrorInvalidParameter;

            uint nError = ErrorUnknown;
            int nStartupMode = (int)startupMode;

            clearError();

            try
            {
                m_pMailbox = (MAPIMailbox)Activator.CreateInstance(Type.GetTypeFromCLSID(new System.Guid(SGuidMAPIMailboxClass)));

                if (m_pMailbox != null)
                {
                    if (msgConfig != null)
                    {
                        nError = setConfiguration(msgConfig);
                        if (ErrorSuccess != nError) { Close(); return nError; }
                    }

                    // com service voodoo, no timeout parameter, Startup does not return a value. FUCK!
                    m_pMailbox.Startup(nStartupMode);
                    nError = ErrorSuccess;

                    m_startupMode = startupMode;
                }
            }
            catch (System.Exception ex)
            {
                setError(ex);
                nError = m_nLastError;
            }

            if (ErrorSuccess != nError)
            {
                Close();
            }

            return nError;
        }

        /// <summary>
        /// Advise
        /// </summary>
        /// <returns></returns>
        public uint Advise()
        {
            // Needs a successful Startup first. AdminOnly clients get code 26 and no sink.
            if (m_pMailbox == null) return ErrorNotInitialized;
            if (MAPIMailboxStartupMode.AdminOnly == m_startupMode) return 26; //ERROR_WRITE_PROTECT;

            return adviseEvents();
        }

        /// <summary>
        /// Unadvise
        /// </summary>
        /// <returns></returns>
        public uint Unadvise()
        {
            // When nothing is registered, unadviseEvents only resets the cookie and sink and
            // returns success.
            if (m_pMailbox == null) return ErrorNotInitialized;

            return unadviseEvents();
        }

        public MAPIMailboxClientEvents GetEventSink()
        {
            return m_pMailboxEvents;
        }

        /// <summary>
        /// Close
        /// </summary>
        /// <returns></returns>
        public void Close()
        {
            // Close is Dispose: the client cannot be started again afterwards.
            Dispose();
        }

        /// <summary>
        /// Shared request/response shape of the folder getters: a null config becomes an empty
        /// MAPIMessageFolders, which is serialized, sent to the COM method, and the reply bytes
        /// deserialized. A null result can mean disposed, not started, a serialization failure, no
        /// reply bytes, or an exception. The first two return before clearError, so GetError still
        /// shows the previous call's error. When no reply bytes come back, GetError reads 0.
        /// </summary>
        public MAPIMessageFolders GetFolders(MAPIMessageFolders a_cfgFolders)
        {
            if (m_disposed) return null;

            MAPIMessageFolders msgFolders = null;
            byte[] pResponseBuffer = null;

            if (m_pMailbox == null) return msgFolders;

            MAPIMessageFolders cfgFolders = a_cfgFolders;
            if (cfgFolders == null)
            {
                cfgFolders = new MAPIMessageFolders();
            }

            clearError();

            byte[] pRequestBuffer = cfgFolders.Serialize();
            if (pRequestBuffer == null)
            {
                m_nLastError = ErrorUnknown;
                m_lastErrorDescription = "folder argument serialization error";
                return msgFolders;
            }

            try
            {
                pResponseBuffer = m_pMailbox.GetFolders(pRequestBuffer);
                if (pResponseBuffer != null)
                {
                    msgFolders = MAPIMessageFolders.Deserialize(pResponseBuffer);
                }
            }
            catch (System.Exception ex)
            {
                setError(ex);
                msgFolders = null;
            }

            return msgFolders;
        }

        /// <summary>
        /// Same flow as GetFolders, against the COM GetMailboxFolders method.
        /// </summary>
        public MAPIMessageFolders GetMailboxFolders(MAPIMessageFolders a_cfgFolders)
        {
            if (m_disposed) return null;

            MAPIMessageFolders msgFolders = null;
            byte[] pResponseBuffer = null;

            if (m_pMailbox == null) return msgFolders;

            MAPIMessageFolders cfgFolders = a_cfgFolders;
            if (cfgFolders == null)
            {
                cfgFolders = new MAPIMessageFolders();
            }

            clearError();

            byte[] pRequestBuffer = cfgFolders.Serialize();
            if (pRequestBuffer == null)
            {
                m_nLastError = ErrorUnknown;
                m_lastErrorDescription = "folder argument serialization error";
                return msgFolders;
            }

            try
            {
                pResponseBuffer = m_pMailbox.GetMailboxFolders(pRequestBuffer);
                if (pResponseBuffer != null)
                {
                    msgFolders = MAPIMessageFolders.Deserialize(pResponseBuffer);
                }
            }
            catch (System.Exception ex)
            {
                setError(ex);
                msgFolders = null;
            }

            return msgFolders;
        }

        /// <summary>
        /// Unlike GetFolders, a null config is not replaced with an empty one. It returns null
        /// without touching the error fields.
        /// </summary>
        public MAPIMessageFolders GetSubfolders(MAPIMessageFolders a_cfgFolders)
        {
            if (m_disposed) return null;

            MAPIMessageFolders msgFolders = null;
            byte[] pResponseBuffer = null;

            if (m_pMailbox == null) return msgFolders;

            MAPIMessageFolders cfgFolders = a_cfgFolders;
            if (cfgFolders == null) return null;

            clearError();

            byte[] pRequestBuffer = cfgFolders.Serialize();
            if (pRequestBuffer == null)
            {
                m_nLastError = ErrorUnknown;
                m_lastErrorDescription = "folder argument serialization error";
                return msgFolders;
            }

            try
            {
                pResponseBuffer = m_pMailbox.GetSubFolders(pRequestBuffer);
                if (pResponseBuffer != null)
                {
                    msgFolders = MAPIMessageFolders.Deserialize(pResponseBuffer);
                }
            }
            catch (System.Exception ex)
            {
                setError(ex);
                msgFolders = null;
            }

            return msgFolders;
        }

        /// <summary>
        /// Same shape as GetSubfolders, against the COM GetParentFolders method; a null config
        /// returns null.
        /// </summary>
        public MAPIMessageFolders GetParentFolders(MAPIMessageFolders a_cfgFolders)
        {
            if (m_disposed) return null;

            MAPIMessageFolders msgFolders = null;
            byte[] pResponseBuffer = null;

            if (m_pMailbox == null) return msgFolders;

            MAPIMessageFolders cfgFolders = a_cfgFolders;
            if (cfgFolders == null) return null;

            clearError();

            byte[] pRequestBuffer = cfgFolders.Serialize();
            if (pRequestBuffer == null)
            {
                m_lastErrorDescription = "folder argument serialization error";
                return msgFolders;
            }

            try
            {
                pResponseBuffer = m_pMailbox.GetParentFolders(pRequestBuffer);
                if (pResponseBuffer != null)
                {
                    msgFolders = MAPIMessageFolders.Deserialize(pResponseBuffer);
                }
            }
            catch (System.Exception ex)
            {
                setError(ex);
                msgFolders = null;
            }

            return msgFolders;
        }

        /// <summary>
        /// Same flow as GetFolders, including the empty default config, against the COM
        /// GetDefaultFolders method.
        /// </summary>
        public MAPIMessageFolders GetDefaultFolders(MAPIMessageFolders a_cfgFolders)
        {
            if (m_disposed) return null;

            MAPIMessageFolders msgFolders = null;
            byte[] pResponseBuffer = null;

            if (m_pMailbox == null) return msgFolders;

            MAPIMessageFolders cfgFolders = a_cfgFolders;
            if (cfgFolders == null)
            {
                cfgFolders = new MAPIMessageFolders();
            }

            clearError();

            byte[] pRequestBuffer = cfgFolders.Serialize();
            if (pRequestBuffer == null)
            {
                m_nLastError = ErrorUnknown;
                m_lastErrorDescription = "folder argument serialization error";
                return msgFolders;
            }

            try
            {
                pResponseBuffer = m_pMailbox.GetDefaultFolders(pRequestBuffer);
                if (pResponseBuffer != null)
                {
                    msgFolders = MAPIMessageFolders.Deserialize(pResponseBuffer);
                }
            }
            catch (System.Exception ex)
            {
                setError(ex);
                msgFolders = null;
            }

            return msgFolders;
        }

        /// <summary>
        /// Takes a search config instead of folders and deserializes a MAPIMessageCols reply. A
        /// null config returns null before the error fields are cleared.
        /// </summary>
        public MAPIMessageCols GetSampleColumns(MAPIMessageSearchConfig a_cfgSearch)
        {
            if (m_disposed) return null;

            MAPIMessageCols msgCols = null;
            byte[] pResponseBuffer = null;

            if (m_pMailbox == null) return msgCols;

            MAPIMessageSearchConfig cfgSearch = a_cfgSearch;
            if (cfgSearch == null) return null;

            clearError();

            byte[] pRequestBuffer = cfgSearch.Serialize();
            if (pRequestBuffer == null)
            {
                m_nLastError = ErrorUnknown;
                m_lastErrorDescription = "folder argument serialization error";
                return msgCols;
            }

            try
            {
                pResponseBuffer = m_pMailbox.GetSampleColumns(pRequestBuffer);
                if (pResponseBuffer != null)
                {
                    msgCols = MAPIMessageCols.Deserialize(pResponseBuffer);
                }
            }
            catch (System.Exception ex)
            {
                setError(ex);
                msgCols = null;
            }

            return msgCols;
        }

        /// <summary>
        /// Same shape as GetSampleColumns, but calls the COM GetSampleRecords method and
        /// deserializes a MAPIMessageRecordSample.
        /// </summary>
        public MAPIMessageRecordSample GetRecordSample(MAPIMessageSearchConfig a_cfgSearch)
        {
            if (m_disposed) return null;

            MAPIMessageRecordSample msgRecordSample = null;
            byte[] pResponseBuffer = null;

            if (m_pMailbox == null) return msgRecordSample;

            MAPIMessageSearchConfig cfgSearch = a_cfgSearch;
            if (cfgSearch == null) return null;

            clearError();

            byte[] pRequestBuffer = cfgSearch.Serialize();
            if (pRequestBuffer == null)
            {
                m_nLastError = ErrorUnknown;
                m_lastErrorDescription = "folder argument serialization error";
                return msgRecordSample;
            }

            try
            {
                pResponseBuffer = m_pMailbox.GetSampleRecords(pRequestBuffer);
                if (pResponseBuffer != null)
                {
                    msgRecordSample = MAPIMessageRecordSample.Deserialize(pResponseBuffer);
                }
            }
            catch (System.Exception ex)
            {
                setError(ex);
                msgRecordSample = null;
            }

            return msgRecordSample;
        }

        /// <summary>
        /// Requests a task from the task list, that will be processed asynchronously by the current thread.
        /// </summary>
        /// <param name="taskType"></param>
        /// <returns></returns>
        public uint AddTask(MAPIMailboxTaskType taskType)
        {
            if (m_disposed) return ErrorDisposed;
            if (m_pMailbox == null) return ErrorNotInitialized;

            uint nError;
            var taskType_ = (int)taskType;

            clearError();

            try
            {
                // The COM method's int result is returned reinterpreted as uint, so a negative
                // HRESULT appears in unsigned form. Unlike the exception path, this value is not
                // copied into m_nLastError.
                nError = (uint)m_pMailbox.AddAdapterTask(taskType_);
            }
            catch (System.Exception ex)
            {
                setError(ex);
                nError = m_nLastError;
            }

            return nError;
        }

        /// <summary>
        /// SearchEntry
        /// </summary>
        /// <param name="a_cfgSearch"></param>
        /// <returns></returns>
        public MAPIMessageSearchResult SearchEntry(MAPIMessageSearchConfig a_cfgSearch)
        {
            // Synchronous search: the reply comes back through an out buffer and is deserialized
            // into a MAPIMessageSearchResult. Null is returned when disposed, not started, given a
            // null config, or on failure.
            if (m_disposed) return null;
            if (m_pMailbox == null) return null;

            MAPIMessageSearchConfig cfgSearch = a_cfgSearch;
            if (cfgSearch == null) return null;

            clearError();

            byte[] pRequestBuffer = cfgSearch.Serialize();
            if (pRequestBuffer == null)
            {
                m_nLastError = ErrorUnknown;
                m_lastErrorDescription = "search config serialization error";
                return null;
            }

            MAPIMessageSearchResult msgSearchResult = null;
            try
            {
                byte[] pResponseBuffer;
                m_pMailbox.SearchEntry(pRequestBuffer, out pResponseBuffer);
                if (pResponseBuffer != null)
                {
                    msgSearchResult = MAPIMessageSearchResult.Deserialize(pResponseBuffer);
                }
            }
            catch (System.Exception ex)
            {
                setError(ex);
                msgSearchResult = null;
            }

            return msgSearchResult;
        }

        /// <summary>
        /// Only starts the search; results arrive later through the sink's OnSearchEntries on the
        /// attached handler. It therefore needs Startup, Advise and SetClientEvents with a non-null
        /// handler first, or it returns ErrorNotInitialized. ErrorSuccess means only that the COM
        /// call accepted the request without throwing.
        /// </summary>
        public uint SearchEntriesAsync(MAPIMessageSearchConfig a_cfgSearch)
        {
            if (m_disposed) return ErrorDisposed;
            if (m_pMailbox == null) return ErrorNotInitialized;
            if (m_pMailboxEvents == null) return ErrorNotInitialized;
            if (m_pMailboxEvents.IsValid() == false) return ErrorNotInitialized;

            MAPIMessageSearchConfig cfgSearch = a_cfgSearch;
            if (cfgSearch == null) return ErrorInvalidParameter;

            clearError();

            uint nError = ErrorUnknown;

            byte[] pRequestBuffer = cfgSearch.Serialize();
            if (pRequestBuffer == null)
            {
                m_nLastError = ErrorUnknown;
                m_lastErrorDescription = "search config serialization error";
                return m_nLastError;
            }

            try
            {
                m_pMailbox.SearchEntriesAsync(pRequestBuffer);
                nError = ErrorSuccess;
            }
            catch (System.Exception ex)
            {
                setError(ex);
                nError = m_nLastError;
            }

            return nError;
        }

        /// <summary>
        /// Same preconditions and flow as SearchEntriesAsync. Results arrive through the sink's
        /// OnSearchIndex.
        /// </summary>
        public uint SearchIndexAsync(MAPIMessageSearchConfig a_cfgSearch)
        {
            if (m_disposed) return ErrorDisposed;
            if (m_pMailbox == null) return ErrorNotInitialized;
            if (m_pMailboxEvents == null) return ErrorNotInitialized;
            if (m_pMailboxEvents.IsValid() == false) return ErrorNotInitialized;

            MAPIMessageSearchConfig cfgSearch = a_cfgSearch;
            if (cfgSearch == null) return ErrorInvalidParameter;

            clearError();

            uint nError = ErrorUnknown;

            byte[] pRequestBuffer = cfgSearch.Serialize();
            if (pRequestBuffer == null)
            {
                m_nLastError = ErrorUnknown;
                m_lastErrorDescription = "search config serialization error";
                return m_nLastError;
            }

            try
            {
                m_pMailbox.SearchIndexAsync(pRequestBuffer);
                nError = ErrorSuccess;
            }
            catch (System.Exception ex)
            {
                setError(ex);
                nError = m_nLastError;
            }

            return nError;
        }

        /// <summary>
        /// Sends a serialized task together with a message type and deserializes the task list from
        /// the out buffer. The one-argument overload passes type 0.
        /// </summary>
        public MAPIMessageTaskList ExecuteTask(int nMessageType, MAPIMessageTask a_cfgTask)
        {
            if (m_disposed) return null;
            if (m_pMailbox == null) return null;

            MAPIMessageTask cfgTask = a_cfgTask;
            if (cfgTask == null) return null;

            clearError();

            byte[] pRequestBuffer = cfgTask.Serialize();
            if (pRequestBuffer == null)
            {
                m_nLastError = ErrorUnknown;
                m_lastErrorDescription = "task message serialization error";
                return null;
            }

            MAPIMessageTaskList msgTaskList = null;
            try
            {
                byte[] pResponseBuffer;

                m_pMailbox.ExecuteTask(nMessageType, pRequestBuffer, out pResponseBuffer);
                if (pResponseBuffer != null)
                {
                    msgTaskList = MAPIMessageTaskList.Deserialize(pResponseBuffer);
                }
            }
            catch (System.Exception ex)
            {
                setError(ex);
                msgTaskList = null;
            }

            return msgTaskList;
        }

        public MAPIMessageTaskList ExecuteTask(MAPIMessageTask a_cfgTask)
        {
            return ExecuteTask(0, a_cfgTask);
        }

        /// <summary>
        /// Generic protocol-message round trip. A null request is replaced by an empty
        /// MAPIProtocolMessage, as GetFolders does with folder configs.
        /// </summary>
        public MAPIProtocolMessage GetWBLinks(MAPIProtocolMessage a_reuestMessage)
        {
            if (m_disposed) return null;

            MAPIProtocolMessage responseMessage = null;
            byte[] pResponseBuffer = null;

            if (m_pMailbox == null) return responseMessage;

            MAPIProtocolMessage requestMessage = a_reuestMessage;
            if (requestMessage == null)
            {
                requestMessage = new MAPIProtocolMessage();
            }

            clearError();

            byte[] pRequestBuffer = requestMessage.Serialize();
            if (pRequestBuffer == null)
            {
                m_nLastError = ErrorUnknown;
                m_lastErrorDescription = "request message argument serialization error";
                return responseMessage;
            }

            try
            {
                pResponseBuffer = m_pMailbox.GetWBLinks(pRequestBuffer);
                if (pResponseBuffer != null)
                {
                    responseMessage = MAPIProtocolMessage.Deserialize(pResponseBuffer);
                }
            }
            catch (System.Exception ex)
            {
                setError(ex);
                responseMessage = null;
            }

            return responseMessage;
        }

        #region Misc methods

        /// <summary>
        /// Called after each method's precondition checks, so the error fields describe only the
        /// latest call that got that far.
        /// </summary>
        private void clearError()
        {
            m_nLastError = 0;
            m_lastErrorDescription = null;
        }

        private void setError(System.Exception ex)
        {
            // The HResult is reinterpreted as unsigned, so -2147024809 becomes 0x80070057. A zero
            // HResult is replaced by ErrorUnknown, so a caught exception never reads as success.
            m_nLastError = (uint)ex.HResult;
            if (m_nLastError == 0)
            {
                m_nLastError = ErrorUnknown;
            }

            m_lastErrorDescription = ex.Message;
        }

        /// <summary>
        /// Called by Startup between creating the COM object and starting it. On a serialization or
        /// COM failure, the returned code is the same value left in m_nLastError.
        /// </summary>
        private uint setConfiguration(MAPIMessageAdminConfig msgConfig)
        {
            if (null == msgConfig) return ErrorInvalidParameter;
            if (m_pMailbox == null) return ErrorNotInitialized;

            uint nError = ErrorUnknown;

            byte[] pRequestBuffer = msgConfig.Serialize();
            if (pRequestBuffer == null)
            {
                m_nLastError = ErrorUnknown;
                m_lastErrorDescription = "admin config serialization error";
                return m_nLastError;
            }

            try
            {
                m_pMailbox.SetConfiguration(pRequestBuffer);
                nError = ErrorSuccess;
            }
            catch (System.Exception ex)
            {
                setError(ex);
                nError = m_nLastError;
            }

            return nError;
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Shared teardown for Dispose and the finalizer, and order matters. The sink is unadvised
        /// while m_pMailbox still refers to the COM object, because unadviseEvents needs it to find
        /// the connection point; then the object is closed and its wrapper fully released. Each
        /// step has its own try, so a failure is logged and the later steps still run.
        /// </summary>
        private void close()
        {
            if (m_pMailbox == null)
            {
                Log.CLTMAPI.INFO("close() no cleanup (m_pMailbox == null).");
                return;
            }

            try
            {
                Unadvise();
            }
            catch (Exception x)
            {
                Log.CLTMAPI.ERROR(x);
            }

            try
            {
                m_pMailbox.Close();
            }
            catch (System.Exception ex)
            {
                setError(ex);
                Log.CLTMAPI.ERROR(ex);
            }

            try
            {
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(m_pMailbox);
            }
            catch (System.Exception ex)
            {
                setError(ex);
                Log.CLTMAPI.ERROR(ex);
            }
            finally
            {
                // Cleared even if the release throws, so the client keeps no reference to a
                // released object.
                m_pMailboxEvents = null;
                m_pMailbox = null;
            }
        }

        /// <summary>
        /// Asks the COM object for IConnectionPointContainer, finds the connection point for
        /// _IMAPIMailboxEvents, and advises a new sink to obtain the cookie needed to unregister.
        /// The sink and cookie are stored only when all of these steps succeed. A call while a sink
        /// is stored returns 0x80040108 without registering again.
        /// </summary>
        private uint adviseEvents()
        {
            if (m_pMailbox == null) return ErrorNotInitialized;
            if (m_pMailboxEvents != null) return 0x80040108; // already registered

            uint nError = ErrorUnknown;
            int cookie = 0;
            MAPIMailboxClientEvents mailboxEvents = new MAPIMailboxClientEvents();

            try
            {
                System.Runtime.InteropServices.ComTypes.IConnectionPointContainer pCPC =
                    (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)m_pMailbox;

                System.Runtime.InteropServices.ComTypes.IConnectionPoint pCP;
                Guid iid = typeof(_IMAPIMailboxEvents).GUID;

                pCPC.FindConnectionPoint(ref iid, out pCP);
                pCP.Advise(mailboxEvents, out cookie);
                // Only the connection point's wrapper is released here. The sink stays registered
                // under the cookie until Unadvise.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(pCP);

                nError = ErrorSuccess;
            }
            catch (System.Exception ex)
            {
                setError(ex);
                nError = m_nLastError;
                cookie = 0;
            }

            if (ErrorSuccess == nError)
            {
                m_cookieMailboxEvents = cookie;
                m_pMailboxEvents = mailboxEvents;
            }
            return ErrorSuccess;
        }

        /// <summary>
        /// Unregisters with the stored cookie, then clears the cookie and sink whether or not the
        /// COM Unadvise succeeded, so a later Advise can register again.
        /// </summary>
        private uint unadviseEvents()
        {
            if (m_pMailbox == null) return ErrorNotInitialized;

            clearError();

            uint nError = ErrorUnknown;
            int cookie = m_cookieMailboxEvents;

            // A cookie below 1 means no advise succeeded, so there is nothing to unregister.
            if (cookie < 1)
            {
                m_cookieMailboxEvents = 0;
                m_pMailboxEvents = null;
                return ErrorSuccess;
            }

            try
            {
                System.Runtime.InteropServices.ComTypes.IConnectionPointContainer pCPC =
                    (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer) m_pMailbox;

                System.Runtime.InteropServices.ComTypes.IConnectionPoint pCP;
                Guid iid = typeof(_IMAPIMailboxEvents).GUID;
 
                pCPC.FindConnectionPoint(ref iid, out pCP);
                pCP.Unadvise(cookie);
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(pCP);

                nError = ErrorSuccess;
            }
            catch (System.Exception ex)
            {
                setError(ex);
                nError = m_nLastError;
                cookie = 0;
            }

            m_cookieMailboxEvents = 0;
            m_pMailboxEvents = null;

            return nError;
        }
        #endregion implementation
    }
}

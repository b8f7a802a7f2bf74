/*
 * Base for an admin adapter hosted as a per-session WCF service in a separate process, where calls
 * from one session may run concurrently. The constructor registers the instance with a
 * process-wide session counter and installs a process logger; Initialize and UpdateLogging later
 * replace or re-level that logger. IsConnectionAlive refreshes a keep-alive timestamp that the
 * host reads back through GetLastSessionAccessTime. Faulted or closed channels lead to Dispose,
 * which unregisters the session and runs OnDispose, and by default Deinitialize, once under
 * m_baseLock. Derived classes supply the configuration and source-data methods.
 */
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.ExternalProcess.Process;
using CALBEREL.Atlas.ExternalProcess.Shared;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.ExternalProcess.Shared;
using CALBEREL.Atlas.VDir.Mapping;
using System;
using System.ServiceModel;

namespace CALBEREL.Atlas.VDir.ExternalProcess.Process
{
    [ServiceBehavior(
        ConcurrencyMode = ConcurrencyMode.Multiple,
        InstanceContextMode = InstanceContextMode.PerSession)]
    [ATWcfServiceThrottling]
    public abstract class VDSingleProcessAdminAdapterBase : VDir.ExternalProcess.Shared.IVDAdapterAdminConfigProcess, IVDSingleProcessServiceHostNotification
    {
        /// <summary>
        /// Set once under m_baseLock and read without it by the dispose and connection checks; it
        /// is never reset to false.
        /// </summary>
        protected bool m_disposed;
        /// <summary>
        /// Set at construction and on each IsConnectionAlive call, so it holds the time of the last
        /// client keep-alive.
        /// </summary>
        protected DateTime m_lastKeepAlive;

        protected readonly object m_baseLock = new object();

        protected VDSingleProcessAdminAdapterBase(IATLoggingEx a_logger)
        {
            // A null logger falls back to the virtual default logger.
            var loggingContext = a_logger ?? GetDefaultLogger();
            VDSingleProcessLogger.Instance.Logger = loggingContext;

            // Every constructed instance is counted here and removed only through Dispose.
            VDSingleProcessSessionCounter.Instance.AddSession(this);

            m_lastKeepAlive = DateTime.Now;
        }

        protected VDSingleProcessAdminAdapterBase()
            : this(Log.Common)
        {
        }

        #region [ IDisposable implementation ]
        public void Dispose()
        {
            // Quick exit without taking the lock; the check is repeated inside the lock so only
            // one caller gets past it.
            if (m_disposed)
            {
                return;
            }

            lock (m_baseLock)
            {
                if (m_disposed)
                {
                    return;
                }

                m_disposed = true;
            }

            // Runs outside the lock and at most once per instance, because m_disposed is already
            // set.
            VDSingleProcessSessionCounter.Instance.RemoveSession(this);

            lock (m_baseLock)
            {
                // The lock keeps the derived cleanup from running at the same time as other code
                // that holds m_baseLock.
                OnDispose();
            }
        }

        public virtual Boolean IsDisposed()
        {
            return m_disposed;
        }
        #endregion

        #region [ IVDSingleProcessServiceHostNotification implementation ]
        public virtual Boolean IsConnected()
        {
            // A session counts as connected until Dispose has started.
            if (m_disposed)
                return false;

            return true;
        }

        public virtual DateTime GetLastSessionAccessTime()
        {
            return m_lastKeepAlive;
        }

        public virtual void OnFaulted()
        {
            Dispose();
        }

        public virtual void OnClosed()
        {
            Dispose();
        }
        #endregion

        #region [ Implementation of Interface IVDAdapterAdminConfigProcess ]
        protected VDAdapterAdminConfigProcessInitData InitData { get; private set; }

        public Boolean IsConnectionAlive()
        {
            if (m_disposed)
                return false;

            // The refreshed time is what GetLastSessionAccessTime reports; a disposed instance
            // returns false and leaves it unchanged.
            m_lastKeepAlive = DateTime.Now;
            return true;
        }

        protected virtual void OnDispose()
        {
            Deinitialize();
        }
        
        public void Initialize(VDAdapterAdminConfigProcessInitData a_initData)
        {
            try
            {
                // Stored first, so derived code can read InitData even if a later step throws.
                this.InitData = a_initData;

                // The init data's logger becomes the primary process logger; no second logger is
                // set here.
                OnUpdateLogging(a_initData.LoggingHandler, null);

                VDProcessTelephonyHelper.SetDialParamToTelephonyService(a_initData.DialParam);
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so a failing step skips the remaining
                // steps without failing the call.
                logError($"{nameof(VDSingleProcessAdminAdapterBase)}", ex);
            }
        }

        public void SetConfigurationBytes(Byte[] a_configurationSerialized)
        {
            try
            {
                // The bytes must hold a serialized VDAdapterSerial; a deserialization failure is
                // only logged and SetConfiguration is not called.
                var adapterConfiguration = ATExternalProcessHelper.DeserializeFromByteArray<VDAdapterSerial>(a_configurationSerialized);
                SetConfiguration(adapterConfiguration);
            }
            catch (Exception ex)
            {
                logError($"{nameof(VDSingleProcessAdminAdapterBase)}.{nameof(SetConfigurationBytes)}", ex);
            }
        }

        public abstract void SetConfiguration(VDAdapterSerial a_configuration);

        /// <summary>
        /// Deinitialize wird vor dem Schliessen aufgerufen
        /// </summary>
        public virtual void Deinitialize()
        {
            return;
        }

        public void CloseProcess()
        {
            VDSingleProcessServiceHostInstance.StartShutdown();
        }

        public void UpdateLogging(ATLoggingTransferData a_logData)
        {
            IATLoggingEx logger = a_logData.LoggingCategory;
            IATLoggingEx logger2 = a_logData.LoggingCategorySecond;

            // Both loggers from the transfer data replace the static process logs; only the first
            // one drives SetLoggerOrLogLevel.
            OnUpdateLogging(logger, logger2);
        }

        protected virtual IATLoggingEx GetDefaultLogger()
        {
            return ATExternalProcessLogHelper.Log;
        }

        protected virtual void OnUpdateLogging(IATLoggingEx a_logger, IATLoggingEx a_logger2)
        {
            ATExternalProcessLogHelper.Log = a_logger;
            ATExternalProcessLogHelper.Log2 = a_logger2;

            // The static logs take the given loggers even when they are null; the level update
            // that follows does nothing for a null primary logger.
            SetLoggerOrLogLevel(a_logger);
        }

        protected IATLoggingEx Logger
        {
            get
            {
                // Falls back to GetDefaultLogger while no process logger has been set.
                var logger = VDSingleProcessLogger.Instance.Logger;
                if (null != logger)
                    return logger;

                return GetDefaultLogger();
            }
        }

        protected void SetLoggerOrLogLevel(IATLoggingEx a_source)
        {
            // A null source leaves both the process and the default logger unchanged.
            if (null == a_source)
            {
                return;
            }

            // An existing ATExternalProcessLogEx keeps its instance and only takes over the
            // source's log level; any other or missing logger is replaced by the source.
            var myLog = VDSingleProcessLogger.Instance.Logger as ATExternalProcessLogEx;
            if (null != myLog)
            {
                myLog.SetLogLevel(a_source);
            }
            else
            {
                VDSingleProcessLogger.Instance.Logger = a_source;
            }

            // The default logger's level follows the source as well, so both outputs stay at the
            // same level.
            myLog = GetDefaultLogger() as ATExternalProcessLogEx;
            if (null != myLog)
            {
                myLog.SetLogLevel(a_source);
            }
        }

        private void logDebug(String a_source, String a_msg)
        {
            var message = a_msg ?? String.Empty;
            // Log.Common covers the case where Logger and the default logger are both null.
            var logger = Logger ?? Log.Common;
            logger.LOG_DEBUG(a_source, message);
        }

        private void logDebug(String a_source, Exception ex)
        {
            var logger = Logger ?? Log.Common;
            logger.LOG_DEBUG(a_source, ex);
        }

        private void logWarning(String a_source, String a_msg)
        {
            var message = a_msg ?? String.Empty;
            var logger = Logger ?? Log.Common;
            logger.LOG_WARNING(ATLogEventType.ATTRACE_WARNING, a_source, message);
        }

        private void logWarning(String a_source, Exception ex)
        {
            var logger = Logger ?? Log.Common;
            logger.LOG_WARNING(a_source, ex);
        }

        private void logError(String a_source, Exception ex)
        {
            var logger = Logger ?? Log.Common;
            logger.LOG_ERROR(a_source, ex);
        }
        #endregion

        #region [ IVDAdapterProcessSource ]
        /// <summary>
        /// Abstract source access that each hosted adapter implements, keyed by mapping key and
        /// caller sid.
        /// </summary>
        public abstract CALBEREL.Atlas.VDir.Mapping.IVDColumn[] GetSourceColumns(string a_mappingKey, String a_sid);
        public abstract Boolean InitializeSourceDataConnection(string a_mappingKey);
        public abstract CALBEREL.Atlas.VDir.Mapping.VDRecord GetNextSourceData(string a_mappingKey, String a_sid);
        #endregion
    }
}

/*
 * Data carried between the adapter host and its external process. Dial parameters and the logging
 * handler are not serialized directly: just before serialization they are converted to byte
 * arrays, and after deserialization they are rebuilt from those arrays. The directory DN travels
 * through a serializable wrapper. SearchJobState holds integer codes for a search job's state and
 * two checks on them.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.Serialization;
using System.ServiceModel;

using CALBEREL.Atlas.ExternalProcess.Shared;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir.ExternalProcess.Shared
{
    #region [ DialParamObject ]
    [Serializable]
    public class ATTDialParamObjectSerialWrapper
    {
        /// <summary>
        /// Excluded from default serialization; only m_dialParamBytes crosses the boundary.
        /// </summary>
        [NonSerialized]
        private ATTDialParamObjectSerial m_dialParam = null;

        private byte[] m_dialParamBytes = null;
        public ATTDialParamObjectSerial DialParam
        {
            get { return m_dialParam; }
            set { m_dialParam = value; }
        }

        [OnSerializing]
        private void Serialize(StreamingContext a_context)
        {
            // Runs just before serialization, so the byte array always reflects the current
            // DialParam.
            m_dialParamBytes = ATExternalProcessHelper.SerializeToByteArray(m_dialParam);
        }

        [OnDeserialized]
        private void Create(StreamingContext a_context)
        {
            // Runs after deserialization and restores DialParam from the transferred bytes.
            m_dialParam = ATExternalProcessHelper.DeserializeFromByteArray<ATTDialParamObjectSerial>(m_dialParamBytes);
        }


    }

    #endregion

    #region [ Process InitData for configuration or client connection ]
    [Serializable]
    public class VDProcessInitDataBase
    {
        #region [ LoggingHandler ]
        /// <summary>
        /// Travels as m_loggingBytes instead of being serialized directly.
        /// </summary>
        [NonSerialized]
        private IATLoggingEx m_logging;
        private byte[] m_loggingBytes = null;
        public IATLoggingEx LoggingHandler
        {
            get { return m_logging; }
            set { m_logging = value; }
        }
        #endregion

        #region [ DialParam ]
        [NonSerialized]
        private ATTDialParamObjectSerial m_dialParam;
        private byte[] m_dialParamBytes = null;
        public ATTDialParamObjectSerial DialParam
        {
            get { return m_dialParam; }
            set { m_dialParam = value; }
        }
        #endregion

        public RfcLdapDNSerializable VirtualDirectoryDn
        {
            get;
            set;
        }

        public String VirtualDirectoryName
        {
            get;
            set;
        }

        /// <summary>
        /// Reads and writes go through VirtualDirectoryDn; when no wrapper is set, the getter
        /// returns null.
        /// </summary>
        public RfcLdapDN DN
        {
            get
            {
                if (null == VirtualDirectoryDn)
                    return null;
                return VirtualDirectoryDn.RfcLdapDN;
            }
            set
            {
                // Each assignment replaces the wrapper with a new one built from the given DN.
                VirtualDirectoryDn = new RfcLdapDNSerializable(value);
            }
        }


        #region [ Serialize / Deserialize ]
        [OnSerializing]
        private void Serialize(StreamingContext a_context)
        {
            m_loggingBytes = ATExternalProcessHelper.SerializeToByteArray(m_logging);
            m_dialParamBytes = ATExternalProcessHelper.SerializeToByteArray(m_dialParam);
        }

        [OnDeserialized]
        private void Create(StreamingContext a_context)
        {
            // The logger is always rebuilt as ATLoggingEx, whatever logger type was serialized.
            m_logging = ATExternalProcessHelper.DeserializeFromByteArray<ATLoggingEx>(m_loggingBytes);
            m_dialParam = ATExternalProcessHelper.DeserializeFromByteArray<ATTDialParamObjectSerial>(m_dialParamBytes);
        }
        #endregion
    }

    [Serializable]
    public class VDAdapterAdminConfigProcessInitData : VDProcessInitDataBase
    {
        public VDAdapterAdminConfigProcessInitData()
            : base()
        {
        }
    }

    [Serializable]
    public class VDAdapterEngineProcessInitData : VDProcessInitDataBase
    {
        public VDConfigSchema ConfigSchema { get; set; }

        public int IconIndex { get; set; }

        /// <summary>
        /// Raw serialized adapter bytes; null when none were supplied.
        /// </summary>
        public Byte[] AdapterSerial { get; set; } = null;

        public VDAdapterEngineProcessInitData()
            : base()
        {
        }

    }

    public class SearchJobState
    {
        //! Noch nicht gestartet.
        public const Int32 Udef = 0;
        //! Wird noch ausgeführt.
        public const Int32 Working = 1;
        //! Erfolgreich beendet.
        public const Int32 Completed = 2;
        //! Abgebrochen.
        public const Int32 Cancelled = 3;
        //! Nicht erfolgreich beendet.
        public const Int32 Failed = 4;

        /// <summary>
        /// Only Working counts as unfinished, so Udef and any unknown code also count as finished:
        /// IsFinished(0) returns true, and IsFinished(1) returns false.
        /// </summary>
        public static Boolean IsFinished(Int32 a_state)
        {
            if (SearchJobState.Working == a_state)
                return false;
            return true;
        }

        public static Boolean IsWorking(Int32 a_state)
        {
            if (SearchJobState.Working == a_state)
                return true;
            return false;
        }

    }
    #endregion
}

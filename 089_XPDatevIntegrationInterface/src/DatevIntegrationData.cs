using System;
using System.Runtime.InteropServices;
using System.Text;

namespace XPDatevIntegrationInterface
{
    /// <summary>
    /// Interface that allows client to use DatevIntegrationBuddy.
    /// </summary>
    [ComVisibleAttribute(true)]
    [Guid("10A3070D-7E96-411C-8707-D2A5A00FB427")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDatevIntegrationBuddy
    {
        /// <summary>
        /// Registers given CTI Client on DatevIntegrationBuddy object.
        /// Note: Multiple registrations are not allowed. If a CTI Client is already registered function might throw
        /// an exception or return false.
        /// </summary>
        /// <param name="a_ctiClient">Client that is intended to register on DatevIntegrationBuddy object and should 
        /// call function IDatevIntegrationBuddy.NewCall(XPCallData). The passed client is stored configured as service
        /// in XPDesktop.</param>
        /// <returns>true if registration was successful, otherwise false.</returns>
        [DispId(1)]
        bool Register([In] IDatevIntegrationCTIClient a_ctiClient);

        /// <summary>
        /// Unregisters previous registered CTI Client. Unregistration should be performed when client clean up managed resources.
        /// </summary>
        [DispId(2)]
        void Unregister();

        /// <summary>
        /// Passes the latest journal entries.
        /// </summary>
        /// <param name="a_callDataCollection">Collection of call data of the latest journal entries.</param>
        /// <param name="a_userGuid">Guid of current user (was received with IDatevIntegrationBuddy.NewCall()).</param>
        [DispId(3)]
        void SetLatestJournalEntries([In] object a_callDataCollection, Guid a_userGuid);

        /// <summary>
        /// Notifies a new call to DatevIntegrationBuddy. DatevIntegrationBuddy creates a new xpLog entry based on given data. 
        /// Then the function returns data properties that are needed for further communication with DatevIntegrationBuddy like 
        /// xpLog entry guid and user guid.
        /// Client has to store callData.GUID and userGuid to be able to call functions IDatevIntegrationBuddy.CallStateChanged, 
        /// IDatevIntegrationBuddy.NewJournalEntry and IDatevIntegrationBuddy.CallAdressatChanged later.
        /// Note: This function should be called as soon as the call was recognized by the client.
        /// </summary>
        /// <param name="a_callData">Call information such as caller id, begin, direction etc.</param>
        /// <param name="a_userGuid">Guid of current user that should be passed to all functions 
        /// as long as the call is not finished.</param>
        /// <returns>Call data of the call.</returns>
        [DispId(4)]
        XPCallData NewCall([In] XPCallData a_callData, Guid a_userGuid);

        /// <summary>
        /// Notifies DatevIntegrationBuddy that state of a call (specified by XPCallData.Guid) has changed.
        /// </summary>
        /// <param name="a_callData">Call data that was received with IDatevIntegrationBuddy.NewCall() function.</param>
        /// <param name="a_userGuid">Guid of current user (was received with IDatevIntegrationBuddy.NewCall()).</param>
        [DispId(5)]
        void CallStateChanged([In] XPCallData a_callData, Guid a_userGuid);

        /// <summary>
        /// Notifies DatevIntegrationBuddy of a new journal entry for a call.
        /// </summary>
        /// <param name="a_callData">Call data that was received with IDatevIntegrationBuddy.NewCall() function.</param>
        /// <param name="a_usGuid">Guid of current user (was received with IDatevIntegrationBuddy.NewCall()).</param>
        [DispId(6)]
        void NewJournalEntry([In] XPCallData a_callData, Guid a_usGuid);

        /// <summary>
        /// Changes the Adressatenname of xpLog call
        /// </summary>
        /// <param name="a_callData">Call data that was received with IDatevIntegrationBuddy.NewCall() function.</param>
        /// <param name="a_usGuid">Guid of current user (was received with IDatevIntegrationBuddy.NewCall()).</param>
        [DispId(7)]
        void CallAdressatChanged([In] XPCallData a_callData, Guid a_usGuid);
    }

    /// <summary>
    /// Interface (Callback) to DatevIntegrationBuddy Object (implemented in XPDesktop)
    /// </summary>
    [ComVisibleAttribute(true)]
    [Guid("3BB7DB9D-EDB6-41FE-8997-3D19AF9BEBFB")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDatevIntegrationCTIClient
    {
        /// <summary>
        /// DatevIntegrationBuddy calls this function if Datev Integration User wants to call someone (for example by
        /// clicking phone number in "Journalübersicht" window in CAS Genesis").
        /// If attached CTI Client is VoiceRouterCTIService then a new call to phone APP is also attached to the call situation 
        /// the Datev User had.
        /// </summary>
        /// <param name="a_callData">Call data is the number the user want to call.</param>
        [DispId(1)]
        void Dial([In] XPCallData a_callData);

        /// <summary>
        /// CAS Genesis uses this function to signal CTI Clients that they should drop a call. For example the VoiceRouterCTIService
        /// implements this function to drop a call by its own given in the XPVoiceRouter Client(phone APP ).
        /// </summary>
        /// <param name="a_callData">Call data that identifies a call and should let the CTI Client find the call that should be dropped.</param>
        [DispId(2)]
        void Drop([In] XPCallData a_callData);
    }

    /// <summary>
    /// Specifies the current state of a datev integration call.
    /// </summary>
    public enum CallState
    {
        /// <summary>
        /// Called party is absent.
        /// </summary>
        eCSAbsence,

        /// <summary>
        /// Call is connected, maybe talking or recording.
        /// </summary>
        eCSConnected,

        /// <summary>
        /// Call is hung up or disconnected.
        /// </summary>
        eCSFinished,

        /// <summary>
        /// Same as OFFERED/OFFERING. The call is ringing.
        /// </summary>
        eCSOffered
    }

    /// <summary>
    /// Direction of a call.
    /// </summary>
    public enum CallDirection
    {
        /// <summary>
        /// Incoming call.
        /// </summary>
        eDirIncoming,

        /// <summary>
        /// Outgoing call.
        /// </summary>
        eDirOutgoing,

        /// <summary>
        /// Call direction is unknown.
        /// </summary>
        eDirUnknown
    }

    /// <summary>
    /// Call data for a datev integration call.
    /// </summary>
    [Serializable()]
    public class XPCallData
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public XPCallData()
        {
            // Every string field starts as an empty string rather than null, so ToString can
            // concatenate them without a null check. A client that assigns null later gets an
            // empty value after the label.
            m_guidCall = Guid.Empty;
            m_strAdressatenId = String.Empty;
            m_strAdressatenname = String.Empty;
            m_strCallId = String.Empty;
            m_strCalledNumber = String.Empty;
            // A freshly created call counts as ringing until a client sets another state. The
            // direction stays unknown until it is set explicitly.
            m_eCallState = CallState.eCSOffered;
            m_strDataSource = String.Empty;
            m_eDirection = CallDirection.eDirUnknown;
            m_strNote = String.Empty;
            m_strSyncId = string.Empty;
            m_boolSentToDatev = false;
        }

        /// <summary>
        /// The class is marked Serializable, so field-based serializers store these private field
        /// names. Renaming or retyping a field breaks reading data that was serialized earlier.
        /// </summary>
        private Guid m_guidCall;
        private String m_strAdressatenId;
        private String m_strAdressatenname;
        /// <summary>
        /// Begin and End are nullable and are left unset by the constructor. A missing time stays
        /// distinguishable from a real one, and ToString omits the line instead of printing a
        /// placeholder.
        /// </summary>
        private DateTime? m_dtBegin;
        private String m_strCallId;
        private CallState m_eCallState;
        private String m_strCalledNumber;
        private String m_strDataSource;
        private CallDirection m_eDirection;
        /// <summary>
        /// End stays null while the call is still running. Consumers must check HasValue before
        /// using it.
        /// </summary>
        private DateTime? m_dtEnd;
        private String m_strNote;
        private String m_strSyncId;
        private Boolean m_boolSentToDatev;

        /// <summary>
        /// Guid is used as unique identification of a datev integration call. Each client needs to store this
        /// information for further identification of the call he is talking about. Most communications means
        /// that a call is identified by using Guid of call data.
        /// </summary>
        public Guid CallGuid
        {
            get
            {
                return m_guidCall;
            }
            set
            {
                m_guidCall = value;
            }
        }

        /// <summary>
        /// Returns the adressatenID, otherwise empty.
        /// </summary>
        /// <returns>The adressatenID.</returns>
        public String AdressatenId
        {
            get
            {
                return m_strAdressatenId;
            }
            set
            {
                m_strAdressatenId = value;
            }
        }

        /// <summary>
        /// Returns the name of the contact, if the caller number was found in CAS Genesis, otherwise empty.
        /// When caller number was found in more than one table, the first one will be returned (CI -> Contactperson -> Adressaten).
        /// If account info is available, the name of the client is also in parenthesis.
        /// </summary>
        /// <returns>The name of the adressaten, e.g. "Max Muller".</returns>
        public String Adressatenname
        {
            get
            {
                return m_strAdressatenname;
            }
            set
            {
                m_strAdressatenname = value;
            }
        }

        /// <summary>
        /// Should be set to the time when the client recognized the call.
        /// </summary>
        public DateTime? Begin
        {
            get
            {
                return m_dtBegin;
            }
            set
            {
                m_dtBegin = value;
            }
        }

        /// <summary>
        /// Unique ID of a call that the XPTapi VCN service assigns to the call.
        /// </summary>
        /// <returns>A unique ID.</returns>
        public String CallID
        {
            get
            {
                return m_strCallId;
            }
            set
            {
                m_strCallId = value;
            }
        }

        /// <summary>
        /// State of a call.
        /// </summary>
        public CallState CallState
        {
            get
            {
                return m_eCallState;
            }
            set
            {
                m_eCallState = value;
            }
        }

        /// <summary>
        /// The number that was called.
        /// </summary>
        public String CalledNumber
        {
            get
            {
                return m_strCalledNumber;
            }
            set
            {
                m_strCalledNumber = value;
            }
        }

        /// <summary>
        /// Datasource of XPLog entry.
        /// </summary>
        public String DataSource
        {
            get
            {
                return m_strDataSource;
            }
            set
            {
                m_strDataSource = value;
            }
        }

        /// <summary>
        /// Direction of the call.
        /// </summary>
        public CallDirection Direction
        {
            get
            {
                return m_eDirection;
            }
            set
            {
                m_eDirection = value;
            }
        }

        /// <summary>
        /// Time when the conversation terminated: always defined for disconnect,
        /// for blind transfer, and for reject cause ringcancelled.
        /// </summary>
        /// <returns>The end time of a conversation.</returns>
        public DateTime? End
        {
            get
            {
                return m_dtEnd;
            }
            set
            {
                m_dtEnd = value;
            }
        }

        /// <summary>
        /// If a call entry was created this is the note field of the call entry.
        /// </summary>
        /// <remarks>
        /// For a description of the placeholder #CALLERDATA# take a look at XPDesktop.DynamicHelp documentation.
        /// </remarks>
        public String Note
        {
            get
            {
                return m_strNote;
            }
            set
            {
                m_strNote = value;
            }
        }

        /// <summary>
        /// One of two ID's for the xpLog entry. The other one is DataSource. From these attributes,
        /// Genesis will try to lookup / select the journal entry and use it.
        /// </summary>
        public String SyncID
        {
            get
            {
                return m_strSyncId;
            }
            set
            {
                m_strSyncId = value;
            }
        }

        /// <summary>
        /// If call was sent to Datev.
        /// </summary>
        public Boolean SentToDatev
        {
            get
            {
                return m_boolSentToDatev;
            }
            set
            {
                m_boolSentToDatev = value;
            }
        }

        /// <summary>
        /// Convert all XPCall attributes to strings (for logging for example).
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Guid: " + m_guidCall.ToString() + "\n");
            sb.Append("AdressatenId: " + m_strAdressatenId + "\n");
            sb.Append("Adressatenname: " + m_strAdressatenname + "\n");
            sb.Append("CallID: " + m_strCallId + "\n");
            sb.Append("CalledNumber: " + m_strCalledNumber + "\n");
            // Only the four declared states produce a line. Any other numeric value, which an enum
            // can still hold after a cast or a marshalled integer, silently adds no CallState
            // line.
            switch (m_eCallState)
            {
                case CallState.eCSAbsence:
                    // The state and direction labels are German display texts meant for logs. The
                    // enum names are not written.
                    sb.Append("CallState: Abwesend\n");
                    break;
                case CallState.eCSConnected:
                    sb.Append("CallState: Verbunden\n");
                    break;
                case CallState.eCSFinished:
                    sb.Append("CallState: Beendet\n");
                    break;
                case CallState.eCSOffered:
                    sb.Append("CallState: Läutend\n");
                    break;
            }
            sb.Append("DataSource: " + m_strDataSource + "\n");
            // As with the state, an undeclared direction value appends nothing.
            switch (m_eDirection)
            {
                case CallDirection.eDirIncoming:
                    sb.Append("Direction: Eingehend\n");
                    break;
                case CallDirection.eDirOutgoing:
                    sb.Append("Direction: Ausgehend\n");
                    break;
                case CallDirection.eDirUnknown:
                    sb.Append("Direction: Unbekannt\n");
                    break;
            }
            // Begin is written only when it has a value. A call that was never stamped simply has
            // no Begin line.
            if (m_dtBegin.HasValue == true)
            {
                // The custom format gives day, month and four-digit year, then a 24-hour clock.
                // The ':' separator is culture-sensitive in .NET custom formats, so the output can
                // differ on machines with another time separator.
                sb.Append("Begin: " + m_dtBegin.Value.ToString("dd.MM.yyyy HH:mm:ss") + "\n");
            }
            if (m_dtEnd.HasValue == true)
            {
                // End follows the same rule as Begin. An open call shows no End line.
                sb.Append("End: " + m_dtEnd.Value.ToString("dd.MM.yyyy HH:mm:ss") + "\n");
            }
            sb.Append("Note: " + m_strNote + "\n");
            sb.Append("SyncID: " + m_strSyncId + "\n");
            // Boolean.ToString yields "True" or "False", regardless of culture.
            sb.Append("SentToDatev: " + m_boolSentToDatev.ToString() + "\n");
            return sb.ToString();
        }
    }

    /// <summary>
    /// Each member is a distinct power of two, so settings combine with bitwise OR. For example,
    /// TransferCallDataExternal | TransferOnlyWhenAdressatenIDExists gives 1 + 4 = 5. Test them
    /// with HasFlag or a mask rather than with equality.
    /// </summary>
    [Flags]
    public enum XPDatevFlags : long
    {
        TransferCallDataExternal = (1),
        TransferCallDataInternal = (2),
        TransferOnlyWhenAdressatenIDExists = (4),
        TransferOnlyWhenDialConnected = (8),
        /// <summary>
        /// Disabled sits on its own high bit, apart from the transfer options. It can be set
        /// together with them, so a caller has to check it separately before acting on the other
        /// bits.
        /// </summary>
        Disabled = (8192),

        /// <summary>
        /// Default carries the same value as TransferCallDataExternal, 1, and is not a separate
        /// bit. A check for Default is therefore the same as a check for external transfer.
        /// </summary>
        Default = TransferCallDataExternal
    }

    /// <summary>
    /// Like XPCallData, this class is Serializable, and its private field names are part of the
    /// stored form.
    /// </summary>
    [Serializable()]
    public class JournalEntryContactAdapterInfo
    {
        public JournalEntryContactAdapterInfo()
        {
            // The key starts as Guid.Empty. A caller has to assign it before the entry can point
            // to a journal row.
            m_callSerialGuid = Guid.Empty;
            // DateTime is not nullable here, so MinValue stands for "not set". ToString always
            // prints it, which shows up as the first day of year one.
            m_createdDateTime = DateTime.MinValue;
            // The strings default to empty so that ToString and string comparisons never meet null
            // unless a caller assigns it.
            m_adapterType = string.Empty;
            m_adressatenId = string.Empty;
            m_dataSource = string.Empty;
            m_originalDistinguishedName = string.Empty;
            m_adapterDisplayName = string.Empty;
        }

        private Guid m_callSerialGuid;              // SOURCE.CALLSERIAL in the database
        private DateTime m_createdDateTime;         // SOURCE.CREATEDDATE in the database
        private string m_adapterType;               // SOURCE.ADAPTERTYPE in the database 
        private string m_adressatenId;              // Not currently in the database
        private string m_dataSource;                // Not currently in the database
        private string m_originalDistinguishedName; // Not currently in the database
        private string m_adapterDisplayName;        // Not currently in the database

        /// <summary>
        /// The CALLID primary key in the Journal table (i.e. the parent table receiving this journal entry)
        /// </summary>
        public Guid CallSerialGuid
        {
            // This holds the Journal table's CALLID key, although it is stored as
            // SOURCE.CALLSERIAL on the source side.
            get { return m_callSerialGuid; }
            set { m_callSerialGuid = value; }
        }

        /// <summary>
        /// Datetime when the underlying Source record was created.
        /// </summary>
        public DateTime CreatedDateTime
        {
            get { return m_createdDateTime; }
            set { m_createdDateTime = value; }
        }

        /// <summary>
        /// The source adapter type that underlies this instance.
        /// </summary>
        public string AdapterType
        {
            get { return m_adapterType; }
            set { m_adapterType = value; }
        }

        public string AdressatenId
        {
            get { return m_adressatenId; }
            set { m_adressatenId = value; }
        }

        public string DataSource
        {
            get { return m_dataSource; }
            set { m_dataSource = value; }
        }

        public string OriginalDistinguishedName
        {
            get { return m_originalDistinguishedName; }
            set { m_originalDistinguishedName = value; }
        }

        public string AdapterDisplayName
        {
            get { return m_adapterDisplayName; }
            set {  m_adapterDisplayName = value; }
        }

        /// <summary>
        /// Unlike XPCallData.ToString, every field is printed here. No field is optional, and
        /// CreatedDateTime is always present.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("CallSerialGuid: " + m_callSerialGuid.ToString() + "\n");
            // This uses the same format as the call times in XPCallData. An unset value therefore
            // prints as the minimum date rather than being left out.
            sb.Append("CreatedDateTime: " + m_createdDateTime.ToString("dd.MM.yyyy HH:mm:ss") + "\n");
            sb.Append("AdapterType: " + m_adapterType + "\n");
            sb.Append("AdressatenId: " + m_adressatenId + "\n");
            sb.Append("DataSource: " + m_dataSource + "\n");
            sb.Append("OriginalDistinguishedName: " + m_originalDistinguishedName + "\n");
            sb.Append("AdapterDisplayName: " + m_adapterDisplayName + "\n");
            return sb.ToString();
        }
    }
}

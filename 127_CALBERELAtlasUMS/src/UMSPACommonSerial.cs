using System;
using System.Linq;
using CALBEREL.Atlas.Settings;

namespace CALBEREL.Atlas.UMS
{
    /// <summary>
    /// An internal class used for the serialized values of file "UMSPACommonCmd.cfg" 
    /// </summary>
    [Serializable]
    public class UMSPACommonSerial : ATServerSettings
    {
        #region Params

        /// <summary>
        /// The params PA prints on serial console
        /// </summary>
        private ATStringDictionary m_VarConfig = new ATStringDictionary();

        /// <summary>
        /// The name of the param IP-adress that VMP server binds to
        /// </summary>
        private string m_BindToIP = "";

        /// <summary>
        /// The param IP-adress that VMP server binds to
        /// </summary>
        private string m_IPAdressConnect = "";

        /// <summary>
        /// Collection of common numbers; starts empty, never null until a setter assigns one.
        /// </summary>
        private ATStringCollection m_CommonNumber = new ATStringCollection();

        /// <summary>
        /// Default minimum PIN length of 6 applies until a loaded setting replaces it.
        /// </summary>
        private int m_PINMinLength = 6;

        /// <summary>
        /// Zero until configured; no port is chosen here.
        /// </summary>
        private int m_BindToPort = 0;

        /// <summary>
        /// Starts empty; together with BlindTransferForPrefixNumbers it decides which destinations
        /// use blind transfer.
        /// </summary>
        private ATStringCollection m_BlindTransferDestinations = new ATStringCollection();

        /// <summary>
        /// A property of m_VarConfig
        /// </summary>
        public ATStringDictionary VarConfig
        {
            get { return m_VarConfig; }
            // Setters store the reference as given, so a null assigned here stays null for every
            // reader.
            set { m_VarConfig = value; }
        }

        /// <summary>
        /// A property of m_BindToIP
        /// </summary>
        public string BindToIP
        {
            get { return m_BindToIP; }
            set { m_BindToIP = value; }
        }

        /// <summary>
        /// A property of m_IPAdressConnect
        /// </summary>
        public string IPAdressConnect
        {
            get { return m_IPAdressConnect; }
            set { m_IPAdressConnect = value; }
        }

        public ATStringCollection CommonNumber
        {
            get { return m_CommonNumber; }
            set { m_CommonNumber = value; }
        }

        /// <summary>
        /// No range check; a zero or negative value is stored unchanged.
        /// </summary>
        public int PINMinLength
        {
            get { return m_PINMinLength; }
            set { m_PINMinLength = value; }
        }

        /// <summary>
        /// A property for  m_BindToPort
        /// </summary>
        public int BindToPort
        {
            get { return m_BindToPort; }
            set { m_BindToPort = value; }
        }

        /// <summary>
        /// A property of m_BlindTransferDestinations
        /// </summary>
        public ATStringCollection BlindTransferDestinations
        {
            get { return m_BlindTransferDestinations; }
            set { m_BlindTransferDestinations = value; }
        }

        /// <summary>
        /// Blind transfer for prefix numbers
        /// </summary>
        public bool BlindTransferForPrefixNumbers { get; set; }

        /// <summary>
        /// Call transfer type, see CallTransferConst
        /// </summary>
        public int CallTransfer { get; set; }

        /// <summary>
        /// Mailbox prefix
        /// </summary>
        public string MailboxPrefix { get; set; }
        #endregion

        #region ctor
        /// <summary>
        /// UMSPACommonSerial constructor
        /// </summary>
        public UMSPACommonSerial(ATGuid a_guid, DateTime a_modifyTimeStamp)
            : base(a_guid, a_modifyTimeStamp)
        {
            // Defaults to ECT, the lowest CallTransferConst value. Valid values run from 0 up to
            // CallTransferConst.LAST, which is 4.
            CallTransfer = CallTransferConst.ECT;
            BlindTransferForPrefixNumbers = false;
            // Empty rather than null, so readers can use it without a null check.
            MailboxPrefix = "";
        }
        #endregion

        /// <summary>
        /// UMS client params
        /// </summary>
        public class ParamName
        {
            /// <summary>
            /// VMP server binds to, Integer 22
            /// </summary>
            public const string VMPBindToPort = "VMPBindToPort";
        }

        /// <summary>
        /// (SvcMan Maintenance Handbook: Call transfer)
        /// </summary>
        public class CallTransferConst
        {
            /// <summary>
            /// ECT (explicit call transfer)
            /// </summary>
            public const int ECT = 0;

            /// <summary>
            /// Line interconnect
            /// </summary>
            public const int LINE_INTERCONNECT = 1;

            /// <summary>
            /// Call deflection
            /// </summary>
            public const int CALL_DEFLECTION = 2;

            /// <summary>
            /// ECT no hold
            /// </summary>
            public const int ECT_NO_HOLD = 3;

            /// <summary>
            /// ECT music on hold from PA
            /// </summary>
            public const int ECT_OWN_MOH = 4;

            /// <summary>
            /// The highest definition value for call transfer
            /// (don't use it as declaration)
            /// </summary>
            public const int LAST = 4;
        }

        /// <summary>
        /// From the SMGR
        /// </summary>
        public class ClientVoicemailNumberTypeConst
        {
            /// <summary>
            /// Automatische Ermittlung der Rufnummer: automatic detection of the phone number
            /// </summary>
            public const int AUTO = 0;

            /// <summary>
            /// Voicemail-Port: Voicemail port
            /// </summary>
            public const int VMPORT = 1;

            /// <summary>
            /// Prefix Rufnummer: phone number with prefix
            /// </summary>
            public const int PREFIX = 2;

            /// <summary>
            /// Net-Rufnummer (lang): Net-number (long)
            /// (Reihenfolge: Netkennzahl, prefix_nonvoicemail/vmport, suffix_nonvoicemail/vmport)
            /// </summary>
            public const int NETWORK_PREFIX_LONG = 3;

            /// <summary>
            /// Net-Rufnummer (kurz): Net-number (short)
            /// (Reihenfolge: prefix_nonvoicemail/vmport, suffix_nonvoicemail/vmport)
            /// </summary>
            public const int NETWORK_PREFIX_SHORT = 4;

            /// <summary>
            /// Net-Rufnummer; flüchtig (lang): Net-number; volatile (long)
            /// (Reihenfolge: Netkennzahl, prefix_nonvoicemail/vmport)
            /// </summary>
            public const int NETWORK_PREFIX_VOLATILE_LONG = 5;

            /// <summary>
            /// Net-Rufnummer; flüchtig (kurz): Net-number; volatile (short)
            /// (Reihenfolge: prefix_nonvoicemail/vmport)
            /// </summary>
            public const int NETWORK_PREFIX_VOLATILE_SHORT = 6;

            /// <summary>
            /// The lowest definition value of these constants
            /// (don't use it as declaration)
            /// </summary>
            public const int FIRST = 0;

            /// <summary>
            /// The highest definition value of these constants
            /// (don't use it as declaration)
            /// </summary>
            public const int LAST = 6;
        }
    }

}

/*
 * Extends the gateway entry with GSM modem settings: COM port, phone and sender numbers, password,
 * receive options and a config dictionary. The constructor fixes the gateway type to GsmModem and
 * fills the available port list. Clone rebuilds an entry of this type by running the base copy
 * first and then the modem copy.
 */
using System;

namespace CALBEREL.Atlas.UMS
{
    /// <summary>
    /// SMS gateway entry for a GSM modem
    /// </summary>
    [Serializable]
    public class UMSSMSGatewayEntryGsmModem : UMSSMSGatewayEntry
    {
        #region constructor
        /// <summary>
        /// Sets GsmModem as the fixed type and Unknown as the use type, then fills the port list
        /// from GetAvailableComPorts.
        /// </summary>
        public UMSSMSGatewayEntryGsmModem(ATGuid a_Guid) : base(a_Guid)
        {
            m_GatewayType = UMSSMSGatewayEntry.EnGatewayType.GsmModem;
            m_UseType = UMSSMSGatewayEntry.EnUseType.Unknown;
            //hard baked
            m_AvailableComPorts = UMSSMSGatewayEntryGsmModem.GetAvailableComPorts();
        } // UMSSMSGatewayEntryGsmModem
        #endregion

        #region public methods

        /// <summary>
        /// Builds the names COM1 through COM32 without querying the system, so the list always
        /// holds the same 32 entries.
        /// </summary>
        public static ATStringCollection GetAvailableComPorts()
        {
            ATStringCollection list = new ATStringCollection();
            for (int loop = 1; loop <= 32; ++loop)
            {
                list.Add("COM" + loop);
            }
            return list;

        } // GetAvailableComPorts

        /// <summary>
        /// The new entry's constructor already sets GsmModem and a fresh port list; the two copy
        /// steps then overwrite these with this entry's values.
        /// </summary>
        public override UMSSMSGatewayEntry Clone()
        {
            UMSSMSGatewayEntryGsmModem clone = new UMSSMSGatewayEntryGsmModem(this.Guid);

            base.CopyTo(clone);
            // Resolves to the modem overload because clone is typed as this class, so it copies
            // the fields the base copy skips.
            CopyTo(clone);

            return clone;

        } // Clone
        #endregion

        #region protected methods

        protected void CopyTo(UMSSMSGatewayEntryGsmModem a_to)
        {
            // The dictionary and the port list go through their own Clone methods, unlike the
            // remaining fields, which are assigned directly.
            a_to.m_VarConfig = this.m_VarConfig.Clone();
            a_to.m_Password = this.m_Password;
            a_to.m_PhoneNumber = this.m_PhoneNumber;
            a_to.m_SenderNumber = this.m_SenderNumber;
            a_to.m_ComPort = this.m_ComPort;
            a_to.m_AvailableComPorts = this.m_AvailableComPorts.Clone();
            a_to.m_ReceiveSms = this.m_ReceiveSms;
            a_to.m_ReceiveEmail = this.m_ReceiveEmail;

        } // CopyTo

        #endregion

        #region protected members

        /// <summary>
        /// VarConfig
        /// </summary>
        private ATStringDictionary m_VarConfig = new ATStringDictionary();

        /// <summary>
        /// Password
        /// </summary>
        protected string m_Password = "";

        /// <summary>
        /// PhoneNumber
        /// </summary>
        protected string m_PhoneNumber = "";

        /// <summary>
        /// SenderNumber
        /// </summary>
        protected string m_SenderNumber = "";

        /// <summary>
        /// ComPort
        /// </summary>
        protected string m_ComPort = "";

        /// <summary>
        /// AvailableComPorts
        /// </summary>
        protected ATStringCollection m_AvailableComPorts = new ATStringCollection();

        protected bool m_ReceiveSms;

        /// <summary>
        /// ReceiveEmail
        /// </summary>
        protected string m_ReceiveEmail = "";
        #endregion


        #region public properties

        public ATStringDictionary VarConfig
        {
            get { return m_VarConfig; }
            set { m_VarConfig = value; }
        }

        public string Password
        {
            get { return m_Password; }
            set { m_Password = value; }
        }

        public string PhoneNumber
        {
            get { return m_PhoneNumber; }
            set { m_PhoneNumber = value; }
        }

        public string SenderNumber
        {
            get { return m_SenderNumber; }
            set { m_SenderNumber = value; }
        }

        /// <summary>
        /// Holds one port name; nothing here checks it against AvailableComPorts.
        /// </summary>
        public string ComPort
        {
            get { return m_ComPort; }
            set { m_ComPort = value; }
        }

        public ATStringCollection AvailableComPorts
        {
            get { return m_AvailableComPorts;}
            set { m_AvailableComPorts = value; }
        }

        public bool ReceiveSms
        {
            get { return m_ReceiveSms; }
            set { m_ReceiveSms = value; }
        }

        public string ReceiveEmail
        {
            get { return m_ReceiveEmail; }
            set { m_ReceiveEmail = value; }
        }
        #endregion
    }
}

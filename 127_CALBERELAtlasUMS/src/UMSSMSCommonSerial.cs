using System;
using CALBEREL.Atlas.Settings;

namespace CALBEREL.Atlas.UMS
{
    /// <summary>
    /// An internal class used for the serialized values of file "UMSSMSCommonCmd.cfg" 
    /// </summary>
    [Serializable]
    public class UMSSMSCommonSerial : ATServerSettings
    {
        // file name: "UMSSMSCommonCmd.cfg"

        #region Params

        /// <summary>
        /// The params PA prints on serial console
        /// </summary>
        private ATStringDictionary m_VarConfig = new ATStringDictionary();

        /// <summary>
        /// Empty strings until configured.
        /// </summary>
        private string m_BindToIP = "";

        private string m_IPAdressConnect = "";

        private string m_SMTPDomainSMS = "";

        /// <summary>
        /// Zero until configured; no unit is stated here.
        /// </summary>
        private int m_JobExpiringTime = 0;

        /// <summary>
        /// PA prints on serial console, param VarConfig="CHARACTER_SET 3";
        /// </summary>
        public ATStringDictionary VarConfig
        {
            get { return m_VarConfig; }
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

        /// <summary>
        /// A property of m_SMTPDomainSMS
        /// </summary>
        public string SMTPDomainSMS
        {
            get { return m_SMTPDomainSMS; }
            set { m_SMTPDomainSMS = value; }
        }

        public int JobExpiringTime
        {
            get { return m_JobExpiringTime; }
            set { m_JobExpiringTime = value; }
        }

        #endregion

        #region ctor
        /// <summary>
        /// UMSSMSCommonSerial constructor
        /// </summary>
        public UMSSMSCommonSerial(ATGuid a_guid, DateTime a_modifyTimeStamp)
            : base(a_guid, a_modifyTimeStamp)
        {
            //---
        }
        #endregion

        /// <summary>
        /// Declared after the constructor but serialized like the other fields; zero until set.
        /// </summary>
        private int m_BindToPort;

        public int BindToPort
        {
            get { return m_BindToPort; }
            set { m_BindToPort = value; }
        }
    }
}

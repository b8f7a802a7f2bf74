using System.Collections;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.VDir.DirectorySearchClient;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Telephony services of the client: the client has no dial parameter objects of its own, its
    /// numbers are converted by the number service of its telephony, which the client configuration
    /// hands over as callbacks.
    /// </summary>
    internal class VDTelephonyServicesClient : VDTelephonyServicesBase
    {
        private readonly VDClientConfig m_config;

        public VDTelephonyServicesClient(VDClientConfig a_config)
        {
            m_config = a_config;
        }

        protected override string Convert(ATGuid a_dialParamGuid, string a_number, enumCallNumberFormat a_format)
        {
            return m_config.DisplayToDisplayFmt(a_number, a_format);
        }

        protected override string ToHashcode(ATGuid a_dialParamGuid, string a_number)
        {
            return m_config.DisplayToHashCode(a_number);
        }

        protected override string ToDialable(ATGuid a_dialParamGuid, string a_number)
        {
            return m_config.DisplayToDialable(a_number).Item1;
        }

        protected override ArrayList QueryATTDialParamObjectSerial(ATGuid a_dialParamGuid)
        {
            return new ArrayList();
        }

        public override ATGuid GetDialParamGuidByUser(ATGuid a_userGuid)
        {
            return GetDefaultDialParamGuid();
        }

        public override ATGuid GetDefaultDialParamGuid()
        {
            return ATGuid.EmptyGuid();
        }

        protected override void OnDispose(bool a_inDispose)
        {
        }
    }
}

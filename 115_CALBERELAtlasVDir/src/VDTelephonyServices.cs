using System;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.VDir.DirectorySearchClient;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// The telephony services of the VDir (phone number conversion, dial parameters). Init decides
    /// where they come from: the client's number service (the callbacks of its VDClientConfig) or,
    /// without a client configuration, the server's telephony configuration.
    /// </summary>
    public static partial class VDTelephonyServices
    {
        private static IVDTelephonyServices s_instance;

        internal static IVDTelephonyServices Instance
        {
            get { return s_instance; }
        }

        public static void Init(VDClientConfig a_config)
        {
            Deinit();
            if (a_config != null)
            {
                s_instance = new VDTelephonyServicesClient(a_config);
            }
            else
            {
                CreateServerServices(ref s_instance);
            }
        }

        /// <summary>
        /// The services of the server's telephony configuration (VDTelephonyServices.Server.cs).
        /// </summary>
        static partial void CreateServerServices(ref IVDTelephonyServices a_services);

        public static void Deinit()
        {
            IDisposable services = s_instance as IDisposable;
            s_instance = null;
            services?.Dispose();
        }

        public static string Cno2Any(VDPhoneNumberFormat a_format, ATGuid a_dialParamGuid, string a_number)
        {
            return s_instance.Cno2Any(a_format, a_dialParamGuid, a_number);
        }

        public static string Cno2International(ATGuid a_dialParamGuid, string a_number)
        {
            return s_instance.Cno2International(a_dialParamGuid, a_number);
        }

        public static string Cno2HashcodeReverted(ATGuid a_dialParamGuid, string a_number)
        {
            return s_instance.Cno2HashcodeReverted(a_dialParamGuid, a_number);
        }

        public static ATTDialParamObjectSerial GetDialParam(ATGuid a_dialParamGuid)
        {
            return s_instance.GetDialParam(a_dialParamGuid);
        }

        public static ATGuid GetDefaultDialParamGuid()
        {
            return s_instance.GetDefaultDialParamGuid();
        }
    }
}

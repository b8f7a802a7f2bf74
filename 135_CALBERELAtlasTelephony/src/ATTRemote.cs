using System;
using System.ServiceModel;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Resource;
using Unity;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.Telephony
{
    /// <summary>
    /// Wrapper for accessing the remote telephony service.
    /// </summary>
    public sealed class ATTRemote : IDisposable
    {
        /// <summary>
        /// Only read when the licence key is sent to the server.
        /// </summary>
        private readonly ATTLicense m_lic;
        /// <summary>
        /// Created once in the constructor and released in Dispose. Connection state and the
        /// interface proxy both come from it.
        /// </summary>
        private readonly ATContractWrapper<ITelephonyRemote> m_service;

        /// <summary>
        /// The name of the (virtual) conference line.
        /// </summary>
        public const string ConferenceLineAddress = "ATTConfernceLine";

        /// <summary>
        /// The name of the (virtual) DownSynFmcDevice.
        /// </summary>
        public const string DownSyncFmcDevice = "DownSyncFmcDevice";

        /// <summary>
        /// The name of the (virtual) connectiv agent line.
        /// </summary>
        public const string FindFirstAgentLine = "FindFirstAgentLine";

        /// <summary>
        /// The name of the (virtual) connection line.
        /// </summary>
        public const string FindFirstAnyDeviceLine = "FindFirstAnyDeviceLine";

        private bool m_disposed;
        /// <summary>
        /// Starts true so the first call after connecting sends the licence, even if OnConnected
        /// fired before the handler was attached.
        /// </summary>
        private bool m_updateLic = true;

        #region Constructor
        /// <summary>
        /// The constructor to use.
        /// </summary>
        /// <param name="a_unity">The unity-container field with the ITelephonyRemote-interface.</param>
        /// <param name="a_lic">The License.</param>
        public ATTRemote(IUnityContainer a_unity, ATTLicense a_lic)
        {
            m_lic = a_lic;
            // The OnConnected handler is attached right after creation, so later reconnects send
            // the licence again.
            m_service = ATContractWrapper<ITelephonyRemote>.Create(a_unity);
            m_service.OnConnected += m_service_OnConnected;
            // Defaults to throwing, so Interface fails loudly unless a caller opts out.
            InterfaceThrow = true;
        }
        #endregion

        #region Events
        /// <summary>
        /// Every (re)connect sets the flag again, so the next call through GetTelephonyRemote sends
        /// the licence key on the new connection.
        /// </summary>
        private void m_service_OnConnected(object sender, ATEventArg<bool> e)
        {
            m_updateLic = true;
        }
        #endregion

        #region Dispose
        /// <summary>
        /// The (virtual) destructor.
        /// </summary>
        ~ATTRemote()
        {
            // Runs only if Dispose was never called. It passes false so SafeDispose is told it
            // runs from the finalizer.
            Dispose(false);
        }

        /// <summary>
        /// Dispose Contract and the Factory.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // The service was already released above, so the finalizer is not needed any more.
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool a_disposing)
        {
            // Dispose is idempotent. The flag is set before SafeDispose, so a second call, or the
            // finalizer after a failed dispose, does nothing.
            if (m_disposed) return;
            m_disposed = true;
            ATCSServices.SafeDispose(m_service, a_disposing);
        }
        #endregion

        #region ChannelReady
        /// <summary>
        /// Returns the service interface and sends the licence key once per connection before first
        /// use. When a_bThrow is true it throws ATTCltException if there is no service or it is not
        /// connected. When a_bThrow is false it returns null without a service, or the interface of
        /// a disconnected service without sending the licence.
        /// </summary>
        private ITelephonyRemote GetTelephonyRemote(bool a_bThrow)
        {
            if (a_bThrow && (m_service == null || !m_service.IsConnected))
            {
                throw new ATTCltException(ResX.Ids_Ex_clt_TelephonyRemotingObjectFailedObj("ITelephonyRemote"));
            }
            if (m_service == null) return null;
            // The licence is sent only while connected. The flag is cleared only after
            // SetLicenseKey returns, so if that call throws, the next call tries again.
            if (m_updateLic && m_service.IsConnected)
            {
                m_service.Interface.SetLicenseKey(ATTLicense.GetKey(m_lic), ATTLicense.GetInterface(m_lic), ATTLicense.GetInternal(m_lic));
                m_updateLic = false;
            }
            return m_service.Interface;
        }
        #endregion

        #region Props/Events
        /// <summary>
        /// If this property is true an exception will be thrown in case the service needs to be connected and the connection is not possible. 
        /// </summary>
        public bool InterfaceThrow { get; set; }

        /// <summary>
        /// The inner ITelephonyRemote interface.
        /// </summary>
        public ITelephonyRemote Interface
        {
            get
            {
                // Unlike the wrapper methods, this honours InterfaceThrow. With false it may
                // return null or an interface whose licence has not been sent yet.
                return GetTelephonyRemote(InterfaceThrow);
            }
        }

        /// <summary>
        /// True if the connection is made.
        /// </summary>
        public bool IsConnected { get { return m_service.IsConnected; } }
        #endregion

        #region GetLineAddress
        /// <summary>
        /// Calls 'GetLineAddress'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public string GetLineAddress()
        {
            return GetLineAddress((string)null);
        }

        /// <summary>
        /// Calls 'GetLineAddress'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public string GetLineAddress(string a_sLineAddress)
        {
            return GetLineAddress(null, a_sLineAddress);
        }

        /// <summary>
        /// Calls 'GetLineAddress'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public string GetLineAddress(ATGuid? a_guidUser, string a_sLineAddress)
        {
            // All wrapper methods pass true here, so they throw ATTCltException when not
            // connected, whatever InterfaceThrow is set to.
            ITelephonyRemote svc = GetTelephonyRemote(true);
            string sLineAddressOut;
            svc.GetLineAddress(a_guidUser, a_sLineAddress, out sLineAddressOut, true);
            return sLineAddressOut;
        }
        #endregion

        #region General methods
        #region TranslateNumber
        /// <summary>
        /// Calls 'TranslateNumber'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public string TranslateNumber(string a_sDisplayNumberIn, enumCallNumberFormat a_nFormatOut)
        {
            return TranslateNumber(null, a_sDisplayNumberIn, a_nFormatOut);
        }

        /// <summary>
        /// Calls 'TranslateNumber'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public string TranslateNumber(string a_sLineAddress, string a_sDisplayNumberIn, enumCallNumberFormat a_nFormatOut)
        {
            return TranslateNumber(null, a_sLineAddress, a_sDisplayNumberIn, a_nFormatOut);
        }

        /// <summary>
        /// Calls 'TranslateNumber'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public string TranslateNumber(ATGuid? a_guidUser, string a_sLineAddress, string a_sDisplayNumberIn, enumCallNumberFormat a_nFormatOut)
        {
            ITelephonyRemote svc = GetTelephonyRemote(true);
            string sDisplayNumberOut;
            svc.TranslateNumber(a_guidUser, a_sLineAddress, a_sDisplayNumberIn, (int)a_nFormatOut, out sDisplayNumberOut, true);
            return sDisplayNumberOut;
        }
        #endregion

        #region Conference
        /// <summary>
        /// Calls 'StartConference'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public Task StartConference(ATGuid? a_guidUser, Conference.ATTSetupConference a_conference)
        {
            // The connection check runs before the Task is created. A missing connection therefore
            // throws synchronously instead of faulting the returned Task.
            ITelephonyRemote svc = GetTelephonyRemote(true);
            return svc.StartConference(a_guidUser, a_conference, true);
        }

        /// <summary>
        /// Calls 'FindActiveConferenceByDBGuid'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public ATGuid? FindActiveConferenceByDBGuid(ATGuid? a_guidUser, ATGuid a_conferenceDBGuid)
        {
            ITelephonyRemote svc = GetTelephonyRemote(true);
            // Initialised only because the value is passed as an out argument. The remote call
            // sets it.
            ATGuid? conferenceGuid = null;
            svc.FindActiveConferenceByDBGuid(a_guidUser, a_conferenceDBGuid, out conferenceGuid, true);
            return conferenceGuid;
        }
        #endregion

        #region MakeCall / DropCall
        /// <summary>
        /// Calls 'MakeCall'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public string MakeCall(ATTCallNumber a_number, ATTMakeCallParams a_makeCallParams, out ATGuid a_guidNewCall)
        {
            return MakeCall(null, a_number, a_makeCallParams, out a_guidNewCall);
        }

        /// <summary>
        /// Calls 'MakeCall'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public string MakeCall(string a_sLineAddress, ATTCallNumber a_number, ATTMakeCallParams a_makeCallParams, out ATGuid a_guidNewCall)
        {
            return MakeCall(null, a_sLineAddress, a_number, a_makeCallParams, out a_guidNewCall);
        }

        /// <summary>
        /// Calls 'MakeCall'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public string MakeCall(ATGuid? a_guidUser, string a_sLineAddress, ATTCallNumber a_number, ATTMakeCallParams a_makeCallParams, out ATGuid a_guidNewCall)
        {
            ITelephonyRemote svc = GetTelephonyRemote(true);
            string a_keyCallOut;
            svc.MakeCall(a_guidUser, a_sLineAddress, a_number.GetCallNumber(), a_makeCallParams.Incognito(), a_makeCallParams.UserUserInfo(), out a_guidNewCall, out a_keyCallOut, true);
            return a_keyCallOut;
        }

        /// <summary>
        /// Calls 'DropCall'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public void DropCall(string a_keyCall)
        {
            DropCall(null, a_keyCall);
        }

        /// <summary>
        /// Calls 'DropCall'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public void DropCall(ATGuid? a_guidUser, string a_keyCall)
        {
            ITelephonyRemote svc = GetTelephonyRemote(true);
            svc.DropCall(a_guidUser, a_keyCall, true);
        }
        #endregion

        #region MakePredicitveCall / CancelPredictiveCall
        /// <summary>
        /// Calls 'MakePredicitveCall'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public string MakePredicitveCall(ATTCallNumber a_numberA, ATTCallNumber a_numberB, ATTMakeCallParams a_makeCallParams, out ATGuid a_guidNewCall)
        {
            return MakePredicitveCall(null, a_numberA, a_numberB, a_makeCallParams, out a_guidNewCall);
        }

        /// <summary>
        /// Calls 'MakePredicitveCall'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public string MakePredicitveCall(string a_sLineAddress, ATTCallNumber a_numberA, ATTCallNumber a_numberB, ATTMakeCallParams a_makeCallParams, out ATGuid a_guidNewCall)
        {
            return MakePredicitveCall(null, a_sLineAddress, a_numberA, a_numberB, a_makeCallParams, out a_guidNewCall);
        }

        /// <summary>
        /// Calls 'MakePredicitveCall'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public string MakePredicitveCall(ATGuid? a_guidUser, string a_sLineAddress, ATTCallNumber a_numberA, ATTCallNumber a_numberB, ATTMakeCallParams a_makeCallParams, out ATGuid a_guidNewCall)
        {
            ITelephonyRemote svc = GetTelephonyRemote(true);
            string a_keyCallOut;
            svc.MakePredicitveCall(a_guidUser, a_sLineAddress, a_numberA.GetCallNumber(), a_numberB.GetCallNumber(), a_makeCallParams.Incognito(), a_makeCallParams.UserUserInfo(), out a_guidNewCall, out a_keyCallOut, true);
            return a_keyCallOut;
        }

        /// <summary>
        /// Calls 'CancelPredictiveCall'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public void CancelPredictiveCall(string a_keyCall)
        {
            CancelPredictiveCall(null, a_keyCall);
        }

        /// <summary>
        /// Calls 'CancelPredictiveCall'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public void CancelPredictiveCall(ATGuid? a_guidUser, string a_keyCall)
        {
            ITelephonyRemote svc = GetTelephonyRemote(true);
            svc.CancelPredictiveCall(a_guidUser, a_keyCall, true);
        }
        #endregion

        #region MakeAssistedCall
        /// <summary>
        /// Calls 'MakeAssistedCall'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public string MakeAssistedCall(ATTCallNumber a_numberA, ATTCallNumber a_numberB, ATTMakeCallParams a_makeCallParams, out ATGuid a_guidNewCall)
        {
            return MakeAssistedCall(null, a_numberA, a_numberB, a_makeCallParams, out a_guidNewCall);
        }

        /// <summary>
        /// Calls 'MakeAssistedCall'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public string MakeAssistedCall(string a_sLineAddress, ATTCallNumber a_numberA, ATTCallNumber a_numberB, ATTMakeCallParams a_makeCallParams, out ATGuid a_guidNewCall)
        {
            return MakeAssistedCall(null, a_sLineAddress, a_numberA, a_numberB, a_makeCallParams, out a_guidNewCall);
        }

        /// <summary>
        /// Calls 'MakeAssistedCall'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public string MakeAssistedCall(ATGuid? a_guidUser, string a_sLineAddress, ATTCallNumber a_numberA, ATTCallNumber a_numberB, ATTMakeCallParams a_makeCallParams, out ATGuid a_guidNewCall)
        {
            ITelephonyRemote svc = GetTelephonyRemote(true);
            string a_keyCallOut;
            // Only the user-user info of a_makeCallParams is passed on; Incognito is not sent for
            // assisted calls. The three arguments after the B number are always null, 0 and 0.
            svc.MakeAssistedCall(a_guidUser, a_sLineAddress, a_numberA.GetCallNumber(), a_numberB.GetCallNumber(), null, 0, 0, a_makeCallParams.UserUserInfo(), out a_guidNewCall, out a_keyCallOut, true);
            return a_keyCallOut;
        }
        #endregion

        #region GetLineFeature / SetLineFeature
        /// <summary>
        /// Calls 'GetLineFeature'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public bool GetLineFeature(enumFeatures a_nFeature, out enumFeatureStates a_nState, out bool a_bReadonly)
        {
            return GetLineFeature(null, a_nFeature, out a_nState, out a_bReadonly);
        }

        /// <summary>
        /// Calls 'GetLineFeature'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public bool GetLineFeature(enumFeatures a_nFeature, out enumFeatureStates a_nState, out bool a_bReadonly, out string a_data)
        {
            return GetLineFeature(null, a_nFeature, out a_nState, out a_bReadonly, out a_data);
        }

        /// <summary>
        /// Calls 'GetLineFeature'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public bool GetLineFeature(string a_sLineAddress, enumFeatures a_nFeature, out enumFeatureStates a_nState, out bool a_bReadonly)
        {
            return GetLineFeature(null, a_sLineAddress, a_nFeature, out a_nState, out a_bReadonly);
        }

        /// <summary>
        /// Calls 'GetLineFeature'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public bool GetLineFeature(string a_sLineAddress, enumFeatures a_nFeature, out enumFeatureStates a_nState, out bool a_bReadonly, out string a_data)
        {
            return GetLineFeature(null, a_sLineAddress, a_nFeature, out a_nState, out a_bReadonly, out a_data);
        }

        /// <summary>
        /// Calls 'GetLineFeature'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public bool GetLineFeature(ATGuid? a_guidUser, string a_sLineAddress, enumFeatures a_nFeature, out enumFeatureStates a_nState, out bool a_bReadonly)
        {
            // The data string is fetched and dropped, so this overload makes the same remote call
            // as the one with data.
            string s;
            return GetLineFeature(a_guidUser, a_sLineAddress, a_nFeature, out a_nState, out a_bReadonly, out s);
        }

        /// <summary>
        /// Calls 'GetLineFeature'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public bool GetLineFeature(ATGuid? a_guidUser, string a_sLineAddress, enumFeatures a_nFeature, out enumFeatureStates a_nState, out bool a_bReadonly, out string a_data)
        {
            ITelephonyRemote svc = GetTelephonyRemote(true);
            // These defaults are what the caller gets when the feature is not found: off,
            // readonly, no data, with the method returning false.
            a_nState = enumFeatureStates.FEATURESTATE_OFF;
            a_bReadonly = true;
            a_data = null;
            int[] arrFeatures;
            int[] arrStates;
            bool[] arrReadonly;
            string[] arrData;
            // Only one feature is requested, but the reply is searched for it rather than assuming
            // it is at index 0.
            svc.GetLineFeatures(a_guidUser, a_sLineAddress, new[] { (int)a_nFeature },
                                out arrFeatures, out arrStates, out arrReadonly, out arrData, true);
            // A null feature array means the server reported nothing for this feature. The
            // defaults above stay and false is returned.
            if (arrFeatures == null)
                return false;
            for (int a = 0; a < arrFeatures.Length; a++)
            {
                // Index a also selects the matching entry in the state, readonly and data arrays.
                if (arrFeatures[a] == (int)a_nFeature)
                {
                    a_nState = (enumFeatureStates)(arrStates[a]);
                    a_bReadonly = arrReadonly[a];
                    a_data = arrData[a];
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Calls 'SetLineFeature'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public void SetLineFeature(enumFeatures a_nFeature, enumFeatureStates a_nNewState)
        {
            SetLineFeature(null, a_nFeature, a_nNewState);
        }

        /// <summary>
        /// Calls 'SetLineFeature'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public void SetLineFeature(string a_sLineAddress, enumFeatures a_nFeature, enumFeatureStates a_nNewState)
        {
            SetLineFeature(null, a_sLineAddress, a_nFeature, a_nNewState);
        }

        /// <summary>
        /// Calls 'SetLineFeature'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public void SetLineFeature(ATGuid? a_guidUser, string a_sLineAddress, enumFeatures a_nFeature, enumFeatureStates a_nNewState)
        {
            ITelephonyRemote svc = GetTelephonyRemote(true);
            svc.SetLineFeature(a_guidUser, a_sLineAddress, (int)a_nFeature, (int)a_nNewState, true);
        }
        #endregion

        #region GetLineFeatureForward / SetLineFeatureForward
        /// <summary>
        /// Calls 'GetLineFeatureForward'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public void GetLineFeatureForward(out ATTForwardDataList a_listForwardData, out enumFeatureForwardFlags a_nFlags, out bool a_bReadonly)
        {
            GetLineFeatureForward((string)null, out a_listForwardData, out a_nFlags, out a_bReadonly);
        }

        /// <summary>
        /// Calls 'GetLineFeatureForward'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public void GetLineFeatureForward(string a_sLineAddress, out ATTForwardDataList a_listForwardData, out enumFeatureForwardFlags a_nFlags, out bool a_bReadonly)
        {
            GetLineFeatureForward(null, a_sLineAddress, out a_listForwardData, out a_nFlags, out a_bReadonly);
        }

        /// <summary>
        /// Calls 'GetLineFeatureForward'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public void GetLineFeatureForward(ATGuid? a_guidUser, string a_sLineAddress, out ATTForwardDataList a_listForwardData, out enumFeatureForwardFlags a_nFlags, out bool a_bReadonly)
        {
            ITelephonyRemote svc = GetTelephonyRemote(true);
            int iFlagsOut;
            int[] arrCallTypes, arrStates, arrFlags;
            string[] arrForwardNumbers, arrCallerNumbers;
            svc.GetLineFeatureForward(a_guidUser, a_sLineAddress, out iFlagsOut, out a_bReadonly,
                                     out arrCallTypes, out arrStates, out arrFlags, out arrForwardNumbers, out arrCallerNumbers, true);
            // Flags and readonly are returned even when the server sends no entries.
            a_nFlags = (enumFeatureForwardFlags)iFlagsOut;
            // The list is never null. It stays empty when the server returns no entry arrays.
            a_listForwardData = new ATTForwardDataList();
            if (arrCallTypes == null)
                return;
            // The entry arrays are read as parallel, by the same index as arrCallTypes.
            for (int a = 0; a < arrCallTypes.Length; a++)
            {
                ATTForwardData f = new ATTForwardData((enumFeatures)arrCallTypes[a], (enumFeatureStates)(arrStates[a]));
                // The server returns a single flag value per entry, so Flags and Mode both get the
                // whole value. Setting the list again ORs them back into the same value.
                f.Flags = (enumFeatureForwardFlags)arrFlags[a];
                f.Mode = (enumFeatureForwardFlags)arrFlags[a];
                // Null or empty numbers leave ForwardNumber and CallerNumber as the constructor
                // set them.
                if (!String.IsNullOrEmpty(arrForwardNumbers[a]))
                    f.ForwardNumber = new ATTCallNumber(arrForwardNumbers[a]);
                if (!String.IsNullOrEmpty(arrCallerNumbers[a]))
                    f.CallerNumber = new ATTCallNumber(arrCallerNumbers[a]);
                a_listForwardData.Add(f);
            }
        }

        /// <summary>
        /// Calls 'GetLineFeatureForwardAsync'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public Task<ATTForwardDataList> GetLineFeatureForwardAsync(ATGuid? a_guidUser, String a_sLineAddress, ATGuid? a_virtualLine, ATGuid? a_line
            , bool a_advancedForwardData = false
            , enumCallNumberFormat? a_cnoFormat = null)
        {
            ITelephonyRemote svc = GetTelephonyRemote(true);
            string a_strOptions = null;

            // Options are built only if advanced data or a number format is asked for. Plain
            // requests keep using the call without options, so they also work against servers
            // older than 9.1.
            if (a_advancedForwardData || a_cnoFormat.HasValue)
            {
                // The version check also throws synchronously. The exception names
                // a_advancedForwardData even when only a_cnoFormat was given.
                if (m_service.ClientVersion < CALBEREL.Atlas.Connection.ATClientVersionInfo.Version_91)
                    throw new ArgumentOutOfRangeException(nameof(a_advancedForwardData), "Advanced forward data (AnyDevice) not supported by this server-version");

                // This option is added whenever the block runs, so it is sent as false when only a
                // format was requested.
                ATTCltRoot.AddOptionBool(ref a_strOptions, "AdvancedForwardData", a_advancedForwardData);
                if (a_cnoFormat.HasValue)
                {
                    ATTCltRoot.AddOptionInt(ref a_strOptions, "CnoFormat", (int)a_cnoFormat.Value);
                }
            }

            // The Ex call is used only when an option was added. Otherwise the original call is
            // made.
            if (a_strOptions != null)
            {
                return svc.GetLineFeatureForwardExAsync(a_guidUser, a_sLineAddress, a_virtualLine, a_line, a_strOptions);
            }

            return svc.GetLineFeatureForwardAsync(a_guidUser, a_sLineAddress, a_virtualLine, a_line);
        }

        /// <summary>
        /// Calls 'SetLineFeatureForward'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public void SetLineFeatureForward(ATTForwardDataList a_listForwardData)
        {
            SetLineFeatureForward((string)null, a_listForwardData);
        }

        /// <summary>
        /// Calls 'SetLineFeatureForward'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public void SetLineFeatureForward(string a_sLineAddress, ATTForwardDataList a_listForwardData)
        {
            SetLineFeatureForward(null, a_sLineAddress, a_listForwardData);
        }

        /// <summary>
        /// Calls 'SetLineFeatureForward'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public void SetLineFeatureForward(ATGuid? a_guidUser, string a_sLineAddress, ATTForwardDataList a_listForwardData)
        {
            // Advanced lists are rejected before any connection check. They can only be set
            // through SetLineFeatureForwardAsync, which passes the list object as a whole. A null
            // list passes this check.
            if (a_listForwardData?.Advanced == true)
                throw new ArgumentOutOfRangeException($"{nameof(ATTForwardDataList)} with property {nameof(a_listForwardData.Advanced)}=true not supported. Use {nameof(SetLineFeatureForwardAsync)}");

            ITelephonyRemote svc = GetTelephonyRemote(true);
            int[] arrTypes = null, arrStates = null, arrFlags = null;
            string[] arrForwardNumbers = null, arrCallerNumbers = null;
            // A null or empty list sends null arrays rather than empty arrays.
            if ((a_listForwardData != null) && (a_listForwardData.Count > 0))
            {
                // Count sizes the arrays. Each entry is read by index as ATTForwardData.
                int entryCount = a_listForwardData.Count;
                arrTypes = new int[entryCount];
                arrStates = new int[entryCount];
                arrFlags = new int[entryCount];
                arrForwardNumbers = new string[entryCount];
                arrCallerNumbers = new string[entryCount];
                for (int a = 0; a < entryCount; a++)
                {
                    ATTForwardData f = a_listForwardData[a];
                    arrTypes[a] = (int)(f.Type);
                    arrStates[a] = (int)(f.State);
                    // Flags and Mode are merged into one value. For example, Flags 0x1 and Mode
                    // 0x4 are sent as 0x5.
                    arrFlags[a] = (int)(f.Flags | f.Mode);
                    arrForwardNumbers[a] = f.ForwardNumber.GetCallNumber();
                    arrCallerNumbers[a] = f.CallerNumber.GetCallNumber();
                }
            }
            // The five arrays are parallel: index a in each belongs to the same forward entry.
            svc.SetLineFeatureForward(a_guidUser, a_sLineAddress, arrTypes, arrStates, arrFlags, arrForwardNumbers, arrCallerNumbers, true);
        }

        /// <summary>
        /// Calls 'SetLineFeatureForwardAsync'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public Task SetLineFeatureForwardAsync(ATTForwardDataList a_listForwardData)
        {
            // The list goes to the server as an object, not as flattened arrays, so advanced lists
            // are accepted here.
            var svc = GetTelephonyRemote(true);
            return svc.SetLineFeatureForwardAsync(null, null, null, null, a_listForwardData);
        }

        /// <summary>
        /// Calls 'SetLineFeatureForwardAsync'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public Task SetLineFeatureForwardAsync(string a_sLineAddress, ATTForwardDataList a_listForwardData)
        {
            var svc = GetTelephonyRemote(true);
            return svc.SetLineFeatureForwardAsync(null, a_sLineAddress, null, null, a_listForwardData);
        }

        /// <summary>
        /// Calls 'SetLineFeatureForwardAsync'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public Task SetLineFeatureForwardAsync(ATGuid a_guidUser, string a_sLineAddress, ATTForwardDataList a_listForwardData)
        {
            var svc = GetTelephonyRemote(true);
            ATGuid? a_guidUserLine = null;
            // An empty guid is sent as null, so the server gets "no user" instead of an empty user
            // guid.
            if (!a_guidUser.IsEmptyGuid)
                a_guidUserLine = a_guidUser;
            return svc.SetLineFeatureForwardAsync(a_guidUserLine, a_sLineAddress, null, null, a_listForwardData);
        }

        /// <summary>
        /// Calls 'SetLineFeatureForwardAsync'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public Task SetLineFeatureForwardAsync(ATGuid a_guidVirtualLine, ATTForwardDataList a_listForwardData)
        {
            ITelephonyRemote svc = GetTelephonyRemote(true);
            // Unlike the user overload, the virtual line guid is passed on unchanged even when it
            // is empty.
            return svc.SetLineFeatureForwardAsync(null, null, a_guidVirtualLine, null, a_listForwardData);
        }
        #endregion

        #region GetLineFeatureForwardCaps
        /// <summary>
        /// Calls 'GetLineFeatureForwardCaps'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public void GetLineFeatureForwardCaps(out enumFeatures a_nFeatures, out enumFeatureForwardFlags a_nFlags, out bool a_bReadonly)
        {
            GetLineFeatureForwardCaps((string)null, out a_nFeatures, out a_nFlags, out a_bReadonly);
        }

        /// <summary>
        /// Calls 'GetLineFeatureForwardCaps'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public void GetLineFeatureForwardCaps(string a_sLineAddress, out enumFeatures a_nFeatures, out enumFeatureForwardFlags a_nFlags, out bool a_bReadonly)
        {
            GetLineFeatureForwardCaps(null, a_sLineAddress, out a_nFeatures, out a_nFlags, out a_bReadonly);
        }

        /// <summary>
        /// Calls 'GetLineFeatureForwardCaps'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public void GetLineFeatureForwardCaps(ATGuid? a_guidUser, string a_sLineAddress, out enumFeatures a_nFeatures, out enumFeatureForwardFlags a_nFlags, out bool a_bReadonly)
        {
            ITelephonyRemote svc = GetTelephonyRemote(true);
            int outFeatures, outFlags;
            svc.GetLineFeatureForwardCaps(a_guidUser, a_sLineAddress, out outFeatures, out outFlags, out a_bReadonly, true);
            // Both out values arrive as ints and are cast to their enums without a range check.
            a_nFeatures = (enumFeatures)outFeatures;
            a_nFlags = (enumFeatureForwardFlags)outFlags;
        }

        /// <summary>
        /// Calls 'GetLineFeatureForwardCapsAsync'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public Task<Tuple<enumFeatures, enumFeatureForwardFlags, bool>> GetLineFeatureForwardCapsAsync(ATGuid? a_guidUser, String a_sLineAddress, ATGuid? a_virtualLine, ATGuid? a_line)
        {
            ITelephonyRemote svc = GetTelephonyRemote(true);
            return svc.GetLineFeatureForwardCapsAsync(a_guidUser, a_sLineAddress, a_virtualLine, a_line);
        }
        #endregion

        #region GetLineFeatureConference / SetLineFeatureConference
        /// <summary>
        /// Calls 'GetLineFeatureConference'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public Tuple<ATTConferenceData, string> GetLineFeatureConference(ATGuid? a_guidUser, Tuple<ATTConferenceData, string> a_cachedData = null)
        {
            enumFeatureStates nState;
            bool bReadonly;
            string data;
            // Returns null if the feature is not reported, carries no data, or reports no PIN
            // length and no room or member caps. Otherwise it returns the parsed data with its raw
            // string.
            if (GetLineFeature(a_guidUser, ConferenceLineAddress, enumFeatures.FEATURE_UNKNOWN, out nState, out bReadonly, out data))
            {
                if (data == null)
                    return null;
                // When the raw string is unchanged, the cached tuple instance is returned as is,
                // so callers can detect "no change" by reference.
                if (a_cachedData != null && String.Equals(a_cachedData.Item2, data))
                    return a_cachedData;
                ATTConferenceData attData = new ATTConferenceData(data);
                // A PIN length of zero or less, together with no room caps and no member caps,
                // counts as no conference support.
                if ((attData.PinLength <= 0) && (attData.RoomCaps == enumConferenceRoomCaps.CFRC_UNKNOWN) && (attData.MemberCaps == enumConferenceMemberCaps.CFMC_UNKNOWN))
                    return null;
                return new Tuple<ATTConferenceData, string>(attData, data);
            }
            return null;
        }
        #endregion

        #region AgentLogin / AgentLogoff / GetAgentState / SetAgentState
        /// <summary>
        /// Calls 'AgentLogin'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public void AgentLogin(string a_sAgentID, string a_sAgentPIN)
        {
            AgentLogin((ATGuid?)null, null, a_sAgentID, a_sAgentPIN);
        }

        /// <summary>
        /// Calls 'AgentLogin'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public void AgentLogin(ATGuid? a_guidUser, string a_sLineAddress, string a_sAgentID, string a_sAgentPIN)
        {
            ITelephonyRemote svc = GetTelephonyRemote(true);
            svc.AgentLogin(a_guidUser, a_sLineAddress, a_sAgentID, a_sAgentPIN, true, true);
        }

        /// <summary>
        /// Calls 'AgentLogoff'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public void AgentLogoff(string a_sAgentID)
        {
            AgentLogoff((ATGuid?)null, null, a_sAgentID);
        }

        /// <summary>
        /// Calls 'AgentLogoff'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public void AgentLogoff(ATGuid? a_guidUser, string a_sLineAddress, string a_sAgentID)
        {
            ITelephonyRemote svc = GetTelephonyRemote(true);
            // Logoff uses the same remote AgentLogin call. No PIN is sent, and the fifth argument
            // is false here where AgentLogin passes true.
            svc.AgentLogin(a_guidUser, a_sLineAddress, a_sAgentID, null, false, true);
        }

        /// <summary>
        /// Calls 'GetAgentState'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public enumAgentStates GetAgentState(string a_sAgentID, out bool a_bReadonly)
        {
            return GetAgentState(null, null, a_sAgentID, out a_bReadonly);
        }

        /// <summary>
        /// Calls 'GetAgentState'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public enumAgentStates GetAgentState(ATGuid? a_guidUser, string a_sLineAddress, string a_sAgentID, out bool a_bReadonly)
        {
            ITelephonyRemote svc = GetTelephonyRemote(true);
            int outState;
            svc.GetAgentState(a_guidUser, a_sLineAddress, a_sAgentID, out outState, out a_bReadonly, true);
            // The int from the server is cast to the enum without a range check, so unknown values
            // pass through as they are.
            return (enumAgentStates)outState;
        }

        /// <summary>
        /// Calls 'GetAgentStateEx'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public enumAgentStates GetAgentStateEx(string a_sAgentID, out bool a_bReadonly, out string a_sCurrentAgentID, out string a_sCurrentAgentPIN)
        {
            return GetAgentStateEx(null, null, a_sAgentID, out a_bReadonly, out a_sCurrentAgentID, out a_sCurrentAgentPIN);
        }

        /// <summary>
        /// Calls 'GetAgentStateEx'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public enumAgentStates GetAgentStateEx(ATGuid? a_guidUser, string a_sLineAddress, string a_sAgentID, out bool a_bReadonly, out string a_sCurrentAgentID, out string a_sCurrentAgentPIN)
        {
            ITelephonyRemote svc = GetTelephonyRemote(true);
            int outState;
            svc.GetAgentStateEx(a_guidUser, a_sLineAddress, a_sAgentID, out outState, out a_bReadonly, out a_sCurrentAgentID, out a_sCurrentAgentPIN, true);
            return (enumAgentStates)outState;
        }

        /// <summary>
        /// Calls 'SetAgentState'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public void SetAgentState(string a_sAgentID, enumAgentStates a_nState)
        {
            SetAgentState(null, null, a_sAgentID, a_nState);
        }

        /// <summary>
        /// Calls 'SetAgentState'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public void SetAgentState(ATGuid? a_guidUser, string a_sLineAddress, string a_sAgentID, enumAgentStates a_nState)
        {
            ITelephonyRemote svc = GetTelephonyRemote(true);
            svc.SetAgentState(a_guidUser, a_sLineAddress, a_sAgentID, (int)a_nState, true);
        }

        /// <summary>
        /// Calls 'GetAgentCaps'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public enumAgentStates GetAgentCaps(out bool a_bReadonly)
        {
            return GetAgentCaps(null, null, out a_bReadonly);
        }

        /// <summary>
        /// Calls 'GetAgentCaps'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public enumAgentStates GetAgentCaps(ATGuid? a_guidUser, string a_sLineAddress, out bool a_bReadonly)
        {
            ITelephonyRemote svc = GetTelephonyRemote(true);
            int outState;
            svc.GetAgentCaps(a_guidUser, a_sLineAddress, out outState, out a_bReadonly, true);
            return (enumAgentStates)outState;
        }

        /// <summary>
        /// Calls 'GetAgentCapsAsync'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public Task<Tuple<enumAgentStates, bool>> GetAgentCapsAsync(ATGuid? a_guidUser, String a_sLineAddress, ATGuid? a_virtualLine, ATGuid? a_line)
        {
            ITelephonyRemote svc = GetTelephonyRemote(true);
            return svc.GetAgentCapsAsync(a_guidUser, a_sLineAddress, a_virtualLine, a_line);
        }
        #endregion

        #region AccessCheck
        /// <summary>
        /// Calls 'AccessCheck'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public void AccessCheck(string[] a_arrRights, out bool[] a_arrAccess)
        {
            AccessCheck(null, null, a_arrRights, out a_arrAccess);
        }

        /// <summary>
        /// Calls 'AccessCheck'. See the 'ITelephonyRemote'-member for further infos.
        /// </summary>
        public void AccessCheck(ATGuid? a_guidUser, string a_sLineAddress, string[] a_arrRights, out bool[] a_arrAccess)
        {
            ITelephonyRemote svc = GetTelephonyRemote(true);
            svc.AccessCheck(a_guidUser, a_sLineAddress, a_arrRights, out a_arrAccess, true);
        }
        #endregion

        #region GetLineState
        /// <summary>
        /// Get state of this line.
        /// </summary>
        public Tuple<enumLineStates, enumFeatures> GetLineState()
        {
            return GetLineState(null, null);
        }

        /// <summary>
        /// Get state of this line.
        /// </summary>
        public Tuple<enumLineStates, enumFeatures> GetLineState(ATGuid? a_guidUser, string a_sLineAddress)
        {
            ITelephonyRemote svc = GetTelephonyRemote(true);

            int outFeatures, outState;
            svc.GetLineState(a_guidUser, a_sLineAddress, out outState, out outFeatures, true);
            // The tuple holds the state first and the features second.
            return new Tuple<enumLineStates, enumFeatures>((enumLineStates)outState, (enumFeatures)outFeatures);
        }

        /// <summary>
        /// Get state of this line.
        /// </summary>
        public Tuple<enumLineStates, enumFeatures> GetConferenceLineState()
        {
            // Conference state is read through the fixed virtual conference line address, which
            // this class also uses for conference feature data.
            return GetLineState(null, ConferenceLineAddress);
        }
        #endregion
        #endregion
    }
}

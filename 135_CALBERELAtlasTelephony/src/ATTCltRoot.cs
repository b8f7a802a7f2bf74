using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.Telephony.Softphone;
using Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Xml;

namespace CALBEREL.Atlas.Telephony {
    /// <summary>
    /// Almost all access needs an instance returned from ATTCltRoot.NewConnection or ATTCltRoot.NewSimp
    /// </summary>
    public class ATTCltRoot {
        #region internal members and functions

        private static IATLoggingEx m_logClt = null; // logger for the client assembly
        protected static IATLoggingEx m_logSrv = null; // logger for the service assembly
        private static ServiceClass m_srv = null;       // internal COM service object for static methods
        private static PhoneSnapShotClass m_enumSnapShot = null;       // internal COM service object for static methods

        protected ATTCltRoot() {
        }

        internal static IATLoggingEx Log {
            get {
                // The service logger, once set, always takes precedence over the client logger,
                // which is created lazily on first use.
                if (m_logSrv != null) return m_logSrv;
                if (m_logClt == null) {
                    IATLog logCltOld = ATLogFactory.GetOrCreateSharedLog("Telephony", "Telephony.LogCategory.Client", "Telephony.LogCategory.Client", ATLogLevelCategory.Common);
                    m_logClt = new ATLogBridgeToATLoggingEx(logCltOld);
                }
                return m_logClt;
            }
        }

    #endregion
    // ***********************************************************************
    #region service gateways
        /// <summary>
        /// Returns the ICnoService object of the corresponding IntCltConnection if ILineConnection is IntCltAccess. Else returns the internal COM object from the global connection Services.CnoServiceRaw or the one from the ILineConnection otherwise.
        /// </summary>
        /// <param name="a_line">The IATLineAccess - if null or not of expected type, the global COM object is returned</param>
        /// <returns>The service object or null on error</returns>
        public static CnoServiceClass GetCnoService(IATTLineBase a_line = null, bool a_forceLine = false) {
            // With a_forceLine the global service is never used as a fallback, so the result is
            // null when the line has none or is not an ILineConnection.
            CnoServiceClass srv = null;
            ILineConnection lineCon = a_line as ILineConnection;
            if (lineCon != null) {
                srv = lineCon.CnoService;
            }
            if (srv == null && !a_forceLine) {
                srv = Services.CnoServiceRaw;
            }
            return srv;
        }
        /// <summary>
        /// Key is the call state value and the array index is the WeightCallStateMode value: index
        /// 0 for PreferSignalling, index 1 for PreferConnected. All weights above 2 differ by at
        /// least 5 in either column, so the -2..+1 flag adjustment in WeightCallState never
        /// reorders two states.
        /// </summary>
        internal static readonly IReadOnlyDictionary<int, int[]> m_weights = new Dictionary<int, int[]>() {
            {  0, new[] {  0,  0 } },  // default
            {512, new[] {  1,  1 } },  // QUEUED
            {  2, new[] {115, 95 } },  // CONNECTED
            {  4, new[] { 60, 60 } },  // PROCEEDING
            {  8, new[] { 65, 65 } },  // IDLE
            { 16, new[] {100,100 } },  // DISCONNECTED
            { 32, new[] { 40, 40 } },  // OFFERING
            {128, new[] { 70, 70 } },  // ACCEPTED
            {  1, new[] { 10, 10 } },  // ONHOLD
            {256, new[] { 15, 15 } },  // ONHOLDPENDCONF
            { 64, new[] { 20, 20 } },  //  ONHOLDPENDCONN
            {2097152, new[]{110, 90} } // CONFSP_CONFERENCED
        };

    //Factory Function
        #region object factory functions
        /// <summary>
        /// Access point to create a new ATT connection.
        /// This interface lets you connect with Telephony.
        /// This constructor does not enable any events.
        /// You should use this constructor only in combination with IATTLine.Addressing.
        /// </summary>
        /// <returns>The new connection (must be disposed after use)</returns>
        public static IATTConnection NewConnection(IUnityContainer a_unity, IATLog a_logger = null) {
            Log.WriteLine("CALBEREL.Atlas.Telephony.ATTCltRoot.NewConnection", "creating new IntCltConnection");
            return new IntCltConnection(a_unity, ATTLicense.Null, null, a_logger);
        }
        /// <summary>
        /// Access point to create a new ATT connection.
        /// This interface lets you connect with Telephony.
        /// This constructor does not enable any events.
        /// You should use this constructor only in combination with IATTLine.Addressing.
        /// </summary>
        /// <param name="a_lic">The license to be checked</param>
        /// <returns>The new connection</returns>
        public static IATTConnection NewConnection(IUnityContainer a_unity, ATTLicense a_lic, IATLog a_logger = null) {
            Log.WriteLine("CALBEREL.Atlas.Telephony.ATTCltRoot.NewConnection", "creating new IntCltConnection");
            return new IntCltConnection(a_unity, a_lic, null, a_logger);
        }
        /// <summary>
        /// Access point to create a new ATT connection
        /// This interface lets you connect with Telephony.
        /// This constructor is for an additional IATTConnection.
        /// There are only a few functions allowed on the new connection.
        /// </summary>
        /// <param name="a_lic">The license to be checked</param>
        /// <param name="a_properties">some ini settings</param>
        /// <returns>The new connection</returns>
        public static IATTConnection NewConnection(IUnityContainer a_unity, ATTLicense a_lic, Hashtable a_properties, IATLog a_logger = null) {
            Log.WriteLine("CALBEREL.Atlas.Telephony.ATTCltRoot.NewConnection", "creating new IntCltConnection");
            return new IntCltConnection(a_unity, a_lic, a_properties, a_logger);
        }
        /// <summary>
        /// Access point to create a new ATT connection with hash based properties.
        /// </summary>
        /// <param name="a_properties">Hash of properties</param>
        /// <returns></returns>
        public static IATTConnection NewConnection(IUnityContainer a_unity, IReadOnlyDictionary<string, string> a_properties, IATLog a_logger = null) {
            Log.WriteLine("CALBEREL.Atlas.Telephony.ATTCltRoot.NewConnection", "creating new IntCltConnection");
            var properties = new Hashtable();
            // Keys of the source dictionary are unique, so Hashtable.Add cannot meet a duplicate
            // here; a null dictionary gives an empty property set.
            if (a_properties != null) a_properties.ForEach(x => properties.Add(x.Key, x.Value));
            return new IntCltConnection(a_unity, ATTLicense.Null, properties, a_logger);
        }
        /// <summary>
        /// Access point to create a new, disconnected ATT connection.
        /// This interface lets you connect with Telephony.
        /// This constructor does not enable any events.
        /// You should use this constructor only in combination with IATTLine.Addressing.
        /// </summary>
        /// <returns>The new connection (must be disposed after use)</returns>
        public static IATTConnection NewAuxConnection(IUnityContainer a_unity, IATLog a_logger = null) {
            Log.WriteLine("CALBEREL.Atlas.Telephony.ATTCltRoot.NewAuxConnection", "creating new IntCltConnection");
            var properties = new Hashtable();
            // false.ToString() yields "False", which the boolean option readers accept through
            // Boolean.TryParse.
            properties.Add("EnableCTI", false.ToString());
            return new IntCltConnection(a_unity, ATTLicense.Null, properties, a_logger);
        }
        /// <summary>
        /// Access point to create a new simple telephony connection.
        /// This interface lets you connect with Telephony but does not provide call functionality.
        /// This constructor does not enable any events.
        /// This object is not senseful for productive use.
        /// </summary>
        /// <returns>The new connection</returns>
        public static IATTSimple NewSimpleTel(IUnityContainer a_unity, Boolean a_enableEvents, ATTLicense a_lic) {
            Log.WriteLine("CALBEREL.Atlas.Telephony.ATTCltRoot.NewSimpleTel", "creating new IntSimple");
            return new IntSimple(a_unity, null, a_enableEvents, null, a_lic);
        }
        /// <summary>
        /// Access point to create a new simple telephony connection.
        /// This interface lets you connect with Telephony but does not provide call functionality.
        /// This constructor does not enable any events.
        /// This object is not senseful for productive use.
        /// </summary>
        /// <returns>The new connection</returns>
        public static IATTSimpleConnection NewSimpleConnection(IUnityContainer a_unity, bool a_enableEvents, bool a_oneBackgroundThread, ATTLicense a_lic) {
            Log.WriteLine("CALBEREL.Atlas.Telephony.ATTCltRoot.NewSimpleConnection", "creating new IntSimpleConnection");
            // A single background thread only applies when events are enabled, so it is forced off
            // otherwise.
            if (!a_enableEvents) a_oneBackgroundThread = false;
            return new IntSimpleConnection(a_unity, a_enableEvents, a_oneBackgroundThread, a_lic);
        }
        #endregion
    #endregion
    // ***********************************************************************
    #region helper functions
        /// <summary>
        /// Formats the call history of a serialized call with the informatio of the call party independend reason.
        /// This method is compatible with previous releases and uses the phone snapshot of the line.
        /// </summary>
        /// <param name="a_snapShot">The serialized call</param>
        /// <param name="a_throw">Decides weather to raise an excpetion on error</param>
        /// <param name="uiFormat">Decides weather to get the UI format or the debug format</param>
        /// <param name="culture">optional: culture to convert the event id into text form.</param>
        /// <returns>The call history as string</returns>
        public static string FormatCallHistory(ATTCallSerial a_snapShot, Boolean a_uiFormat = true, CultureInfo a_culture = null, bool a_throw = false) {
            // A null argument throws even when a_throw is false; only errors inside the try block
            // respect a_throw.
            if (a_snapShot == null) {
                throw new ArgumentNullException(nameof(a_snapShot));
            }
            try {
                Services.VerifyCoInit();
                // The service object is created lazily, after COM initialisation has been
                // verified, and then shared by all callers.
                if (m_srv == null) m_srv = new ServiceClass();
                var lineParty = a_snapShot.LineParty;
                var partnerParty = a_snapShot.PartnerParty;
                var redirectingParty = a_snapShot.RedirectingParty;
                var redirectionParty = a_snapShot.RedirectionParty;
                // create options string
                if (a_culture == null) a_culture = ATResourceServices.CurrentResourceCultureInfo;
                String options = null;
                // The culture becomes a Win32 language id. "Format=1" is added only for UI format;
                // the debug format omits the key.
                AddOptionInt(ref options, "Language", ATResourceServices.Culture_to_Win32LangID(a_culture));
                if (a_uiFormat) AddOptionInt(ref options, "Format", 1);
                // format string
                return m_srv.CallHistory2Text4(
                    a_snapShot.LineAddressNumber.GetCnoServiceNumberHash(),
                    lineParty.GetCnoServiceNumberHash(),
                    partnerParty.GetCnoServiceNumberHash(),
                    (Int32)a_snapShot.StateHistory,
                    (Int32)a_snapShot.FlagsHistory,
                    redirectingParty.GetCnoServiceNumberHash(),
                    (Int32) ATTCallParty.GetReason(redirectingParty),
                    redirectionParty.GetCnoServiceNumberHash(),
                    (Int32) ATTCallParty.GetReason(redirectionParty),
                    options
                );
            } catch (Exception x) {
                if (a_throw) throw new ATTCallException(Services.CreateFormatString(x.Message), x);
            }
            // Without a_throw, any failure is swallowed and an empty string is returned.
            return string.Empty;
        }
        /// <summary>
        /// Formats the call history of a call object with the informatio of the call party independend reason.
        /// </summary>
        /// <param name="a_call">The call</param>
        /// <param name="a_throw">Decides weather to raise an excpetion on error</param>
        /// <param name="uiFormat">Decides weather to get the UI format or the debug format</param>
        /// <param name="culture">optional: culture to convert the event id into text form.</param>
        /// <returns>The call history as string</returns>
        public static string FormatCallHistory(IATTCall a_call, Boolean a_uiFormat = true, CultureInfo a_culture = null, bool a_throw = false) {
            if (a_call == null) {
                throw new ArgumentNullException(nameof(a_call));
            }
            try {
                Services.VerifyCoInit();
                if (m_srv == null) m_srv = new ServiceClass();
                // create options string
                if (a_culture == null) a_culture = ATResourceServices.CurrentResourceCultureInfo;
                String options = null;
                AddOptionInt(ref options, "Language", ATResourceServices.Culture_to_Win32LangID(a_culture));
                if (a_uiFormat) AddOptionInt(ref options, "Format", 1);
                // format string
                var lineParty = a_call.CallParty(enumCallNumbers.CN_LINE);
                var partnerParty = a_call.CallParty(enumCallNumbers.CN_PARTNER);
                var redirectingParty = a_call.CallParty(enumCallNumbers.CN_REDIRECTING);
                var redirectionParty = a_call.CallParty(enumCallNumbers.CN_REDIRECTION);
                return m_srv.CallHistory2Text4(
                    a_call.Line.AddressNumber.GetCnoServiceNumberHash(),
                    lineParty.GetCnoServiceNumberHash(),
                    partnerParty.GetCnoServiceNumberHash(),
                    (Int32)a_call.StateHistory,
                    (Int32)a_call.FlagsHistory,
                    redirectingParty.GetCnoServiceNumberHash(),
                    (Int32)redirectingParty.Reason,
                    redirectionParty.GetCnoServiceNumberHash(),
                    (Int32) redirectionParty.Reason,
                    options
                );
            } catch (Exception x) {
                if (a_throw) throw new ATTCallException(Services.CreateFormatString(x.Message), x);
            }
            return string.Empty;
        }
        public static Tuple<ATTCallParty, enumCallStateFlags, Int32> FindMostInterestingCallHistory(ATTCallSerial a_snapShot) {
            // A null snapshot or call yields null rather than throwing.
            return a_snapShot == null ? null : FindMostInterestingCallHistory(a_snapShot.LineAddressNumber, a_snapShot.StateHistory, a_snapShot.FlagsHistory, a_snapShot.GetCallPartyAll());
        }
        public static Tuple<ATTCallParty, enumCallStateFlags, Int32> FindMostInterestingCallHistory(IATTCall a_call) {
            return a_call == null ? null : FindMostInterestingCallHistory(a_call.Line.AddressNumber, a_call.StateHistory, a_call.FlagsHistory, a_call.GetCallPartyAll());
        }
        public static Tuple<ATTCallParty, enumCallStateFlags, Int32> FindMostInterestingCallHistory(ATTCallNumber a_lineAddress, enumCallStates a_callState, enumCallStateFlags a_callFlags, IReadOnlyList<ATTCallParty> a_callPartys) {
            // A null line address or party list yields null, and so does any path below that finds
            // no party; callers must handle null.
            if (a_lineAddress == null || a_callPartys == null) return null;
            // Only parties with a non-empty number count. callPartyCaller is the last CALLING
            // entry and callPartyCalled the first CALLING entry, while callPartyCalling is the
            // last CALLED entry; the later code relies on these exact selections, not on the
            // variable names.
            var callPartyCaller            = a_callPartys.Where(p => p.PartyType == enumCallNumbers.CN_PARTNER          && !ATTCallNumber.IsNullOrEmpty(p.Number)).LastOrDefault();
            var callPartyCalled            = a_callPartys.Where(p => p.PartyType == enumCallNumbers.CN_PARTNER          && !ATTCallNumber.IsNullOrEmpty(p.Number)).FirstOrDefault();
            var callPartyCalling           = a_callPartys.Where(p => p.PartyType == enumCallNumbers.CN_LINE           && !ATTCallNumber.IsNullOrEmpty(p.Number)).LastOrDefault();
            var callPartyRedirecting       = a_callPartys.Where(p => p.PartyType == enumCallNumbers.CN_REDIRECTING      && !ATTCallNumber.IsNullOrEmpty(p.Number)).LastOrDefault();
            var callPartyRedirection       = a_callPartys.Where(p => p.PartyType == enumCallNumbers.CN_REDIRECTION      && !ATTCallNumber.IsNullOrEmpty(p.Number)).LastOrDefault();

            // callPartyCalled cannot be null here: it is the first match of the same filter whose
            // last match is callPartyCaller, so a non-null callPartyCaller implies a non-null
            // callPartyCalled. Because && binds tighter than ||, the bracket reads "no redirection
            // party, or (SET_CALLED_PARTY is set and the redirection number differs from the
            // caller)".
            if (callPartyCaller != null && callPartyCaller != callPartyCalled && callPartyCalled.Number != callPartyCaller.Number && (callPartyRedirection == null || (a_callFlags & enumCallStateFlags.CALLSTATEFLAG_SET_CALLED_PARTY) != 0 && !Object.Equals(callPartyRedirection.Number, callPartyCaller.Number))) {
                // The real caller may be known, but has not yet been set as redirection party (i.e. the final destination of the call).
                // If the final destination has not been set, use its number. Set its reason to "no reason" (for outgoing calls, nobody redirected it).
                callPartyRedirection = new ATTCallParty(enumCallNumbers.CN_REDIRECTION, callPartyCaller.Number, callPartyCaller.Name, FindReasonTo(a_callFlags, enumCallStateFlags.CALLPARTYREASON_UNKNOWN)) {ExternalName = callPartyCaller.ExternalName};
            }

            // The third tuple item is 1 only for an inbound call that is still dialing or offering
            // and has a redirection party; every other result carries 0.
            if ((a_callFlags & enumCallStateFlags.CSA_INCALL) != 0) {
                if ((a_callState & (enumCallStates.CS_DIALING | enumCallStates.CS_SIGNALLING)) != 0 && callPartyRedirection != null) {
                    // There may already be information for the destination, but the call has not yet been accepted. 
                    // In this case, callPartyRedirecting information cannot be fully retrieved and is thus discarded.
                    return Tuple.Create(callPartyRedirection, FindReasonTo(a_callFlags, callPartyRedirection.Reason), 1);
                } else if (callPartyCalling != null && callPartyCalling.Number != a_lineAddress) {
                    // Source of the call is (already) known, no interest in the destination throw.
                    // Third Party Call (i.e.an agent is triggering a call from two customers) most likely reports the customer the agent forwarded the call to.
                    if (callPartyRedirecting != null && callPartyRedirecting.Number == callPartyCalling.Number) {
                        // The call has already been distributed/offered/redirected to the line: callPartyRedirecting is then reported as list owner.
                        return Tuple.Create(callPartyRedirecting, FindReasonFrom(a_callFlags, callPartyRedirecting.Reason), 0);
                    } else {
                        // The call has not yet reached the line; callPartyCalling is then reported; or there is no list owner
                        return Tuple.Create(callPartyCalling, FindReasonFrom(a_callFlags, callPartyCalling.Reason), 0);
                    }
                } else if (callPartyRedirecting != null) {
                    // Source of the call is unknown, but redirecting/distribution information is available
                    return Tuple.Create(callPartyRedirecting, FindReasonFrom(a_callFlags, callPartyRedirecting.Reason), 0);
                }
            } else if ((a_callFlags & enumCallStateFlags.CSA_OUTCALL) != 0 && callPartyRedirection != null) {
                // Outbound call: callPartyRedirection contains the resource that was used for the call (if available), as well as the destination.
                return Tuple.Create(callPartyRedirection, FindReasonTo(a_callFlags, callPartyRedirection.Reason), 0);
            }
            // Reached for calls flagged neither inbound nor outbound, outbound calls without a
            // redirection party, and inbound calls where none of the parties qualified.
            return null;
        }

        /// <summary>
        /// The party's own reason wins; the call flags are used only when the party's masked reason
        /// bits are zero. The result always carries SET_CALLING_PARTY, so callers can tell it came
        /// from the "from" side.
        /// </summary>
        private static enumCallStateFlags FindReasonFrom(enumCallStateFlags a_callFlags, enumCallStateFlags a_partyReason) {
            enumCallStateFlags reason = a_partyReason & ( (enumCallStateFlags.CSA_REASON_MASK | enumCallStateFlags.CSA_REASON2_MASK) ^ enumCallStateFlags.CSA_REASON2_MASK);
            if (reason == 0) {
                reason = a_callFlags & ((enumCallStateFlags.CSA_REASON_MASK | enumCallStateFlags.CSA_REASON2_MASK) ^ enumCallStateFlags.CSA_REASON2_MASK);
            }
            return reason | enumCallStateFlags.CALLSTATEFLAG_SET_CALLING_PARTY;
        }
        /// <summary>
        /// Mirror of FindReasonFrom for the destination side: the party's reason first, then the
        /// call flags, always combined with SET_CALLED_PARTY.
        /// </summary>
        private static enumCallStateFlags FindReasonTo(enumCallStateFlags a_callFlags, enumCallStateFlags a_partyReason) {
            enumCallStateFlags reason = a_partyReason & ( (enumCallStateFlags.CSA_REASON_MASK | enumCallStateFlags.CSA_REASON2_MASK) ^ enumCallStateFlags.CSA_REASON_MASK);
            if (reason == 0) {
                reason = a_callFlags & ((enumCallStateFlags.CSA_REASON_MASK | enumCallStateFlags.CSA_REASON2_MASK) ^ enumCallStateFlags.CSA_REASON_MASK);
            }
            return reason | enumCallStateFlags.CALLSTATEFLAG_SET_CALLED_PARTY;
        }

        /// <summary>
        /// Converts an enumeration value to string using the resources of Telephony Client and Service
        /// </summary>
        /// <param name="a_value">The value to convert</param>
        /// <returns>The enum description as string</returns>
        public static string EnumToString(object a_value) {
            // Values that convert to Int32 always go through the resource lookup, which does not
            // throw; only values that fail the conversion fall back to ToString. Null yields "".
            try {
                if (a_value != null)
                    return EnumToString(Convert.ToInt32(a_value), a_value.GetType().Name);
            } catch { }
            try {
                if (a_value != null)
                    return a_value.ToString();
            } catch { }
            return "";
        }
        /// <summary>
        /// Converts an enumeration value to string using the resources of Telephony Client and Service
        /// </summary>
        /// <param name="a_value">The value to convert</param>
        /// <param name="a_enumName">The name of the enumeration the value belongs to</param>
        /// <returns>The enum description as string</returns>
        public static string EnumToString(int a_value, string a_enumName) {
            try {
                PhoneSnapShotClass srv = m_enumSnapShot;
                if (srv == null) {
                    // The snapshot object is created on the MTA and cached in a static field for
                    // later lookups.
                    srv = Services.InvokeOnMTA(Services.CreatePhoneSnapShotClass);
                    m_enumSnapShot = srv;
                }
                return srv.get_EnumString(a_value, a_enumName);
            } catch {
            }
            // Unresolved values are shown in hexadecimal, e.g. 255 gives "0xff".
            return "0x" + a_value.ToString("x");
        }

        #endregion
    // ***********************************************************************
    #region constants

        public static string AnonymousPartnerNumberString {
            get { return ResX.Ids_AnonymousCallerId; }
        }
        public static ATResourceString AnonymousPartnerNumber {
            get { return ResX.Ids_AnonymousCallerIdObj; }
        }
        public static string AnonymousPartnerNameString {
            get { return ResX.Ids_AnonymousCallerName; }
        }
        public static ATResourceString AnonymousPartnerName {
            get { return ResX.Ids_AnonymousCallerNameObj; }
        }

        static readonly Dictionary<long,AsyncOperation> m_async = new Dictionary<long,AsyncOperation>();
        public const string AsyncKey = "async";
        /// <summary>
        /// The guid length is measured once from an empty guid's text. AsyncCallKeyFullLength adds
        /// the length of "call" to it.
        /// </summary>
        static int m_lenAsyncCallKey = ATGuid.EmptyGuid().ToString().Length;
        public static string AsyncLineKey { get { return "line"; } }
        public static string AsyncPhoneKey { get { return "phone"; } }
        public static string AsyncAgentKey { get { return "agent"; } }
        public static string AsyncCallKey { get { return "call"; } }
        public static int AsyncCallKeyFullLength { get { return m_lenAsyncCallKey + AsyncCallKey.Length; } }
        public static int AsyncCallKeyGuidLength { get { return m_lenAsyncCallKey; } }
        /// <summary>
        /// Dictionary.Add throws if an operation with the same key is already registered, so keys
        /// must be unique until popped.
        /// </summary>
        internal static void PushAsyncOperation(AsyncOperation a_operation) {
            lock (m_async) {
                m_async.Add(a_operation.Key, a_operation);
            }
        }
        /// <summary>
        /// The data must be "async" followed by a decimal key, e.g. "async42" looks up key 42.
        /// Int64.Parse throws on a non-numeric remainder. Unlike PopAsyncOperation, this leaves the
        /// entry registered.
        /// </summary>
        internal static AsyncOperation GetAsyncOperation(string a_sAsyncData) {
            if (!a_sAsyncData.StartsWith(ATTCltRoot.AsyncKey))
                return null;
            long nKey = Int64.Parse(a_sAsyncData.Substring(ATTCltRoot.AsyncKey.Length));
            lock (m_async) {
                AsyncOperation op;
                if (m_async.TryGetValue(nKey, out op)) {
                    return op;
                }
            }
            return null;
        }

        internal static AsyncOperation PopAsyncOperation(string a_sAsyncData) {
            if (!a_sAsyncData.StartsWith(ATTCltRoot.AsyncKey))
                return null;
            long nKey = Int64.Parse(a_sAsyncData.Substring(ATTCltRoot.AsyncKey.Length));
            return PopAsyncOperation(nKey);
        }

        /// <summary>
        /// Removes the entry under the same lock as the lookup, so only one caller can receive a
        /// given operation.
        /// </summary>
        internal static AsyncOperation PopAsyncOperation(long a_key) {
            lock (m_async) {
                AsyncOperation op;
                if (m_async.TryGetValue(a_key, out op)) {
                    m_async.Remove(a_key);
                    return op;
                }
            }
            return null;
        }
    #endregion
    // ***********************************************************************
    #region option handling
        public static Hashtable ParseStreamCfg(string a_streamCfg) {
            return ParseStreamCfg(a_streamCfg, null, true);
        }
        /// <summary>
        /// Always returns a hashtable, empty for null, blank or unparseable input. Parse errors are
        /// logged and whatever attributes were read before the error are kept.
        /// </summary>
        public static Hashtable ParseStreamCfg(string a_streamCfg, string a_node, Boolean a_bDefaultNode) {
            Hashtable optHash = new Hashtable();
            if (a_streamCfg == null)
                return optHash;
            try {
                string sList = a_streamCfg.TrimStart(new char[] { ' ' });
                if (sList.Length == 0)
                    return optHash;
                // Every bracket in the text is replaced, not only the leading one, e.g. "[Cfg
                // a=\"1\"]" becomes "<Cfg a=\"1\">". A missing end tag does not matter because
                // reading stops after the first matching element.
                if (sList[0] == '[') {
                    sList = sList.Replace('[', '<');
                    sList = sList.Replace(']', '>');
                }
                // Bare attribute lists are wrapped only when a_bDefaultNode is true, e.g. `a="1"
                // b="2"` becomes `<Dummy a="1" b="2"></Dummy>`. A null a_node is set to the
                // wrapper name so the element filter below still matches it.
                if (sList[0] != '<') {
                    if (!a_bDefaultNode)
                        return optHash;
                    if (a_node == null)
                        a_node = "Dummy";
                    sList = string.Format("<{0} {1}></{2}>", a_node, sList, a_node);
                }
                // DTD processing is prohibited and no resolver is set, so the text cannot pull in
                // external resources.
                XmlTextReader xmlRead = new XmlTextReader(sList, XmlNodeType.Element, new XmlParserContext(null, null, "", XmlSpace.None));
                xmlRead.DtdProcessing = DtdProcessing.Prohibit;
                xmlRead.XmlResolver = null;
                while (xmlRead.Read()) {
                    if (xmlRead.IsStartElement()) {
                        // Only the first start element whose name matches a_node, compared
                        // case-insensitively, contributes attributes; with a null a_node the first
                        // element is used.
                        if (a_node != null && xmlRead.Name.ToLower() != a_node.ToLower())
                            continue;
                        while (xmlRead.MoveToNextAttribute()) {
                            // Names and values are trimmed; a failure on one attribute skips only
                            // that attribute.
                            try { optHash[xmlRead.Name.Trim()] = xmlRead.Value.Trim(); } catch { }
                        }
                        break;
                    }
                }
            } catch ( Exception x ) {
                Log.LOG_ERROR("CALBEREL.Atlas.Telephony.ATTCltRoot.ParseStreamCfg", ResX.Ids_Ex_ParseStreamCfgObj(a_streamCfg, x));
            }
            return optHash;
        }

        /// <summary>
        /// Adds a string value to an option string.
        /// </summary>
        /// <param name="a_options">Options to add the value to</param>
        /// <param name="a_name">The value name</param>
        /// <param name="a_value">The value to add</param>
        public static void AddOptionString(ref String a_options, string a_name, string a_value) {
            Services.WriteProfileString(ref a_options, null, a_name, a_value);
        }
        /// <summary>
        /// Adds a string value to an option string with a defined section name (for connection properties).
        /// </summary>
        /// <param name="a_options">Options to add the value to</param>
        /// <param name="a_section">The section name</param>
        /// <param name="a_name">The value name</param>
        /// <param name="a_value">The value to add</param>
        public static void AddOptionString(ref String a_options, string a_section, string a_name, string a_value) {
            Services.WriteProfileString(ref a_options, a_section, a_name, a_value);
        }
        /// <summary>
        /// Converts an integer value and adds it to an option string.
        /// </summary>
        /// <param name="a_options">Options to add the value to</param>
        /// <param name="a_name">The value name</param>
        /// <param name="a_value">The value to add</param>
        public static void AddOptionInt(ref String a_options, string a_name, Int32 a_value) {
            Services.WriteProfileString(ref a_options, null, a_name, a_value.ToString());
        }
        /// <summary>
        /// Converts an integer value and adds it to an option string with a defined section name (for connection properties).
        /// </summary>
        /// <param name="a_options">Options to add the value to</param>
        /// <param name="a_section">The section name</param>
        /// <param name="a_name">The value name</param>
        /// <param name="a_value">The value to add</param>
        public static void AddOptionInt(ref String a_options, string a_section, string a_name, Int32 a_value) {
            Services.WriteProfileString(ref a_options, a_section, a_name, a_value.ToString());
        }
        /// <summary>
        /// Converts a boolean value and adds it to an option string.
        /// </summary>
        /// <param name="a_options">Options to add the value to</param>
        /// <param name="a_name">The value name</param>
        /// <param name="a_value">The value to add</param>
        public static void AddOptionBool(ref String a_options, string a_name, Boolean a_value) {
            Services.WriteProfileString(ref a_options, null, a_name, a_value ? "1" : "0");
        }
        /// <summary>
        /// Converts a boolean value and adds it to an option string with a defined section name (for connection properties).
        /// </summary>
        /// <param name="a_options">Options to add the value to</param>
        /// <param name="a_section">The section name</param>
        /// <param name="a_name">The value name</param>
        /// <param name="a_value">The value to add</param>
        public static void AddOptionBool(ref String a_options, string a_section, string a_name, Boolean a_value) {
            Services.WriteProfileString(ref a_options, a_section, a_name, a_value ? "1" : "0");
        }

        public static void AddOptionSection(ref String a_options, string a_sectionname, string a_sectionoptions) {
            // An empty section name or empty section body leaves the options unchanged.
            if (String.IsNullOrEmpty(a_sectionname) || String.IsNullOrEmpty(a_sectionoptions)) return;
            if (a_options == null) {
                a_options = "";
            }
            // The CRLF separator is added only after existing text, e.g. "x=1" plus section "S"
            // with "a=1" gives "x=1\r\n[S]\r\na=1". The body is appended as given, without a
            // trailing line break.
            if (a_options.Length > 0) {
                a_options = a_options + "\r\n";
            }
            a_options = a_options + "[" + a_sectionname + "]\r\n";
            a_options = a_options + a_sectionoptions;
        }

        /// <summary>
        /// Gets an option value from an option string.
        /// </summary>
        /// <typeparam name="T">The type of the function</typeparam>
        /// <param name="a_options">The option string</param>
        /// <param name="a_name">The value name</param>
        /// <param name="a_getDefaultValue">A function to retrieve the default value.</param>
        /// <returns>The value crumbled from the container</returns>
        public static T GetOptionValue<T>(object a_options, string a_name, Func<T> a_getDefaultValue = null, CALBEREL.Atlas.Log.IATLog a_log = null) {
            return GetOptionValue<T>(a_options, null, a_name, a_getDefaultValue, a_log);
        }
        /// <summary>
        /// Gets an option value from an option string.
        /// </summary>
        /// <typeparam name="T">The type of the function</typeparam>
        /// <param name="a_options">The option string</param>
        /// <param name="a_section">The optional section name</param>
        /// <param name="a_name">The value name</param>
        /// <param name="a_getDefaultValue">A function to retrieve the default value.</param>
        /// <returns>The value crumbled from the container</returns>
        public static T GetOptionValue<T>(object a_options, string a_section, string a_name, Func<T> a_getDefaultValue = null, CALBEREL.Atlas.Log.IATLog a_log = null) {
            // A non-string container or a missing value yields the default. A value that fails
            // conversion is logged as a warning and also yields the default. The default factory
            // runs only in these cases; without one, default(T) is returned.
            string value;
            string container = a_options as string;
            if (container != null) {
                value = Services.ReadProfileString(container, a_section, a_name, null);
                if (value != null) {
                    T ret;
                    if (ConvertValue(value, out ret)) {
                        a_log?.TRACE(() => $"Option: {a_section}:{a_name}={ret}");
                        return ret;
                    } else {
                        a_log?.WARNING(() => $"Option: Convert of {a_section}:{a_name}={value} failed");
                    }
                }
            }
            return a_getDefaultValue != null ? a_getDefaultValue.Invoke() : default(T);
        }
        /// <summary>
        /// Check whether a section exists in an option string.
        /// </summary>
        /// <param name="a_options">The option string</param>
        /// <param name="a_section">The optional section name</param>
        /// <returns>true, if the section exists, otherwise false.</returns>
        public static bool HasOptionSection(object a_options, string a_section) {
            string container = a_options as string;
            return (container != null) && Services.HasProfileSection(container, a_section);
        }
        public static HashSet<string> GetOptionSectionNames(object a_options, string a_section) {
            string container = a_options as string;
            return (container != null) ? Services.GetProfileSectionNames(container, a_section) : null;
        }
        /// <summary>
        /// Gets an option value from an option string.
        /// </summary>
        /// <param name="a_options">The option string</param>
        /// <param name="a_name">The value name</param>
        /// <param name="a_defaultvalue">The retrieved value or default value</param>
        /// <returns>The value crumbled from the container</returns>
        public static string GetOptionString(object a_options, string a_name, string a_defaultvalue = null) {
            return GetOptionString(a_options, null, a_name, a_defaultvalue);
        }
        /// <summary>
        /// Gets an option value from an option string.
        /// </summary>
        /// <param name="a_options">The option string</param>
        /// <param name="a_section">The optional section name</param>
        /// <param name="a_name">The value name</param>
        /// <param name="a_defaultvalue">The retrieved value or default value</param>
        /// <returns>The value crumbled from the container</returns>
        public static string GetOptionString(object a_options, string a_section, string a_name, string a_defaultvalue) {
            string container = a_options as string;
            if (container == null) {
                return a_defaultvalue;
            }
            return Services.ReadProfileString(container, a_section, a_name, a_defaultvalue);
        }
        /// <summary>
        /// Gets an option value from an option string.
        /// </summary>
        /// <param name="a_options">The option string</param>
        /// <param name="a_name">The value name</param>
        /// <param name="a_defaultvalue">The retrieved value or default value</param>
        /// <returns>The value crumbled from the container</returns>
        public static Int32 GetOptionInt(object a_options, string a_name, Int32 a_defaultvalue = 0) {
            return GetOptionInt(a_options, null, a_name, a_defaultvalue);
        }
        /// <summary>
        /// Gets an option value from an option string.
        /// </summary>
        /// <param name="a_options">The option string</param>
        /// <param name="a_section">The optional section name</param>
        /// <param name="a_name">The value name</param>
        /// <param name="a_defaultvalue">The retrieved value or default value</param>
        /// <returns>The value crumbled from the container</returns>
        public static Int32 GetOptionInt(object a_options, string a_section, string a_name, Int32 a_defaultvalue) {
            // The default's own text serves as the fallback, so a missing option converts back to
            // a_defaultvalue. Values may be decimal or "0x" hexadecimal.
            string value = GetOptionString(a_options, a_section, a_name, a_defaultvalue.ToString());
            Int32 ret;
            return ConvertValue<Int32>(value, out ret) ? ret : a_defaultvalue;
        }
        /// <summary>
        /// Gets an option value from an option string.
        /// </summary>
        /// <param name="a_options">The option string</param>
        /// <param name="a_name">The value name</param>
        /// <param name="a_defaultvalue">The retrieved value or default value</param>
        /// <returns>The value crumbled from the container</returns>
        public static Boolean GetOptionBool(object a_options, string a_name, Boolean a_defaultvalue = false) {
            return GetOptionBool(a_options, null, a_name, a_defaultvalue);
        }
        /// <summary>
        /// Gets an option value from an option string.
        /// </summary>
        /// <param name="a_options">The option string</param>
        /// <param name="a_section">The optional section name</param>
        /// <param name="a_name">The value name</param>
        /// <param name="a_defaultvalue">The retrieved value or default value</param>
        /// <returns>The value crumbled from the container</returns>
        public static Boolean GetOptionBool(object a_options, string a_section, string a_name, Boolean a_defaultvalue) {
            // The fallback is "True" or "False", which Boolean.TryParse reads back. Stored values
            // "1" and "0" also work through the integer path.
            string value = GetOptionString(a_options, a_section, a_name, a_defaultvalue.ToString());
            Boolean ret;
            return ConvertValue<Boolean>(value, out ret) ? ret : a_defaultvalue;
        }
        #endregion
    // ***********************************************************************
    #region string helper functions

        /// <summary>
        /// This function escapes certain characters that are special within regular expressions.
        /// </summary>
        /// <param name="a_str">A string with the characters that should be escaped</param>
        /// <returns>The escaped regular expression string</returns>
        public static String ToRegExpString(string a_str) {
            // Null or whitespace input is returned unchanged. The Replace calls can run in any
            // order because none of them targets the backslash they insert, e.g. "a.b*" becomes
            // "a\.b\*".
            if (string.IsNullOrWhiteSpace(a_str)) return a_str;
            a_str = a_str.Replace("*", "\\*");
            a_str = a_str.Replace("^", "\\^");
            a_str = a_str.Replace("$", "\\$");
            a_str = a_str.Replace("|", "\\|");
            a_str = a_str.Replace(".", "\\.");
            a_str = a_str.Replace("+", "\\+");
            a_str = a_str.Replace("?", "\\?");
            a_str = a_str.Replace("(", "\\(");
            a_str = a_str.Replace(")", "\\)");
            a_str = a_str.Replace("[", "\\[");
            a_str = a_str.Replace("]", "\\]");
            return a_str;
        }
        public const string RegExpEmptyGroup = "(?:)";
        /// <summary>
        /// Combines multiple strings to one regular expression.
        /// The parameters can be strings, IEnumerables of strings, or other objects. Other objects will be casted to an IEnumerable of objects, and filtered by 'as string'.
        /// </summary>
        /// <param name="a_data">The strings or objects to combine.</param>
        /// <returns>The combined expression.</returns>
        static string DoRegExpJoinGroup(string a_start, params object[] a_data) {
            // With no data the non-capturing form yields an empty string, while the capturing form
            // yields "()", so a capture group still exists for callers counting groups.
            if (a_data == null) return a_start == "(?:" ? string.Empty : a_start + ")";
            List<string> listcmb = new List<string>();
            foreach (object obj in a_data) {
                if (obj is string) {
                    if (!string.IsNullOrWhiteSpace((string)obj))
                        listcmb.Add((string)obj);
                } else if (obj is IEnumerable<string>) {
                    // A string array also matches IEnumerable<object> through covariance, so this
                    // branch has to come first to keep the typed path. Blank entries are dropped
                    // in every branch.
                    listcmb.AddRange(((IEnumerable<string>)obj).Where(x => !string.IsNullOrWhiteSpace(x)));
                } else if (obj is IEnumerable<object>) {
                    listcmb.AddRange(((IEnumerable<object>)obj).Where(x => !string.IsNullOrWhiteSpace(x as string)).Cast<string>());
                }
            }
            // A list of nothing but empty groups counts as empty. TrueForAll is also true for an
            // empty list. Example: ("a", new[] {"b", " "}) with "(?:" gives "(?:a|b)"; ("(?:)")
            // gives "".
            if ( listcmb.TrueForAll(x => x == RegExpEmptyGroup ) ) {
                listcmb.Clear();
            }
            return listcmb.Count == 0 && a_start == "(?:" ? string.Empty : a_start + string.Join("|", listcmb) + ")" ; 
        }

        /// <summary>
        /// Combines multiple strings to one regular expression with no back reference for better performance.
        /// The parameters can be strings, IEnumerables of strings, or other objects. Other objects will be casted to an IEnumerable of objects, and filtered by 'as string'.
        /// </summary>
        /// <param name="a_data">The strings or objects to combine.</param>
        /// <returns>The combined expression.</returns>
        public static String RegExpJoinGroupWithoutBackRef(params object[] a_data) {
            return DoRegExpJoinGroup("(?:", a_data);
        }

        /// <summary>
        /// Combines multiple strings to one regular expression.
        /// The parameters can be strings, IEnumerables of strings, or other objects. Other objects will be casted to an IEnumerable of objects, and filtered by 'as string'.
        /// </summary>
        /// <param name="a_data">The strings or objects to combine.</param>
        /// <returns>The combined expression.</returns>
        public static String RegExpJoinGroup(params object[] a_data) {
            return DoRegExpJoinGroup("(", a_data);
        }
        #endregion
    // ***********************************************************************
    #region tick count

        private static Stopwatch m_watch = Stopwatch.StartNew();
        /// <summary>
        /// Returns the elapsed milliseconds from first access. The stopwatch never overflows!
        /// </summary>
        public static long TickCount {
            // The stopwatch starts when the type is initialised, so values are milliseconds since
            // then, not since system start.
            get { return m_watch.ElapsedMilliseconds; }
        }
    #endregion
    // ***********************************************************************
    #region call state weights
        public enum WeightCallStateMode : int { PreferSignalling, PreferConnected }

        public static int WeightCallState(enumCallStates a_state, enumCallStateFlags a_flags, WeightCallStateMode a_mode = WeightCallStateMode.PreferSignalling) {
            int[] weights;
            int state = (int) a_state;
            // A connected call that is also conferenced is ranked by the CONFSP_CONFERENCED row,
            // e.g. 110 instead of 115 in PreferSignalling mode.
            if (a_state == enumCallStates.CS_CONNECTED && a_flags.HasFlag( enumCallStateFlags.CSA_CONF_CHILD)) {
                state = (int) enumCallStates.CALLSTATE_CONFSP_CONFERENCED;
            }
            // Unknown states weigh 0. The mode value is used directly as the array index, so every
            // row must keep exactly one entry per mode.
            int weight = m_weights.TryGetValue(state, out weights) ? weights[(int) a_mode] : 0;
            // Only weights above 2 are adjusted, so default (0) and queued (1) stay fixed.
            // Example: CONNECTED in PreferSignalling with VOICE and MOH gives 115 + 1 - 1 = 115;
            // with ANNOUNCEMENT instead of MOH it gives 115 + 1 - 2 = 114.
            if (weight > 2) {
                // Voice and Physical are connected, i.e. not moh/announcement: increase weight
                if ((a_flags & (enumCallStateFlags.CALLSTATEFLAG_PHYSICAL | enumCallStateFlags.CALLSTATEFLAG_VOICE)) != 0) weight++;
                // MOH takes precedence: a call flagged with both MOH and ANNOUNCEMENT loses only
                // 1.
                if ((a_flags & (enumCallStateFlags.CSA_PARTNERHOLD)) != 0) weight--;
                else if ((a_flags & ( enumCallStateFlags.CALLSTATEFLAG_ANNOUNCEMENT)) != 0) weight-= 2;
            }
            return weight;
        }
    #endregion
    #region Value conversion
        /// <summary>
        /// Returns false on null input or any conversion exception, leaving a_result at default(T).
        /// For Nullable&lt;T&gt; the underlying type drives the conversion.
        /// </summary>
        internal static bool ConvertValue<T>(object a_value, out T a_result) {
            a_result = default(T);
            if (a_value == null) {
                return false;
            }
            try {
                // find out type, for nullable type use underlying type!
                var typeNullable = typeof(T);
                var type = Nullable.GetUnderlyingType(typeNullable) ?? typeNullable;
                if (type == a_value.GetType()) {
                    a_result = (T)a_value;
                    return true;
                }
                if (type == typeof(Boolean)) {
                    if (a_value.GetType() == typeof(int)) {
                        // Any non-zero integer converts to true.
                        a_result = (T)(Object)Convert.ToBoolean((int)a_value);
                        return true;
                    } else if (a_value.GetType() == typeof(string)) {
                        bool bResult;
                        // Boolean.TryParse accepts "True"/"false" regardless of case; anything
                        // else is retried as an integer, so "1" gives true and "0" gives false.
                        if (Boolean.TryParse((string)a_value, out bResult)) {
                            a_result = (T)(Object)bResult;
                            return true;
                        } else {
                            int iResult;
                            if (Int32.TryParse((string)a_value, NumberStyles.Integer, CultureInfo.CurrentCulture, out iResult)) {
                                a_result = (T)(Object)Convert.ToBoolean(iResult);
                                return true;
                            }
                        }
                    }
                } else if (type == typeof(String[]) && a_value.GetType() == typeof(string)) {
                    // A string becomes an array by splitting on '|', e.g. "a|b|" gives three
                    // entries, the last one empty.
                    a_result = (T)(Object)((String)a_value).Split(new char[] { '|' });
                    return true;
                } else if ((type == typeof(int) || type.IsEnum) && a_value.GetType() == typeof(string)) {
                    string str = (string)a_value;
                    // The "0x" prefix switches to hexadecimal, e.g. "0x1F" gives 31 and
                    // "0xFFFFFFFF" gives -1 because HexNumber fills the 32 bits directly.
                    if (str.StartsWith("0x")) {
                        int iResult;
                        if (Int32.TryParse(str.Substring(2), NumberStyles.HexNumber, CultureInfo.CurrentCulture, out iResult)) {
                            a_result = (T)(Object)iResult;
                            return true;
                        }
                    } else {
                        int iResult;
                        if (Int32.TryParse(str, NumberStyles.Integer, CultureInfo.CurrentCulture, out iResult)) {
                            a_result = (T)(Object)iResult;
                            return true;
                        }
                    }
                }
                // Reached when none of the special cases above returned, including strings that
                // failed the integer or boolean parses; a converter that cannot handle the text
                // throws and the method returns false.
                var tc = TypeDescriptor.GetConverter(type);
                if (tc != null) {
                    a_result = (T)tc.ConvertFromString(a_value.ToString());
                    return true;
                }
            } catch { }
            return false;
        }
    #endregion
        #region Thread Local Softphone Context
        /// <summary>
        /// Gets all obtainable context informaton about the softphone
        /// </summary>
        public static (IATTLine Line, IATTSoftphone Softphone, ATGuid? Guid)? SoftphoneThreadContext {
            get { return m_softphoneThreadContext.Value; }
        }

        /// <summary>
        /// Each thread starts with a null context and sees only the values it has set itself.
        /// </summary>
        static ThreadLocal<(IATTLine, IATTSoftphone, ATGuid?)?> m_softphoneThreadContext = new ThreadLocal<(IATTLine, IATTSoftphone, ATGuid?)?>();

        /// <summary>
        /// A null softphone clears the current thread's context rather than storing an empty entry.
        /// </summary>
        internal static void SetSoftphoneThreadContext( IATTSoftphone a_softphone ) {
            if (a_softphone != null) {
                SetSoftphoneThreadContext((null, a_softphone, null));
            } else {
                SetSoftphoneThreadContext(a_context: null);
            }
        }

        /// <summary>
        /// A null line clears the context. Otherwise the line and guid are stored without a
        /// softphone.
        /// </summary>
        internal static void SetSoftphoneThreadContext( IATTLine a_line, ATGuid a_softphoneGuid) {
            if (a_line != null) {
                SetSoftphoneThreadContext((a_line, null, a_softphoneGuid));
            } else {
                SetSoftphoneThreadContext(a_context: null);
            }
        }

        /// <summary>
        /// A context whose line or softphone belongs to a client connection, or whose connection
        /// chain cannot be resolved (the ?? true), is ignored, and so is an empty guid. Ignoring
        /// leaves the thread's previous context in place; only a null argument clears it.
        /// </summary>
        internal static void SetSoftphoneThreadContext((IATTLine Line, IATTSoftphone Softphone, ATGuid? Guid)? a_context = null) {
            if (a_context.HasValue) {
                if (a_context.Value.Line != null && (a_context.Value.Line.VirtualLine?.Connection?.IsCltConnection ?? true)) return;
                if (a_context.Value.Softphone != null && (a_context.Value.Softphone.Line?.VirtualLine?.Connection?.IsCltConnection ?? true)) return;
                if (a_context.Value.Guid?.IsEmptyGuid ?? false) return;
            }
            m_softphoneThreadContext.Value = a_context;
        }
        #endregion
    }
}

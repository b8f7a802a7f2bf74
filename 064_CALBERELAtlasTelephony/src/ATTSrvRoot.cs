/*
 * Provides the server-side entry points for the telephony interface: static factories that build
 * IntSrvConnection objects, and lookups that find the users who own virtual telephone lines.
 * ATTSrvRoot caches three shared objects in static fields: a language-tagged TelephonyEventClass,
 * a module-service wrapper and the user manager. Each is created on first use. IntSrvConnection
 * answers every access-check and masking override by finding the IntVirtualLineObject through
 * VirtualLineManager.Instance and forwarding the call to it. When no line is found, it returns
 * false, ACR_No or the input mask unchanged. Wait-time tracing from a connection goes through the
 * static ATTSrvRoot helper, which swallows any failure.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using CALBEREL.Atlas.User;
using CALBEREL.Atlas.Loader;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Security;
using Unity;

namespace CALBEREL.Atlas.Telephony
{
    /// <summary>
    /// Implementation class of static functions and parameters for all server interfaces of the external
    /// telephony interface.
    /// </summary>
    public class ATTSrvRoot : ATTCltRoot
    {

        #region private constructor
        //---------------------------------------------------------------------
        // private constructor of class ATTSrvRoot
        ///
        /// <summary>
        ///  Private constructor of class ATTSrvRoot. The constructor can initialize all parameters and objects
        ///  before first use of the ATTSrvRoot class, but does not connect to the telephony device.
        /// </summary>
        //---------------------------------------------------------------------
        private ATTSrvRoot()
        {
            // The constructor is private, so ATTSrvRoot is only used through its static members;
            // m_logSrv is not declared in this class, so it comes from ATTCltRoot and is pointed
            // at the client log here.
            m_logSrv = Log.Client;  // remark Client sind Server-resident
        }
        #endregion

        #region private internal functions

        /// <summary>
        /// One exporter is shared by all connections created through the NewConnection overloads
        /// that call InitLanguageTelExport; it stays null until the first creation succeeds.
        /// </summary>
        private static TelephonyEventClass m_langTelExport = null;
        /// <summary>
        /// Guards creation of m_langTelExport so that concurrent first calls cannot each build
        /// their own exporter.
        /// </summary>
        private static readonly object m_langTelExportLock = new object();
        //---------------------------------------------------------------------
        /// <summary>
        ///initialize TelephonyExporter with thread language
        /// </summary>
        //---------------------------------------------------------------------
        private static void InitLanguageTelExport()
        {

            // The null check sits inside the lock, so only the first caller creates the exporter
            // and later callers return at once.
            lock (m_langTelExportLock)
            {
                if (m_langTelExport != null) return;
                try
                {
                    // The language ID is computed before the exporter is constructed, so a failed
                    // culture conversion leaves the field null. The empty catch swallows that
                    // failure, and the next call tries again.
                    int t = CALBEREL.Atlas.Resource.ATResourceServices.Culture_to_Win32LangID(CALBEREL.Atlas.ATServerResourceLanguage.GetServerInternalLanguage());
                    m_langTelExport = new TelephonyEventClass();
                    m_langTelExport.LanguageID = t;
                    return;
                }
                catch { }
            }// lock
        }

        /// <summary>
        /// Both a missing module-service interface and any exception, including one raised while
        /// the ModuleService getter reconnects, are absorbed here, so tracing can never interrupt
        /// the telephony call that is being timed.
        /// </summary>
        internal static void TraceLineServiceWaitTime(ATGuid a_lineGuid,TimeSpan a_time, bool a_success, string a_method)
        {
            try
            {
                ModuleService.Interface?.TraceLineServiceWaitTime(a_lineGuid, a_time, a_success, a_method);
            }
            catch { }
        }

        #endregion
        #region public static connection functions


        ///
        /// <summary>
        /// Create, but not connect, a new IATTConnection object. <br/>
        /// Parameter instance can't connect to a specified line now.
        /// </summary>
        ///
        public static IATTConnection NewConnection(IUnityContainer a_unity, IATLog a_logger = null)
        {
            // This overload has no license, so the connection gets ATTLicense.Null and no property
            // table; the shared exporter is initialised before the connection exists.
            Log.Client.WriteLine("CALBEREL.Atlas.Telephony.ATTSrvRoot.NewConnection", "creating new IntSrvConnection");
            InitLanguageTelExport();
            return new IntSrvConnection(a_unity, ATTLicense.Null,null, a_logger);
        }

        ///
        /// <summary>
        /// Create, but not connect, a new IATTConnection object. <br/>
        /// Parameter instance can connect to a specified line.
        /// </summary>
        ///
        ///<param name="a_lic">Telephony license object to connect.</param>
        public static IATTConnection NewConnection(IUnityContainer a_unity, ATTLicense a_lic, IATLog a_logger = null)
        {
            // Same as the license-less overload, except that the supplied license is passed
            // through so the connection can later bind to a specific line.
            Log.Client.WriteLine("CALBEREL.Atlas.Telephony.ATTSrvRoot.NewConnection", "creating new IntSrvConnection");
            InitLanguageTelExport();
            return new IntSrvConnection(a_unity, a_lic,null, a_logger);
        }
        ///
        /// <summary>
        /// Create, but not connect, a new IATTConnection object. <br/>
        /// Parameter instance can connect to a specified line and covers the additional validation by contacts.
        /// </summary>
        ///
        ///<param name="a_lic">Telephony license object to connect.</param>
        public static IATTConnection NewConnection(IUnityContainer a_unity, ATTLicense a_lic, Hashtable a_properties, IATLog a_logger = null)
        {
            // Unlike the other two NewConnection overloads, this one does not call
            // InitLanguageTelExport; the property table is handed to the base connection
            // unchanged.
            Log.Client.WriteLine("CALBEREL.Atlas.Telephony.ATTSrvRoot.NewConnection", "creating new IntCltConnection");
            return new IntSrvConnection(a_unity, a_lic, a_properties, a_logger);
        }
        ///
        /// <summary>
        /// Create, but not connect, a new IATTConnection object. <br/>
        /// without a life line with no CTI 
        /// </summary>
        ///
        public static IATTConnection NewAuxConnection(IUnityContainer a_unity, IATLog a_logger = null)
        {
            Log.Client.WriteLine("CALBEREL.Atlas.Telephony.ATTSrvRoot.NewAuxConnection", "creating new IntCltConnection");

            // bool.ToString yields "False", so the connection receives the string value "False"
            // under "EnableCTI", together with a null license.
            Hashtable properties = new Hashtable();
            properties.Add("EnableCTI", false.ToString());
            return new IntSrvConnection(a_unity, ATTLicense.Null, properties, a_logger);
        }

        #endregion

        #region public static  functions
        //---------------------------------------------------------------------
        /// <summary>
        /// Check a loginID and returns true if it is an user id.
        /// </summary>
        /// <remarks>
        /// Uses the user manager to check if the given id refers to an user.
        /// Can be used from the client side.
        /// </remarks>
        //---------------------------------------------------------------------
        public static bool IsUserGuid(ATGuid a_guid)
        {
            try
            {
                // The system account GUID is rejected before the user manager is asked, so it
                // never counts as a user.
                if (a_guid == ATServices.UserXSSystemGuid) return false;
                // Groups and Exchange distribution groups are included in the flags, so a group
                // GUID also makes this return true. Any exception from the user manager ends in
                // the catch and gives false.
                if (UserManager.UserExists(a_guid, ATUserIncludeFlag.Local |ATUserIncludeFlag.Domain | ATUserIncludeFlag.Group | ATUserIncludeFlag.ExchangeDistributionGroup))
                    return true;
                return false;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Holds the cached contract wrapper for the module service; null until the ModuleService
        /// getter first runs.
        /// </summary>
        private static ATContractWrapper<IATTModuleService> m_moduleService = null;
        /// <summary>
        /// Returns the cached wrapper while it is connected; when it is missing or disconnected, a
        /// new one is created from the server object factory on this access.
        /// </summary>
        static private ATContractWrapper<IATTModuleService> ModuleService
        {
            get
            {
                if (m_moduleService == null || !m_moduleService.IsConnected)
                {
                    m_moduleService = ATContractWrapper<IATTModuleService>.Create(ATObjectFactory.Instance.ServerObjects);
                }
                return m_moduleService;
            }
        }
        /// <summary>
        /// Converts the call number into its hash with GetCnoHash(null), then uses the string
        /// overload, so both overloads find the same owners.
        /// </summary>
        public static int FindVirtualLineParentUsers(ATTCallNumber a_number, out ATGuidCollection a_guids)
        {
            return FindVirtualLineParentUsers(a_number.GetCnoHash(null), out a_guids);
        }
        public static int FindVirtualLineParentUsers(string a_hashNumber, out ATGuidCollection a_guids)
        {
            // The out collection is always assigned, even when the lookup later fails.
            a_guids = new ATGuidCollection();
            try
            {
                // Only virtual telephone-talk lines with owner access are asked for. Grouping on
                // Item2 keeps each owner GUID once. For example, lines owned by A, A and B give
                // {A, B} and a return value of 2.
                var groups = ModuleService.Interface.FindVirtualLines(a_hashNumber, enumVirtualLineType.VirtualTelephoneTalk, enumVirtualLineFlags.OwnerAccess);
                if (groups != null)
                {
                    foreach (var g in groups.GroupBy(x => x.Item2))
                    {
                        a_guids.Add(g.Key);
                    }
                }
            }
            catch { return 0; }
            return a_guids.Count;
        }
        /// <summary>
        /// Hashes the number in the same way as the GUID-collection overload, but returns each
        /// owner's user serial instead of the bare GUID.
        /// </summary>
        public static int FindVirtualLineParentUsers(ATTCallNumber a_number, out ATMapGuidToObject a_userSerial)
        {
            return FindVirtualLineParentUsers(a_number.GetCnoHash(null), out a_userSerial);
        }
        public static int FindVirtualLineParentUsers(string a_hashNumber, out ATMapGuidToObject a_userSerial)
        {
            a_userSerial = new ATMapGuidToObject();
            try
            {
                var groups = ModuleService.Interface.FindVirtualLines(a_hashNumber, enumVirtualLineType.VirtualTelephoneTalk, enumVirtualLineFlags.OwnerAccess);
                if (groups != null)
                {
                    foreach (var g in groups.GroupBy(x => x.Item2))
                    {
                        try
                        {
                            // Serials are fetched with the Local flag only. An owner whose lookup
                            // throws or returns null is skipped, so the returned count can be
                            // smaller than the number of distinct owners.
                            ATUserSerial serial = UserManager.UserGet(g.Key, CALBEREL.Atlas.User.ATUserIncludeFlag.Local);
                            if (serial != null)
                                a_userSerial.Add(g.Key, serial);
                        }
                        catch { }
                    }
                }
            }
            catch { return 0; }
            return a_userSerial.Count;
        }
        #endregion

        #region private static
        /// <summary>
        /// Fetched from the loader on first access and cached only once it is non-null. If the
        /// loader returns nothing, or an object that is not an IATUserManager, null is returned and
        /// the next access asks again.
        /// </summary>
        internal static IATUserManager UserManager
        {
            get
            {
                // The field is read once into a local, so the value that is checked is the same
                // value that is returned.
                IATUserManager userManager = m_UserManager;
                if (userManager == null)
                {
                    userManager = ATLoaderServices.GetObject(ATLoaderServices.ModuleIdAtlas, ATLoaderServices.ObjectNameUserManager) as IATUserManager;
                    m_UserManager = userManager;
                }
                return userManager;
            }
        }
        private static IATUserManager m_UserManager = null;
        #endregion
    }

    /// <summary>
    /// Server-side connection. It reuses the whole client connection and overrides only the
    /// identity, tracing and access-control hooks, resolving virtual lines in-process through
    /// VirtualLineManager.
    /// </summary>
    public class IntSrvConnection : IntCltConnection
    {
        internal IntSrvConnection(IUnityContainer a_unity, ATTLicense a_lic, Hashtable a_properties, IATLog a_logger = null) : base(a_unity, a_lic, a_properties, a_logger)
        {
        }
        public override bool IsCltConnection
        {
            get
            {
                // Reports this as a server connection, even though it derives from
                // IntCltConnection.
                return false;
            }

        }
        protected override void TraceLineServiceWaitTime(ATGuid a_lineGuid, TimeSpan a_time, bool a_success, string a_method)
        {
            // Routes connection tracing to the shared static helper, which uses the cached module
            // service.
            ATTSrvRoot.TraceLineServiceWaitTime(a_lineGuid, a_time, a_success, a_method);
        }
        /// <summary>
        /// Throws ATTSecurityException only when the line is unknown, a_bThrow is set and the
        /// caller is not a system account. A missing security token also counts as non-system. In
        /// every other case an unknown line yields null.
        /// </summary>
        IntVirtualLineObject GetVirtualLine(ATGuid a_guidVirtualLine, bool a_bThrow)
        {
            IntVirtualLineObject virtualLine = VirtualLineManager.Instance.VirtualLine(a_guidVirtualLine);
            if (virtualLine == null && a_bThrow && ATAuthenticationServices.SecurityAccessToken?.IsSystem != true)
                throw new ATTSecurityException();

            return virtualLine;
        }
        /// <summary>
        /// Every AC method below follows the same pattern. It finds the virtual line, returns a
        /// negative result when none is found, and otherwise lets the line decide. a_bThrow
        /// controls both the lookup and the line's own check.
        /// </summary>
        protected override bool ACOwner(ATGuid a_guidVirtualLine, bool a_bThrow)
        {
            IntVirtualLineObject virtualLine = GetVirtualLine(a_guidVirtualLine, a_bThrow);
            if (virtualLine == null) return false;
            return virtualLine.ACOwner(a_bThrow);
        }
        protected override bool ACMonitor(ATGuid a_guidVirtualLine, bool a_bThrow)
        {
            IntVirtualLineObject virtualLine = GetVirtualLine(a_guidVirtualLine, a_bThrow);
            if (virtualLine == null) return false;
            return virtualLine.ACMonitor(a_bThrow);
        }
        protected override bool ACDial(ATGuid a_guidVirtualLine, ATTCallNumber a_number, bool a_bThrow)
        {
            IntVirtualLineObject virtualLine = GetVirtualLine(a_guidVirtualLine, a_bThrow);
            if (virtualLine == null) return false;
            return virtualLine.ACDial(a_number, a_bThrow);
        }
        protected override bool ACDrop(ATGuid a_guidVirtualLine, bool a_bThrow)
        {
            IntVirtualLineObject virtualLine = GetVirtualLine(a_guidVirtualLine, a_bThrow);
            if (virtualLine == null) return false;
            return virtualLine.ACDrop(a_bThrow);
        }
        protected override bool ACPickup(ATGuid a_guidVirtualLine, bool a_bThrow)
        {
            IntVirtualLineObject virtualLine = GetVirtualLine(a_guidVirtualLine, a_bThrow);
            if (virtualLine == null) return false;
            return virtualLine.ACPickup(a_bThrow);
        }
        protected override bool ACTransfer(ATGuid a_guidVirtualLine, enumTransferModes a_nMode, enumCallStates a_nCallState, enumCallStates a_nCallStateHistory, enumCallStateFlags a_nCallFlags, bool a_bThrow)
        {
            IntVirtualLineObject virtualLine = GetVirtualLine(a_guidVirtualLine, a_bThrow);
            if (virtualLine == null) return false;
            return virtualLine.ACTransfer(a_nMode, a_nCallState, a_nCallStateHistory, a_nCallFlags, a_bThrow);
        }
        /// <summary>
        /// This overload adds a target number and passes a literal true as an extra argument to the
        /// line's ACTransfer, alongside a_bThrow.
        /// </summary>
        protected override bool ACTransfer(ATGuid a_guidVirtualLine, enumTransferModes a_nMode, enumCallStates a_nCallState, enumCallStates a_nCallStateHistory, enumCallStateFlags a_nCallFlags, ATTCallNumber a_target, bool a_bThrow)
        {
            IntVirtualLineObject virtualLine = GetVirtualLine(a_guidVirtualLine, a_bThrow);
            if (virtualLine == null) return false;
            return virtualLine.ACTransfer(a_nMode, a_nCallState, a_nCallStateHistory, a_nCallFlags, a_target, true, a_bThrow);
        }
        protected override bool ACLinePickupGroup(ATGuid a_guidVirtualLine, string a_pickupGroupID, bool a_bThrow)
        {
            IntVirtualLineObject virtualLine = GetVirtualLine(a_guidVirtualLine, a_bThrow);
            if (virtualLine == null) return false;
            return virtualLine.ACLinePickupGroup(a_pickupGroupID, a_bThrow);
        }
        protected override bool ACLinePickupDirected(ATGuid a_guidVirtualLine, ATTCallNumber a_target, bool a_bThrow)
        {
            IntVirtualLineObject virtualLine = GetVirtualLine(a_guidVirtualLine, a_bThrow);
            if (virtualLine == null) return false;
            return virtualLine.ACLinePickupDirected(a_target, a_bThrow);
        }
        protected override bool ACGetLineState(ATGuid a_guidVirtualLine, bool a_bThrow)
        {
            IntVirtualLineObject virtualLine = GetVirtualLine(a_guidVirtualLine, a_bThrow);
            if (virtualLine == null) return false;
            return virtualLine.ACGetLineState(a_bThrow);
        }
        protected override bool ACGetCallState(ATGuid a_guidVirtualLine, bool a_bThrow)
        {
            IntVirtualLineObject virtualLine = GetVirtualLine(a_guidVirtualLine, a_bThrow);
            if (virtualLine == null) return false;
            return virtualLine.ACGetCallState(a_bThrow);
        }
        /// <summary>
        /// With no line, the result is ACR_No rather than false. ACDisableDynamicRights comes from
        /// the base connection and is passed to the line.
        /// </summary>
        protected override ACResult ACGetCallNumber(ATGuid a_guidVirtualLine, enumCallNumbers a_nType, enumCallStates a_nCallState, enumCallStates a_nCallStateHistory, enumCallStateFlags a_nCallFlags, ATTCallNumber a_partner, ATTCallNumber[] a_teamRelations, bool a_bThrow)
        {
            IntVirtualLineObject virtualLine = GetVirtualLine(a_guidVirtualLine, a_bThrow);
            if (virtualLine == null) return ACResult.ACR_No;
            return virtualLine.ACGetCallNumber(a_nType, a_nCallState, a_nCallStateHistory, a_nCallFlags, a_partner, a_teamRelations, ACDisableDynamicRights, a_bThrow);
        }
        protected override bool ACGetFeatureForward(ATGuid a_guidVirtualLine, enumFeatures a_nFeature, bool a_bThrow)
        {
            IntVirtualLineObject virtualLine = GetVirtualLine(a_guidVirtualLine, a_bThrow);
            if (virtualLine == null) return false;
            return virtualLine.ACGetFeatureForward(a_nFeature, a_bThrow);
        }
        protected override bool ACGetFeatureForwardNumber(ATGuid a_guidVirtualLine, enumFeatures a_nFeature, bool a_bThrow)
        {
            IntVirtualLineObject virtualLine = GetVirtualLine(a_guidVirtualLine, a_bThrow);
            if (virtualLine == null) return false;
            return virtualLine.ACGetFeatureForwardNumber(a_nFeature, a_bThrow);
        }
        protected override bool ACSetFeatureForward(ATGuid a_guidVirtualLine, enumFeatures a_nFeature, ATTCallNumber a_target, bool a_bThrow)
        {
            IntVirtualLineObject virtualLine = GetVirtualLine(a_guidVirtualLine, a_bThrow);
            if (virtualLine == null) return false;
            return virtualLine.ACSetFeatureForward(a_nFeature, a_target, a_bThrow);
        }
        /// <summary>
        /// Mirrors ACGetCallNumber: ACR_No when the line is unknown, otherwise the line decides
        /// using the base connection's ACDisableDynamicRights value.
        /// </summary>
        protected override ACResult ACGetCallInfo(ATGuid a_guidVirtualLine, enumCallInfo a_nType, enumCallStates a_nCallState, enumCallStates a_nCallStateHistory, enumCallStateFlags a_nCallFlags, ATTCallNumber a_partner, ATTCallNumber[] a_teamRelations, bool a_bThrow)
        {
            IntVirtualLineObject virtualLine = GetVirtualLine(a_guidVirtualLine, a_bThrow);
            if (virtualLine == null) return ACResult.ACR_No;
            return virtualLine.ACGetCallInfo(a_nType, a_nCallState, a_nCallStateHistory, a_nCallFlags, a_partner, a_teamRelations, ACDisableDynamicRights, a_bThrow);
        }

        /// <summary>
        /// The mask methods look the line up with false, so an unknown line never throws. They
        /// return the input unchanged, which means nothing is masked away when the line cannot be
        /// found.
        /// </summary>
        protected override enumCallInfo ACMaskCallInfos(ATGuid a_guidVirtualLine, enumCallInfo a_infos)
        {
            IntVirtualLineObject virtualLine = GetVirtualLine(a_guidVirtualLine, false);
            if (virtualLine == null) return a_infos;
            return virtualLine.ACMaskCallInfos(a_infos);
        }
        protected override enumTransferModes ACMaskTransferModes(ATGuid a_guidVirtualLine, enumTransferModes a_modes)
        {
            IntVirtualLineObject virtualLine = GetVirtualLine(a_guidVirtualLine, false);
            if (virtualLine == null) return a_modes;
            return virtualLine.ACMaskTransferModes(a_modes);
        }
        protected override enumCompleteModes ACMaskCompleteModes(ATGuid a_guidVirtualLine, enumCompleteModes a_modes)
        {
            IntVirtualLineObject virtualLine = GetVirtualLine(a_guidVirtualLine, false);
            if (virtualLine == null) return a_modes;
            return virtualLine.ACMaskCompleteModes(a_modes);
        }
        protected override enumLineStates ACMaskLineFlags(ATGuid a_guidVirtualLine, enumLineStates a_flags)
        {
            IntVirtualLineObject virtualLine = GetVirtualLine(a_guidVirtualLine, false);
            if (virtualLine == null) return a_flags;
            return virtualLine.ACMaskLineFlags(a_flags);
        }
        protected override enumLinePickupFlags ACMaskLinePickupFlags(ATGuid a_guidVirtualLine, enumLinePickupFlags a_flags)
        {
            IntVirtualLineObject virtualLine = GetVirtualLine(a_guidVirtualLine, false);
            if (virtualLine == null) return a_flags;
            return virtualLine.ACMaskLinePickupFlags(a_flags);
        }
        protected override enumCallStateFlags ACMaskCallFlags(ATGuid a_guidVirtualLine, enumCallStateFlags a_flags)
        {
            IntVirtualLineObject virtualLine = GetVirtualLine(a_guidVirtualLine, false);
            if (virtualLine == null) return a_flags;
            return virtualLine.ACMaskCallFlags(a_flags);
        }
        protected override enumCallStateFlags2 ACMaskCallFlags2(ATGuid a_guidVirtualLine, enumCallStateFlags2 a_flags)
        {
            IntVirtualLineObject virtualLine = GetVirtualLine(a_guidVirtualLine, false);
            if (virtualLine == null) return a_flags;
            return virtualLine.ACMaskCallFlags2(a_flags);

        }
        protected override enumFeatures ACMaskFeatures(ATGuid a_guidVirtualLine, enumFeatures a_features)
        {
            IntVirtualLineObject virtualLine = GetVirtualLine(a_guidVirtualLine, false);
            if (virtualLine == null) return a_features;
            return virtualLine.ACMaskFeatures(a_features);
        }
        /// <summary>
        /// The line and call GUIDs are passed through to the line object, which masks the
        /// conference capabilities for that specific call.
        /// </summary>
        protected override enumTransferModes ACMaskConferenceCaps(ATGuid a_guidVirtualLine, ATGuid a_guidLine, ATGuid a_guidCall, enumTransferModes a_caps)
        {
            IntVirtualLineObject virtualLine = GetVirtualLine(a_guidVirtualLine, false);
            if (virtualLine == null) return a_caps;
            return virtualLine.ACMaskConferenceCaps(a_guidLine, a_guidCall, a_caps);
        }


        /// <summary>
        /// The lookup here uses false, so an unknown line returns false without throwing even when
        /// a_bThrow is true; a_bThrow is still passed on to the line's own check.
        /// </summary>
        protected override bool ACConference(ATGuid a_guidVirtualLine, ATGuid a_guidLine, ATGuid a_guidCall, enumTransferModes a_action, bool a_bThrow)
        {
            IntVirtualLineObject virtualLine = GetVirtualLine(a_guidVirtualLine, false);
            if (virtualLine == null) return false;
            return virtualLine.ACConference(a_guidLine, a_guidCall, a_action, a_bThrow);
        }


        /// <summary>
        /// Returns null when there is no client identity, or when that identity is the system or
        /// the anonymous account. Only a real user GUID is reported as authenticated.
        /// </summary>
        protected override ATGuid? GetAuthenticatedUserGuid()
        {
            var cId = ATAuthenticationServices.ClientIdentity;
            if (cId == null || cId.UserGuid == ATServices.UserXSSystemGuid || cId.UserGuid == ATServices.UserXSAnonymGuid) return null;
            else return cId.UserGuid;
        }
    }
}

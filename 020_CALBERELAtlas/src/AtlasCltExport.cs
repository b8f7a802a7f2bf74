/*
 * Declares the shared client side of the Atlas connection layer: WCF service and callback
 * contracts, the interfaces that client code uses to open, watch and close a server connection,
 * move data and run the UC single sign-on session, and the enums these exchange. Contracts that
 * are merged by inheritance, such as IAtlasServicesContract over IATServiceBaseContract, give
 * their operations names prefixed with the interface name, so operation names stay unique in the
 * combined contract. Some contracts require an order of calls. A single sign-on session must begin
 * with Initialize, and lock-guarded calls carry the int lock id that Lock returns. Enums marked
 * DataContract are sent by member name.
 */
namespace CALBEREL.Atlas {
    using CALBEREL.Atlas.Connection;
    using System.ServiceModel;
    
    
    /// <summary>
    /// SessionMode.Required makes WCF refuse bindings without sessions for this contract, although
    /// the inherited IATServiceBaseContract only allows them. The CallbackContract needs a duplex
    /// binding so the server can call back over the same session.
    /// </summary>
    [ServiceContractAttribute(SessionMode=SessionMode.Required, CallbackContract=typeof(IAtlasServicesCallbackContract))]
    [ATContractAttribute(typeof(IAtlasServicesContract), CallbackContract=typeof(IAtlasServicesCallbackContract))]
    [ATWcfShieldExceptionsAttribute(true, true)]
    public interface IAtlasServicesContract : IATServiceBaseContract, CALBEREL.Atlas.User.Language.IATUserLanguageManager, IATCltServices {
        
        /// <summary>
        /// Action and ReplyAction set to "*" make this the catch-all operation. WCF routes here any
        /// incoming message whose action matches no other operation of the combined contract,
        /// passing and returning the raw Message without deserializing it. WCF allows only one such
        /// operation per contract.
        /// </summary>
        [OperationContractAttribute(Action="*", ReplyAction="*")]
        System.ServiceModel.Channels.Message ProcessUnknownMessage(System.ServiceModel.Channels.Message a_requestMessage);
    }

    
    /// <summary>
    /// Paired with IAtlasServicesContract both by the WCF CallbackContract and by
    /// ATContractAttribute with IsCallback=true. Because it inherits
    /// IATServiceBaseCallbackContract, an implementing object must also handle the base callbacks.
    /// </summary>
    [ServiceContractAttribute()]
    [ATContractAttribute(typeof(IAtlasServicesContract), IsCallback=true)]
    [ATWcfShieldExceptionsAttribute(true, true)]
    public interface IAtlasServicesCallbackContract : IATServiceBaseCallbackContract {
        
        /// <summary>
        /// Same catch-all as on the service side, for server-to-client messages whose action
        /// matches no declared callback.
        /// </summary>
        [OperationContractAttribute(Action="*", ReplyAction="*")]
        System.ServiceModel.Channels.Message ProcessUnknownMessage(System.ServiceModel.Channels.Message a_requestMessage);
    }
    
    /// <summary>
    /// Combines key lookup with positional access by inheriting the generic, read-only and
    /// non-generic dictionary interfaces. It redeclares several of their members, so an
    /// implementation satisfies all matching members with one public member each, or implements the
    /// hidden ones explicitly.
    /// </summary>
    public interface IOrderedDictionary<TKey, TValue> : System.Collections.Generic.IDictionary<TKey, TValue>, System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<TKey, TValue>>, System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<TKey, TValue>>, System.Collections.IEnumerable, System.Collections.Specialized.IOrderedDictionary, System.Collections.IDictionary, System.Collections.ICollection, System.Collections.Generic.IReadOnlyDictionary<TKey, TValue>, System.Collections.Generic.IReadOnlyCollection<System.Collections.Generic.KeyValuePair<TKey, TValue>> {
        
        /// <summary>
        /// When TKey is int, d[3] binds to this positional indexer, because C# overload resolution
        /// prefers the member whose parameter type is not a type parameter. Use GetValue or
        /// TryGetValue to look up an int key.
        /// </summary>
        TValue this[int index] { get; set; }
        
        TValue this[TKey key] { get; set; }
        
        int Count { get; }
        
        System.Collections.Generic.ICollection<TKey> Keys { get; }
        
        System.Collections.Generic.ICollection<TValue> Values { get; }
        
        void Add(TKey key, TValue value);
        
        void Clear();
        
        void Insert(int index, TKey key, TValue value);
        
        int IndexOf(TKey key);
        
        bool ContainsValue(TValue value);
        
        /// <summary>
        /// Lets the caller decide value equality, for example with a case-insensitive comparer for
        /// string values. The other overload takes no comparer.
        /// </summary>
        bool ContainsValue(TValue value, System.Collections.Generic.IEqualityComparer<TValue> comparer);
        
        bool ContainsKey(TKey key);
        
        System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<TKey, TValue>> GetEnumerator();
        
        bool Remove(TKey key);
        
        void RemoveAt(int index);
        
        bool TryGetValue(TKey key, out TValue value);
        
        TValue GetValue(TKey key);
        
        void SetValue(TKey key, TValue value);
        
        /// <summary>
        /// Positional counterparts of GetValue and SetValue. GetItem yields the key and the value
        /// at an index, while SetItem's signature carries only a value, not a key.
        /// </summary>
        System.Collections.Generic.KeyValuePair<TKey, TValue> GetItem(int index);
        
        void SetItem(int index, TValue value);
    }
    
    public interface IATWorkRequest {
        
        bool Cancel();
    }
    
    public interface IATStringArray {
        
        string[] StringArrayStrings { get; }
    }
}
namespace CALBEREL.Atlas.AD {
    /// <summary>
    /// Unknown is the last member (5), so a default-initialised variable reads as AutomaticDomain
    /// (0), not Unknown.
    /// </summary>
    public enum ATADAccessTypes
    {
        AutomaticDomain,
        AutomaticGlobalCatalogServer,
        SpecificDomain,
        SpecificDomainController,
        SpecificGlobalCatalogServer,
        Unknown
    }
}
namespace CALBEREL.Atlas.Config {
    using System.Runtime.Serialization;
    
    
    /// <summary>
    /// Sent by DataContractSerializer as a member name. A value other than Uc (0) or VDir (1)
    /// matches no EnumMember and fails to serialize.
    /// </summary>
    [DataContractAttribute()]
    public enum ATInstallationControlModes {
        
        [EnumMemberAttribute()]
        Uc = 0,
        
        [EnumMemberAttribute()]
        VDir = 1,
    }
}
namespace CALBEREL.Atlas.Connection {
    using System;
    using System.Runtime.Serialization;
    using System.ServiceModel;
    
    
    /// <summary>
    /// Bit flags sent over WCF, with 4 and 8 unused. A combined value such as
    /// ClientUpdateRecommended | EnableLogging (1 + 16 = 17) is written as the list of its member
    /// names, so a set bit with no named member cannot be serialized.
    /// </summary>
    [DataContractAttribute()]
    [System.FlagsAttribute()]
    public enum ATClientControlFlags {
        
        [EnumMemberAttribute()]
        Empty = 0,
        
        [EnumMemberAttribute()]
        ClientUpdateRecommended = 1,
        
        [EnumMemberAttribute()]
        ClientUpdateNecessary = 2,
        
        /// <summary>
        /// EnableLogging (16) and DisableLogging (32) are separate bits, so a value can carry
        /// neither, either or both.
        /// </summary>
        [EnumMemberAttribute()]
        EnableLogging = 16,
        
        [EnumMemberAttribute()]
        DisableLogging = 32,
        
        [EnumMemberAttribute()]
        WCFLogging = 64,
    }

    /// <summary>
    /// NotAvailable is 0, so an unset field of this type reads as NotAvailable.
    /// </summary>
    [DataContractAttribute()]
    public enum Up2DateOptions {

        [EnumMemberAttribute()]
        NotAvailable = 0,

        [EnumMemberAttribute()]
        Available = 1,

        [EnumMemberAttribute()]
        Expired = 2,
    }
    
    
    /// <summary>
    /// Represents one client connection. Open returns an OpenConnectionResult,
    /// ConnectionStateChanged reports moves between ATConnectionState values, and Close ends the
    /// connection. Because it is IDisposable, callers dispose it when done.
    /// </summary>
    public interface IATClientConnector : System.IDisposable {
        
        IATServiceBaseContract Connection { get; }
        
        ATClientConnectorInfoFlags ConnectorInfo { get; }
        
        /// <summary>
        /// Nullable, so it can report yes, no or no answer.
        /// </summary>
        System.Nullable<bool> WasConnectedBeforeOnThisMachine { get; }
        
        string UcUsername { get; }
        
        ATServerAddressData ServerInfo { get; }
        
        ATConnectionState ConnectionState { get; }
        
        ATClientVersionInfo ClientVersion { get; }
        
        ATClientUserInfo LoggedInUserInfo { get; }

        event System.EventHandler<ATConnectionStateChangedEventArgs> ConnectionStateChanged;

        OpenConnectionResult Open();
        
        /// <summary>
        /// Both parameters are optional. A call without arguments passes an empty reason and asks
        /// for Deinitialize to be sent to the server; passing false for a_sendDeinitializeToServer
        /// leaves that out.
        /// </summary>
        void Close(string a_disconnectReason = "", bool a_sendDeinitializeToServer = true);
        
        void SwitchToOnlineOrOffline(bool a_isOnline);
        
        bool IsOnlineMode { get; }
        
        void SetClientInfo(ATClientInfo a_clientInfo);
    }

    /// <summary>
    /// Task-based counterpart for callers that should not block while opening. It returns the same
    /// OpenConnectionResult as IATClientConnector.Open.
    /// </summary>
    public interface IATClientConnectionControl {
        void SwitchToOnlineOrOffline(bool a_isOnline);
        System.Threading.Tasks.Task<OpenConnectionResult> OpenAsync();
    }
    
    /// <summary>
    /// Kept apart from IATClientConnector, so only connectors that implement it offer an open that
    /// ignores the wait between retries. IATClientConnectorGetReconnectWaitTime reports that wait
    /// in seconds.
    /// </summary>
    public interface IATClientConnectorFastOpen {
        OpenConnectionResult OpenAndIgnoreWaitTimeBetweenRetries();
    }

    internal interface IATClientConnectorGetReconnectWaitTime {
        int WaitTimeBeforeReconnectInSeconds { get; }
    }

    /// <summary>
    /// Bits combine: UseAutoDiscoveredServer | IsAutoReconnectLater is 1 + 4 = 5, and None (0)
    /// means no bit is set.
    /// </summary>
    [Flags]
    public enum ATClientConnectorInfoFlags {
        None = 0,
        UseAutoDiscoveredServer = 1,
        IsReconnectCanceledByUser = 0x2,
        IsAutoReconnectLater = 0x4
    }


    /// <summary>
    /// Declares no session mode and no callback, so callers can use it over a plain request-reply
    /// binding, separate from the session-based contracts.
    /// </summary>
    [ServiceContract()]
    [ATWcfShieldExceptionsAttribute(true, true)]
    public interface IATConnectionInformationService {
        
        [OperationContractAttribute()]
        int GetInterfaceVersion();
        
        [OperationContractAttribute()]
        ATClientConnectionConfigurationData GetConnectionConfigurationData(string a_ucUsername);
        
        [OperationContractAttribute()]
        ATServerInfo GetServerInfoData();
        
        [OperationContractAttribute()]
        ATServerLiveInfo GetServerLiveInfo();
    }

    /// <summary>
    /// Returns the instance typed only as object, so the caller casts it to the requested
    /// a_contractType.
    /// </summary>
    public interface IATDynamicInstanceInvoker {
        object GetInstance(System.Type a_contractType);
    }

    /// <summary>
    /// Read-only view of login data. The password is held as a SecureString instead of a plain
    /// string.
    /// </summary>
    public interface IATReadOnlyClientLoginData
    {
        ATClientLoginMode LoginMode { get; }
        string UcUsername { get; }
        string WindowsUsername { get; }
        string WindowsDomain { get; }
        System.Security.SecureString Password { get; }
    }

    /// <summary>
    /// FindServerAsync returns one array, while GetFindServerTasks returns a list of tasks, each
    /// yielding its own result items, so they can be awaited one by one. Both take an optional mail
    /// address that defaults to empty.
    /// </summary>
    public interface IATServerDiscoveryUiSupport {
        System.Threading.Tasks.Task<CALBEREL.Atlas.Connection.Discovery.ATServerDiscoveryResultItem[]> FindServerAsync(bool a_includeUdpDiscovery = true, string a_mailAddress = "");
        System.Collections.Generic.List<System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<CALBEREL.Atlas.Connection.Discovery.ATServerDiscoveryResultItem>>> GetFindServerTasks(string a_mailAddress = "");
    }

    /// <summary>
    /// Callbacks the server sends over the duplex session of IATServiceBaseContract. All three are
    /// one-way, so the server does not wait for the client to handle them and gets no error back
    /// from them.
    /// </summary>
    [ServiceContract(Namespace="http://uc-client.example/IATServiceBaseCallbackContract")]
    [ATContractAttribute(typeof(IATServiceBaseContract), IsCallback=true)]
    [ATWcfShieldExceptionsAttribute(true, true)]
    public interface IATServiceBaseCallbackContract {

        /// <summary>
        /// The interface-prefixed Name keeps the operation name unique once derived callback
        /// contracts such as IAtlasServicesCallbackContract inherit it.
        /// </summary>
        [OperationContractAttribute(IsOneWay=true, Name="IATServiceBaseCallbackContract.ConnectionClosingByServer")]
        [ATDynamicCallbackInvokerOperationBehavior()]
        void ConnectionClosingByServer(ConnectionClosingByServerData a_disconnectInfo);
        
        [OperationContractAttribute(IsOneWay=true, Name="IATServiceBaseCallbackContract.UserLanguageChanged")]
        [ATDynamicCallbackInvokerOperationBehavior()]
        void UserLanguageChanged(string a_newUserLanguage);

        [OperationContractAttribute(IsOneWay = true, Name = "IATServiceBaseCallbackContract.ServerInfoStateFlagsChanged")]
        [ATDynamicCallbackInvokerOperationBehavior()]
        void ServerInfoStateFlagsChanged(ATServerInfoStateFlags a_infoStateFlags);
    }

    /// <summary>
    /// SessionMode.Allowed lets the contract run on bindings with or without sessions.
    /// ServiceKnownType lets the serializer accept an ATServerInfoForClientEx where this contract's
    /// operations declare a base type such as ATServerInfoForClient.
    /// </summary>
    [ServiceContract(Namespace="http://uc-client.example/IATServiceBaseContract", SessionMode=SessionMode.Allowed, CallbackContract=typeof(IATServiceBaseCallbackContract))]
    [ATContractAttribute(typeof(IATServiceBaseContract), CallbackContract=typeof(IATServiceBaseCallbackContract))]
    [ATWcfShieldExceptionsAttribute(true, true)]
    [ServiceKnownType(typeof(ATServerInfoForClientEx))]
    public interface IATServiceBaseContract {
        /// <summary>
        /// Initialize is the only operation here without an interface-prefixed Name. The client
        /// passes its connection info plus a lowest and a highest ATClientVersionInfo, and the
        /// server answers with one ATClientVersionInfo.
        /// </summary>
        [OperationContractAttribute()]
        ATClientVersionInfo Initialize(ATClientConnectionInfo a_info, ATClientVersionInfo a_minVersion, ATClientVersionInfo a_maxVersion);
        
        [OperationContractAttribute(Name="IATServiceBaseContract.IsAlive")]
        bool IsAlive();
        
        /// <summary>
        /// One-way: the call returns as soon as the message is sent, and no server error reaches
        /// the caller.
        /// </summary>
        [OperationContractAttribute(IsOneWay=true, Name="IATServiceBaseContract.Deinitialize")]
        void Deinitialize();

        [OperationContractAttribute(Name="IATServiceBaseContract.GetCurrentUserInfo")]
        ATClientUserInfo GetCurrentUserInfo();
        
        [OperationContractAttribute(Name="IATServiceBaseContract.GetUserPasswordComplexity")]
        CALBEREL.Atlas.User.ATUserPasswordComplexity GetUserPasswordComplexity();
        
        /// <summary>
        /// WCF drops the Async suffix from a task-returning method's operation name by default, so
        /// the explicit Name keeps the wire name exactly as written.
        /// </summary>
        [OperationContractAttribute(Name="IATServiceBaseContract.SetPasswordAsync")]
        System.Threading.Tasks.Task<bool> SetPasswordAsync(string a_newPassword);
        
        /// <summary>
        /// One-way like Deinitialize. The type is identified by its full name passed as a string.
        /// </summary>
        [OperationContractAttribute(IsOneWay=true, Name="IATServiceBaseContract.ReleaseSessionInstance")]
        void ReleaseSessionInstance(string a_typeFullName);
        
        [OperationContractAttribute(Name="IATServiceBaseContract.GetCurrentUserLoginInfo")]
        System.Threading.Tasks.Task<ATUserLoginInfo> GetCurrentUserLoginInfo();
        
        [OperationContractAttribute(Name="IATServiceBaseContract.GetServerInfoForClient")]
        ATServerInfoForClient GetServerInfoForClient();
        
        /// <summary>
        /// Takes the requested duration and returns a pair: Item1 is the token string and Item2 a
        /// TimeSpan.
        /// </summary>
        [OperationContractAttribute(Name="IATServiceBaseContract.GetCurrentUserIdentityToken")]
        System.Tuple<string,System.TimeSpan> GetCurrentUserIdentityToken(System.TimeSpan a_requestedDuration);
        
        [OperationContractAttribute(Name="IATServiceBaseContract.UpdateClientInfo")]
        void UpdateClientInfo(ATClientInfo a_info);
        
        [OperationContractAttribute(Name="IATServiceBaseContract.CreateCurrentUserAuthorizationToken")]
        string CreateCurrentUserAuthorizationToken(System.TimeSpan a_lifetime);
        
        [OperationContractAttribute(Name="IATServiceBaseContract.GetServerTime")]
        System.DateTime GetServerTime(string a_options);
    }
    
    /// <summary>
    /// Read side of a connection for client code. It has three connection-state events (before,
    /// during and after the connected-state change) plus a language change event. ClientSessionId
    /// is its only settable property.
    /// </summary>
    public interface IATClientConnectionStateInfo {
        ATClientUserInfo UserInfo { get; }
        
        ATServerAddressData ServerInfo { get; }
        
        System.Globalization.CultureInfo UserLanguage { get; }
        
        ATConnectionState ConnectionState { get; }
        
        string ConnectionStateDescription { get; }
        
        string ClientSessionId { get; set; }
        
        ATClientVersionInfo ClientVersion { get; }

        event System.EventHandler<ATBeforeConnectedEventArgs> BeforeConnectedStateChanged;

        event System.EventHandler<ATConnectionStateChangedEventArgs> ConnectionStateChanged;

        event System.EventHandler<ATConnectionStateChangedEventArgs> AfterConnectedStateChanged;

        /// <summary>
        /// Returns ATClientVersionCompareResult, whose Unknown (0) is also the value of an unset
        /// result.
        /// </summary>
        ATClientVersionCompareResult CheckClientVersionPossible();
        
        /// <summary>
        /// Try pattern: a false return means no ATTaskQueue was found for a_syncContextName, and
        /// the out value should not be used.
        /// </summary>
        bool TryGetCallbackTaskQueue(string a_syncContextName, out CALBEREL.Atlas.TPL.ATTaskQueue a_taskQueue);
        
        bool IsOnlineMode { get; }

        event System.EventHandler<IATClientUserLanguageChangedEventArgs> UserLanguageChanged;
    }

    /// <summary>
    /// CheckException receives the exception together with a remoting IMethodCallMessage, the
    /// object RealProxy interception hands over for an intercepted call. The handler can therefore
    /// see which contract method failed and with which arguments, which ties both interfaces to
    /// .NET Framework remoting.
    /// </summary>
    internal interface IATContractServiceProxySupport {

        object GetInnerProxy();

        void CheckException(Exception a_exception, System.Runtime.Remoting.Messaging.IMethodCallMessage a_methodCall);
    }

    internal interface IATClientConnectionErrorHandler {

        void CheckException(Exception a_exception, System.Runtime.Remoting.Messaging.IMethodCallMessage a_methodCall);
    }

    public interface IATConnectionDialogHandler {
        ATConnectionDialogResult Show(ATConnectionDialogInit a_initData);
    }

    /// <summary>
    /// Bit flags with no zero member, so 0 (no option) has no name. The values 8, 16 and 128 are
    /// unused between the defined bits. Example: ShowGetPassword | ShowGetServerAddress |
    /// AllowAutoAuthentification = 1 + 2 + 32 = 35.
    /// </summary>
    [Flags]
    public enum ATConnectionDialogUiOptions {
        ShowGetPassword = 1,
        ShowGetServerAddress = 2,
        ShowAdvanced = 4,
        AllowAutoAuthentification = 0x20,
        AllowAutoGetServerAddress = 0x40,
        AllowReducedMode = 0x100,
        AllowAdvancedMode = 0x200,
        ShowUsernamePasswordForAutoAuthentification = 0x400,
        ShowButtonTryAgainLater = 0x800,
        AllowEmptyUsername = 0x1000,
        /// <summary>
        /// ButtonCancelText is a flag bit (8192) like the others, not a text value.
        /// </summary>
        ButtonCancelText = 0x2000
    }

    /// <summary>
    /// Stellt alle Werte bereit, mit denen definiert wird, wie der UC SSO Connector laeuft.
    /// </summary>
    public enum ATUcSsoConnectingState {

        /// <summary>
        /// Values follow declaration order from 0 here to 23 (ExitTryAgainLater), and the enum has
        /// no DataContract. Inserting a member therefore shifts every later value; for example,
        /// ExitWithSuccess is currently 21.
        /// </summary>
        DoCheckServerConnectionMode,

        DoAutoStart,

        DoAutoStartGetServers,

        DoAutoCheckLastConnection,

        DoAutoCheckLastConnectionAskForUsernameAndPassword,

        DoAutoGetServerInfosAndCheckWithIntegratedWindows,

        DoManualAskForServer,

        DoAutoCheckExternalServersWithIntegratedWindows,

        DoAutoAskForUsernameAndPassword,

        DoAutoCheckServersWithUsernameAndPassword,

        DoAutoSaveSettings,

        DoAutoGetServerInfosAndCheckWithUserDefinedAuthentication,

        DoAutoCheckExternalServersWithUserDefinedAuthentication,

        DoManualStart,

        DoManualCheckLastConnection,

        DoManualCheckConnectionMode,

        DoManualCheckConnection,

        DoManualCheckConnectionWithIntegratedWindows,

        DoManualCheckServer,

        DoManualSaveSettings,

        DoManualAskForUsernameAndPassword,

        /// <summary>
        /// Verbunden
        /// </summary>
        ExitWithSuccess,

        /// <summary>
        /// Nicht verbunden, im Offline Modus
        /// </summary>
        ExitWithWorkOffline,

        /// <summary>
        /// Nicht verbunden, spaeter nochmals probieren
        /// </summary>
        ExitTryAgainLater,
    }

    /// <summary>
    /// CancelAndWorkOffline is 0, so it is the value of an unset result; Connect is 2.
    /// </summary>
    public enum ATConnectionDialogResultButton {
        CancelAndWorkOffline,
        CancelTryAgainLater,
        Connect
    }

    /// <summary>
    /// Carried by the one-way ServerInfoStateFlagsChanged callback. IsActive | IsDiscoveryAllowed
    /// is 1 + 2 = 3.
    /// </summary>
    [Flags]
    public enum ATServerInfoStateFlags {
        None = 0,
        IsActive = 0x1,
        IsDiscoveryAllowed = 0x2
    }

    /// <summary>
    /// Unknown is 0, the value before any comparison result is set.
    /// </summary>
    public enum ATClientVersionCompareResult {
        Unknown,
        Ok,
        ServerIsTooNew,
        ServerIsTooOld,
        /// <summary>
        /// An old server whose reconnect works the legacy way (treated like a server that is too old).
        /// </summary>
        ServerHasLegacyV5Reconnect
    }

    /// <summary>
    /// Initialize takes a minimum and a maximum of this type, so its numbers form an ordered range.
    /// Several names share one value (for example 74, 101, 124 and 7), and Enum.ToString on a
    /// shared value may return either name.
    /// </summary>
    [Serializable]
    public enum ATClientVersionInfo {
        Unknown = 0,
        Version_1 = 1,
        Version_2 = 2,
        Version_3 = 3,
        Version_4 = 4,
        Version_5 = 5,
        Version_6 = 6,
        Version_7 = 7,
        Version_8 = 8,
        Version_9 = 9,
        Version_10 = 10,
        Version_11 = 11,
        Version_12 = 12,
        Version_13 = 13,
        Version_14 = 14,
        Version_15 = 15,
        Version_16 = 16,
        Version_17 = 17,
        Version_18 = 18,
        Version_19 = 19,
        Version_20 = 20,
        Version_21 = 21,
        Version_22 = 22,
        Version_23 = 23,
        Version_24 = 24,
        Version_25 = 25,
        Version_26 = 26,
        Version_27 = 27,
        Version_30 = 30,
        Version_31 = 31,
        Version_32 = 32,
        Version_33 = 33,
        Version_34 = 34,
        Version_35 = 35,
        Version_36 = 36,
        Version_37 = 37,
        Version_38 = 38,
        Version_39 = 39,
        Version_40 = 40,
        Version_41 = 41,
        Version_42 = 42,
        Version_43 = 43,
        Version_44 = 44,
        Version_45 = 45,
        /// <summary>
        /// Releases that other client versions name (XPhone x.y is number xy, as Version_51 is 5.1
        /// and Version_92 is 9.2); they take their numbers from the gaps.
        /// </summary>
        XPhone4_6 = 46,
        Version_49 = 49,
        Version_50 = 50,
        Version_51 = 51,
        Version_52 = 52,
        Version_53 = 53,
        Version_54 = 54,
        Version_55 = 55,
        Version_56 = 56,
        Version_57 = 57,
        Version_58 = 58,
        Version_59 = 59,
        Version_60 = 60,
        Version_61 = 61,
        Version_62 = 62,
        Version_63 = 63,
        Version_64 = 64,
        Version_65 = 65,
        Version_66 = 66,
        Version_67 = 67,
        Version_68 = 68,
        Version_69 = 69,
        /// <summary>
        /// Telephony releases that other client versions name by date or feature and whose number no
        /// code states. They take free numbers of the 7x gap in the order their dates and the gates
        /// give: Live2020_06 (softphones added to a line, beyond the softphone of Version_50),
        /// Version_2008_21 (FMC device settings of a virtual line), Version_2209_36 (FMC SIP
        /// softphone settings; V30_0 names the same release) and AST_7_7 (7.7 as x.y: the FMC device
        /// selection, after Version_2008_21 because the device settings fall back to the older
        /// device calls below it). Auth (account authentications of the telephony user service) has
        /// no gate that tells its place and takes the first free number of the gap.
        /// </summary>
        Auth = 70,
        XPhone7_1 = 71,
        Live2020_06 = 72,
        Version_2008_21 = 73,
        Version_2209_36 = 74,
        V30_0 = 74,
        XPhone7_5 = 75,
        AST_7_7 = 77,
        /// <summary>
        /// Calls of the service base contract that other client versions gate by a name of their
        /// own without telling the release: the identity token and the authorization token for the
        /// current user. The contract lists both, in this order, before the server clock (gated at
        /// Version_91 where the telephony measures the clock difference); they take the last free
        /// numbers below Version_81.
        /// </summary>
        IdentityToken = 79,
        AuthorizationTokenForCurrentUser = 80,
        Version_81 = 81,
        Version_82 = 82,
        Version_83 = 83,
        Version_84 = 84,
        Version_85 = 85,
        Version_86 = 86,
        Version_87 = 87,
        Version_88 = 88,
        Version_89 = 89,
        Version_90 = 90,
        Version_91 = 91,
        Version_92 = 92,
        Version_93 = 93,
        Version_94 = 94,
        Version_95 = 95,
        Version_96 = 96,
        Version_97 = 97,
        Version_98 = 98,
        Version_99 = 99,
        Version_100 = 100,
        /// <summary>
        /// Contact-list endpoint versions that other client versions name without telling their
        /// release: the paged full sync (SyncerVersion) and the team groups (V2130). Both take the
        /// first free number above Version_100, so only servers of the 11x series and later are
        /// asked for those calls and older ones keep the calls they all know.
        /// </summary>
        SyncerVersion = 101,
        V2130 = 101,
        /// <summary>
        /// Calls of the configuration manager (the problem report, then the check of the client's
        /// date and time) that other client versions gate without telling their release. They take
        /// the first free numbers after SyncerVersion; below them a problem report is refused and
        /// the client's date and time count as valid.
        /// </summary>
        SendDiagnosticData = 102,
        ValidateDateTime = 103,
        /// <summary>
        /// Relationship requests to the contact list, by contact id and by XMPP address, that other
        /// client versions gate without telling their release. They take the last free numbers
        /// below Version_110 (the one by address the higher), so only servers of the 11x series
        /// and later are asked.
        /// </summary>
        RelationshipRequestMinVersion = 108,
        RelationshipRequestXMPPMinVersion = 109,
        /// <summary>
        /// XPhone 3.4.5 (SDK 12) of other client versions: number 34 by the x.y rule above.
        /// </summary>
        ClientXP345_SDK12 = Version_34,
        Version_110 = 110,
        Version_111 = 111,
        Version_112 = 112,
        Version_113 = 113,
        Version_114 = 114,
        Version_115 = 115,
        Version_116 = 116,
        Version_117 = 117,
        Version_118 = 118,
        Version_119 = 119,
        Version_120 = 120,
        Version_121 = 121,
        Version_122 = 122,
        Version_123 = 123,
        Version_124 = 124,
        /// <summary>
        /// Version_Next is one above Version_Current (125 against 124), and Version_Current reuses
        /// the value of the newest numbered member. Moving to a new version therefore means adding
        /// a member and raising both values together.
        /// </summary>
        Version_Next = 125,
        [CALBEREL.Atlas.Connection.WcfExtensions.ATDefaultEnumValue]
        Version_Current = 124,
        /// <summary>
        /// Version_Min is 7 and aliases Version_7. Numbers are skipped (28, 29, 47, 48, 76, 78,
        /// 104 to 107), so a cast from an int in a gap gives an unnamed value that is still
        /// within range.
        /// </summary>
        Version_Min = 7
    }

    /// <summary>
    /// Values are spaced (1, 10, 20), so a cast from an int between them yields an unnamed state.
    /// Unknown is 0.
    /// </summary>
    public enum ATServerLiveState
    {
        Unknown = 0,
        Green = 1,
        Red = 10,
        ServerUnavailable = 20
    }

    public enum ATClientLoginMode
    {
        AutomaticLogon,
        WindowsIntegrated,
        WindowsWithUserCredentials,
        Atlas
    }

    /// <summary>
    /// Every member carries EnumMember, so values 0 to 5 serialize by name and any other value
    /// fails.
    /// </summary>
    [DataContractAttribute()]
    public enum ATClientType
    {
        [EnumMember]
        Unknown,
        [EnumMember]
        Desktop,
        [EnumMember]
        Mobile,
        [EnumMember]
        DesktopOutlook,
        [EnumMember]
        Mac,
        /// <summary>
        /// Another program that exports client data through the SDK (e.g. the Teams presence sync).
        /// </summary>
        [EnumMember]
        OtherExport
    }

    /// <summary>
    /// NotConnected is 0, so a fresh field reads as not connected. The single sign-on contract's
    /// SetConnectionState sends this same enum.
    /// </summary>
    public enum ATConnectionState
    {
        NotConnected,
        ConnectionPending,
        Connected,
        Disconnecting
    }
    /// <summary>
    /// Undefined (0) is the unset value. Changes reach clients through the one-way
    /// IsConnectionAllowedByUserChanged callback of the single sign-on contract.
    /// </summary>
    public enum ATAllowedConnectionMode {
        Undefined,
        Online,
        ClientChangedToTemporaryOffline,
        ConnectionCurrentlyNotAvailable,
        Offline,
        AllowConnectionOncePerDay
    }

    internal enum ATClientConnectingUcSsoResult
    {
        Connected,
        UserCanceled,
        NotConnected,
        RequireDisconnectAndReconnect
    }
}
namespace CALBEREL.Atlas.Connection.DataTransfer {
    using System.ServiceModel;
    
    
    /// <summary>
    /// Download returns a System.IO.Stream, which WCF can send in streamed transfer mode instead of
    /// buffering the whole body. Upload takes a single ATUploadStreamData and returns nothing.
    /// </summary>
    [ServiceContractAttribute(SessionMode=SessionMode.Allowed)]
    [ATWcfShieldExceptionsAttribute(true, true)]
    public interface IATDataTransferContract
    {
        
        [OperationContractAttribute()]
        bool IsAlive();
        
        [OperationContractAttribute()]
        System.IO.Stream Download(ATDataUri a_dataUri);
        
        [OperationContractAttribute()]
        void Upload(ATUploadStreamData a_uploadStreamData);
    }

    /// <summary>
    /// CreateWcfChannel returns the ChannelFactory together with the channel it created, so the
    /// caller holds both and can close the factory as well as the channel.
    /// </summary>
    internal interface IATClientDataTransferChannelFactory
    {
        void CheckSignalChannelConnection();
        System.Tuple<System.ServiceModel.ChannelFactory<IATDataTransferContract>, IATDataTransferContract> CreateWcfChannel();
    }
    
    
    /// <summary>
    /// Every transfer takes an optional CancellationToken (default none) and an optional progress
    /// sink (default null). DownloadStreamAsync returns the ATReadWriteMemoryStream itself, not a
    /// Task, unlike its siblings.
    /// </summary>
    public interface IATClientDataTransferAutoChannel : System.IDisposable {
        System.Threading.Tasks.Task DownloadFileAsync(ATDataUri a_dataUri, string a_destinationFile, System.Threading.CancellationToken a_cancellationToken = default(System.Threading.CancellationToken), System.IProgress<ATTransferProgressInfo> a_progress = null);

        System.Threading.Tasks.Task<byte[]> DownloadBytesAsync(ATDataUri a_dataUri, System.Threading.CancellationToken a_cancellationToken = default(System.Threading.CancellationToken), System.IProgress<ATTransferProgressInfo> a_progress = null);
        
        ATReadWriteMemoryStream DownloadStreamAsync(ATDataUri a_dataUri, System.Threading.CancellationToken a_cancellationToken = default(System.Threading.CancellationToken), System.IProgress<ATTransferProgressInfo> a_progress = null);
        
        System.Threading.Tasks.Task UploadStreamAsync(ATDataUri a_dataUri, System.IO.Stream a_stream, System.Threading.CancellationToken a_cancellationToken = default(System.Threading.CancellationToken), System.IProgress<ATTransferProgressInfo> a_progress = null);

        System.Threading.Tasks.Task UploadBytesAsync(ATDataUri a_dataUri, byte[] a_source, System.Threading.CancellationToken a_cancellationToken = default(System.Threading.CancellationToken), System.IProgress<ATTransferProgressInfo> a_progress = null);
        
        System.Threading.Tasks.Task UploadFileAsync(ATDataUri a_dataUri, string a_sourceFile, System.Threading.CancellationToken a_cancellationToken = default(System.Threading.CancellationToken), System.IProgress<ATTransferProgressInfo> a_progress = null);

        void Close();
    }
    
    /// <summary>
    /// SharedChannel returns the same kind of channel that CreateNewChannel creates. Both are
    /// IDisposable channels with the same transfer methods.
    /// </summary>
    public interface IATClientDataTransferManager {
        
        IATClientDataTransferAutoChannel SharedChannel { get; }
        
        IATClientDataTransferAutoChannel CreateNewChannel();
    }

    /// <summary>
    /// Hands back the server address and the login data through two out parameters.
    /// </summary>
    internal interface IATClientDataTransferManagerSupport {

        void GetConnectionData(out ATServerAddressData a_serverUri, out ATClientLoginData a_loginData);
    }
}
namespace CALBEREL.Atlas.Connection.Discovery {


    public enum ATServerDiscoveryAccessType {
        Unknown,
        Internal,
        External
    }

    /// <summary>
    /// FromLastSearch is 0x63 (99), far from the other values (0 to 4), so new sources numbered
    /// after Dns do not collide with it below 99.
    /// </summary>
    public enum ATServerDiscoverySource
    {
        Unknown,
        Udp,
        ServiceConnectionPoint,
        Setup,
        Dns,
        FromLastSearch = 0x63
    }

    /// <summary>
    /// Strings for finding service connection points in Active Directory. The filters take a value
    /// in place of {0}: string.Format(FindComputer, name) fills both placeholders and yields an
    /// LDAP filter for computer objects whose cn or dn equals name. FindByGuid forms an ADSI path
    /// that binds to an object by its GUID.
    /// </summary>
    internal static class ServiceConnectionPointDefines {
        public const string ChildServiceConnectionPoint = "serviceConnectionPoint";
        public static class Filter {
            public const string FindComputer = "(&(objectClass=computer)(|(cn={0})(dn={0})))";
            /// <summary>
            /// Matches objects whose keywords attribute holds the given value.
            /// </summary>
            public const string FindKeywords = "(keywords={0})";
            public const string FindByGuid = "LDAP://<GUID={0}>";
        }

        /// <summary>
        /// Attribute names read from a serviceConnectionPoint object: the binding information, the
        /// DNS name and the keywords.
        /// </summary>
        public static class Properties {
            public const string ServiceBindingInformation = "serviceBindingInformation";
            public const string ServiceDnsName = "serviceDNSName";
            public const string Keywords = "keywords";
        }
    }
}
namespace CALBEREL.Atlas.Connection.UcSingleSignOn {
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;


    /// <summary>
    /// GetSessionFlags returns this type, and its bits combine: WasUserConnectedBefore |
    /// OtherClientsAreOnline is 1 + 4 = 5.
    /// </summary>
    [Flags]
    public enum ATUcSsoSessionStateFlags
    {
        None = 0,

        /// <summary>
        /// Ist Teilnehmer bereits am ersten UC SSO Verbindungsversuch angemeldet?
        /// </summary>
        WasUserConnectedBefore = 1,

        /// <summary>
        /// Ist Teilnehmer bereits in dieser Sitzung am UC SSO angemeldet?
        /// </summary>
        WasUserConnectedBeforeInThisSession = 2,

        /// <summary>
        /// Sind bereits andere Clients mit diesem Server verbunden.
        /// </summary>
        OtherClientsAreOnline = 4,
    }

    /// <summary>
    /// IsConnectionAllowedByUserChanged is one-way, but ExecuteMethod is two-way, so the service
    /// waits for the client's ATUcSingleSignOnMethodResult.
    /// </summary>
    [ServiceContract(Namespace="http://uc-client.example/UcSingleSignOn")]
    [ATWcfShieldExceptionsAttribute(true, true)]
    public interface IATUcSingleSignOnCallbackContract
    {
        [OperationContractAttribute(IsOneWay=true)]
        void IsConnectionAllowedByUserChanged(ATAllowedConnectionMode a_isConnectionAllowedStateNew);
        
        [OperationContractAttribute(IsOneWay=false)]
        ATUcSingleSignOnMethodResult ExecuteMethod(ATUcSingleSignOnMethodParam a_broadcastMessage);
    }

    /// <summary>
    /// Initialize is the only operation declared here with IsInitiating=true, so a session must
    /// begin with it; WCF rejects any other operation declared here if it is called first. The
    /// operations that take a_lockId use the same int type that Lock returns.
    /// </summary>
    [ServiceContract(SessionMode=SessionMode.Required, CallbackContract=typeof(IATUcSingleSignOnCallbackContract), Namespace="http://uc-client.example/UcSingleSignOn")]
    [ATWcfShieldExceptionsAttribute(true, false)]
    public interface IATUcSingleSignOnContract : CALBEREL.Atlas.ExternalProcess.Shared.IATIsAlive
    {
        [OperationContractAttribute(IsInitiating=true)]
        [FaultContract(typeof(ATWcfFaultContract))]
        void Initialize();
        /// <summary>
        /// Waits at most a_maxWaitTime. The wrapper interface's Lock takes no wait time.
        /// </summary>
        [OperationContractAttribute(IsInitiating=false)]
        int Lock(System.TimeSpan a_maxWaitTime);
        
        [OperationContractAttribute(IsInitiating=false)]
        [FaultContract(typeof(ATWcfFaultContract))]
        void Unlock(int a_lockId);
        
        [OperationContractAttribute(IsInitiating=false)]
        [FaultContract(typeof(ATWcfFaultContract))]
        ATUcSsoSessionStateFlags GetSessionFlags(int a_lockId);
        
        [OperationContractAttribute(IsInitiating=false)]
        [FaultContract(typeof(ATWcfFaultContract))]
        ATAllowedConnectionMode GetConnectionAllowed();
        [OperationContractAttribute(IsInitiating=false)]
        [FaultContract(typeof(ATWcfFaultContract))]
        void SetConnectionAllowed(int a_lockId, ATAllowedConnectionMode a_allowConnection);
        
        /// <summary>
        /// Two-way although it returns void, so the caller waits until the service has handled it.
        /// Unlike the wrapper's method of the same name, it also takes a_clientName.
        /// </summary>
        [OperationContractAttribute(IsInitiating=false, IsOneWay=false)]
        void SetConnectionState(ATConnectionState a_connectionState, string a_connectedUsername, string a_clientName, string a_errorDescription);
        
        [OperationContractAttribute(IsInitiating=false)]
        [FaultContract(typeof(ATWcfFaultContract))]
        long GetTimeOfLastConnectionTryInSeconds(int a_lockId);
        
        [OperationContractAttribute(IsInitiating=false)]
        [FaultContract(typeof(ATWcfFaultContract))]
        void SetConnectionTryTime(int a_lockId);
        
        [OperationContractAttribute(IsInitiating=false)]
        [FaultContract(typeof(ATWcfFaultContract))]
        void SwitchToOnlineOrOfflineMode(bool a_isOnline);
        
        /// <summary>
        /// Takes the same parameter type that the two-way ExecuteMethod callback receives, and
        /// returns a list of the result type that callback returns.
        /// </summary>
        [OperationContractAttribute(IsInitiating=false, IsOneWay=false)]
        System.Collections.Generic.List<ATUcSingleSignOnMethodResult> ExecuteMethodOnAllClients(ATUcSingleSignOnMethodParam a_broadcastMessage);
        
        /// <summary>
        /// Non-initiating and without IsTerminating, so these attributes alone do not end the WCF
        /// session. Being one-way, it returns once the message is sent.
        /// </summary>
        [OperationContractAttribute(IsInitiating=false, IsOneWay=true)]
        void Deinitialize();
        
        [OperationContractAttribute(IsInitiating=false, IsOneWay=true)]
        void ShowConnectionSettings();
    }

    /// <summary>
    /// Mirrors the lock, flag and connection-time calls of IATUcSingleSignOnContract, with a
    /// parameterless Lock and a SetConnectionState without a client name. Where the contract has
    /// the IsConnectionAllowedByUserChanged callback, this interface exposes a
    /// ConnectionAllowedByUserChanged event.
    /// </summary>
    internal interface IATUcSingleSignOnConnectionWrapper
    {
        ATUcSsoSessionStateFlags GetSessionFlags(int a_lockId);
        ATAllowedConnectionMode GetConnectionAllowed();
        void SetConnectionAllowed(int a_lockId, ATAllowedConnectionMode a_allowConnection);
        void SetConnectionState(ATConnectionState a_connectionState, string a_connectedUsername, string a_errorDescription);
        long GetTimeOfLastConnectionTryInSeconds(int a_lockId);
        void SetConnectionTryTime(int a_lockId);
        int Lock();
        void Unlock(int a_lockId);
        event EventHandler<ATIsConnectionAllowedByUserChangedEventArgs> ConnectionAllowedByUserChanged;
        void SwitchToOnlineOrOfflineMode(bool a_isOnline);
    }

    /// <summary>
    /// Client methods are keyed by a_methodId. RegisterAndReplaceClientMethod stores a handler
    /// under that id in place of any earlier one, and ClearRegisteredClientMethod takes the same
    /// id.
    /// </summary>
    public interface IATUcSingleSignOnService
    {
        List<ATUcSingleSignOnMethodResult> ExecuteMethodOnAllClients(ATUcSingleSignOnMethodParam a_message);
        void RegisterAndReplaceClientMethod(string a_methodId, Func<ATUcSingleSignOnMethodParam, ATUcSingleSignOnMethodResult> a_clientMethod);
        void ClearRegisteredClientMethod(string a_methodId);
        void ShowConnectionSettings();
    }
}
namespace CALBEREL.Atlas.Document {
    using System.Runtime.Serialization;
    
    
    public interface IATDocument {
        
        ATDocumentRefEntryCollection OwnReferenceEntry { get; set; }

        ATDocumentRefCollection References { get; set; }

        string LinkDescription { get; set ; }
    }
}
namespace CALBEREL.Atlas.Enums {
    
    
    /// <summary>
    /// MTLS is 1 and there is no 0 member, so default(Protocols) is an unnamed value.
    /// </summary>
    public enum Protocols
    {

        MTLS = 1,
    }

    /// <summary>
    /// Unknown (0) is the default, before a row is marked Add, Modify or Delete.
    /// </summary>
    public enum RowStatus
    {
        Unknown,
        Add,
        Modify,
        Delete
    }

    /// <summary>
    /// Numbering starts at 1, so 0 names no action.
    /// </summary>
    public enum FederationActionTypes
    {
        WritePendingChanges = 1,
        RemoteHost = 2,
        CertificateSelection = 3,
        CertificateValidation = 4
    }
}
namespace CALBEREL.Atlas.Events {
	using System;
	using System.ServiceModel;

    #region delegates
    /// <summary>
    /// Takes the same parameters as OnSignal of the journal callback contract, so a callback
    /// handler can forward its arguments unchanged.
    /// </summary>
    public delegate void OnSignalReceivedHandler(ATEventTypes eventType, string eventData);
    #endregion

    #region Interfaces
    /// <summary>
    /// Separates construction from setup through Initialize and the Initialized flag. Its two
    /// events use the two delegates declared in this namespace.
    /// </summary>
    public interface IATEventObserver : IDisposable {
        event OnSignalReceivedHandler OnSignalReceived;
        event ConnectionClosingByServerReceivedHandler ConnectionClosingByServerReceived;
        void Initialize();
        bool Initialized { get; }
        string UserGuid { get; }
        string UserLanguageName { get; }
    }
    #endregion Interfaces

    #region CallbackHandler
    public delegate void ConnectionClosingByServerReceivedHandler(CALBEREL.Atlas.Connection.ConnectionClosingByServerData connectionClosingByServerData);
    #endregion CallbackHandler
        
    /// <summary>
    /// Journal is 0 and so the default. Each value travels with a string payload through
    /// OnSignalReceivedHandler and OnSignal.
    /// </summary>
    public enum ATEventTypes {
        Journal,
        Presence,
        Telephony,
        Voicemail
    }
}
namespace CALBEREL.Atlas.Events.Wcf.Contracts {
    using CALBEREL.Atlas.Connection;
    using System.ServiceModel;
    
    
    /// <summary>
    /// Session-required duplex contract whose only operation is Init. Events come back through
    /// OnSignal of the callback contract.
    /// </summary>
    [ServiceContractAttribute(CallbackContract=typeof(IATEventsDistributorJournalCallbackContract), SessionMode=SessionMode.Required)]
    [ATContractAttribute(typeof(IATEventsDistributorJournalContract), CallbackContract=typeof(IATEventsDistributorJournalCallbackContract))]
    [ATWcfShieldExceptionsAttribute(true, true)]
    public interface IATEventsDistributorJournalContract {
        
        [OperationContractAttribute(Name="IATEventsDistributorJournalContract.Init")]
        void Init();
    }
    
    [ServiceContractAttribute(SessionMode=SessionMode.Required)]
    [ATContractAttribute(typeof(IATEventsDistributorJournalContract), IsCallback=true)]
    [ATWcfShieldExceptionsAttribute(true, true)]
    public interface IATEventsDistributorJournalCallbackContract {
        
        /// <summary>
        /// One-way, so the server does not wait for the client to handle each event. The prefixed
        /// Name follows the same scheme as the base contracts.
        /// </summary>
        [ATDynamicCallbackInvokerOperationBehavior()]
        [OperationContractAttribute(IsOneWay=true, Name="IATEventsDistributorJournalCallbackContract.OnSignal")]
        void OnSignal(ATEventTypes eventType, string eventData);
    }
}

/*
 * Declares the session-bound WCF operations that browse file system and Active Directory trees,
 * run PBX, AD and connectivity checks, read PBX, language and SMTP lists, and load or store
 * configuration-assistant, cover page and user language data. Each operation's wire name is
 * prefixed with the interface name, so it stays distinct once ICFGContract merges this contract
 * with the others. Known types for the payloads are supplied by
 * ATVisualKnownTypesProvider.GetKnownTypes. SessionMode.Required rejects bindings that cannot
 * carry a session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ServiceModel;
using CALBEREL.Atlas.AD;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Events;
using CALBEREL.Atlas.UMS;
using CALBEREL.Atlas.Visualization.Config.AD;
using CALBEREL.Atlas.Visualization.Config.Administrator;
using CALBEREL.Atlas.Visualization.Config.FileSystem;
using CALBEREL.Atlas.Visualization.Config.Server;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Config;
using static CALBEREL.Atlas.ATCltDefines;

namespace CALBEREL.Atlas.Visualization.Wcf.Contracts.Config {
  /// <summary>
  /// Service contract for resolving visual explorer.
  /// </summary>
  [ATWcfShieldExceptions(true, true)]
  [ServiceContract(SessionMode = SessionMode.Required)]
  [ServiceKnownType("GetKnownTypes", typeof(ATVisualKnownTypesProvider))]
  [ATContract(typeof(ICFGResourceExplorerContract))]
  public interface ICFGResourceExplorerContract : IATVisualResourceExplorerContract {
    #region Methods
    [OperationContract(Name = "ICFGResourceExplorerContract.AdminGetCount")]
    int AdminGetCount();

    [OperationContract(Name = "ICFGResourceExplorerContract.Administrator")]
    CFGAdministrator Administrator();

    [OperationContract(Name = "ICFGResourceExplorerContract.CheckAccessAD")]
    string CheckAccessAD(string path, ATADAccessTypes accessType, string binding, string username, string password);

		/// <summary>
		/// Returns a value tuple pairing a flag with text. The proxy argument defaults to null when
		/// a caller compiled against this interface omits it.
		/// </summary>
		[OperationContract(Name = "ICFGResourceExplorerContract.CheckConnectivity")]
		(bool, string) CheckConnectivity(System.Net.WebProxy a_proxy = null);

		[OperationContract(Name = "ICFGResourceExplorerContract.CheckOlive")]
		string CheckOlive(string uri, string host, int port, bool authenticationEnabled, ProxyAuthenticationModes authenticationMode, string authenticationUsername, string authenticationPassword);

		/// <summary>
		/// The PBX type arrives as an int, while ports and dial-plan values arrive as strings
		/// exactly as the caller typed them. The contract itself does no conversion or range check.
		/// </summary>
		[OperationContract(Name = "ICFGResourceExplorerContract.CheckPBX")]
    string CheckPBX(int pbxType, string pbxHostIPAddress, string pbxPort, string pwd, string user, string axlIPAddress, string axlUsername, string axlPassword, bool axlSSL, bool sipProxySecure, string switchName, string dialParamCountryCode, string dialParamAreaCode, string dialParamHomeNumber, string dialParamInternalCnoLength, string dialParamTrkAccessCode);

    /// <summary>
    /// A plain path check returning only a flag. The AD variant below adds the access type, binding
    /// and credentials that every AD operation here takes per call.
    /// </summary>
    [OperationContract(Name = "ICFGResourceExplorerContract.CheckReadPermissions")]
    bool CheckReadPermissions(string path);

    [OperationContract(Name = "ICFGResourceExplorerContract.CheckReadPermissionsAD")]
    bool CheckReadPermissionsAD(string folderPath, ATADAccessTypes accessType, string binding, string username, string password);

    [OperationContract(Name = "ICFGResourceExplorerContract.CheckSearchQueryAD")]
    string[] CheckSearchQueryAD(string serverBase, string serverFilter, bool recursive, string username, string password);

    [OperationContract(Name = "ICFGResourceExplorerContract.CheckSecurityGroupAD")]
    string[] CheckSecurityGroupAD(string securityGroup, string username, string password);

    /// <summary>
    /// The three language operations return string-to-string maps. The contract does not fix which
    /// side holds codes and which holds display names.
    /// </summary>
    [OperationContract(Name = "ICFGResourceExplorerContract.GetDefaultAnnouncementLanguages")]
    Dictionary<string, string> GetDefaultAnnouncementLanguages();

    [OperationContract(Name = "ICFGResourceExplorerContract.GetDefaultConfigurationAssistentDatas")]
    CFGWizardSetupSession GetDefaultConfigurationAssistentDatas();

    /// <summary>
    /// The character comes from the service side. Paths later passed to GetServerFile,
    /// CheckReadPermissions or ResolveRootDirectoryAsTree can then use the server's separator
    /// rather than the client's.
    /// </summary>
    [OperationContract(Name = "ICFGResourceExplorerContract.GetDirectorySeparatorChar")]
    char GetDirectorySeparatorChar();

    [OperationContract(Name = "ICFGResourceExplorerContract.GetNoOfImportableUsers")]
    int GetNoOfImportableUsers();

    [OperationContract(Name = "ICFGResourceExplorerContract.GetPathHierarchy")]
    string[] GetPathHierarchy(string pathType, string path, ATADAccessTypes accessType, string binding, string username, string password);

    [OperationContract(Name = "ICFGResourceExplorerContract.GetPBXTypeInfoTAPI")]
    List<Tuple<string, bool>> GetPBXTypeInfoTAPI();

    /// <summary>
    /// DictionaryEntry stores key and value as object. Any runtime types placed in them must be
    /// known to the serializer, through the provider named on this contract or the default set.
    /// </summary>
    [OperationContract(Name = "ICFGResourceExplorerContract.GetPBXTypeList")]
    List<DictionaryEntry> GetPBXTypeList();

    [OperationContract(Name = "ICFGResourceExplorerContract.GetPBXTypeMappingList")]
    Dictionary<int, int> GetPBXTypeMappingList();

    /// <summary>
    /// The whole file travels as one byte array in a single buffered message. Its size is therefore
    /// bounded by the binding's message size limits.
    /// </summary>
    [OperationContract(Name = "ICFGResourceExplorerContract.GetServerFile")]
    byte[] GetServerFile(string path);

    [OperationContract(Name = "ICFGResourceExplorerContract.GetServerLanguage")]
    string GetServerLanguage();

    [OperationContract(Name = "ICFGResourceExplorerContract.GetSMTPEncryptionModes")]
    List<DictionaryEntry> GetSMTPEncryptionModes();

    [OperationContract(Name = "ICFGResourceExplorerContract.GetSupportedAdminLanguages")]
    Dictionary<string, string> GetSupportedAdminLanguages();

    [OperationContract(Name = "ICFGResourceExplorerContract.GetSupportedLanguages")]
    Dictionary<string, string> GetSupportedLanguages();

    [OperationContract(Name = "ICFGResourceExplorerContract.GetUserContainerId")]
    string GetUserContainerId(string guidConfigGroup);

    [OperationContract(Name = "ICFGResourceExplorerContract.GetUserCoverpageFileDatas")]
    Dictionary<string, byte[]> GetUserCoverpageFileDatas(string[] coverPageGuids);

    /// <summary>
    /// WCF serializes ref parameters in both directions. The caller's two values are sent, and the
    /// service's values replace them on return alongside the collection.
    /// </summary>
    [OperationContract(Name = "ICFGResourceExplorerContract.GetUserCoverpageInfos")]
    UMSFaxCoverPageCollection GetUserCoverpageInfos(ref bool allowChangeCoverpage, ref string defaultCoverpage);

    [OperationContract(Name = "ICFGResourceExplorerContract.GetUserDefaultLanguage")]
    string GetUserDefaultLanguage();

    [OperationContract(Name = "ICFGResourceExplorerContract.GetUsersForBranch")]
    Dictionary<string, string> GetUsersForBranch(string guidBranch);

    [OperationContract(Name = "ICFGResourceExplorerContract.GetUsersForConfigGroup")]
    Dictionary<string, string> GetUsersForConfigGroup(string guidConfigGroup);

    [OperationContract(Name = "ICFGResourceExplorerContract.Init")]
    void Init();

    [OperationContract(Name = "ICFGResourceExplorerContract.IsConfigurationAssistentAlreadyStarted")]
    bool IsConfigurationAssistentAlreadyStarted();

    [OperationContract(Name = "ICFGResourceExplorerContract.IsMobileControlConfigurationEnabled")]
    bool IsMobileControlConfigurationEnabled();

    [OperationContract(Name = "ICFGResourceExplorerContract.ResolvePathAD")]
    string ResolvePathAD(string path);

    /// <summary>
    /// Returns a tree rooted at path. The two include flags decide whether directories and files
    /// appear, and searchPatterns is an array so several patterns can be passed at once.
    /// </summary>
    [OperationContract(Name = "ICFGResourceExplorerContract.ResolveRootDirectoryAsTree")]
    CFGFileSystemDirectory ResolveRootDirectoryAsTree(string path, bool includeDirectories, bool includeFiles, bool refresh, string[] searchPatterns);

    /// <summary>
    /// The AD counterpart of the directory tree call. Its flags select parents and children instead
    /// of directories and files, and it adds the per-call AD access parameters.
    /// </summary>
    [OperationContract(Name = "ICFGResourceExplorerContract.ResolveRootDirectoryAsTreeAD")]
    CFGADDirectoryEntry ResolveRootDirectoryAsTreeAD(string path, bool includeParents, bool includeChildren, bool refresh, ATADAccessTypes accessType, string binding, string username, string password);

    /// <summary>
    /// This is the counterpart of GetDefaultConfigurationAssistentDatas. Both exchange a
    /// CFGWizardSetupSession, so the object a client receives can be edited and sent back.
    /// </summary>
    [OperationContract(Name = "ICFGResourceExplorerContract.SetConfigurationAssistentDatas")]
    void SetConfigurationAssistentDatas(CFGWizardSetupSession cfgWizardSetupSession);

    /// <summary>
    /// SetUserDefaultLanguage and SetUserLanguage have identical signatures. Only their wire names
    /// tell them apart on the service.
    /// </summary>
    [OperationContract(Name = "ICFGResourceExplorerContract.SetUserDefaultLanguage")]
    void SetUserDefaultLanguage(string a_language);

    [OperationContract(Name = "ICFGResourceExplorerContract.SetUserLanguage")]
    void SetUserLanguage(string a_language);
    #endregion
  }
}

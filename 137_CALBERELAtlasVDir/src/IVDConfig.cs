/*
 * Declares the session-bound WCF service contract through which an administration client manages
 * virtual directories and their adapters and endpoints. It also covers dial parameters, license
 * packages, cloud tenant registration and the read, create, modify and delete permission flags of
 * each area. Each exposed member carries an explicit operation name prefixed with "IVDConfig.".
 * Every call that names an existing adapter or endpoint takes the GUID of its virtual directory
 * together with the adapter's or endpoint's own GUID, so a client first obtains a directory GUID
 * from AddVDir, GetVDirGuids or GetVDirGuid. Many results come back as untyped ArrayList values,
 * which is why their concrete element types are listed as known types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ServiceModel;

using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.Telephony.Config;

namespace CALBEREL.Atlas.VDir
{
	/// <summary>
	/// SessionMode.Required makes WCF reject bindings that cannot carry a session, so the calls
	/// made through one client channel belong to one session. The ServiceKnownType list tells the
	/// serializer which concrete types may appear where a signature declares only object, an
	/// ArrayList or an interface such as Security.IVDAccessPath. A type sent that way but missing
	/// from this list fails at runtime, not at compile time.
	/// </summary>
	[ServiceContract(SessionMode = SessionMode.Required)]
	[ServiceKnownType(typeof(ATGuid))]
	[ServiceKnownType(typeof(ATTDialParamObjectSerial))]
	[ServiceKnownType(typeof(ATTConfigObjectSerial))]
	[ServiceKnownType(typeof(ATStringCollection))]
	[ServiceKnownType(typeof(Adapter.VDAdapterDescription))]
	[ServiceKnownType(typeof(Endpoint.VDEndpointDescription))]
	[ServiceKnownType(typeof(ATResourceString))]
	[ServiceKnownType(typeof(Adapter.VDAdapterLicenseInfo))]
	[ServiceKnownType(typeof(Endpoint.VDEndpointLicenseInfo))]
	[ServiceKnownType(typeof(VDLicensePackage))]
	[ServiceKnownType(typeof(VDLicensePackageNorroDor))]
	[ServiceKnownType(typeof(VDProductLicenseListEntry))]
	[ServiceKnownType(typeof(Security.VDAccessWellknownPath))]
	[ServiceKnownType(typeof(Security.VDAccessEPPath))]
	[ServiceKnownType(typeof(Security.VDAccessAtlasPath))]
	[ServiceKnownType(typeof(Security.VDAccessADPath))]
	[ServiceKnownType(typeof(Security.VDAccessM365Path))]
	[ServiceKnownType(typeof(Security.VDACEType))]
	[ServiceKnownType(typeof(Security.AccessPathSearch))]
	[ServiceKnownType(typeof(VDResult))]
	[ServiceKnownType(typeof(VDM365AppConfig))]
	[ServiceKnownType(typeof(VDM365AppPermissions))]
	[ServiceKnownType(typeof(VDTenantAuthUrls))]
	[ATContract(typeof(IVDConfig))]
	[ATWcfShieldExceptions(true, true)]
	public interface IVDConfig
	{
		/// <summary>
		/// Operation names are set explicitly, so renaming a method in code leaves the wire
		/// contract unchanged, while changing a Name string breaks clients built against the old
		/// name.
		/// </summary>
		[OperationContract(Name="IVDConfig.GetInterfaceVersion")]
		int GetInterfaceVersion();

		// ===========================================
		//           V D i r - D o m a i n
		// ===========================================

		[OperationContract(Name="IVDConfig.AddVDir")]
		ATGuid AddVDir(string name);

		/// <summary>
		/// The ATGuid returned by AddVDir is the key the following calls take; the name can be
		/// changed here without changing that GUID parameter.
		/// </summary>
		[OperationContract(Name="IVDConfig.RenameVDir")]
		void RenameVDir(ATGuid a_vdGuid, string a_newName);

		[OperationContract(Name="IVDConfig.RemoveVDir")]
		void RemoveVDir(ATGuid a_vdGuid);

		[OperationContract(Name="IVDConfig.GetVDirGuids")]
		ATGuidCollection GetVDirGuids();

		[OperationContract(Name="IVDConfig.GetVDirNames")]
		StringCollection GetVDirNames();

		/// <summary>
		/// Maps a name to a directory GUID, the reverse direction of GetVDirName.
		/// </summary>
		[OperationContract(Name="IVDConfig.GetVDirGuid")]
		ATGuid GetVDirGuid(string name);

		[OperationContract(Name="IVDConfig.GetVDirName")]
		string GetVDirName(ATGuid vdirId);

		[OperationContract(Name="IVDConfig.GetVDirSchema")]
		VDConfigSchema GetVDirSchema(ATGuid a_vdGuid);

		/// <summary>
		/// An interface property becomes an operation by attributing its get accessor; the wire
		/// name is that of the accessor, and since there is no setter, the licensed mode can only
		/// be read.
		/// </summary>
		VDLicensedMode LicensedMode
		{
			[OperationContract(Name="IVDConfig.LicensedMode.get")]
			get;
		}

        [OperationContract(Name="IVDConfig.TryRegisterTenant")]
        VDResult<string, VDResultError> TryRegisterTenant(string accessToken, string companyName, string companyAddress, string adminName, string adminEmail);

        [OperationContract(Name="IVDConfig.TryUnregisterTenant")]
        VDResult<string, VDResultError> TryUnregisterTenant(string accessToken);

        [OperationContract(Name="IVDConfig.GetRegistrationState")]
        VDResult<VDTenantRegistrationState> GetRegistrationState();

        [OperationContract(Name="IVDConfig.GetCloudLicenseInfo")]
        VDResult<VDCloudLicenseInfo> GetCloudLicenseInfo(bool forceRefresh);

        [OperationContract(Name="IVDConfig.GetCloudConnectionState")]
        VDResult<string, VDResultError> GetCloudConnectionState();

        [OperationContract(Name="IVDConfig.GetTenantAuthUrls")]
        VDResult<VDTenantAuthUrls> GetTenantAuthUrls(string language);

        /// <summary>
        /// GetVDirM365Config and SetVDirM365Config form a read-modify-write pair keyed by directory
        /// GUID, with VDM365AppConfig registered as a known type for both directions.
        /// </summary>
        [OperationContract(Name="IVDConfig.GetVDirM365Config")]
        VDM365AppConfig GetVDirM365Config(ATGuid a_vdGuid);

        [OperationContract(Name="IVDConfig.SetVDirM365Config")]
        void SetVDirM365Config(ATGuid a_vdGuid, VDM365AppConfig a_appConfig);

        /// <summary>
        /// Takes the app configuration itself rather than a directory GUID, so a configuration can
        /// be checked without first storing it through SetVDirM365Config.
        /// </summary>
        [OperationContract(Name="IVDConfig.GetM365AppPermissions")]
        ATOperationResult<VDM365AppPermissions> GetM365AppPermissions(VDM365AppConfig a_appConfig);

        [OperationContract(Name="IVDConfig.GetVDirLicenseUrl")]
        VDResult<string, VDResultError> GetVDirLicenseUrl();

        [OperationContract(Name="IVDConfig.ReportVDirInfo")]
        void ReportVDirInfo();

		// ===========================================
		//           P e r m i s s i o n s
		// ===========================================

		bool MayReadVDir { [OperationContract(Name="IVDConfig.MayReadVDir.get")] get; }

		/// <summary>
		/// Each permission flag is its own get-only operation, so a client that needs all four pays
		/// four round trips.
		/// </summary>
		bool MayCreateVDir { [OperationContract(Name="IVDConfig.MayCreateVDir.get")] get; }

		bool MayModifyVDir { [OperationContract(Name="IVDConfig.MayModifyVDir.get")] get; }

		bool MayDeleteVDir { [OperationContract(Name="IVDConfig.MayDeleteVDir.get")] get; }

        // ===========================================
		//              A d a p t e r
		// ===========================================

		[OperationContract(Name="IVDConfig.CreateAdapter")]
		ATGuid CreateAdapter(ATGuid a_vdGuid, string a_type);

		/// <summary>
		/// CreateAdapter returns the new adapter's GUID, which SaveAdapter, RemoveAdapter and the
		/// activation calls then take together with the directory GUID.
		/// </summary>
		[OperationContract(Name="IVDConfig.SaveAdapter")]
		void SaveAdapter(ATGuid a_vdGuid, ATGuid a_adapterGuid);

		[OperationContract(Name="IVDConfig.RemoveAdapter")]
		void RemoveAdapter(ATGuid a_vdGuid, ATGuid adapterGuid);

		/// <summary>
		/// Has no OperationContract, so WCF leaves it out of the service contract; it can be called
		/// only on an implementation used in process, not through a client proxy.
		/// </summary>
		Adapter.IVDAdapterAdmin GetAdapter(ATGuid a_vdGuid, ATGuid a_adapterGuid);

		[OperationContract(Name="IVDConfig.GetAdapterGuids")]
		ATGuidCollection GetAdapterGuids(ATGuid a_vdGuid);

		/// <summary>
		/// The ArrayList elements are typed only as object, so whatever the service puts in them
		/// must be covered by the known types above.
		/// </summary>
		[OperationContract(Name="IVDConfig.GetAdapterTypes")]
		ArrayList GetAdapterTypes();

		// ===========================================
		//           P e r m i s s i o n s
		// ===========================================

		bool MayReadAdapter { [OperationContract(Name="IVDConfig.MayReadAdapter.get")] get; }

		bool MayCreateAdapter { [OperationContract(Name="IVDConfig.MayCreateAdapter.get")] get; }

		bool MayModifyAdapter { [OperationContract(Name="IVDConfig.MayModifyAdapter.get")] get; }

		bool MayDeleteAdapter { [OperationContract(Name="IVDConfig.MayDeleteAdapter.get")] get; }

		// ===========================================
		//           A d a p t e r   L i c e n s e
		// ===========================================

		[OperationContract(Name="IVDConfig.GetAdapterLicenseInfos")]
		ArrayList GetAdapterLicenseInfos();

		[OperationContract(Name="IVDConfig.ActivateAdapter")]
		void ActivateAdapter(ATGuid a_vdGuid, ATGuid a_adapterGuid);

		[OperationContract(Name="IVDConfig.DeactivateAdapter")]
		void DeactivateAdapter(ATGuid a_vdGuid, ATGuid a_adapterGuid);

		// ===========================================
		//           C o n f i g   I m p o r t
		// ===========================================

		[OperationContract(Name="IVDConfig.ImportAdapterConfig")]
		ATGuid ImportAdapterConfig(ATGuid a_vdGuid, string a_configXml);

		[OperationContract(Name="IVDConfig.UpdateAdapterIndex")]
		void UpdateAdapterIndex(ATGuid a_vdGuid, ATGuid a_adapterGuid);

		// ===========================================
		//           E n d p o i n t
		// ===========================================

		[OperationContract(Name="IVDConfig.CreateEndpoint")]
		ATGuid CreateEndpoint(ATGuid a_vdGuid, string a_type);

		[OperationContract(Name="IVDConfig.SaveEndpoint")]
		void SaveEndpoint(ATGuid a_vdGuid, ATGuid a_endpointGuid);

		[OperationContract(Name="IVDConfig.RemoveEndpoint")]
		void RemoveEndpoint(ATGuid a_vdGuid, ATGuid a_endpointGuid);

		/// <summary>
		/// Like GetAdapter, carries no OperationContract and is not reachable through a client
		/// proxy.
		/// </summary>
		Endpoint.IVDEndpointAdmin GetEndpoint(ATGuid a_vdGuid, ATGuid a_endpointGuid);

		[OperationContract(Name="IVDConfig.GetEndpointGuids")]
		ATGuidCollection GetEndpointGuids(ATGuid a_vdGuid);

		[OperationContract(Name="IVDConfig.GetEndpointTypes")]
		ArrayList GetEndpointTypes();

		// ===========================================
		//           P e r m i s s i o n s
		// ===========================================

		bool MayReadEndpoint { [OperationContract(Name="IVDConfig.MayReadEndpoint.get")] get; }

		bool MayCreateEndpoint { [OperationContract(Name="IVDConfig.MayCreateEndpoint.get")] get; }

		bool MayModifyEndpoint { [OperationContract(Name="IVDConfig.MayModifyEndpoint.get")] get; }

		bool MayDeleteEndpoint { [OperationContract(Name="IVDConfig.MayDeleteEndpoint.get")] get; }

		// ===========================================
		//           E n d p o i n t   L i c e n s e
		// ===========================================

		[OperationContract(Name="IVDConfig.GetEndpointLicenseInfos")]
		ArrayList GetEndpointLicenseInfos();

		[OperationContract(Name="IVDConfig.ActivateEndpoint")]
		void ActivateEndpoint(ATGuid a_vdGuid, ATGuid a_endpointGuid);

		[OperationContract(Name="IVDConfig.DeactivateEndpoint")]
		void DeactivateEndpoint(ATGuid a_vdGuid, ATGuid a_endpointGuid);

		// ===========================================
		//           C o n f i g   I m p o r t
		// ===========================================

		[OperationContract(Name="IVDConfig.ImportEndpointConfig")]
		ATGuid ImportEndpointConfig(ATGuid a_vdGuid, string a_configXml);

		// ===========================================
		//           D i a l   P a r a m .
		// ===========================================
		[OperationContract(Name="IVDConfig.GetNewDialParam")]
		ATTDialParamObjectSerial GetNewDialParam();

		/// <summary>
		/// With ref, WCF sends the dial parameter in the request and writes the returned object
		/// back into the caller's variable, so values the service sets on it reach the client.
		/// </summary>
		[OperationContract(Name="IVDConfig.ModifyDialParam")]
		void ModifyDialParam(ref ATTDialParamObjectSerial a_dialParam);

		/// <summary>
		/// A fresh object to fill in comes from GetNewDialParam; after this call the caller's
		/// variable holds the object as the service sent it back.
		/// </summary>
		[OperationContract(Name="IVDConfig.CreateDialParam")]
		void CreateDialParam(ref ATTDialParamObjectSerial a_dialParam);

		/// <summary>
		/// Unlike adapters and endpoints, dial parameters are addressed by their own GUID alone,
		/// with no directory GUID.
		/// </summary>
		[OperationContract(Name="IVDConfig.RemoveDialParam")]
		void RemoveDialParam(ATGuid a_dialParamGuid);

		[OperationContract(Name="IVDConfig.GetDialParam")]
		ATTDialParamObjectSerial GetDialParam(ATGuid a_dialParamGuid);

		[OperationContract(Name="IVDConfig.GetAllDialParams")]
		ArrayList GetAllDialParams();

		// ===========================================
		//           L i c e n s e   P a c k a g e
		// ===========================================

		[OperationContract(Name="IVDConfig.AddLicensePackage")]
		void AddLicensePackage(string a_fileName, string a_licenseString);

		/// <summary>
		/// Packages go in from a file name and a license string but come out by license number.
		/// </summary>
		[OperationContract(Name="IVDConfig.RemoveLicensePackage")]
		void RemoveLicensePackage(string a_licenseNumber);

		[OperationContract(Name="IVDConfig.GetInstalledLicensePackages")]
		ArrayList GetInstalledLicensePackages();

		[OperationContract(Name="IVDConfig.GetInstalledLicensePackageNorroDor")]
		VDLicensePackageNorroDor GetInstalledLicensePackageNorroDor();

		[OperationContract(Name="IVDConfig.GetHardwareId")]
		string GetHardwareId();

		[OperationContract(Name="IVDConfig.GetProductLicensesInfoList")]
		ArrayList GetProductLicensesInfoList();

		/// <summary>
		/// The base path is declared as the IVDAccessPath interface, so only the concrete path
		/// classes registered as known types above can be passed as the argument.
		/// </summary>
		[OperationContract(Name="IVDConfig.GetAccessPathObjects")]
		ArrayList GetAccessPathObjects(Security.IVDAccessPath a_basePath);

		[OperationContract(Name="IVDConfig.GetWebHelpInfo")]
		VDWebHelpInfo GetWebHelpInfo();

		[OperationContract(Name="IVDConfig.IsMapiEnabled")]
		bool IsMapiEnabled();

		[OperationContract(Name="IVDConfig.GetLicenseWarning")]
		Dictionary<ATGuid, Dictionary<String, VDLicenseWarning>> GetLicenseWarning();

		[OperationContract(Name="IVDConfig.GetAppLinkConfigInfo")]
		VDAppLinkConfigInfo GetAppLinkConfigInfo();

		[OperationContract(Name="IVDConfig.CheckLicensedMode")]
		VDLicensedMode CheckLicensedMode();

		ATProductCALBEREL Product
		{
			[OperationContract(Name="IVDConfig.Product.get")]
			get;
		}

		bool VDirEngineRestarted
		{
			[OperationContract(Name="IVDConfig.VDirEngineRestarted.get")]
			get;
		}

		bool VDirEngineActivated
		{
			[OperationContract(Name="IVDConfig.VDirEngineActivated.get")]
			get;
		}
	}
}

using System;
using System.Security.Permissions;
using System.Collections;

namespace CALBEREL.Atlas.VDir.Adapter
{
	/// <summary>
	/// Provides a list of available adapter types. 
	/// </summary>
	public static class VDAdapterTypes
	{
		/// <summary>
		/// Adapter type "MSCRM"
		/// </summary>
		public const string MSCRM		= "MSCRM"; 

		/// <summary>
		/// Adapter type "MAPIPF"
		/// </summary>
		public const string MAPIPF		= "MAPIPF";

		/// <summary>
		/// Adapter type "MAPICF"
		/// </summary>
		public const string MAPICF		= "MAPICF";

		/// <summary>
		/// Adapter type "MAPIMBF"
		/// </summary>
		public const string MAPIMBF		= "MAPIMBF";

		/// <summary>
		/// Adapter type "ODBC"
		/// </summary>
		public const string ODBC		= "ODBC";

		/// <summary>
		/// Adapter type AD
		/// </summary>
		public const string ADSIMUL		= "ADSIMUL";

		/// <summary>
		/// Adapter type XPSUser
		/// </summary>
		public const string XPSUSER		= "XPSUSER";

		/// <summary>
		/// Adapter type Navision
		/// </summary>
		public const string NAVISION	= "NAVISION";

        /// <summary>
        /// Adapter type XPhone Sample CSV Data
        /// </summary>
        public const string SAMPLEDATA   = "SAMPLEDATA";

        /// <summary>
		/// Adapter type "AD"
		/// </summary>
		public const string AD			= "AD";

		/// <summary>
		/// Adapter type "CSV"
		/// </summary>
		public const string CSV			= "CSV";

		/// <summary>
		/// Adapter type "LDAP"
		/// </summary>
		public const string LDAP		= "LDAP";

		/// <summary>
		/// Adapter type "GOOGLE_PRIVATE"
		/// </summary>
		public const string GOOGLE_PRIVATE		= "GOOGLE_PRIVATE";

		/// <summary>
		/// Adapter type "NOTES_PUBLIC"
		/// </summary>
		public const string NOTES_PUBLIC		= "NOTES_PUBLIC";

		/// <summary>
		/// Adapter type "NOTES_PRIVATE"
		/// </summary>
		public const string NOTES_PRIVATE		= "NOTES_PRIVATE";

		/// <summary>
		/// Adapter type DATEV
		/// </summary>
		public const string DATEV	= "DATEV";

		/// <summary>
		/// Adapter type "TVG"
		/// </summary>
		public const string TVG			= "TVG";

		/// <summary>
		/// Adapter type "ETV"
		/// </summary>
		public const string ETV			= "ETV";

		/// <summary>
		/// Adapter type "CLTMAPI"
		/// </summary>
		public const string CLTMAPI		= "CLTMAPI";

		/// <summary>
		/// Adapter type CLTMAPICONTACTS
		/// </summary>
		public const string CLTMAPICONTACTS = "CLTMAPICONTACTS";

        /// <summary>
        /// Adapter type "SALESFORCE"
        /// </summary>
        public const string SALESFORCE = "SALESFORCE";

        /// <summary>
        /// Adapter type "DYNAMICS365SALES"
        /// </summary>
        public const string DYNAMICS365SALES = "DYNAMICS365SALES";

        /// <summary>
        /// Deprecated: The contact filter is not supported for MS365
        /// Adapter type "OFFICE_365_PRIVATE"
        /// </summary>
        public const string OFFICE_365_PRIVATE = "OFFICE_365_PRIVATE";

        /// <summary>
        /// Deprecated: MS365 itself provides a shared contact functionality. Therefore, this adapter is dispensable.
        /// Adapter type "OFFICE_365_SHARED_CONTACTS"
        /// </summary>
        public const string OFFICE_365_SHARED_CONTACTS = "OFFICE_365_SHARED_CONTACTS";

		/// <summary>
		/// Adapter type "M365_CONTACTS"
		/// </summary>
		public const string M365_CONTACTS = "M365_CONTACTS";
		
		/// <summary>
		/// Adapter type "M365_ALL_USERS"
		/// </summary>
		public const string M365_ALL_USERS = "M365_ALL_USERS";

		/// <summary>
		/// Adapter type "UNKNOWN"
		/// </summary>
		public const string UNKNOWN		= "UNKNOWN";

		/// <summary>
		/// Adapter type "TEMPORARY"
		/// </summary>
		public const string TEMPORARY	= "TEMPORARY";

		/// <summary>
		/// Adapter type "WELLKNOWNROSTER"
		/// </summary>
		public const string WELLKNOWNROSTER	= "WELLKNOWNROSTER";

		/// <summary>
		/// Adapter type "GROUPALL"
		/// </summary>
		public const string GROUPALL	= "GROUPALL";

		/// <summary>
		/// Adapter type "GROUPPRIVATE"
		/// </summary>
		public const string GROUPPRIVATE = "GROUPPRIVATE";

		/// <summary>
		/// Adapter type "GROUPPUBLIC"
		/// </summary>
		public const string GROUPPUBLIC	= "GROUPPUBLIC";

		/// <summary>
		/// Adapter type "GROUPCOMMON"
		/// </summary>
		public const string GROUPCOMMON	= "GROUPCOMMON";

		/// <summary>
		/// Adapter type "GROUPPRIVATEORCOMMON"
		/// </summary>
		public const string GROUPPRIVATEORCOMMON	= "GROUPPRIVATEORCOMMON";

		/// <summary>
		/// Adapter type "JOURNAL
		/// </summary>
		public const string JOURNAL	= "JOURNAL";

		/// <summary>
		/// XPath to the EnabledAdapter attribute on the VDir element; its text is matched as a
		/// case-insensitive substring against the adapter type name.
		/// </summary>
		private const string XPath_VDirEnabledAdapter = "//configuration/VDir/@EnabledAdapter";

        /// <summary>
        /// Resolves the server config path by reflection, so this assembly carries no compile-time
        /// reference to the server loader. Returns null when the type, assembly or property cannot
        /// be resolved, because every exception is swallowed.
        /// </summary>
        private static string GetServerConfigFile()
        {
            try {
                Type atlServerExportType = System.Type.GetType("CALBEREL.Atlas.Loader.ATLoaderServices, atlassrvexport");

                return atlServerExportType.InvokeMember("ConfigFilePath", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty, null, null, new object[0]) as string;
            } catch { }

            return null;
        }

        /// <summary>
        /// Any failure, including a null config path or an unreadable file, is reported as "not
        /// enabled". Optional adapters are hidden rather than failing the whole list.
        /// </summary>
        private static bool IsAdapterEnabled(string a_adapter)
		{
			try {
                string configFileName = GetServerConfigFile();

                return IsAdapterEnabled(a_adapter, configFileName);
			}
			catch( System.Exception) {
				return false;
			}
		}

        /// <summary>
        /// Checks if the adapter is enabled in the specified a_configFileName or not.
        /// </summary>
        /// <param name="a_adapter">Adapter name</param>
        /// <param name="a_configFileName">a_configFileName file name</param>
        /// <returns>true, if the adapter is enabled or false</returns>
        public static bool IsAdapterEnabled(string a_adapter, string a_configFileName) {
            // Throws if the file is missing or is not well-formed XML. The public overload leaves
            // handling of that to the caller.
            System.Xml.XPath.XPathDocument doc = new System.Xml.XPath.XPathDocument(a_configFileName);

            // The match is a substring test. Because of this, "AD" is reported as enabled whenever
            // any listed name contains "ad", such as "ADSIMUL". A missing attribute yields null,
            // and GetValueOrDefault turns that into false.
            bool? isEnabled = doc.CreateNavigator()
                .SelectSingleNode(XPath_VDirEnabledAdapter)?.Value?.ToLower().Contains(a_adapter.ToLower());

            return isEnabled.GetValueOrDefault();
        }

		/// <summary>
		/// Returns the available types of search adapter. 
		/// </summary>
		/// <returns></returns>
		public static ArrayList GetAdapterTypes(CALBEREL.Atlas.Log.IATLog a_logger)
		{
            // Verify is used in place of a_logger throughout, so a null logger is not dereferenced
            // here.
            var logger = CALBEREL.Atlas.Log.ATLogVerifier.Verify(a_logger);

			ArrayList ret = new ArrayList();
			// The order of the Add calls is the order callers see. Only ADSIMUL and GOOGLE_PRIVATE
			// depend on the config file, and only MAPIMBF depends on the installed mail client.
			ret.Add(new VDAdapterDescription(MSCRM, VDirCltResX.Ids_VDAdapterDescriptionMSCRMNameObj, VDirCltResX.Ids_VDAdapterDescriptionMSCRMDescObj));

			ret.Add(new VDAdapterDescription(MAPIPF, VDirCltResX.Ids_VDAdapterDescriptionMAPIPFNameObj, VDirCltResX.Ids_VDAdapterDescriptionMAPIPFDescObj));

            logger.TRACE("VDAdapterTypes.GetAdapterTypes() MAPIMBF support. Start Outlook detection...");

            // MAPIMBF is only offered when a 32-bit Outlook of major version 16 or later is
            // detected.
            if (isOutlookVersionInstalledAtLeast(16, logger)) {
                ret.Add(new VDAdapterDescription(MAPIMBF, VDirCltResX.Ids_VDAdapterDescriptionMAPIMBFNameObj, VDirCltResX.Ids_VDAdapterDescriptionMAPIMBFDescObj));
            }

			ret.Add(new VDAdapterDescription(ODBC, VDirCltResX.Ids_VDAdapterDescriptionODBCNameObj, VDirCltResX.Ids_VDAdapterDescriptionODBCDescObj));
			   
			// The config file is re-read for each optional adapter, so each call loads the file
			// again.
			if (IsAdapterEnabled(ADSIMUL))
				ret.Add(new VDAdapterDescription(ADSIMUL, VDirCltResX.Ids_VDAdapterDescriptionADSIMULNameObj, VDirCltResX.Ids_VDAdapterDescriptionADSIMULDescObj));

			ret.Add(new VDAdapterDescription(ETV, VDirCltResX.Ids_VDAdapterDescriptionETVNameObj, VDirCltResX.Ids_VDAdapterDescriptionETVDescObj));
			
			ret.Add(new VDAdapterDescription(MAPICF, VDirCltResX.Ids_VDAdapterDescriptionMAPICFNameObj, VDirCltResX.Ids_VDAdapterDescriptionMAPICFDescObj));

			ret.Add(new VDAdapterDescription(XPSUSER, VDirCltResX.Ids_VDAdapterDescriptionXPSUserNameObj, VDirCltResX.Ids_VDAdapterDescriptionXPSUserDescObj));

			ret.Add(new VDAdapterDescription(SAMPLEDATA, VDirCltResX.Ids_VDAdapterDescriptionSAMPLEDATANameObj, VDirCltResX.Ids_VDAdapterDescriptionSAMPLEDATADescObj));

			ret.Add(new VDAdapterDescription(NAVISION, VDirCltResX.Ids_VDAdapterDescriptionNAVNameObj, VDirCltResX.Ids_VDAdapterDescriptionNAVDescObj));

			ret.Add(new VDAdapterDescription(AD, VDirCltResX.Ids_VDAdapterDescriptionADNameObj, VDirCltResX.Ids_VDAdapterDescriptionADDescObj));

			ret.Add(new VDAdapterDescription(CSV, VDirCltResX.Ids_VDAdapterDescriptionCSVNameObj, VDirCltResX.Ids_VDAdapterDescriptionCSVDescObj));

			ret.Add(new VDAdapterDescription(LDAP, VDirCltResX.Ids_VDAdapterDescriptionLDAPNameObj, VDirCltResX.Ids_VDAdapterDescriptionLDAPDescObj));

			if (IsAdapterEnabled(GOOGLE_PRIVATE))
				ret.Add(new VDAdapterDescription(GOOGLE_PRIVATE, VDirCltResX.Ids_VDAdapterDescriptionGooglePrivateNameObj, VDirCltResX.Ids_VDAdapterDescriptionGooglePrivateDescObj));

			ret.Add(new VDAdapterDescription(NOTES_PUBLIC, VDirCltResX.Ids_VDAdapterDescriptionNOTCENameObj, VDirCltResX.Ids_VDAdapterDescriptionNOTCEDescObj));

			ret.Add(new VDAdapterDescription(NOTES_PRIVATE, VDirCltResX.Ids_VDAdapterDescriptionNOTPRIVNameObj, VDirCltResX.Ids_VDAdapterDescriptionNOTPRIVDescObj));

			ret.Add(new VDAdapterDescription(TVG, VDirCltResX.Ids_VDAdapterDescriptionTVGNameObj, VDirCltResX.Ids_VDAdapterDescriptionTVGDescObj));

			ret.Add(new VDAdapterDescription(DATEV, VDirCltResX.Ids_VDAdapterDescriptionDATEVNameObj, VDirCltResX.Ids_VDAdapterDescriptionDATEVDescObj));

			ret.Add(new VDAdapterDescription(SALESFORCE, VDirCltResX.Ids_VDAdapterDescriptionSalesforceNameObj, VDirCltResX.Ids_VDAdapterDescriptionSalesforceDescObj));

            ret.Add(new VDAdapterDescription(DYNAMICS365SALES, VDirCltResX.Ids_VDAdapterDescriptionDyn365SalesNameObj, VDirCltResX.Ids_VDAdapterDescriptionDyn365SalesDescObj));

            // This type and OFFICE_365_PRIVATE are still listed, so GetDescription keeps resolving
            // them.
            ret.Add(new VDAdapterDescription(OFFICE_365_SHARED_CONTACTS, VDirCltResX.Ids_VDAdapterDescriptionO365SharedContactsNameObj, VDirCltResX.Ids_VDAdapterDescriptionO365SharedContactsDescObj));

			ret.Add(new VDAdapterDescription(M365_CONTACTS, VDirCltResX.Ids_VDAdapterDescriptionM365ContactsNameObj, VDirCltResX.Ids_VDAdapterDescriptionM365ContactsDescObj));

			ret.Add(new VDAdapterDescription(M365_ALL_USERS, VDirCltResX.Ids_VDAdapterDescriptionM365AllUsersNameObj, VDirCltResX.Ids_VDAdapterDescriptionM365AllUsersDescObj));

			ret.Add(new VDAdapterDescription(OFFICE_365_PRIVATE, VDirCltResX.Ids_VDAdapterDescriptionOffice365PrivateNameObj, VDirCltResX.Ids_VDAdapterDescriptionOffice365PrivateDescObj));

			return ret;
		}

		/// <summary>
		/// Returns the string expression of the corresponding adapter type description 
		/// </summary>
		/// <param name="a_adapterType">Adapter type</param>
		/// <returns>The corresponding type description</returns>
		public static string GetDescription(string a_adapterType, CALBEREL.Atlas.Log.IATLog a_logger)
		{
			// The full list is rebuilt on every lookup, including the Outlook detection and the
			// config file reads. An optional adapter that is currently not enabled therefore
			// returns an empty description.
			ArrayList adapterTypes = GetAdapterTypes(CALBEREL.Atlas.Log.ATLogVerifier.Verify(a_logger));

			// The type comparison is ordinal and case-sensitive. The first match wins, and no
			// match returns string.Empty.
			foreach (VDAdapterDescription vdad in adapterTypes)
				if (vdad.Type == a_adapterType)
					return vdad.Description;

			return string.Empty;
		}

        /// <summary>
        /// The log texts name 16 regardless of minVersionRequired.
        /// </summary>
        private static bool isOutlookVersionInstalledAtLeast(int minVersionRequired, CALBEREL.Atlas.Log.IATLog a_logger) {
            var logger = CALBEREL.Atlas.Log.ATLogVerifier.Verify(a_logger);

            logger.TRACE("isOutlookVersionInstalledAtLeast(16) Start quering outlook mapi support...");

            var peType = CALBEREL.Atlas.Mapi.ATMapiSupport.GetOutlookBinaryTypeInstalled(logger);
            // Any binary type other than 32-bit is rejected before the version is checked,
            // including the case where none is detected.
            if (CALBEREL.Atlas.OS.PEType.i386 != peType) { 
                logger.WARNING($"isOutlookVersionInstalledAtLeast(16) No mapi support - invalid peType = {peType}.");
                return false;
            }

            int oslMajorVersion = CALBEREL.Atlas.Mapi.ATMapiSupport.GetOutlookVersionInstalled(logger);
            if (oslMajorVersion >= minVersionRequired) {
                logger.TRACE("isOutlookVersionInstalledAtLeast(16) Mapi support enabled.");
                return true;
            }

            logger.WARNING($"isOutlookVersionInstalledAtLeast(16) No mapi support - invalid outlook version = {oslMajorVersion}.");
            return false;
        }
	}
}

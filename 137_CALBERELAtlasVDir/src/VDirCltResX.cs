#pragma warning disable 1591

namespace CALBEREL.Atlas.VDir {
    
    
    /// <summary>
    ///   Provides access to instances of type ATResourceString.
    /// </summary>
    public sealed class VDirCltResX {
        
        /// <summary>
        /// Returns the text stored under key ids_schemaGivenname in the VDirClt table. Nothing is
        /// cached in this class, so every read calls GetString again and gets whatever the resource
        /// services return at that moment.
        /// </summary>
        public static string Ids_SchemaGivenname {
            get {
                // Every call in this class passes the table name VDirClt first and the key second.
                // A key moved to another table needs this literal changed here and in the matching
                // Obj member.
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaGivenname");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for the same table and key as Ids_SchemaGivenname, rather
        /// than text. Two reads produce two distinct instances, so reference equality between them
        /// never holds.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaGivennameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaGivenname");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionADSIMULDesc. It is paired by name with
        /// Ids_VDAdapterDescriptionADSIMULName, but the two are separate keys, so editing one entry
        /// does not change the other.
        /// </summary>
        public static string Ids_VDAdapterDescriptionADSIMULDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionADSIMULDesc");
            }
        }
        
        /// <summary>
        /// Wraps key ids_VDAdapterDescriptionADSIMULDesc in a fresh ATResourceString on each read,
        /// for callers that want the key itself rather than text fetched now.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionADSIMULDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionADSIMULDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionADSIMULName through GetString, without
        /// formatting arguments.
        /// </summary>
        public static string Ids_VDAdapterDescriptionADSIMULName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionADSIMULName");
            }
        }
        
        /// <summary>
        /// Builds a new ATResourceString with the VDirClt table and key
        /// ids_VDAdapterDescriptionADSIMULName. What the object yields later is up to
        /// ATResourceString, not this class.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionADSIMULNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionADSIMULName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionMAPIPFDesc, the description member of
        /// the MAPIPF pair.
        /// </summary>
        public static string Ids_VDAdapterDescriptionMAPIPFDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionMAPIPFDesc");
            }
        }
        
        /// <summary>
        /// Returns an ATResourceString holding table VDirClt and key
        /// ids_VDAdapterDescriptionMAPIPFDesc. A new instance is built per read.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionMAPIPFDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionMAPIPFDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionMAPIPFName. The key string must match
        /// the resource entry exactly as written here.
        /// </summary>
        public static string Ids_VDAdapterDescriptionMAPIPFName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionMAPIPFName");
            }
        }
        
        /// <summary>
        /// Constructs a new ATResourceString for key ids_VDAdapterDescriptionMAPIPFName instead of
        /// fetching text at this point.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionMAPIPFNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionMAPIPFName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionMSCRMDesc from the VDirClt table.
        /// </summary>
        public static string Ids_VDAdapterDescriptionMSCRMDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionMSCRMDesc");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_VDAdapterDescriptionMSCRMDesc; the object
        /// carries the table and key, not looked-up text.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionMSCRMDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionMSCRMDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionMSCRMName, the name half of the MSCRM
        /// pair.
        /// </summary>
        public static string Ids_VDAdapterDescriptionMSCRMName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionMSCRMName");
            }
        }
        
        /// <summary>
        /// Builds a new ATResourceString for key ids_VDAdapterDescriptionMSCRMName on every read.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionMSCRMNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionMSCRMName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionODBCDesc via GetString.
        /// </summary>
        public static string Ids_VDAdapterDescriptionODBCDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionODBCDesc");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDAdapterDescriptionODBCDesc in table
        /// VDirClt.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionODBCDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionODBCDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionODBCName, looked up again on every
        /// read.
        /// </summary>
        public static string Ids_VDAdapterDescriptionODBCName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionODBCName");
            }
        }
        
        /// <summary>
        /// Wraps key ids_VDAdapterDescriptionODBCName in a new ATResourceString so the caller
        /// decides when to resolve it.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionODBCNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionODBCName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionXPSUserDesc, the description of the
        /// XPSUser pair.
        /// </summary>
        public static string Ids_VDAdapterDescriptionXPSUserDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionXPSUserDesc");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_VDAdapterDescriptionXPSUserDesc; each read
        /// yields a separate instance.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionXPSUserDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionXPSUserDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionXPSUserName from table VDirClt.
        /// </summary>
        public static string Ids_VDAdapterDescriptionXPSUserName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionXPSUserName");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDAdapterDescriptionXPSUserName instead of
        /// the text.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionXPSUserNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionXPSUserName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionEPSIMULDesc. Endpoint keys use the
        /// VDEndpointDescription prefix, while the adapter keys above use VDAdapterDescription;
        /// they are distinct entries.
        /// </summary>
        public static string Ids_VDEndpointDescriptionEPSIMULDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionEPSIMULDesc");
            }
        }
        
        /// <summary>
        /// Builds a new ATResourceString for key ids_VDEndpointDescriptionEPSIMULDesc on every
        /// read.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionEPSIMULDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionEPSIMULDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionEPSIMULName, the name half of the
        /// EPSIMUL endpoint pair.
        /// </summary>
        public static string Ids_VDEndpointDescriptionEPSIMULName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionEPSIMULName");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString carrying table VDirClt and key
        /// ids_VDEndpointDescriptionEPSIMULName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionEPSIMULNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionEPSIMULName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionLDAPDesc. It is a separate key from
        /// ids_VDAdapterDescriptionLDAPDesc further down, even though both mention LDAP.
        /// </summary>
        public static string Ids_VDEndpointDescriptionLDAPDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionLDAPDesc");
            }
        }
        
        /// <summary>
        /// Wraps key ids_VDEndpointDescriptionLDAPDesc in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionLDAPDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionLDAPDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionLDAPName; the adapter-side LDAP name
        /// has its own member and key.
        /// </summary>
        public static string Ids_VDEndpointDescriptionLDAPName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionLDAPName");
            }
        }
        
        /// <summary>
        /// Constructs a new ATResourceString for key ids_VDEndpointDescriptionLDAPName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionLDAPNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionLDAPName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionXPSDesc. It is not shared with the
        /// XPSUser adapter entries above.
        /// </summary>
        public static string Ids_VDEndpointDescriptionXPSDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionXPSDesc");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDEndpointDescriptionXPSDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionXPSDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionXPSDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionXPSName via GetString.
        /// </summary>
        public static string Ids_VDEndpointDescriptionXPSName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionXPSName");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_VDEndpointDescriptionXPSName, one new instance
        /// per read.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionXPSNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionXPSName");
            }
        }
        
        /// <summary>
        /// Returns the fixed text for key ids_VDEngineNotStartedException. It takes no arguments,
        /// so GetString is used rather than Format.
        /// </summary>
        public static string Ids_VDEngineNotStartedException {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEngineNotStartedException");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDEngineNotStartedException, for code that
        /// stores the message key rather than text.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEngineNotStartedExceptionObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEngineNotStartedException");
            }
        }
        
        /// <summary>
        /// Puts arg0 into a one-element object array and passes it with key ids_VDExceptionGeneral
        /// to ATResourceServices.Format. For example, Ids_VDExceptionGeneral(42) boxes 42 into new
        /// object[] { 42 }. Where the value appears in the text depends on the resource entry and
        /// on Format.
        /// </summary>
        public static string Ids_VDExceptionGeneral(object arg0) {
            // A null arg0 is placed into the array unchanged; this method does no check, so how
            // null is rendered depends on Format.
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("VDirClt", "ids_VDExceptionGeneral", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Passes the same key and a newly built one-element array holding arg0 to a new
        /// ATResourceString. The argument given now is the one handed to the constructor; when and
        /// how it is formatted is left to ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDExceptionGeneralObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDExceptionGeneral", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Builds object[] { arg0, arg1 } in call order and formats key ids_VDNameExistsException
        /// with it. For example, Ids_VDNameExistsException("a", "b") puts "a" at index 0 and "b" at
        /// index 1, so swapping the call arguments swaps their positions in the array.
        /// </summary>
        public static string Ids_VDNameExistsException(object arg0, object arg1) {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("VDirClt", "ids_VDNameExistsException", new object[] {
                        arg0,
                        arg1});
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDNameExistsException with a two-element
        /// array, index 0 from arg0 and index 1 from arg1, matching the order used by
        /// Ids_VDNameExistsException.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDNameExistsExceptionObj(object arg0, object arg1) {
            return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDNameExistsException", new object[] {
                        arg0,
                        arg1});
        }
        
        /// <summary>
        /// Formats key ids_VDObjectNotFoundException with object[] { arg0, arg1 }. Both arguments
        /// are typed object, so value types such as int are boxed before reaching Format.
        /// </summary>
        public static string Ids_VDObjectNotFoundException(object arg0, object arg1) {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("VDirClt", "ids_VDObjectNotFoundException", new object[] {
                        arg0,
                        arg1});
        }
        
        /// <summary>
        /// Creates an ATResourceString for key ids_VDObjectNotFoundException, passing a new array
        /// built from arg0 and arg1 at this call.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDObjectNotFoundExceptionObj(object arg0, object arg1) {
            return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDObjectNotFoundException", new object[] {
                        arg0,
                        arg1});
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaAdapter. The schema keys start with a lower-case
        /// "schema" after "ids_", while the member names capitalise it; only the key string matters
        /// for the lookup.
        /// </summary>
        public static string Ids_SchemaAdapter {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaAdapter");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_schemaAdapter.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaAdapterObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaAdapter");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaBillingInformation from table VDirClt.
        /// </summary>
        public static string Ids_SchemaBillingInformation {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaBillingInformation");
            }
        }
        
        /// <summary>
        /// Wraps key ids_schemaBillingInformation in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaBillingInformationObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaBillingInformation");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaBirthdate via GetString, on every read.
        /// </summary>
        public static string Ids_SchemaBirthdate {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaBirthdate");
            }
        }
        
        /// <summary>
        /// Builds a fresh ATResourceString for key ids_schemaBirthdate.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaBirthdateObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaBirthdate");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaBusinessCategory.
        /// </summary>
        public static string Ids_SchemaBusinessCategory {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaBusinessCategory");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_schemaBusinessCategory.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaBusinessCategoryObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaBusinessCategory");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaCo. It is a separate key from ids_schemaCompany
        /// below; neither falls back to the other here.
        /// </summary>
        public static string Ids_SchemaCo {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaCo");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_schemaCo.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaCoObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaCo");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaCompany.
        /// </summary>
        public static string Ids_SchemaCompany {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaCompany");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_schemaCompany.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaCompanyObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaCompany");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaCompany2. The trailing 2 is part of the key string,
        /// not an argument or index.
        /// </summary>
        public static string Ids_SchemaCompany2 {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaCompany2");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_schemaCompany2.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaCompany2Obj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaCompany2");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaContactUrl. The numbered keys ContactUrl2 and
        /// ContactUrl3 follow as independent entries.
        /// </summary>
        public static string Ids_SchemaContactUrl {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaContactUrl");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_schemaContactUrl.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaContactUrlObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaContactUrl");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaContactUrl2.
        /// </summary>
        public static string Ids_SchemaContactUrl2 {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaContactUrl2");
            }
        }
        
        /// <summary>
        /// Wraps key ids_schemaContactUrl2 in a fresh ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaContactUrl2Obj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaContactUrl2");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaContactUrl3.
        /// </summary>
        public static string Ids_SchemaContactUrl3 {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaContactUrl3");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_schemaContactUrl3.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaContactUrl3Obj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaContactUrl3");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaCustom1. The Custom keys run from 1 to 20, each its
        /// own entry, listed in string order, so Custom10 through Custom19 come before Custom2.
        /// </summary>
        public static string Ids_SchemaCustom1 {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaCustom1");
            }
        }
        
        /// <summary>
        /// Builds a new ATResourceString for key ids_schemaCustom1.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaCustom1Obj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaCustom1");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaCustom10. It follows Custom1 here only because of
        /// string ordering, not because of any link between the keys.
        /// </summary>
        public static string Ids_SchemaCustom10 {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaCustom10");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_schemaCustom10.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaCustom10Obj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaCustom10");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaCustom11.
        /// </summary>
        public static string Ids_SchemaCustom11 {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaCustom11");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_schemaCustom11.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaCustom11Obj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaCustom11");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaCustom12.
        /// </summary>
        public static string Ids_SchemaCustom12 {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaCustom12");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_schemaCustom12.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaCustom12Obj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaCustom12");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaCustom13.
        /// </summary>
        public static string Ids_SchemaCustom13 {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaCustom13");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_schemaCustom13.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaCustom13Obj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaCustom13");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaCustom14.
        /// </summary>
        public static string Ids_SchemaCustom14 {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaCustom14");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_schemaCustom14.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaCustom14Obj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaCustom14");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaCustom15.
        /// </summary>
        public static string Ids_SchemaCustom15 {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaCustom15");
            }
        }
        
        /// <summary>
        /// Wraps key ids_schemaCustom15 in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaCustom15Obj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaCustom15");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaCustom16.
        /// </summary>
        public static string Ids_SchemaCustom16 {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaCustom16");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_schemaCustom16.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaCustom16Obj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaCustom16");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaCustom17.
        /// </summary>
        public static string Ids_SchemaCustom17 {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaCustom17");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_schemaCustom17.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaCustom17Obj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaCustom17");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaCustom18.
        /// </summary>
        public static string Ids_SchemaCustom18 {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaCustom18");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_schemaCustom18.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaCustom18Obj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaCustom18");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaCustom19.
        /// </summary>
        public static string Ids_SchemaCustom19 {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaCustom19");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_schemaCustom19.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaCustom19Obj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaCustom19");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaCustom2. Its position after Custom19 follows string
        /// order of the key names.
        /// </summary>
        public static string Ids_SchemaCustom2 {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaCustom2");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_schemaCustom2.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaCustom2Obj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaCustom2");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaCustom20, the highest-numbered Custom key in this
        /// class.
        /// </summary>
        public static string Ids_SchemaCustom20 {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaCustom20");
            }
        }
        
        /// <summary>
        /// Wraps key ids_schemaCustom20 in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaCustom20Obj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaCustom20");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaCustom3.
        /// </summary>
        public static string Ids_SchemaCustom3 {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaCustom3");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_schemaCustom3.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaCustom3Obj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaCustom3");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaCustom4.
        /// </summary>
        public static string Ids_SchemaCustom4 {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaCustom4");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_schemaCustom4.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaCustom4Obj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaCustom4");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaCustom5.
        /// </summary>
        public static string Ids_SchemaCustom5 {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaCustom5");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_schemaCustom5.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaCustom5Obj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaCustom5");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaCustom6.
        /// </summary>
        public static string Ids_SchemaCustom6 {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaCustom6");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_schemaCustom6.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaCustom6Obj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaCustom6");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaCustom7.
        /// </summary>
        public static string Ids_SchemaCustom7 {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaCustom7");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_schemaCustom7.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaCustom7Obj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaCustom7");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaCustom8.
        /// </summary>
        public static string Ids_SchemaCustom8 {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaCustom8");
            }
        }
        
        /// <summary>
        /// Wraps key ids_schemaCustom8 in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaCustom8Obj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaCustom8");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaCustom9, the last of the Custom keys in file order.
        /// </summary>
        public static string Ids_SchemaCustom9 {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaCustom9");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_schemaCustom9.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaCustom9Obj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaCustom9");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaCustomerID; the upper-case ID is part of the key as
        /// written.
        /// </summary>
        public static string Ids_SchemaCustomerID {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaCustomerID");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_schemaCustomerID.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaCustomerIDObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaCustomerID");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaDataSource.
        /// </summary>
        public static string Ids_SchemaDataSource {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaDataSource");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_schemaDataSource.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaDataSourceObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaDataSource");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaDepartment.
        /// </summary>
        public static string Ids_SchemaDepartment {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaDepartment");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_schemaDepartment.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaDepartmentObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaDepartment");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaDisplayName. It is distinct from
        /// ids_schemaAdapterDisplayName further down.
        /// </summary>
        public static string Ids_SchemaDisplayName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaDisplayName");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_schemaDisplayName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaDisplayNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaDisplayName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaDistinguishedName. It is separate from the shorter
        /// key ids_schemaDN below; each has its own member.
        /// </summary>
        public static string Ids_SchemaDistinguishedName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaDistinguishedName");
            }
        }
        
        /// <summary>
        /// Wraps key ids_schemaDistinguishedName in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaDistinguishedNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaDistinguishedName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaEditInfo.
        /// </summary>
        public static string Ids_SchemaEditInfo {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaEditInfo");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_schemaEditInfo.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaEditInfoObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaEditInfo");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaEntryID.
        /// </summary>
        public static string Ids_SchemaEntryID {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaEntryID");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_schemaEntryID.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaEntryIDObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaEntryID");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaFacsimileTelephoneNumber2. Here the numbered key
        /// comes before the unnumbered one; the order has no effect on lookup.
        /// </summary>
        public static string Ids_SchemaFacsimileTelephoneNumber2 {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaFacsimileTelephoneNumber2");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_schemaFacsimileTelephoneNumber2.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaFacsimileTelephoneNumber2Obj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaFacsimileTelephoneNumber2");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaFacsimileTelephoneNumber.
        /// </summary>
        public static string Ids_SchemaFacsimileTelephoneNumber {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaFacsimileTelephoneNumber");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_schemaFacsimileTelephoneNumber.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaFacsimileTelephoneNumberObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaFacsimileTelephoneNumber");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaHomephone; note the lower-case p in the key.
        /// </summary>
        public static string Ids_SchemaHomephone {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaHomephone");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_schemaHomephone.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaHomephoneObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaHomephone");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaInitials.
        /// </summary>
        public static string Ids_SchemaInitials {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaInitials");
            }
        }
        
        /// <summary>
        /// Wraps key ids_schemaInitials in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaInitialsObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaInitials");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaL, a one-letter key used as it stands.
        /// </summary>
        public static string Ids_SchemaL {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaL");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_schemaL.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaLObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaL");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaMail; Mail2 and Mail3 follow as their own keys.
        /// </summary>
        public static string Ids_SchemaMail {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaMail");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_schemaMail.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaMailObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaMail");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaMail2.
        /// </summary>
        public static string Ids_SchemaMail2 {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaMail2");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_schemaMail2.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaMail2Obj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaMail2");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaMail3.
        /// </summary>
        public static string Ids_SchemaMail3 {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaMail3");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_schemaMail3.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaMail3Obj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaMail3");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaMessenger.
        /// </summary>
        public static string Ids_SchemaMessenger {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaMessenger");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_schemaMessenger.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaMessengerObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaMessenger");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaMessenger2.
        /// </summary>
        public static string Ids_SchemaMessenger2 {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaMessenger2");
            }
        }
        
        /// <summary>
        /// Wraps key ids_schemaMessenger2 in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaMessenger2Obj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaMessenger2");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaMobile.
        /// </summary>
        public static string Ids_SchemaMobile {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaMobile");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_schemaMobile.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaMobileObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaMobile");
            }
        }

        /// <summary>
        /// Returns the text for key ids_schemaNotice.
        /// </summary>
        public static string Ids_SchemaNotice {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaNotice");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_schemaNotice.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaNoticeObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaNotice");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaObjectClass. It is separate from ids_schemaObjectType
        /// on the next member.
        /// </summary>
        public static string Ids_SchemaObjectClass {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaObjectClass");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_schemaObjectClass.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaObjectClassObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaObjectClass");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaObjectType.
        /// </summary>
        public static string Ids_SchemaObjectType {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaObjectType");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_schemaObjectType.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaObjectTypeObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaObjectType");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaOtherAddressCity. The OtherAddress keys (City,
        /// Country, PostalCode, State, Street) each look up their own entry.
        /// </summary>
        public static string Ids_SchemaOtherAddressCity {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaOtherAddressCity");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_schemaOtherAddressCity.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaOtherAddressCityObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaOtherAddressCity");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaOtherAddressCountry.
        /// </summary>
        public static string Ids_SchemaOtherAddressCountry {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaOtherAddressCountry");
            }
        }
        
        /// <summary>
        /// Wraps key ids_schemaOtherAddressCountry in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaOtherAddressCountryObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaOtherAddressCountry");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaOtherAddressPostalCode; the plain
        /// ids_schemaPostalCode further down is a different entry.
        /// </summary>
        public static string Ids_SchemaOtherAddressPostalCode {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaOtherAddressPostalCode");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_schemaOtherAddressPostalCode.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaOtherAddressPostalCodeObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaOtherAddressPostalCode");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaOtherAddressState.
        /// </summary>
        public static string Ids_SchemaOtherAddressState {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaOtherAddressState");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_schemaOtherAddressState.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaOtherAddressStateObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaOtherAddressState");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaOtherAddressStreet.
        /// </summary>
        public static string Ids_SchemaOtherAddressStreet {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaOtherAddressStreet");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_schemaOtherAddressStreet.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaOtherAddressStreetObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaOtherAddressStreet");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaPager.
        /// </summary>
        public static string Ids_SchemaPager {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaPager");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_schemaPager.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaPagerObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaPager");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaPersonalTitle. It is separate from ids_schemaTitle
        /// below.
        /// </summary>
        public static string Ids_SchemaPersonalTitle {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaPersonalTitle");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_schemaPersonalTitle.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaPersonalTitleObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaPersonalTitle");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaPhysicalDeliveryOfficeName.
        /// </summary>
        public static string Ids_SchemaPhysicalDeliveryOfficeName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaPhysicalDeliveryOfficeName");
            }
        }
        
        /// <summary>
        /// Wraps key ids_schemaPhysicalDeliveryOfficeName in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaPhysicalDeliveryOfficeNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaPhysicalDeliveryOfficeName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaPostalCode.
        /// </summary>
        public static string Ids_SchemaPostalCode {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaPostalCode");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_schemaPostalCode.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaPostalCodeObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaPostalCode");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaPrivateAddressCity. The PrivateAddress keys mirror
        /// the OtherAddress set above but are separate entries.
        /// </summary>
        public static string Ids_SchemaPrivateAddressCity {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaPrivateAddressCity");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_schemaPrivateAddressCity.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaPrivateAddressCityObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaPrivateAddressCity");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaPrivateAddressCountry.
        /// </summary>
        public static string Ids_SchemaPrivateAddressCountry {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaPrivateAddressCountry");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_schemaPrivateAddressCountry.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaPrivateAddressCountryObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaPrivateAddressCountry");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaPrivateAddressPostalCode.
        /// </summary>
        public static string Ids_SchemaPrivateAddressPostalCode {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaPrivateAddressPostalCode");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_schemaPrivateAddressPostalCode.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaPrivateAddressPostalCodeObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaPrivateAddressPostalCode");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaPrivateAddressState.
        /// </summary>
        public static string Ids_SchemaPrivateAddressState {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaPrivateAddressState");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_schemaPrivateAddressState.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaPrivateAddressStateObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaPrivateAddressState");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaPrivateAddressStreet. It is not the same entry as
        /// ids_schemaStreetAddress further down.
        /// </summary>
        public static string Ids_SchemaPrivateAddressStreet {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaPrivateAddressStreet");
            }
        }
        
        /// <summary>
        /// Wraps key ids_schemaPrivateAddressStreet in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaPrivateAddressStreetObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaPrivateAddressStreet");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaPrivateMark.
        /// </summary>
        public static string Ids_SchemaPrivateMark {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaPrivateMark");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_schemaPrivateMark.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaPrivateMarkObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaPrivateMark");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaRecordInfo.
        /// </summary>
        public static string Ids_SchemaRecordInfo {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaRecordInfo");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_schemaRecordInfo.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaRecordInfoObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaRecordInfo");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaSalutation.
        /// </summary>
        public static string Ids_SchemaSalutation {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaSalutation");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_schemaSalutation.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaSalutationObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaSalutation");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaSex.
        /// </summary>
        public static string Ids_SchemaSex {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaSex");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_schemaSex.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaSexObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaSex");
            }
        }

        /// <summary>
        /// Returns the text for key ids_schemaSt, a short key used exactly as written.
        /// </summary>
        public static string Ids_SchemaSt {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaSt");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_schemaSt.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaStObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaSt");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaStreetAddress.
        /// </summary>
        public static string Ids_SchemaStreetAddress {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaStreetAddress");
            }
        }
        
        /// <summary>
        /// Wraps key ids_schemaStreetAddress in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaStreetAddressObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaStreetAddress");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaTelephoneNumber; the numbered variants 2 and 3 follow
        /// as independent keys.
        /// </summary>
        public static string Ids_SchemaTelephoneNumber {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaTelephoneNumber");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_schemaTelephoneNumber.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaTelephoneNumberObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaTelephoneNumber");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaTelephoneNumber2.
        /// </summary>
        public static string Ids_SchemaTelephoneNumber2 {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaTelephoneNumber2");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_schemaTelephoneNumber2.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaTelephoneNumber2Obj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaTelephoneNumber2");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaTelephoneNumber3.
        /// </summary>
        public static string Ids_SchemaTelephoneNumber3 {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaTelephoneNumber3");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_schemaTelephoneNumber3.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaTelephoneNumber3Obj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaTelephoneNumber3");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaTitle.
        /// </summary>
        public static string Ids_SchemaTitle {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaTitle");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_schemaTitle.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaTitleObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaTitle");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaUrl. It is separate from the ContactUrl keys above.
        /// </summary>
        public static string Ids_SchemaUrl {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaUrl");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_schemaUrl.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaUrlObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaUrl");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaVdir; the key spells Vdir with a lower-case d, unlike
        /// the VDirClt table name.
        /// </summary>
        public static string Ids_SchemaVdir {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaVdir");
            }
        }
        
        /// <summary>
        /// Wraps key ids_schemaVdir in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaVdirObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaVdir");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaVendorID.
        /// </summary>
        public static string Ids_SchemaVendorID {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaVendorID");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_schemaVendorID.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaVendorIDObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaVendorID");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaSn, used as it stands. It sits after VendorID, so
        /// file order is not strictly by key here.
        /// </summary>
        public static string Ids_SchemaSn {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaSn");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_schemaSn.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaSnObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaSn");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionACTDesc. This starts a second run of
        /// adapter Name/Desc pairs, each pair made of two independent keys.
        /// </summary>
        public static string Ids_VDAdapterDescriptionACTDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionACTDesc");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_VDAdapterDescriptionACTDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionACTDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionACTDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionACTName.
        /// </summary>
        public static string Ids_VDAdapterDescriptionACTName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionACTName");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_VDAdapterDescriptionACTName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionACTNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionACTName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionDATEVDesc.
        /// </summary>
        public static string Ids_VDAdapterDescriptionDATEVDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionDATEVDesc");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDAdapterDescriptionDATEVDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionDATEVDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionDATEVDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionDATEVName.
        /// </summary>
        public static string Ids_VDAdapterDescriptionDATEVName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionDATEVName");
            }
        }
        
        /// <summary>
        /// Wraps key ids_VDAdapterDescriptionDATEVName in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionDATEVNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionDATEVName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionDETEDesc. It differs from the endpoint
        /// key ids_VDEndpointDescriptionDETEWEDesc further down.
        /// </summary>
        public static string Ids_VDAdapterDescriptionDETEDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionDETEDesc");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDAdapterDescriptionDETEDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionDETEDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionDETEDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionDETEName.
        /// </summary>
        public static string Ids_VDAdapterDescriptionDETEName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionDETEName");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_VDAdapterDescriptionDETEName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionDETENameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionDETEName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionGRPWSDesc.
        /// </summary>
        public static string Ids_VDAdapterDescriptionGRPWSDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionGRPWSDesc");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_VDAdapterDescriptionGRPWSDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionGRPWSDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionGRPWSDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionGRPWSName.
        /// </summary>
        public static string Ids_VDAdapterDescriptionGRPWSName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionGRPWSName");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_VDAdapterDescriptionGRPWSName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionGRPWSNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionGRPWSName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionHEROLDDesc.
        /// </summary>
        public static string Ids_VDAdapterDescriptionHEROLDDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionHEROLDDesc");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDAdapterDescriptionHEROLDDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionHEROLDDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionHEROLDDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionHEROLDName.
        /// </summary>
        public static string Ids_VDAdapterDescriptionHEROLDName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionHEROLDName");
            }
        }
        
        /// <summary>
        /// Wraps key ids_VDAdapterDescriptionHEROLDName in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionHEROLDNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionHEROLDName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionLDAPDesc, the adapter counterpart to
        /// the endpoint LDAP key above but a separate entry.
        /// </summary>
        public static string Ids_VDAdapterDescriptionLDAPDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionLDAPDesc");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDAdapterDescriptionLDAPDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionLDAPDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionLDAPDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionLDAPName.
        /// </summary>
        public static string Ids_VDAdapterDescriptionLDAPName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionLDAPName");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_VDAdapterDescriptionLDAPName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionLDAPNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionLDAPName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionMAPIABDesc. MAPIAB, MAPICF, MAPIPF and
        /// MAPIMBF are four separate key families in this class.
        /// </summary>
        public static string Ids_VDAdapterDescriptionMAPIABDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionMAPIABDesc");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_VDAdapterDescriptionMAPIABDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionMAPIABDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionMAPIABDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionMAPIABName.
        /// </summary>
        public static string Ids_VDAdapterDescriptionMAPIABName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionMAPIABName");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_VDAdapterDescriptionMAPIABName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionMAPIABNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionMAPIABName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionMAPICFDesc.
        /// </summary>
        public static string Ids_VDAdapterDescriptionMAPICFDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionMAPICFDesc");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDAdapterDescriptionMAPICFDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionMAPICFDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionMAPICFDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionMAPICFName.
        /// </summary>
        public static string Ids_VDAdapterDescriptionMAPICFName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionMAPICFName");
            }
        }
        
        /// <summary>
        /// Wraps key ids_VDAdapterDescriptionMAPICFName in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionMAPICFNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionMAPICFName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionMSADDesc. It is separate from
        /// ids_VDAdapterDescriptionADDesc further down.
        /// </summary>
        public static string Ids_VDAdapterDescriptionMSADDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionMSADDesc");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDAdapterDescriptionMSADDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionMSADDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionMSADDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionMSADName.
        /// </summary>
        public static string Ids_VDAdapterDescriptionMSADName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionMSADName");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_VDAdapterDescriptionMSADName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionMSADNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionMSADName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionNAVDesc.
        /// </summary>
        public static string Ids_VDAdapterDescriptionNAVDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionNAVDesc");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_VDAdapterDescriptionNAVDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionNAVDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionNAVDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionNAVName.
        /// </summary>
        public static string Ids_VDAdapterDescriptionNAVName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionNAVName");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_VDAdapterDescriptionNAVName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionNAVNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionNAVName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionNOTCEDesc. It is separate from the
        /// NOTPRIV pair further down.
        /// </summary>
        public static string Ids_VDAdapterDescriptionNOTCEDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionNOTCEDesc");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDAdapterDescriptionNOTCEDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionNOTCEDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionNOTCEDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionNOTCEName.
        /// </summary>
        public static string Ids_VDAdapterDescriptionNOTCEName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionNOTCEName");
            }
        }
        
        /// <summary>
        /// Wraps key ids_VDAdapterDescriptionNOTCEName in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionNOTCENameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionNOTCEName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionSAPDesc.
        /// </summary>
        public static string Ids_VDAdapterDescriptionSAPDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionSAPDesc");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDAdapterDescriptionSAPDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionSAPDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionSAPDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionSAPName.
        /// </summary>
        public static string Ids_VDAdapterDescriptionSAPName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionSAPName");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_VDAdapterDescriptionSAPName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionSAPNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionSAPName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionTEXTDesc.
        /// </summary>
        public static string Ids_VDAdapterDescriptionTEXTDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionTEXTDesc");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_VDAdapterDescriptionTEXTDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionTEXTDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionTEXTDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionTEXTName.
        /// </summary>
        public static string Ids_VDAdapterDescriptionTEXTName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionTEXTName");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_VDAdapterDescriptionTEXTName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionTEXTNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionTEXTName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionTWIXTELDesc.
        /// </summary>
        public static string Ids_VDAdapterDescriptionTWIXTELDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionTWIXTELDesc");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDAdapterDescriptionTWIXTELDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionTWIXTELDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionTWIXTELDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionTWIXTELName.
        /// </summary>
        public static string Ids_VDAdapterDescriptionTWIXTELName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionTWIXTELName");
            }
        }
        
        /// <summary>
        /// Wraps key ids_VDAdapterDescriptionTWIXTELName in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionTWIXTELNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionTWIXTELName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionALCEPDesc. This starts a second run of
        /// endpoint Name/Desc pairs.
        /// </summary>
        public static string Ids_VDEndpointDescriptionALCEPDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionALCEPDesc");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDEndpointDescriptionALCEPDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionALCEPDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionALCEPDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionALCEPName.
        /// </summary>
        public static string Ids_VDEndpointDescriptionALCEPName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionALCEPName");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_VDEndpointDescriptionALCEPName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionALCEPNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionALCEPName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionALCOFFDesc.
        /// </summary>
        public static string Ids_VDEndpointDescriptionALCOFFDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionALCOFFDesc");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_VDEndpointDescriptionALCOFFDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionALCOFFDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionALCOFFDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionALCOFFName.
        /// </summary>
        public static string Ids_VDEndpointDescriptionALCOFFName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionALCOFFName");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_VDEndpointDescriptionALCOFFName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionALCOFFNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionALCOFFName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionCALLMNGDesc.
        /// </summary>
        public static string Ids_VDEndpointDescriptionCALLMNGDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionCALLMNGDesc");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDEndpointDescriptionCALLMNGDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionCALLMNGDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionCALLMNGDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionCALLMNGName.
        /// </summary>
        public static string Ids_VDEndpointDescriptionCALLMNGName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionCALLMNGName");
            }
        }
        
        /// <summary>
        /// Wraps key ids_VDEndpointDescriptionCALLMNGName in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionCALLMNGNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionCALLMNGName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionHIPATH3KDesc. HIPATH3K and HIPATH4K
        /// are separate pairs; the digit is part of each key.
        /// </summary>
        public static string Ids_VDEndpointDescriptionHIPATH3KDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionHIPATH3KDesc");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDEndpointDescriptionHIPATH3KDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionHIPATH3KDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionHIPATH3KDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionHIPATH3KName.
        /// </summary>
        public static string Ids_VDEndpointDescriptionHIPATH3KName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionHIPATH3KName");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_VDEndpointDescriptionHIPATH3KName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionHIPATH3KNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionHIPATH3KName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionHIPATH4KDesc.
        /// </summary>
        public static string Ids_VDEndpointDescriptionHIPATH4KDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionHIPATH4KDesc");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_VDEndpointDescriptionHIPATH4KDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionHIPATH4KDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionHIPATH4KDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionHIPATH4KName.
        /// </summary>
        public static string Ids_VDEndpointDescriptionHIPATH4KName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionHIPATH4KName");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_VDEndpointDescriptionHIPATH4KName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionHIPATH4KNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionHIPATH4KName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionINNPHDesc.
        /// </summary>
        public static string Ids_VDEndpointDescriptionINNPHDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionINNPHDesc");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDEndpointDescriptionINNPHDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionINNPHDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionINNPHDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionINNPHName.
        /// </summary>
        public static string Ids_VDEndpointDescriptionINNPHName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionINNPHName");
            }
        }
        
        /// <summary>
        /// Wraps key ids_VDEndpointDescriptionINNPHName in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionINNPHNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionINNPHName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionNORTELDesc.
        /// </summary>
        public static string Ids_VDEndpointDescriptionNORTELDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionNORTELDesc");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDEndpointDescriptionNORTELDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionNORTELDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionNORTELDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionNORTELName.
        /// </summary>
        public static string Ids_VDEndpointDescriptionNORTELName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionNORTELName");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_VDEndpointDescriptionNORTELName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionNORTELNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionNORTELName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionOSCAPEOFDesc. It is distinct from the
        /// OSCAPEUC pair further down.
        /// </summary>
        public static string Ids_VDEndpointDescriptionOSCAPEOFDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionOSCAPEOFDesc");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_VDEndpointDescriptionOSCAPEOFDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionOSCAPEOFDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionOSCAPEOFDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionOSCAPEOFName.
        /// </summary>
        public static string Ids_VDEndpointDescriptionOSCAPEOFName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionOSCAPEOFName");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_VDEndpointDescriptionOSCAPEOFName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionOSCAPEOFNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionOSCAPEOFName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionOSTAGE60Desc.
        /// </summary>
        public static string Ids_VDEndpointDescriptionOSTAGE60Desc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionOSTAGE60Desc");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDEndpointDescriptionOSTAGE60Desc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionOSTAGE60DescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionOSTAGE60Desc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionOSTAGE60Name.
        /// </summary>
        public static string Ids_VDEndpointDescriptionOSTAGE60Name {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionOSTAGE60Name");
            }
        }
        
        /// <summary>
        /// Wraps key ids_VDEndpointDescriptionOSTAGE60Name in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionOSTAGE60NameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionOSTAGE60Name");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionSNOMDesc.
        /// </summary>
        public static string Ids_VDEndpointDescriptionSNOMDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionSNOMDesc");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDEndpointDescriptionSNOMDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionSNOMDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionSNOMDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionSNOMName.
        /// </summary>
        public static string Ids_VDEndpointDescriptionSNOMName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionSNOMName");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_VDEndpointDescriptionSNOMName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionSNOMNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionSNOMName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionDETEWEDesc. It is an endpoint key and
        /// does not share an entry with the adapter DETE pair.
        /// </summary>
        public static string Ids_VDEndpointDescriptionDETEWEDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionDETEWEDesc");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_VDEndpointDescriptionDETEWEDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionDETEWEDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionDETEWEDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionDETEWEName.
        /// </summary>
        public static string Ids_VDEndpointDescriptionDETEWEName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionDETEWEName");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_VDEndpointDescriptionDETEWEName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionDETEWENameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionDETEWEName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionMOBILITYDesc.
        /// </summary>
        public static string Ids_VDEndpointDescriptionMOBILITYDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionMOBILITYDesc");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDEndpointDescriptionMOBILITYDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionMOBILITYDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionMOBILITYDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionMOBILITYName.
        /// </summary>
        public static string Ids_VDEndpointDescriptionMOBILITYName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionMOBILITYName");
            }
        }
        
        /// <summary>
        /// Wraps key ids_VDEndpointDescriptionMOBILITYName in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionMOBILITYNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionMOBILITYName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionWebClientDesc; this key uses mixed
        /// case rather than all capitals.
        /// </summary>
        public static string Ids_VDEndpointDescriptionWebClientDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionWebClientDesc");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDEndpointDescriptionWebClientDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionWebClientDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionWebClientDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionWebClientName.
        /// </summary>
        public static string Ids_VDEndpointDescriptionWebClientName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionWebClientName");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_VDEndpointDescriptionWebClientName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionWebClientNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionWebClientName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionSAMPLEDATADesc.
        /// </summary>
        public static string Ids_VDAdapterDescriptionSAMPLEDATADesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionSAMPLEDATADesc");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_VDAdapterDescriptionSAMPLEDATADesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionSAMPLEDATADescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionSAMPLEDATADesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionSAMPLEDATAName.
        /// </summary>
        public static string Ids_VDAdapterDescriptionSAMPLEDATAName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionSAMPLEDATAName");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_VDAdapterDescriptionSAMPLEDATAName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionSAMPLEDATANameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionSAMPLEDATAName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaIntuserguid, used as it stands.
        /// </summary>
        public static string Ids_SchemaIntuserguid {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaIntuserguid");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_schemaIntuserguid.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaIntuserguidObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaIntuserguid");
            }
        }
        
        /// <summary>
        /// Formats key ids_AccessCheckFailed with object[] { arg0, arg1 }. For example,
        /// Ids_AccessCheckFailed(1, "x") boxes 1 at index 0 and keeps "x" at index 1. Which slot
        /// the resource text shows where is defined by the entry, not here.
        /// </summary>
        public static string Ids_AccessCheckFailed(object arg0, object arg1) {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("VDirClt", "ids_AccessCheckFailed", new object[] {
                        arg0,
                        arg1});
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_AccessCheckFailed with the two arguments
        /// packed in call order, as in Ids_AccessCheckFailed.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_AccessCheckFailedObj(object arg0, object arg1) {
            return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_AccessCheckFailed", new object[] {
                        arg0,
                        arg1});
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaDocRef.
        /// </summary>
        public static string Ids_SchemaDocRef {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaDocRef");
            }
        }
        
        /// <summary>
        /// Wraps key ids_schemaDocRef in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaDocRefObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaDocRef");
            }
        }
        
        /// <summary>
        /// Returns the fixed text for key ids_VDMappingInvalidException. It takes no arguments,
        /// unlike the other exception messages that go through Format.
        /// </summary>
        public static string Ids_VDMappingInvalidException {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDMappingInvalidException");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDMappingInvalidException.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDMappingInvalidExceptionObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDMappingInvalidException");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionIPhoneDesc.
        /// </summary>
        public static string Ids_VDEndpointDescriptionIPhoneDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionIPhoneDesc");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_VDEndpointDescriptionIPhoneDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionIPhoneDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionIPhoneDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionIPhoneName.
        /// </summary>
        public static string Ids_VDEndpointDescriptionIPhoneName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionIPhoneName");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_VDEndpointDescriptionIPhoneName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionIPhoneNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionIPhoneName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionMacOSXDesc.
        /// </summary>
        public static string Ids_VDEndpointDescriptionMacOSXDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionMacOSXDesc");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_VDEndpointDescriptionMacOSXDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionMacOSXDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionMacOSXDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionMacOSXName.
        /// </summary>
        public static string Ids_VDEndpointDescriptionMacOSXName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionMacOSXName");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDEndpointDescriptionMacOSXName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionMacOSXNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionMacOSXName");
            }
        }
        
        /// <summary>
        /// Returns the text for the THUNDER3 description key. The key literal here begins with
        /// "Ids_", and it is passed to GetString exactly as written.
        /// </summary>
        public static string Ids_VDEndpointDescriptionTHUNDER3Desc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "Ids_VDEndpointDescriptionTHUNDER3Desc");
            }
        }
        
        /// <summary>
        /// Wraps the THUNDER3 description key, spelled as in Ids_VDEndpointDescriptionTHUNDER3Desc,
        /// in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionTHUNDER3DescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "Ids_VDEndpointDescriptionTHUNDER3Desc");
            }
        }
        
        /// <summary>
        /// Returns the text for the THUNDER3 name key, whose literal also begins with "Ids_".
        /// </summary>
        public static string Ids_VDEndpointDescriptionTHUNDER3Name {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "Ids_VDEndpointDescriptionTHUNDER3Name");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for the same THUNDER3 name key literal as the string
        /// member above.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionTHUNDER3NameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "Ids_VDEndpointDescriptionTHUNDER3Name");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionOSCAPEUCDesc.
        /// </summary>
        public static string Ids_VDEndpointDescriptionOSCAPEUCDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionOSCAPEUCDesc");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_VDEndpointDescriptionOSCAPEUCDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionOSCAPEUCDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionOSCAPEUCDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionOSCAPEUCName.
        /// </summary>
        public static string Ids_VDEndpointDescriptionOSCAPEUCName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionOSCAPEUCName");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_VDEndpointDescriptionOSCAPEUCName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionOSCAPEUCNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionOSCAPEUCName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionADDesc, separate from the MSAD and
        /// ADSIMUL keys.
        /// </summary>
        public static string Ids_VDAdapterDescriptionADDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionADDesc");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_VDAdapterDescriptionADDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionADDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionADDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionADName.
        /// </summary>
        public static string Ids_VDAdapterDescriptionADName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionADName");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDAdapterDescriptionADName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionADNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionADName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaDN.
        /// </summary>
        public static string Ids_SchemaDN {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaDN");
            }
        }
        
        /// <summary>
        /// Wraps key ids_schemaDN in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaDNObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaDN");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionCSVDesc. The endpoint CSV pair further
        /// down uses different keys.
        /// </summary>
        public static string Ids_VDAdapterDescriptionCSVDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionCSVDesc");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDAdapterDescriptionCSVDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionCSVDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionCSVDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionCSVName.
        /// </summary>
        public static string Ids_VDAdapterDescriptionCSVName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionCSVName");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_VDAdapterDescriptionCSVName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionCSVNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionCSVName");
            }
        }
        
        /// <summary>
        /// Returns the fixed text for key ids_VDInvalidXmlConfigException through GetString.
        /// </summary>
        public static string Ids_VDInvalidXmlConfigException {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDInvalidXmlConfigException");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_VDInvalidXmlConfigException.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDInvalidXmlConfigExceptionObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDInvalidXmlConfigException");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionGooglePrivateDesc.
        /// </summary>
        public static string Ids_VDAdapterDescriptionGooglePrivateDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionGooglePrivateDesc");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_VDAdapterDescriptionGooglePrivateDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionGooglePrivateDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionGooglePrivateDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionGooglePrivateName.
        /// </summary>
        public static string Ids_VDAdapterDescriptionGooglePrivateName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionGooglePrivateName");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDAdapterDescriptionGooglePrivateName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionGooglePrivateNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionGooglePrivateName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaJpegPhoto. It is separate from
        /// ids_schemaJpegPhotoSource and ids_schemaHasPhoto.
        /// </summary>
        public static string Ids_SchemaJpegPhoto {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaJpegPhoto");
            }
        }
        
        /// <summary>
        /// Wraps key ids_schemaJpegPhoto in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaJpegPhotoObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaJpegPhoto");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionNOTPRIVDesc.
        /// </summary>
        public static string Ids_VDAdapterDescriptionNOTPRIVDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionNOTPRIVDesc");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDAdapterDescriptionNOTPRIVDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionNOTPRIVDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionNOTPRIVDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionNOTPRIVName.
        /// </summary>
        public static string Ids_VDAdapterDescriptionNOTPRIVName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionNOTPRIVName");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_VDAdapterDescriptionNOTPRIVName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionNOTPRIVNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionNOTPRIVName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaHasPhoto.
        /// </summary>
        public static string Ids_SchemaHasPhoto {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaHasPhoto");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_schemaHasPhoto.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaHasPhotoObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaHasPhoto");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionNotesDesc.
        /// </summary>
        public static string Ids_VDEndpointDescriptionNotesDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionNotesDesc");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_VDEndpointDescriptionNotesDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionNotesDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionNotesDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionNotesName.
        /// </summary>
        public static string Ids_VDEndpointDescriptionNotesName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionNotesName");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDEndpointDescriptionNotesName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionNotesNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionNotesName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionOutlookDesc. It is separate from
        /// ids_VDClientProcessOutlookAdapterName further down.
        /// </summary>
        public static string Ids_VDEndpointDescriptionOutlookDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionOutlookDesc");
            }
        }
        
        /// <summary>
        /// Wraps key ids_VDEndpointDescriptionOutlookDesc in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionOutlookDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionOutlookDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionOutlookName.
        /// </summary>
        public static string Ids_VDEndpointDescriptionOutlookName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionOutlookName");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDEndpointDescriptionOutlookName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionOutlookNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionOutlookName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaAdapterClassification.
        /// </summary>
        public static string Ids_SchemaAdapterClassification {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaAdapterClassification");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_schemaAdapterClassification.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaAdapterClassificationObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaAdapterClassification");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaPriority.
        /// </summary>
        public static string Ids_SchemaPriority {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaPriority");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_schemaPriority.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaPriorityObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaPriority");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaFuzzyMatch. It is separate from
        /// ids_schemaAggregatedMatch below.
        /// </summary>
        public static string Ids_SchemaFuzzyMatch {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaFuzzyMatch");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_schemaFuzzyMatch.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaFuzzyMatchObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaFuzzyMatch");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionTVGDesc.
        /// </summary>
        public static string Ids_VDAdapterDescriptionTVGDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionTVGDesc");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDAdapterDescriptionTVGDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionTVGDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionTVGDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionTVGName.
        /// </summary>
        public static string Ids_VDAdapterDescriptionTVGName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionTVGName");
            }
        }
        
        /// <summary>
        /// Wraps key ids_VDAdapterDescriptionTVGName in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionTVGNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionTVGName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAccessControlListSpecialRights. This key has no
        /// underscore after AccessControlList, unlike the three that follow.
        /// </summary>
        public static string Ids_VDAccessControlListSpecialRights {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAccessControlListSpecialRights");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDAccessControlListSpecialRights.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAccessControlListSpecialRightsObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAccessControlListSpecialRights");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAccessControlList_Anonymous.
        /// </summary>
        public static string Ids_VDAccessControlList_Anonymous {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAccessControlList_Anonymous");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_VDAccessControlList_Anonymous.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAccessControlList_AnonymousObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAccessControlList_Anonymous");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAccessControlList_Autheticated, spelled exactly as the
        /// key literal requires.
        /// </summary>
        public static string Ids_VDAccessControlList_Autheticated {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAccessControlList_Autheticated");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_VDAccessControlList_Autheticated; renaming
        /// the member would not change the key it uses.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAccessControlList_AutheticatedObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAccessControlList_Autheticated");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAccessControlList_Everyone.
        /// </summary>
        public static string Ids_VDAccessControlList_Everyone {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAccessControlList_Everyone");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_VDAccessControlList_Everyone.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAccessControlList_EveryoneObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAccessControlList_Everyone");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionCSVDesc, the endpoint-side CSV entry.
        /// </summary>
        public static string Ids_VDEndpointDescriptionCSVDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionCSVDesc");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDEndpointDescriptionCSVDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionCSVDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionCSVDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionCSVName.
        /// </summary>
        public static string Ids_VDEndpointDescriptionCSVName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionCSVName");
            }
        }
        
        /// <summary>
        /// Wraps key ids_VDEndpointDescriptionCSVName in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionCSVNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionCSVName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaAggregatedMatch.
        /// </summary>
        public static string Ids_SchemaAggregatedMatch {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaAggregatedMatch");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_schemaAggregatedMatch.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaAggregatedMatchObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaAggregatedMatch");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaIconIndex.
        /// </summary>
        public static string Ids_SchemaIconIndex {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaIconIndex");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_schemaIconIndex.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaIconIndexObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaIconIndex");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_IndexInfo_Clock. The IndexInfo keys keep the mixed casing
        /// after the underscore that their member names show.
        /// </summary>
        public static string Ids_IndexInfo_Clock {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_IndexInfo_Clock");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_IndexInfo_Clock.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_IndexInfo_ClockObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_IndexInfo_Clock");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_IndexInfo_contactsInIndex, with a lower-case c after the
        /// underscore.
        /// </summary>
        public static string Ids_IndexInfo_contactsInIndex {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_IndexInfo_contactsInIndex");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_IndexInfo_contactsInIndex.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_IndexInfo_contactsInIndexObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_IndexInfo_contactsInIndex");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_IndexInfo_contactsUpdated.
        /// </summary>
        public static string Ids_IndexInfo_contactsUpdated {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_IndexInfo_contactsUpdated");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_IndexInfo_contactsUpdated.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_IndexInfo_contactsUpdatedObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_IndexInfo_contactsUpdated");
            }
        }
        
        /// <summary>
        /// Returns the fixed text for key ids_IndexInfo_Duration. It takes no arguments, unlike
        /// Ids_IndexInfo_DurationMinSec below.
        /// </summary>
        public static string Ids_IndexInfo_Duration {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_IndexInfo_Duration");
            }
        }
        
        /// <summary>
        /// Wraps key ids_IndexInfo_Duration in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_IndexInfo_DurationObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_IndexInfo_Duration");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_IndexInfo_lastUpdate.
        /// </summary>
        public static string Ids_IndexInfo_lastUpdate {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_IndexInfo_lastUpdate");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_IndexInfo_lastUpdate.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_IndexInfo_lastUpdateObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_IndexInfo_lastUpdate");
            }
        }
        
        /// <summary>
        /// Returns the text for the construction-status key. Its literal uses an upper-case C in
        /// CompleteConstruction while the member name uses a lower-case c; only the literal reaches
        /// GetString.
        /// </summary>
        public static string Ids_IndexInfo_completeConstruction {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_IndexInfo_CompleteConstruction");
            }
        }
        
        /// <summary>
        /// Creates an ATResourceString with the same key literal,
        /// ids_IndexInfo_CompleteConstruction, as the string member above.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_IndexInfo_completeConstructionObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_IndexInfo_CompleteConstruction");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_IndexInfo_nextUpdate. It is separate from
        /// ids_IndexInfo_NoNextScan below.
        /// </summary>
        public static string Ids_IndexInfo_nextUpdate {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_IndexInfo_nextUpdate");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_IndexInfo_nextUpdate.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_IndexInfo_nextUpdateObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_IndexInfo_nextUpdate");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_IndexInfo_runningUpdate.
        /// </summary>
        public static string Ids_IndexInfo_runningUpdate {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_IndexInfo_runningUpdate");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_IndexInfo_runningUpdate.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_IndexInfo_runningUpdateObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_IndexInfo_runningUpdate");
            }
        }
        
        /// <summary>
        /// Formats key ids_IndexInfo_ContinuousDeltaAdjustment with a single argument. For example,
        /// passing 5 yields object[] { 5 } for Format.
        /// </summary>
        public static string Ids_IndexInfo_ContinuousDeltaAdjustment(object arg0) {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("VDirClt", "ids_IndexInfo_ContinuousDeltaAdjustment", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_IndexInfo_ContinuousDeltaAdjustment, with
        /// arg0 in a one-element array built at this call.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_IndexInfo_ContinuousDeltaAdjustmentObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_IndexInfo_ContinuousDeltaAdjustment", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Formats key ids_IndexInfo_ContactsOfContacts with object[] { arg0, arg1 }. For example,
        /// (3, 10) puts 3 at index 0 and 10 at index 1, both boxed; keep this order when calling.
        /// </summary>
        public static string Ids_IndexInfo_ContactsOfContacts(object arg0, object arg1) {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("VDirClt", "ids_IndexInfo_ContactsOfContacts", new object[] {
                        arg0,
                        arg1});
        }
        
        /// <summary>
        /// Returns an ATResourceString for key ids_IndexInfo_ContactsOfContacts, with arg0 and arg1
        /// packed in the same order as the string method.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_IndexInfo_ContactsOfContactsObj(object arg0, object arg1) {
            return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_IndexInfo_ContactsOfContacts", new object[] {
                        arg0,
                        arg1});
        }
        
        /// <summary>
        /// Formats key ids_IndexInfo_DurationMinSec with two arguments in call order. For example,
        /// Ids_IndexInfo_DurationMinSec(2, 30) passes object[] { 2, 30 }. Any splitting of a
        /// duration into the two values must be done by the caller.
        /// </summary>
        public static string Ids_IndexInfo_DurationMinSec(object arg0, object arg1) {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("VDirClt", "ids_IndexInfo_DurationMinSec", new object[] {
                        arg0,
                        arg1});
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_IndexInfo_DurationMinSec with the two
        /// arguments packed as in the string method.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_IndexInfo_DurationMinSecObj(object arg0, object arg1) {
            return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_IndexInfo_DurationMinSec", new object[] {
                        arg0,
                        arg1});
        }
        
        /// <summary>
        /// Returns the text for key ids_IndexInfo_NoInformation.
        /// </summary>
        public static string Ids_IndexInfo_NoInformation {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_IndexInfo_NoInformation");
            }
        }
        
        /// <summary>
        /// Wraps key ids_IndexInfo_NoInformation in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_IndexInfo_NoInformationObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_IndexInfo_NoInformation");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_IndexInfo_NoNextScan.
        /// </summary>
        public static string Ids_IndexInfo_NoNextScan {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_IndexInfo_NoNextScan");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_IndexInfo_NoNextScan.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_IndexInfo_NoNextScanObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_IndexInfo_NoNextScan");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_IndexInfo_NoIndex.
        /// </summary>
        public static string Ids_IndexInfo_NoIndex {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_IndexInfo_NoIndex");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_IndexInfo_NoIndex.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_IndexInfo_NoIndexObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_IndexInfo_NoIndex");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionETVDesc.
        /// </summary>
        public static string Ids_VDAdapterDescriptionETVDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionETVDesc");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_VDAdapterDescriptionETVDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionETVDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionETVDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionETVName.
        /// </summary>
        public static string Ids_VDAdapterDescriptionETVName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionETVName");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_VDAdapterDescriptionETVName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionETVNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionETVName");
            }
        }
        
        /// <summary>
        /// Returns the fixed text for key ids_Exc_ProxyNoAuthentification, spelled as the literal
        /// requires.
        /// </summary>
        public static string Ids_Exc_ProxyNoAuthentification {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_Exc_ProxyNoAuthentification");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_Exc_ProxyNoAuthentification.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Exc_ProxyNoAuthentificationObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_Exc_ProxyNoAuthentification");
            }
        }
        
        /// <summary>
        /// Returns the fixed text for key ids_Exc_ProxyNoServerName.
        /// </summary>
        public static string Ids_Exc_ProxyNoServerName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_Exc_ProxyNoServerName");
            }
        }
        
        /// <summary>
        /// Wraps key ids_Exc_ProxyNoServerName in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Exc_ProxyNoServerNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_Exc_ProxyNoServerName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionCiscoPhoneDesc.
        /// </summary>
        public static string Ids_VDEndpointDescriptionCiscoPhoneDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionCiscoPhoneDesc");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDEndpointDescriptionCiscoPhoneDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionCiscoPhoneDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionCiscoPhoneDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionCiscoPhoneName.
        /// </summary>
        public static string Ids_VDEndpointDescriptionCiscoPhoneName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionCiscoPhoneName");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_VDEndpointDescriptionCiscoPhoneName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionCiscoPhoneNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionCiscoPhoneName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionLyncDesc.
        /// </summary>
        public static string Ids_VDEndpointDescriptionLyncDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionLyncDesc");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_VDEndpointDescriptionLyncDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionLyncDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionLyncDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionLyncName.
        /// </summary>
        public static string Ids_VDEndpointDescriptionLyncName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionLyncName");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_VDEndpointDescriptionLyncName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionLyncNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionLyncName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionNorroDorDesc.
        /// </summary>
        public static string Ids_VDEndpointDescriptionNorroDorDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionNorroDorDesc");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDEndpointDescriptionNorroDorDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionNorroDorDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionNorroDorDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionNorroDorName.
        /// </summary>
        public static string Ids_VDEndpointDescriptionNorroDorName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionNorroDorName");
            }
        }
        
        /// <summary>
        /// Wraps key ids_VDEndpointDescriptionNorroDorName in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionNorroDorNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionNorroDorName");
            }
        }
        
        /// <summary>
        /// Formats key ids_Empty with one argument. Although the member is named Empty, it still
        /// calls Format with object[] { arg0 }, so the result depends on the resource entry and the
        /// argument, not on the name.
        /// </summary>
        public static string Ids_Empty(object arg0) {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("VDirClt", "ids_Empty", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_Empty, with arg0 in a one-element array.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_EmptyObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_Empty", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Returns the text for key ids_ExternalProcess_LogDefaultEventSource through GetString,
        /// looked up again on every read.
        /// </summary>
        public static string Ids_ExternalProcess_LogDefaultEventSource {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_ExternalProcess_LogDefaultEventSource");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_ExternalProcess_LogDefaultEventSource.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_ExternalProcess_LogDefaultEventSourceObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_ExternalProcess_LogDefaultEventSource");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_ExternalProcess_LogEventCategory.
        /// </summary>
        public static string Ids_ExternalProcess_LogEventCategory {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_ExternalProcess_LogEventCategory");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_ExternalProcess_LogEventCategory.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_ExternalProcess_LogEventCategoryObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_ExternalProcess_LogEventCategory");
            }
        }
        
        /// <summary>
        /// Formats key ids_ExternalProcess_ProcessAbortedException with a single argument. For
        /// example, a process id 1234 is boxed into object[] { 1234 }.
        /// </summary>
        public static string Ids_ExternalProcess_ProcessAbortedException(object arg0) {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("VDirClt", "ids_ExternalProcess_ProcessAbortedException", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Returns an ATResourceString for key ids_ExternalProcess_ProcessAbortedException, with
        /// arg0 packed at this call.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_ExternalProcess_ProcessAbortedExceptionObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_ExternalProcess_ProcessAbortedException", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Formats key ids_ExternalProcess_ProcessChangedToError with object[] { arg0, arg1 } in
        /// call order. A null in either slot is passed through unchecked.
        /// </summary>
        public static string Ids_ExternalProcess_ProcessChangedToError(object arg0, object arg1) {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("VDirClt", "ids_ExternalProcess_ProcessChangedToError", new object[] {
                        arg0,
                        arg1});
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_ExternalProcess_ProcessChangedToError with
        /// both arguments, index 0 from arg0 and index 1 from arg1.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_ExternalProcess_ProcessChangedToErrorObj(object arg0, object arg1) {
            return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_ExternalProcess_ProcessChangedToError", new object[] {
                        arg0,
                        arg1});
        }
        
        /// <summary>
        /// Returns the fixed text for key ids_ExternalProcess_CouldNotConnectException; no
        /// arguments are taken.
        /// </summary>
        public static string Ids_ExternalProcess_CouldNotConnectException {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_ExternalProcess_CouldNotConnectException");
            }
        }
        
        /// <summary>
        /// Wraps key ids_ExternalProcess_CouldNotConnectException in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_ExternalProcess_CouldNotConnectExceptionObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_ExternalProcess_CouldNotConnectException");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_ExternalProcess_NotConnected.
        /// </summary>
        public static string Ids_ExternalProcess_NotConnected {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_ExternalProcess_NotConnected");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_ExternalProcess_NotConnected.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_ExternalProcess_NotConnectedObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_ExternalProcess_NotConnected");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionCommanderDesc.
        /// </summary>
        public static string Ids_VDEndpointDescriptionCommanderDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionCommanderDesc");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_VDEndpointDescriptionCommanderDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionCommanderDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionCommanderDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDEndpointDescriptionCommanderName.
        /// </summary>
        public static string Ids_VDEndpointDescriptionCommanderName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDEndpointDescriptionCommanderName");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_VDEndpointDescriptionCommanderName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDEndpointDescriptionCommanderNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDEndpointDescriptionCommanderName");
            }
        }
        
        /// <summary>
        /// Formats key ids_VDSearchAdaptersException with a one-element array holding arg0. For
        /// example, passing an exception message string puts that string at index 0.
        /// </summary>
        public static string Ids_VDSearchAdaptersException(object arg0) {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("VDirClt", "ids_VDSearchAdaptersException", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDSearchAdaptersException with arg0 in a
        /// one-element array.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDSearchAdaptersExceptionObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDSearchAdaptersException", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Returns the fixed text for key ids_VDSearchCommanderEndpointNotAvailable.
        /// </summary>
        public static string Ids_VDSearchCommanderEndpointNotAvailable {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDSearchCommanderEndpointNotAvailable");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_VDSearchCommanderEndpointNotAvailable.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDSearchCommanderEndpointNotAvailableObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDSearchCommanderEndpointNotAvailable");
            }
        }
        
        /// <summary>
        /// Returns the fixed text for key ids_VDSearchVDirNotAvailable.
        /// </summary>
        public static string Ids_VDSearchVDirNotAvailable {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDSearchVDirNotAvailable");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDSearchVDirNotAvailable.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDSearchVDirNotAvailableObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDSearchVDirNotAvailable");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaSIPAddress.
        /// </summary>
        public static string Ids_SchemaSIPAddress {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaSIPAddress");
            }
        }
        
        /// <summary>
        /// Wraps key ids_schemaSIPAddress in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaSIPAddressObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaSIPAddress");
            }
        }

        /// <summary>
        /// Returns the text for key ids_schemaXMPPAddress. It is separate from
        /// ids_schemaInternalXMPPAddress and ids_schemaXMPPAccount further down.
        /// </summary>
        public static string Ids_SchemaXMPPAddress {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaXMPPAddress");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_schemaXMPPAddress.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaXMPPAddressObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaXMPPAddress");
            }
        }
        
        /// <summary>
        /// Formats key ids_VDCreateJobFailed with arg0 as the only array element.
        /// </summary>
        public static string Ids_VDCreateJobFailed(object arg0) {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("VDirClt", "ids_VDCreateJobFailed", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_VDCreateJobFailed, passing a new one-element
        /// array built from arg0.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDCreateJobFailedObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDCreateJobFailed", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Formats key ids_VDSearchServiceInitException with one argument, boxed into object[] {
        /// arg0 }.
        /// </summary>
        public static string Ids_VDSearchServiceInitException(object arg0) {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("VDirClt", "ids_VDSearchServiceInitException", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDSearchServiceInitException with arg0 packed
        /// at this call.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDSearchServiceInitExceptionObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDSearchServiceInitException", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Formats key ids_VDSearchCommanderInitArgumentInvalidProvider with two arguments in call
        /// order. For example, ("p", 7) becomes object[] { "p", 7 }, with 7 boxed.
        /// </summary>
        public static string Ids_VDSearchCommanderInitArgumentInvalidProvider(object arg0, object arg1) {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("VDirClt", "ids_VDSearchCommanderInitArgumentInvalidProvider", new object[] {
                        arg0,
                        arg1});
        }
        
        /// <summary>
        /// Returns an ATResourceString for key ids_VDSearchCommanderInitArgumentInvalidProvider
        /// with arg0 and arg1 packed in the same order as the string method.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDSearchCommanderInitArgumentInvalidProviderObj(object arg0, object arg1) {
            return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDSearchCommanderInitArgumentInvalidProvider", new object[] {
                        arg0,
                        arg1});
        }
        
        /// <summary>
        /// Returns the fixed text for key ids_VDSearchCommanderInitArgumentIsNull; no arguments are
        /// passed.
        /// </summary>
        public static string Ids_VDSearchCommanderInitArgumentIsNull {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDSearchCommanderInitArgumentIsNull");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_VDSearchCommanderInitArgumentIsNull.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDSearchCommanderInitArgumentIsNullObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDSearchCommanderInitArgumentIsNull");
            }
        }
        
        /// <summary>
        /// Formats key ids_VDSearchException with a single argument in a one-element array.
        /// </summary>
        public static string Ids_VDSearchException(object arg0) {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("VDirClt", "ids_VDSearchException", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDSearchException, with arg0 packed into its
        /// array.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDSearchExceptionObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDSearchException", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Formats key ids_VDSearchServiceExecuteSearchException with object[] { arg0 }.
        /// </summary>
        public static string Ids_VDSearchServiceExecuteSearchException(object arg0) {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("VDirClt", "ids_VDSearchServiceExecuteSearchException", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_VDSearchServiceExecuteSearchException with arg0
        /// in a one-element array.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDSearchServiceExecuteSearchExceptionObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDSearchServiceExecuteSearchException", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Formats key ids_VDSearchInvalidAtUriArgument with three arguments. It is the only member
        /// in this class that builds a three-element array: arg0, arg1 and arg2 land at indexes 0,
        /// 1 and 2 in call order.
        /// </summary>
        public static string Ids_VDSearchInvalidAtUriArgument(object arg0, object arg1, object arg2) {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("VDirClt", "ids_VDSearchInvalidAtUriArgument", new object[] {
                        arg0,
                        arg1,
                        arg2});
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDSearchInvalidAtUriArgument with the same
        /// three-element array layout as the string method.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDSearchInvalidAtUriArgumentObj(object arg0, object arg1, object arg2) {
            return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDSearchInvalidAtUriArgument", new object[] {
                        arg0,
                        arg1,
                        arg2});
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionSalesforceDesc.
        /// </summary>
        public static string Ids_VDAdapterDescriptionSalesforceDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionSalesforceDesc");
            }
        }
        
        /// <summary>
        /// Wraps key ids_VDAdapterDescriptionSalesforceDesc in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionSalesforceDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionSalesforceDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionSalesforceName.
        /// </summary>
        public static string Ids_VDAdapterDescriptionSalesforceName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionSalesforceName");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDAdapterDescriptionSalesforceName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionSalesforceNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionSalesforceName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaDbApplication. The schemaDb keys that follow each
        /// look up a separate entry.
        /// </summary>
        public static string Ids_SchemaDbApplication {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaDbApplication");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_schemaDbApplication.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaDbApplicationObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaDbApplication");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaDbAppVersion.
        /// </summary>
        public static string Ids_SchemaDbAppVersion {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaDbAppVersion");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_schemaDbAppVersion.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaDbAppVersionObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaDbAppVersion");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaDbDataBase, with an upper-case B in the key.
        /// </summary>
        public static string Ids_SchemaDbDataBase {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaDbDataBase");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_schemaDbDataBase.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaDbDataBaseObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaDbDataBase");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaDbEntityType.
        /// </summary>
        public static string Ids_SchemaDbEntityType {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaDbEntityType");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_schemaDbEntityType.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaDbEntityTypeObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaDbEntityType");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaDbInstance.
        /// </summary>
        public static string Ids_SchemaDbInstance {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaDbInstance");
            }
        }
        
        /// <summary>
        /// Wraps key ids_schemaDbInstance in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaDbInstanceObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaDbInstance");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaDbNativeId.
        /// </summary>
        public static string Ids_SchemaDbNativeId {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaDbNativeId");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_schemaDbNativeId.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaDbNativeIdObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaDbNativeId");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaDbParentId.
        /// </summary>
        public static string Ids_SchemaDbParentId {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaDbParentId");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_schemaDbParentId.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaDbParentIdObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaDbParentId");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaDbServer.
        /// </summary>
        public static string Ids_SchemaDbServer {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaDbServer");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_schemaDbServer.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaDbServerObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaDbServer");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_AdapterNameAll. The AdapterName keys have no VD prefix,
        /// unlike the VDAdapterDescription keys.
        /// </summary>
        public static string Ids_AdapterNameAll {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_AdapterNameAll");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_AdapterNameAll.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_AdapterNameAllObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_AdapterNameAll");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_AdapterNameCommon.
        /// </summary>
        public static string Ids_AdapterNameCommon {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_AdapterNameCommon");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_AdapterNameCommon.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_AdapterNameCommonObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_AdapterNameCommon");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_AdapterNamePrivate. It is separate from
        /// ids_AdapterNamePrivateOrCommon next.
        /// </summary>
        public static string Ids_AdapterNamePrivate {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_AdapterNamePrivate");
            }
        }
        
        /// <summary>
        /// Wraps key ids_AdapterNamePrivate in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_AdapterNamePrivateObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_AdapterNamePrivate");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_AdapterNamePrivateOrCommon, its own entry rather than a
        /// combination of the Private and Common entries.
        /// </summary>
        public static string Ids_AdapterNamePrivateOrCommon {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_AdapterNamePrivateOrCommon");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_AdapterNamePrivateOrCommon.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_AdapterNamePrivateOrCommonObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_AdapterNamePrivateOrCommon");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_AdapterNamePublic.
        /// </summary>
        public static string Ids_AdapterNamePublic {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_AdapterNamePublic");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_AdapterNamePublic.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_AdapterNamePublicObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_AdapterNamePublic");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_AdapterNameRoster.
        /// </summary>
        public static string Ids_AdapterNameRoster {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_AdapterNameRoster");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_AdapterNameRoster.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_AdapterNameRosterObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_AdapterNameRoster");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_AdapterNameXPhoneServer.
        /// </summary>
        public static string Ids_AdapterNameXPhoneServer {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_AdapterNameXPhoneServer");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_AdapterNameXPhoneServer.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_AdapterNameXPhoneServerObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_AdapterNameXPhoneServer");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaAdapterDisplayName.
        /// </summary>
        public static string Ids_SchemaAdapterDisplayName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaAdapterDisplayName");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_schemaAdapterDisplayName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaAdapterDisplayNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaAdapterDisplayName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaAdapterType.
        /// </summary>
        public static string Ids_SchemaAdapterType {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaAdapterType");
            }
        }
        
        /// <summary>
        /// Wraps key ids_schemaAdapterType in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaAdapterTypeObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaAdapterType");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaAdapterId, with a mixed-case Id unlike
        /// ids_schemaEntryID.
        /// </summary>
        public static string Ids_SchemaAdapterId {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaAdapterId");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_schemaAdapterId.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaAdapterIdObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaAdapterId");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaJpegPhotoSource.
        /// </summary>
        public static string Ids_SchemaJpegPhotoSource {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaJpegPhotoSource");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_schemaJpegPhotoSource.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaJpegPhotoSourceObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaJpegPhotoSource");
            }
        }
        
        /// <summary>
        /// Formats key ids_VDSearchInvalidAtUri with two arguments in call order. It is a separate
        /// key from the three-argument ids_VDSearchInvalidAtUriArgument, so the two members must
        /// not be swapped.
        /// </summary>
        public static string Ids_VDSearchInvalidAtUri(object arg0, object arg1) {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("VDirClt", "ids_VDSearchInvalidAtUri", new object[] {
                        arg0,
                        arg1});
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDSearchInvalidAtUri with arg0 and arg1 in a
        /// two-element array.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDSearchInvalidAtUriObj(object arg0, object arg1) {
            return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDSearchInvalidAtUri", new object[] {
                        arg0,
                        arg1});
        }
        
        /// <summary>
        /// Returns the fixed text for key ids_VDJobAlreadyCanceled.
        /// </summary>
        public static string Ids_VDJobAlreadyCanceled {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDJobAlreadyCanceled");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_VDJobAlreadyCanceled.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDJobAlreadyCanceledObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDJobAlreadyCanceled");
            }
        }
        
        /// <summary>
        /// Formats key ids_VDJobCtorError with one argument in object[] { arg0 }.
        /// </summary>
        public static string Ids_VDJobCtorError(object arg0) {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("VDirClt", "ids_VDJobCtorError", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_VDJobCtorError with arg0 packed at this call.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDJobCtorErrorObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDJobCtorError", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Returns the text for key ids_VDClientProcessOutlookAdapterName.
        /// </summary>
        public static string Ids_VDClientProcessOutlookAdapterName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDClientProcessOutlookAdapterName");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDClientProcessOutlookAdapterName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDClientProcessOutlookAdapterNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDClientProcessOutlookAdapterName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionMAPIMBFDesc.
        /// </summary>
        public static string Ids_VDAdapterDescriptionMAPIMBFDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionMAPIMBFDesc");
            }
        }
        
        /// <summary>
        /// Wraps key ids_VDAdapterDescriptionMAPIMBFDesc in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionMAPIMBFDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionMAPIMBFDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionMAPIMBFName.
        /// </summary>
        public static string Ids_VDAdapterDescriptionMAPIMBFName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionMAPIMBFName");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDAdapterDescriptionMAPIMBFName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionMAPIMBFNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionMAPIMBFName");
            }
        }

        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionDyn365SalesDesc.
        /// </summary>
        public static string Ids_VDAdapterDescriptionDyn365SalesDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionDyn365SalesDesc");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_VDAdapterDescriptionDyn365SalesDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionDyn365SalesDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionDyn365SalesDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionDyn365SalesName.
        /// </summary>
        public static string Ids_VDAdapterDescriptionDyn365SalesName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionDyn365SalesName");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_VDAdapterDescriptionDyn365SalesName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionDyn365SalesNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionDyn365SalesName");
            }
        }

        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionO365SharedContactsDesc. The O365, M365
        /// and Office365 prefixes are distinct keys; none shares text with another here.
        /// </summary>
        public static string Ids_VDAdapterDescriptionO365SharedContactsDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionO365SharedContactsDesc");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_VDAdapterDescriptionO365SharedContactsDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionO365SharedContactsDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionO365SharedContactsDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionO365SharedContactsName.
        /// </summary>
        public static string Ids_VDAdapterDescriptionO365SharedContactsName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionO365SharedContactsName");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDAdapterDescriptionO365SharedContactsName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionO365SharedContactsNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionO365SharedContactsName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionM365ContactsDesc.
        /// </summary>
        public static string Ids_VDAdapterDescriptionM365ContactsDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionM365ContactsDesc");
            }
        }
        
        /// <summary>
        /// Wraps key ids_VDAdapterDescriptionM365ContactsDesc in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionM365ContactsDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionM365ContactsDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionM365ContactsName.
        /// </summary>
        public static string Ids_VDAdapterDescriptionM365ContactsName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionM365ContactsName");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDAdapterDescriptionM365ContactsName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionM365ContactsNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionM365ContactsName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionM365AllUsersDesc.
        /// </summary>
        public static string Ids_VDAdapterDescriptionM365AllUsersDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionM365AllUsersDesc");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_VDAdapterDescriptionM365AllUsersDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionM365AllUsersDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionM365AllUsersDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionM365AllUsersName.
        /// </summary>
        public static string Ids_VDAdapterDescriptionM365AllUsersName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionM365AllUsersName");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_VDAdapterDescriptionM365AllUsersName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionM365AllUsersNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionM365AllUsersName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionOffice365PrivateDesc.
        /// </summary>
        public static string Ids_VDAdapterDescriptionOffice365PrivateDesc {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionOffice365PrivateDesc");
            }
        }
        
        /// <summary>
        /// Builds an ATResourceString for key ids_VDAdapterDescriptionOffice365PrivateDesc.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionOffice365PrivateDescObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionOffice365PrivateDesc");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_VDAdapterDescriptionOffice365PrivateName.
        /// </summary>
        public static string Ids_VDAdapterDescriptionOffice365PrivateName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_VDAdapterDescriptionOffice365PrivateName");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_VDAdapterDescriptionOffice365PrivateName.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_VDAdapterDescriptionOffice365PrivateNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_VDAdapterDescriptionOffice365PrivateName");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaProviderInfo.
        /// </summary>
        public static string Ids_SchemaProviderInfo {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaProviderInfo");
            }
        }
        
        /// <summary>
        /// Wraps key ids_schemaProviderInfo in a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaProviderInfoObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaProviderInfo");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaXMPPAccount. It is a separate key from
        /// ids_schemaXMPPAddress.
        /// </summary>
        public static string Ids_SchemaXMPPAccount {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaXMPPAccount");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_schemaXMPPAccount.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaXMPPAccountObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaXMPPAccount");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaInternalXMPPAddress.
        /// </summary>
        public static string Ids_SchemaInternalXMPPAddress {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaInternalXMPPAddress");
            }
        }
        
        /// <summary>
        /// Constructs an ATResourceString for key ids_schemaInternalXMPPAddress.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaInternalXMPPAddressObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaInternalXMPPAddress");
            }
        }
        
        /// <summary>
        /// Returns the text for key ids_schemaIMAddress.
        /// </summary>
        public static string Ids_SchemaIMAddress {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_schemaIMAddress");
            }
        }
        
        /// <summary>
        /// Returns a fresh ATResourceString for key ids_schemaIMAddress.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_SchemaIMAddressObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_schemaIMAddress");
            }
        }
        
        /// <summary>
        /// Returns the fixed text for key ids_ServiceIsNotRunning, the last key in this class. A
        /// new key is added by copying a string and Obj pair like this one with the new literal in
        /// both.
        /// </summary>
        public static string Ids_ServiceIsNotRunning {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("VDirClt", "ids_ServiceIsNotRunning");
            }
        }
        
        /// <summary>
        /// Returns a new ATResourceString for key ids_ServiceIsNotRunning, so the key and the
        /// string member stay in step only if both literals are edited together.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_ServiceIsNotRunningObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("VDirClt", "ids_ServiceIsNotRunning");
            }
        }
    }
}

#pragma warning restore 1591

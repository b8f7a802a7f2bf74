/*
 * Exposes the localized texts of the resource table "VDirEndpointLDAPCltExport" as static members,
 * one pair per resource key. Each pair has a string member that resolves the text at once through
 * ATResourceServices, and an Obj member that returns a new ATResourceString built from the same
 * table, key and arguments. Keys without arguments are properties that call GetString. Keys with
 * arguments are methods that call Format, with the arguments packed into an object array in
 * parameter order. The class holds no state, so its members can be called in any order.
 */
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.VDir.Endpoint.LDAP
{
	/// <summary>
	/// Every member is static and names the table by the same literal, so renaming the table means
	/// changing every call in this class.
	/// </summary>
	public sealed class ResXCltExport
	{
		/// <summary>
		/// Resolves "err_Error" right away with Format, passing arg0 as the only element of the
		/// argument array.
		/// </summary>
		public static string Err_Error(object arg0)
		{
			return ATResourceServices.Format("VDirEndpointLDAPCltExport", "err_Error", new object[]{arg0});
		}
		/// <summary>
		/// Builds an ATResourceString from the same key and argument as Err_Error instead of a
		/// finished string, so a caller can hold the resource reference rather than text.
		/// </summary>
		public static ATResourceString Err_ErrorObj(object arg0)
		{
			return new ATResourceString("VDirEndpointLDAPCltExport", "err_Error", new object[]{arg0});
		}

		/// <summary>
		/// A property rather than a method because the key takes no arguments; it calls GetString,
		/// not Format.
		/// </summary>
		public static string Err_Success { get {
			return ATResourceServices.GetString("VDirEndpointLDAPCltExport", "err_Success");
		} }
		/// <summary>
		/// The getter creates a new ATResourceString on every access, so two reads never return the
		/// same instance.
		/// </summary>
		public static ATResourceString Err_SuccessObj { get {
			return new ATResourceString("VDirEndpointLDAPCltExport", "err_Success");
		} }

		/// <summary>
		/// The ids_AdditionalInterface_* Obj variants return ATResourceString, the type that the
		/// VDLdapAdditionalInterfaceException constructors take as their message.
		/// </summary>
		public static string Ids_AdditionalInterface_CouldNotCreateInstance(object arg0)
		{
			return ATResourceServices.Format("VDirEndpointLDAPCltExport", "ids_AdditionalInterface_CouldNotCreateInstance", new object[]{arg0});
		}
		public static ATResourceString Ids_AdditionalInterface_CouldNotCreateInstanceObj(object arg0)
		{
			return new ATResourceString("VDirEndpointLDAPCltExport", "ids_AdditionalInterface_CouldNotCreateInstance", new object[]{arg0});
		}

		/// <summary>
		/// Two arguments are passed in the order arg0, arg1; swapping them at the call site swaps
		/// their positions in the formatted text.
		/// </summary>
		public static string Ids_AdditionalInterface_CouldNotLoadFile(object arg0, object arg1)
		{
			return ATResourceServices.Format("VDirEndpointLDAPCltExport", "ids_AdditionalInterface_CouldNotLoadFile", new object[]{arg0, arg1});
		}
		public static ATResourceString Ids_AdditionalInterface_CouldNotLoadFileObj(object arg0, object arg1)
		{
			return new ATResourceString("VDirEndpointLDAPCltExport", "ids_AdditionalInterface_CouldNotLoadFile", new object[]{arg0, arg1});
		}

		public static string Ids_AdditionalInterface_CouldNotLoadType(object arg0)
		{
			return ATResourceServices.Format("VDirEndpointLDAPCltExport", "ids_AdditionalInterface_CouldNotLoadType", new object[]{arg0});
		}
		public static ATResourceString Ids_AdditionalInterface_CouldNotLoadTypeObj(object arg0)
		{
			return new ATResourceString("VDirEndpointLDAPCltExport", "ids_AdditionalInterface_CouldNotLoadType", new object[]{arg0});
		}

		public static string Ids_AdditionalInterface_CouldNotSaveFile(object arg0, object arg1)
		{
			return ATResourceServices.Format("VDirEndpointLDAPCltExport", "ids_AdditionalInterface_CouldNotSaveFile", new object[]{arg0, arg1});
		}
		public static ATResourceString Ids_AdditionalInterface_CouldNotSaveFileObj(object arg0, object arg1)
		{
			return new ATResourceString("VDirEndpointLDAPCltExport", "ids_AdditionalInterface_CouldNotSaveFile", new object[]{arg0, arg1});
		}

		public static string Ids_AdditionalInterface_CouldNotVerifyFile(object arg0)
		{
			return ATResourceServices.Format("VDirEndpointLDAPCltExport", "ids_AdditionalInterface_CouldNotVerifyFile", new object[]{arg0});
		}
		public static ATResourceString Ids_AdditionalInterface_CouldNotVerifyFileObj(object arg0)
		{
			return new ATResourceString("VDirEndpointLDAPCltExport", "ids_AdditionalInterface_CouldNotVerifyFile", new object[]{arg0});
		}

		/// <summary>
		/// Same pattern as the other single-argument keys: the string form formats now, while the
		/// Obj form below keeps the key and argument together.
		/// </summary>
		public static string Ids_AdditionalInterface_WrongVersion(object arg0)
		{
			return ATResourceServices.Format("VDirEndpointLDAPCltExport", "ids_AdditionalInterface_WrongVersion", new object[]{arg0});
		}
		public static ATResourceString Ids_AdditionalInterface_WrongVersionObj(object arg0)
		{
			return new ATResourceString("VDirEndpointLDAPCltExport", "ids_AdditionalInterface_WrongVersion", new object[]{arg0});
		}

		/// <summary>
		/// This key is "ids_descrLogCategory", so a lowercase d follows the underscore; most other
		/// keys just lowercase the first letter of the member name.
		/// </summary>
		public static string Ids_DescrLogCategory { get {
			return ATResourceServices.GetString("VDirEndpointLDAPCltExport", "ids_descrLogCategory");
		} }
		/// <summary>
		/// Uses the same key as Ids_DescrLogCategory, so both members of the pair always point to
		/// the same resource entry.
		/// </summary>
		public static ATResourceString Ids_DescrLogCategoryObj { get {
			return new ATResourceString("VDirEndpointLDAPCltExport", "ids_descrLogCategory");
		} }

		/// <summary>
		/// Like the other inf_* keys, this takes no arguments, so it is read through GetString.
		/// </summary>
		public static string Inf_InvalidBindingConfig { get {
			return ATResourceServices.GetString("VDirEndpointLDAPCltExport", "inf_InvalidBindingConfig");
		} }
		public static ATResourceString Inf_InvalidBindingConfigObj { get {
			return new ATResourceString("VDirEndpointLDAPCltExport", "inf_InvalidBindingConfig");
		} }

		public static string Inf_StartupBindingFailed { get {
			return ATResourceServices.GetString("VDirEndpointLDAPCltExport", "inf_StartupBindingFailed");
		} }
		public static ATResourceString Inf_StartupBindingFailedObj { get {
			return new ATResourceString("VDirEndpointLDAPCltExport", "inf_StartupBindingFailed");
		} }

		/// <summary>
		/// Keys with the ldce_ prefix keep that prefix in lowercase, and their member names start
		/// with an uppercase L.
		/// </summary>
		public static string Ldce_BoundSocketAddrs(object arg0)
		{
			return ATResourceServices.Format("VDirEndpointLDAPCltExport", "ldce_BoundSocketAddrs", new object[]{arg0});
		}
		public static ATResourceString Ldce_BoundSocketAddrsObj(object arg0)
		{
			return new ATResourceString("VDirEndpointLDAPCltExport", "ldce_BoundSocketAddrs", new object[]{arg0});
		}

		public static string Ldce_InvalidPortNumbers(object arg0)
		{
			return ATResourceServices.Format("VDirEndpointLDAPCltExport", "ldce_InvalidPortNumbers", new object[]{arg0});
		}
		public static ATResourceString Ldce_InvalidPortNumbersObj(object arg0)
		{
			return new ATResourceString("VDirEndpointLDAPCltExport", "ldce_InvalidPortNumbers", new object[]{arg0});
		}

		/// <summary>
		/// The log_Generic* members below each take a single argument and differ only in key, so
		/// the caller's choice of member selects the wording of the text.
		/// </summary>
		public static string Log_FailedBindings(object arg0)
		{
			return ATResourceServices.Format("VDirEndpointLDAPCltExport", "log_FailedBindings", new object[]{arg0});
		}
		public static ATResourceString Log_FailedBindingsObj(object arg0)
		{
			return new ATResourceString("VDirEndpointLDAPCltExport", "log_FailedBindings", new object[]{arg0});
		}

		public static string Log_GenericDebug(object arg0)
		{
			return ATResourceServices.Format("VDirEndpointLDAPCltExport", "log_GenericDebug", new object[]{arg0});
		}
		public static ATResourceString Log_GenericDebugObj(object arg0)
		{
			return new ATResourceString("VDirEndpointLDAPCltExport", "log_GenericDebug", new object[]{arg0});
		}

		public static string Log_GenericError(object arg0)
		{
			return ATResourceServices.Format("VDirEndpointLDAPCltExport", "log_GenericError", new object[]{arg0});
		}
		public static ATResourceString Log_GenericErrorObj(object arg0)
		{
			return new ATResourceString("VDirEndpointLDAPCltExport", "log_GenericError", new object[]{arg0});
		}

		public static string Log_GenericException(object arg0)
		{
			return ATResourceServices.Format("VDirEndpointLDAPCltExport", "log_GenericException", new object[]{arg0});
		}
		public static ATResourceString Log_GenericExceptionObj(object arg0)
		{
			return new ATResourceString("VDirEndpointLDAPCltExport", "log_GenericException", new object[]{arg0});
		}

		public static string Log_GenericWarning(object arg0)
		{
			return ATResourceServices.Format("VDirEndpointLDAPCltExport", "log_GenericWarning", new object[]{arg0});
		}
		public static ATResourceString Log_GenericWarningObj(object arg0)
		{
			return new ATResourceString("VDirEndpointLDAPCltExport", "log_GenericWarning", new object[]{arg0});
		}

		public static string Log_InvalidConfigParam(object arg0)
		{
			return ATResourceServices.Format("VDirEndpointLDAPCltExport", "log_InvalidConfigParam", new object[]{arg0});
		}
		public static ATResourceString Log_InvalidConfigParamObj(object arg0)
		{
			return new ATResourceString("VDirEndpointLDAPCltExport", "log_InvalidConfigParam", new object[]{arg0});
		}

		/// <summary>
		/// Takes two arguments, packed as arg0 then arg1 into the array handed to Format.
		/// </summary>
		public static string Log_ServerAddrBound(object arg0, object arg1)
		{
			return ATResourceServices.Format("VDirEndpointLDAPCltExport", "log_ServerAddrBound", new object[]{arg0, arg1});
		}
		public static ATResourceString Log_ServerAddrBoundObj(object arg0, object arg1)
		{
			return new ATResourceString("VDirEndpointLDAPCltExport", "log_ServerAddrBound", new object[]{arg0, arg1});
		}

		/// <summary>
		/// One of the few log_* keys with no argument, so it is a property backed by GetString.
		/// </summary>
		public static string Log_ServerAddrNull { get {
			return ATResourceServices.GetString("VDirEndpointLDAPCltExport", "log_ServerAddrNull");
		} }
		public static ATResourceString Log_ServerAddrNullObj { get {
			return new ATResourceString("VDirEndpointLDAPCltExport", "log_ServerAddrNull");
		} }

		/// <summary>
		/// The only ssl_* key with two arguments; the other ssl_* methods take one, and Ssl_Unknown
		/// takes none.
		/// </summary>
		public static string Ssl_CertNotFound(object arg0, object arg1)
		{
			return ATResourceServices.Format("VDirEndpointLDAPCltExport", "ssl_CertNotFound", new object[]{arg0, arg1});
		}
		public static ATResourceString Ssl_CertNotFoundObj(object arg0, object arg1)
		{
			return new ATResourceString("VDirEndpointLDAPCltExport", "ssl_CertNotFound", new object[]{arg0, arg1});
		}

		/// <summary>
		/// Passes arg0 unchanged inside the array; any conversion of it to text is left to Format.
		/// </summary>
		public static string Ssl_Empty(object arg0)
		{
			return ATResourceServices.Format("VDirEndpointLDAPCltExport", "ssl_Empty", new object[]{arg0});
		}
		public static ATResourceString Ssl_EmptyObj(object arg0)
		{
			return new ATResourceString("VDirEndpointLDAPCltExport", "ssl_Empty", new object[]{arg0});
		}

		public static string Ssl_Exception(object arg0)
		{
			return ATResourceServices.Format("VDirEndpointLDAPCltExport", "ssl_Exception", new object[]{arg0});
		}
		public static ATResourceString Ssl_ExceptionObj(object arg0)
		{
			return new ATResourceString("VDirEndpointLDAPCltExport", "ssl_Exception", new object[]{arg0});
		}

		public static string Ssl_StoreInvalid(object arg0)
		{
			return ATResourceServices.Format("VDirEndpointLDAPCltExport", "ssl_StoreInvalid", new object[]{arg0});
		}
		public static ATResourceString Ssl_StoreInvalidObj(object arg0)
		{
			return new ATResourceString("VDirEndpointLDAPCltExport", "ssl_StoreInvalid", new object[]{arg0});
		}

		/// <summary>
		/// The last pair follows the same rule as the others: no arguments, so the string property
		/// uses GetString and the Obj property builds an ATResourceString with no argument array.
		/// </summary>
		public static string Ssl_Unknown { get {
			return ATResourceServices.GetString("VDirEndpointLDAPCltExport", "ssl_Unknown");
		} }
		public static ATResourceString Ssl_UnknownObj { get {
			return new ATResourceString("VDirEndpointLDAPCltExport", "ssl_Unknown");
		} }

	}
}

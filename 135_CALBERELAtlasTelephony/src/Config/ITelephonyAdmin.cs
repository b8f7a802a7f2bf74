/*
 * Declares the sessionful WCF contract that clients use to administer telephony configuration. It
 * covers reading admin objects and their data, saving or deleting configuration, starting and
 * stopping PBXs, lines and the Xcc service, creating and syncing PBX lines, classifying numbers,
 * handling PBX logs and maintaining dial parameter objects. Most operations return results through
 * out parameters. The action operations share one shape: a target guid, an ATTAdminAction and a
 * timeout in, with the object state and the action state out. Because SessionMode is Required, the
 * service can only be hosted on a binding that supports sessions.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.ServiceModel;

using CALBEREL.Atlas.Connection;

namespace CALBEREL.Atlas.Telephony.Config {
	/// <summary>
	/// Where a parameter is declared as object or as a base type, such as the object parameters of
	/// AutoConfigPBXLine or an Exception subtype, the data contract serializer only accepts
	/// concrete types it knows in advance, so a type sent there that is missing from this list
	/// fails to serialize.
	/// </summary>
	[ServiceContract (SessionMode = SessionMode.Required)]
	[ServiceKnownType (typeof (ATGuid))]
	[ServiceKnownType (typeof (ATTConfigObjectSerial))]
	[ServiceKnownType (typeof (ATTDialParamObjectSerial))]
	[ServiceKnownType (typeof (ATTPBXObjectSerial))]
	[ServiceKnownType (typeof (ATTPBXLineObjectSerial))]
	[ServiceKnownType (typeof (ATTVirtualLineObjectSerial))]
	[ServiceKnownType (typeof (ATTVarConfigObjectSerial))]
	[ServiceKnownType (typeof (ATTUserDataObjectSerial))]
	[ServiceKnownType (typeof (ATTPBXLineCreateInfo))]
	[ServiceKnownType (typeof (IPAddress))]
	[ServiceKnownType (typeof (Exception))]
	[ServiceKnownType (typeof (ApplicationException))]
	[ServiceKnownType (typeof (ATException))]
	[ATContract (typeof (ITelephonyAdmin))]
	[ATWcfShieldExceptions (true, true)]
	public interface ITelephonyAdmin {
		/// <summary>
		/// Each operation has an explicit wire name, so renaming a C# method keeps clients working,
		/// while editing a Name string breaks any client built against the old one.
		/// </summary>
		[OperationContract (Name="ITelephonyAdmin.GetObjects")]
		void GetObjects (ATTAdminObject a_mask, out ATTAdminObjectData[] a_data);

		[OperationContract (Name="ITelephonyAdmin.GetData")]
		void GetData (IntAdminObjectDataIN[] a_objects, out IntAdminObjectDataOUT[] a_dataOUT);

		[OperationContract (Name="ITelephonyAdmin.GetVarConfigInfo")]
		void GetVarConfigInfo (ATTConfigObjectSerial a_object, out ATTVarConfigInfo[] a_data);

		[OperationContract (Name="ITelephonyAdmin.SaveConfigData")]
		void SaveConfigData (IntAdminObjectDataIN[] a_modify, IntAdminObjectDataIN[] a_create, ATTAdminObjectData[] a_delete, out ATMapGuidToObject a_ret);

		[OperationContract (Name="ITelephonyAdmin.RestartPBX")]
		void RestartPBX (ATGuid a_guidPBX, ATTAdminAction a_action, TimeSpan a_timeout, out ATTAdminObjectState a_state, out ATTAdminActionState a_ret);
		[OperationContract (Name="ITelephonyAdmin.StopPBX")]
		void StopPBX (ATGuid a_guidPBX, ATTAdminAction a_action, TimeSpan a_timeout, out ATTAdminObjectState a_state, out ATTAdminActionState a_ret);

		[OperationContract (Name="ITelephonyAdmin.RestartPBXLine")]
		void RestartPBXLine (ATGuid a_guidPBXLine, ATTAdminAction a_action, TimeSpan a_timeout, bool a_bReopen, bool a_bTest, out ATTAdminObjectState a_state, out ATTAdminActionState a_ret);

		[OperationContract (Name="ITelephonyAdmin.StopXccService")]
		void StopXccService (ATGuid a_guidPBX, ATTAdminAction a_action, TimeSpan a_timeout, out ATTAdminObjectState a_state, out ATTAdminActionState a_ret);
		[OperationContract (Name="ITelephonyAdmin.StartXccService")]
		void StartXccService (ATGuid a_guidPBX, ATTAdminAction a_action, TimeSpan a_timeout, out ATTAdminObjectState a_state, out ATTAdminActionState a_ret);

		/// <summary>
		/// Besides the usual state outputs this returns an IPAddress, a type also listed among the
		/// contract's known types.
		/// </summary>
		[OperationContract (Name="ITelephonyAdmin.XccGetExternalIP")]
		void XccGetExternalIP (
			ATGuid a_guidPBX, ATTAdminAction a_action, TimeSpan a_timeout, 
			string a_stunServer, out ATTAdminObjectState a_state, out IPAddress a_ipAddress, out ATTAdminActionState a_ret
		);

		[OperationContract (Name="ITelephonyAdmin.CreatePBXLines")]
		void CreatePBXLines (ATGuid a_guidPBX, ATTAdminAction a_action, out string a_info, out string a_protocoll, out ATTAdminActionState a_ret);
		/// <summary>
		/// WCF needs a unique operation name per method, so this overload of CreatePBXLines, which
		/// adds an options string, is published under its own name.
		/// </summary>
		[OperationContract (Name="ITelephonyAdmin.CreatePBXLines2")]
		void CreatePBXLines (ATGuid a_guidPBX, ATTAdminAction a_action, string a_options, out string a_info, out string a_protocoll, out ATTAdminActionState a_ret);

		/// <summary>
		/// a_pbx and a_dialParam are declared as object, so whatever concrete type a client passes
		/// must be one of the known types above; a_flags is a flag set, so options combine, for
		/// example Find_First | Verify_Device is 0x2 | 0x10 = 0x12.
		/// </summary>
		[OperationContract (Name="ITelephonyAdmin.AutoConfigPBXLine")]
		void AutoConfigPBXLine (
			object a_pbx, object a_dialParam, string a_sNumber, ATTPBXAutoConfig a_flags,
			out string a_protocoll, out ATTPBXLineObjectSerial a_ret, out string a_pbxName, out string a_dialParamName
		);

		/// <summary>
		/// The line is passed by ref, so the server receives it and sends its possibly changed
		/// state back in the reply; the result is a nullable tuple of counts and a log, so callers
		/// must handle a null return.
		/// </summary>
		[OperationContract (Name="ITelephonyAdmin.PBXSyncLineConfig")]
		(int change, int create, int delete, int clear, string log)? PBXSyncLineConfig (
			ATGuid a_pbx, string a_address, ATGuid a_dialParam, ATGuid a_varConfig, ref ATTPBXLineObjectSerial a_line, string a_options
		);

		[OperationContract (Name="ITelephonyAdmin.GetTAPILines")]
		void GetTAPILines (ATGuid a_guidPBX, bool a_bRefreshCache, out ATTAdminTAPILineInfo[] a_data);

		[OperationContract (Name="ITelephonyAdmin.GetPBXDeviceTypes")]
		void GetPBXDeviceTypes (ATGuid a_guidPBX, string[] a_addresses, out ATTPBXDeviceType[] a_types);
		
		[OperationContract (Name="ITelephonyAdmin.CloseWatch")]
		void CloseWatch (IntAdminObjectDataIN[] a_close);

		[OperationContract (Name="ITelephonyAdmin.GetNumberType")]
		ATTInternalNumberType GetNumberType (ATTCallNumber a_number);
		[OperationContract (Name="ITelephonyAdmin.GetNumberTypeExtended")]
		ATTInternalNumberType GetNumberTypeExtended (ATTCallNumber a_number, out ATGuid a_pbxGuid);

		[OperationContract (Name="ITelephonyAdmin.FindPBXLog")]
		Tuple<string, string, DateTime>[] FindPBXLog (ATGuid a_guidPBX, DateTime? a_time, bool a_wholeDay, bool a_findAll);

		[OperationContract (Name="ITelephonyAdmin.FlushPBXLog")]
		bool FlushPBXLog (ATGuid a_guidPBX);

		[OperationContract (Name="ITelephonyAdmin.DeletePBXLog")]
		bool DeletePBXLog (ATGuid a_guidPBX, bool a_deleteActive, bool a_deleteRecent);

		[OperationContract (Name="ITelephonyAdmin.DownloadPBXLog")]
		string DownloadPBXLog (ATGuid a_guidPBX, DateTime? a_time, bool a_wholeDay, bool a_addConfig, bool a_addDialparams);

		[OperationContract (Name="ITelephonyAdmin.GetDialParamObjects")]
		List<ATTDialParamObjectSerial> GetDialParamObjects (ATTDialParamObjectType[] a_types);
		[OperationContract (Name="ITelephonyAdmin.GetDialParamObject")]
		ATTDialParamObjectSerial GetDialParamObject (ATGuid a_guid);

		[OperationContract (Name="ITelephonyAdmin.SaveDialParamObjects")]
		Tuple<List<Tuple<ATGuid, DateTime, string>>, string> SaveDialParamObjects (
			List<ATTDialParamObjectSerial> a_objects, List<Tuple<ATGuid, DateTime>> a_delete, List<ATGuid> a_overwrite, string a_changeDescription, string a_options
		);

		[OperationContract (Name="ITelephonyAdmin.ValidateDialParamObjects")]
		Tuple<List<ATGuid>, List<string>, string> ValidateDialParamObjects (
			List<Tuple<ATGuid, string, DateTime>> a_modify, List<Tuple<ATGuid, DateTime>> a_delete, List<string> a_create
		);

	}
}

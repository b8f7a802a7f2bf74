/*
 * Declares the sessionful WCF contract for debugging telephony: reading access rights, taking
 * snapshots of lines and calls, hooking log categories and pulling collected log data, and
 * querying or acting on debug objects by ID.
 */
using System.Collections;
using System.ServiceModel;

using CALBEREL.Atlas.Connection;

namespace CALBEREL.Atlas.Telephony.Debugging {
	/// <summary>
	/// The untyped Hashtable and ArrayList results carry their elements as object, so element types
	/// such as IntDebugObjectData and IntDebugLogData must be registered here to be serialized.
	/// </summary>
	[ServiceContract (SessionMode = SessionMode.Required)]
	[ATContract (typeof (ITelephonyDebug))]
	[ServiceKnownType (typeof (ATGuid))]
	[ServiceKnownType (typeof (IntDebugObjectData))]
	[ServiceKnownType (typeof (IntDebugLogData))]
	[ATWcfShieldExceptions (true, true)]
	public interface ITelephonyDebug {
		[OperationContract (Name="ITelephonyDebug.GetAccessRights")]
		Hashtable GetAccessRights (ATGuid a_userAccess, ATGuid a_user, ATGuid a_line);
		[OperationContract (Name="ITelephonyDebug.SnapShotLine")]
		ATTLineSerial SnapShotLine (ATGuid a_user, ATGuid a_line, bool a_admin);
		[OperationContract (Name="ITelephonyDebug.SnapShotCall")]
		ATTCallSerial SnapShotCall (ATGuid a_user, ATGuid a_line, ATGuid a_call, bool a_admin);

		[OperationContract (Name="ITelephonyDebug.EnableLogHook")]
		void EnableLogHook (ATStringCollection a_categoryList);
		[OperationContract (Name="ITelephonyDebug.GetLogData")]
		ArrayList GetLogData ();

		[OperationContract (Name="ITelephonyDebug.QueryDebugObjectData")]
		ArrayList QueryDebugObjectData (long[] a_objectID, ATStringCollection a_sourceList, DebugObjectQueryFlags a_flags);

		[OperationContract (Name="ITelephonyDebug.DebugObjectAction")]
		void DebugObjectAction (long[] a_objectID, DebugObjectActionType a_action, object a_actionData);
	}
}

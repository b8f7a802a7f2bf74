/*
 * Defines the shared vocabulary and WCF contracts for user presence. It holds resource and
 * origin-name constants, and plain and [Flags] enums for statuses, forwarding, sync options and
 * config sections. It also declares the read-only interfaces through which appointments, patterns
 * and their periods are seen. IAUPClientContract requires a session, and its paired callback
 * contract only signals status and config changes through one-way calls that carry no data.
 * IAUPServicesContract and its callback add a catch-all message operation on top of the client
 * contracts. IAUPUserServiceContract exposes a subset of the client operations, with the user
 * passed as an explicit guid on every call.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.UserPresence.CalendarDatabase;
using CALBEREL.Atlas.UserPresence.CalendarSync;


namespace CALBEREL.Atlas.UserPresence
{
	/// <summary>
	/// This class contains hard coded data which can not be changed by customers because it is main part of software logic.
	/// </summary>
	public static class AUPCltDefines
	{
		/// <summary>
		/// Three resource names: the identifier, the satellite assembly base name, and the resource
		/// base name. The resource base name is this namespace followed by that assembly base name,
		/// so renaming one means checking the other.
		/// </summary>
		public const string  SystemResourceIdentifierAUP = "UserPresence";
		public const string  SystemSatelliteAssemblyBaseNameAUP = @"UserPresenceCltExport";
		public const string  SystemRecourceBaseNameAUP = @"CALBEREL.Atlas.UserPresence.UserPresenceCltExport";

		/// <summary>
		/// SkypeSyncTelephony and SkypeSyncIdle both begin with SkypeSync followed by a colon, so a
		/// StartsWith test on SkypeSync matches all three of them. XPSyncPrefix itself ends in a
		/// colon.
		/// </summary>
		public static class AppointmentOriginNames
		{
			public const string  XPSyncPrefix = @"@XPSync:";
			public const string  SkypeSync = @"Skype";
			public const string  SkypeSyncTelephony = @"Skype:Telephony";
			public const string  SkypeSyncIdle = @"Skype:Idle";
			public const string  XphoneMeeting = @"XPhoneMeeting";
		}

		public static class AppointmentSpecialPatternNames
		{
			public const string  SkypeSyncCallPattern = @"Skype Call";
			public const string  MsTeamsSyncCallPattern = @"MS Teams";
		}
	}

	public enum   AUPAgentProvider : int
	{
		Default = 0,
		CallCenter = 1,
	}

	/// <summary>
	/// NoChange is the zero value, so a field that was never assigned reads as NoChange, not as
	/// Login or Logoff.
	/// </summary>
	public enum   AUPAgentStateAction : int
	{
		NoChange = 0,
		Login = 1,
		Logoff = 2,
	}

	public enum   AUPAppointmentConfidentiality : int
	{
		Normal = 0,
		Confidential = 1,
	}

	/// <summary>
	/// Tags each appointment data entry through IAUPAppointmentData.Type. Unknown is the zero
	/// value, and the other five match the typed accessors TeamStatusText through Conference on
	/// IAUPAppointment.
	/// </summary>
	public enum   AUPAppointmentDataType : int
	{
		Unknown = 0,
		TeamStatusText = 1,
		CompanyStatusText = 2,
		CallForwarding = 3,
		AgentState = 4,
		Conference = 5,
	}

	/// <summary>
	/// Members are declared out of numeric order (100, 900, 500, 300), so rank them by their
	/// numbers: Low &lt; Normal &lt; CommCenter &lt; High, which is also the order Enum.GetValues
	/// returns. default(AUPAppointmentPriority) is 0 and matches no member.
	/// </summary>
	public enum   AUPAppointmentPriority : int
	{
		Low = 100,
		High = 900,
		/// <summary>
		/// Appointments the client itself sets for its communication state (e.g. the microphone in
		/// use); ranks between Low and High.
		/// </summary>
		CommCenter = 500,
		/// <summary>
		/// The ordinary rank above Low, the default of a new appointment (the Teams in-call
		/// appointment raises itself to it); ranks between Low and High.
		/// </summary>
		Normal = 300,
	}

	/// <summary>
	/// NoChange is the zero value, so a forwarding entry that never set its action carries
	/// NoChange. The values are ordinals, not flags, so actions cannot be combined.
	/// </summary>
	public enum   AUPCallForwardingAction : int
	{
		NoChange = 0,
		Off = 1,
		DoNotDisturb = 2,
		FwdInternal = 3,
		FwdExternal = 4,
		FwdAll = 5,
		FwdBusy = 6,
		FwdTime = 7,
		/// <summary>
		/// Ringing on several devices at once and forwarding to a hunt group: actions a caps list
		/// may carry that the own presence dialog does not offer.
		/// </summary>
		SimultaneousRinging = 8,
		HuntGroup = 9,
	}

	/// <summary>
	/// The server and local sync types number their members differently: SyncWithOutlook365 is 1
	/// here but 2 in AUPGroupWareLocalSyncType. Convert between them by name, never by casting the
	/// number.
	/// </summary>
	public enum   AUPGroupWareServerSyncType : uint
	{
		NoSync = 0,
		SyncWithOutlook365 = 1,
	}

	public enum   AUPGroupWareLocalSyncType : uint
	{
		NoSync = 0,
		SyncWithMapiOrNotes = 1,
		SyncWithOutlook365 = 2,
	}

	/// <summary>
	/// Same names and values as AUPSkypeForBusinessSyncType below (0, 1, 2), so a numeric cast
	/// between the two maps each member to its namesake.
	/// </summary>
	public enum   AUPMsTeamsSyncType : uint
	{
		NoSync = 0,
		SyncTelephonyAndPresence = 1,
		SyncTelephonyOnly = 2,
	}

	/// <summary>
	/// Read through IAUPAppointmentDataCallForwarding.ForwardingNumberTemplate; Off is the zero
	/// value.
	/// </summary>
	public enum   AUPNumberTemplate : uint
	{
		Off = 0,
		Private = 1,
		Mobile = 2,
		Voicemail_Private = 3,
		Voicemail_Company = 4,
		HomeOffice = 5,
		/// <summary>
		/// A number of the user's own that none of the templates above stands for (given with the
		/// forwarding).
		/// </summary>
		Override = 6,
	}

	/// <summary>
	/// A single icon, not flags. Offline is the zero value, so an unassigned icon reads as Offline,
	/// not as None (7).
	/// </summary>
	public enum   AUPStatusIcon : int
	{
		Offline = 0,
		Online = 1,
		DoNotDisturb = 2,
		Busy = 3,
		Away = 4,
		/// <summary>
		/// In a call, in a web conference, and no status icon at all.
		/// </summary>
		InCall = 5,
		InWebConf = 6,
		None = 7,
	}

	public enum   AUPSkypeForBusinessSyncType : uint
	{
		NoSync = 0,
		SyncTelephonyAndPresence = 1,
		SyncTelephonyOnly = 2,
	}

	/// <summary>
	/// The member value is not the version number: V2 is 0 and V3 is 1, so (uint)AUPVersion.V3
	/// yields 1.
	/// </summary>
	public enum   AUPVersion : uint
	{
		V2 = 0,
		V3 = 1,
	}

	/// <summary>
	/// The type of IAUPAppointmentPattern.ReadonlyMask; for example, Name | Status is 3. The named
	/// bits 1 to 64 add up to 127, while All_Mask is 4095 (0xFFF, the low twelve bits), so All_Mask
	/// also sets five bits that no member names.
	/// </summary>
	[Flags]
	public enum   AUPAppointmentPatternData : uint
	{
		Empty = (uint)0,
		Name = (uint)1,
		Status = (uint)2,
		Active = (uint)4,
		Data_CallForwarding = (uint)8,
		Data_TeamText = (uint)16,
		Data_CompanyText = (uint)32,
		Data_AgentState = (uint)64,
		All_Mask = (uint)4095,
	}

	[Flags]
	public enum   AUPAwayFlags : uint
	{
		Empty = (uint)0,
		TerminalLockEnabled = (uint)1,
	}

	/// <summary>
	/// Own and received appointments each get three bits: with patterns, with patterns as default,
	/// and without patterns. These are 1, 2 and 4 for own and 8, 16 and 32 for received, so testing
	/// for any received option is (flags &amp; 56) != 0.
	/// </summary>
	[Flags]
	public enum   AUPGroupWareFlags : uint
	{
		Empty = (uint)0,
		SyncOwnAppointmentsWithPatterns = (uint)1,
		SyncOwnAppointmentsWithPatternsAsDefault = (uint)2,
		SyncOwnAppointmentsWithoutPatterns = (uint)4,
		SyncReceivedAppointmentsWithPatterns = (uint)8,
		SyncReceivedAppointmentsWithPatternsAsDefault = (uint)16,
		SyncReceivedAppointmentsWithoutPatterns = (uint)32,
		NoOwnSubject = (uint)64,
		NoReceivedSubject = (uint)128,
		WithConfidentialSubject = (uint)256,
		GroupWareSyncMethodeByServer = (uint)512,
		// belongs to runtime data
		FlagsInitialized = (uint)32768,
	}

	/// <summary>
	/// Restrictions combine; Empty (0) sets none, and DisableIM | DisableAUP is 3.
	/// </summary>
	[Flags]
	public enum   AUPPolicy : uint
	{
		Empty = (uint)0,
		DisableIM = (uint)1,
		DisableAUP = (uint)2,
		/// <summary>
		/// It is not allowed to create new patterns.
		/// </summary>
		DisableAddAppointmentPatterns = (uint)4,
	}

	/// <summary>
	/// Each member is a single bit, so a set of offered durations can be combined. For example,
	/// Minutes_5 | Hours_1 = 1 + 2048 = 2049. The highest member, Permanent, is bit 31.
	/// </summary>
	[Flags]
	public enum   AUPStatusDurations : ulong
	{
		/// <summary>
		/// Unspecified is 0, so an empty set of durations reads as Unspecified. Note that
		/// HasFlag(Unspecified) is true for every value, so test real members with a mask instead.
		/// </summary>
		Unspecified = (ulong)0,
		Minutes_5 = (ulong)1,
		Minutes_10 = (ulong)2,
		Minutes_15 = (ulong)4,
		Minutes_20 = (ulong)8,
		Minutes_25 = (ulong)16,
		Minutes_30 = (ulong)32,
		Minutes_35 = (ulong)64,
		Minutes_40 = (ulong)128,
		Minutes_45 = (ulong)256,
		Minutes_50 = (ulong)512,
		Minutes_55 = (ulong)1024,
		Hours_1 = (ulong)2048,
		Hours_2 = (ulong)4096,
		Hours_3 = (ulong)8192,
		Hours_4 = (ulong)16384,
		Hours_5 = (ulong)32768,
		Hours_6 = (ulong)65536,
		Hours_7 = (ulong)131072,
		Hours_8 = (ulong)262144,
		/// <summary>
		/// Bit positions do not encode the length: Hours_8 is bit 18 (262144) and Hours_10 is bit
		/// 19 (524288). Map a duration by member, not by computing from the bit.
		/// </summary>
		Hours_10 = (ulong)524288,
		Hours_12 = (ulong)1048576,
		Hours_14 = (ulong)2097152,
		Hours_16 = (ulong)4194304,
		Hours_18 = (ulong)8388608,
		Hours_20 = (ulong)16777216,
		Hours_24 = (ulong)33554432,
		Today = (ulong)67108864,
		ThisWeek = (ulong)134217728,
		ThisMonth = (ulong)268435456,
		ThisYear = (ulong)536870912,
		Unlimited = (ulong)1073741824,
		/// <summary>
		/// From now on without end (unlike Unlimited, whose period also has no start).
		/// </summary>
		Permanent = (ulong)2147483648,
	}

	/// <summary>
	/// Presence bits and sign-on markers combine in one int, for example Present | DefaultSignedOn
	/// = 0x101 (257). The highest member, Endless, is 0x1000, so no member uses the sign bit.
	/// </summary>
	[Flags]
	public enum   AUPStatusFlags : int
	{
		Empty = 0,
		/// <summary>
		/// Presence states use bits 0x1 to 0x10, and the sign-on markers start at 0x100.
		/// </summary>
		Present = 0x1,
		Booked = 0x2,
		Away = 0x4,
		DontMindMe = 0x8,
		Pause = 0x10,
		/// <summary>
		/// A status the user cannot set himself, and one that cascades from another status.
		/// </summary>
		NotSettable = 0x20,
		Cascading = 0x40,
		/// <summary>
		/// A deleted status (named by other client versions; the free bit 0x80).
		/// </summary>
		Deleted = 0x80,
		DefaultSignedOn = 0x100,
		DefaultSignedOff = 0x200,
		AutoSignedOff = 0x400,
		PriorityOverAway = 0x800,
		/// <summary>
		/// A status that never ends (the status list leaves it out).
		/// </summary>
		Endless = 0x1000,
	}

	/// <summary>
	/// Reset steps combine, for example ResetAdminConfig | DeleteUserPatterns = 10; Empty (0)
	/// requests none.
	/// </summary>
	[Flags]
	public enum   AUPTemplateResetFlags : uint
	{
		Empty = (uint)0,
		ConvertV2Config = (uint)1,
		ResetAdminConfig = (uint)2,
		ResetDefaultConfig = (uint)4,
		DeleteUserPatterns = (uint)8,
	}

	/// <summary>
	/// The named bits 1 to 128 add up to 255, while All_Mask is 4095. As with
	/// AUPAppointmentPatternData, All_Mask therefore also sets higher bits that no member names.
	/// </summary>
	[Flags]
	public enum   AUPUserConfigData : uint
	{
		Empty = (uint)0,
		SignedOff = (uint)1,
		SignedOn = (uint)2,
		Away = (uint)4,
		GroupWare = (uint)8,
		Agent = (uint)16,
		SkypeForBusiness = (uint)32,
		MsTeams = (uint)64,
		MicrophoneUsageSync = (uint)128,
		All_Mask = (uint)4095,
	}

	/// <summary>
	/// A read-only view whose members are getters plus GetData. Typed data is reachable both
	/// through GetData(type) or the AppointmentData sequence and through the five typed properties.
	/// </summary>
	public interface   IAUPAppointment
	{
		ATGuid Guid { get; }
		bool Active { get; }
		bool CanSetActive { get; }
		bool FirstTimeActive { get; }
		bool HasKeepAlive { get; }
		bool IsDirty { get; }
		AUPAppointmentPriority Priority { get; }
		ATGuid StatusGuid { get; }
		AUPAppointmentStatus Status { get; }
		AUPAppointmentConfidentiality Confidentiality { get; }
		DateTime CreationDateUTC { get; }
		/// <summary>
		/// CreationUser is nullable while OwnerGuid is not, so readers must handle an appointment
		/// whose CreationUser is null.
		/// </summary>
		ATGuid? CreationUser { get; }
		ATGuid OwnerGuid { get; }
		/// <summary>
		/// The period's IsDateIncluded takes a UTC date, matching the UTC timestamps on this
		/// interface, so convert local times before asking it.
		/// </summary>
		IAUPPeriod ValidityPeriod { get; }
		DateTime ModificationDateUTC { get; }
		DateTime OriginModificationTimeUTC { get; }
		string OriginItemID { get; }
		string OriginName { get; }
		string PatternName { get; }
		IAUPAppointmentData GetData( AUPAppointmentDataType a_type );
		IEnumerable<IAUPAppointmentData> AppointmentData { get; }
		IAUPAppointmentData TeamStatusText { get; }
		IAUPAppointmentData CompanyStatusText { get; }
		IAUPAppointmentDataCallForwarding CallForwarding { get; }
		IAUPAppointmentDataAgentState AgentState { get; }
		IAUPAppointmentDataConference Conference { get; }
		string Organizer { get; }
		string Location { get; }
	}

	/// <summary>
	/// Clone returns the concrete AUPAppointmentData class, not this interface. Both compare
	/// methods take object rather than this interface.
	/// </summary>
	public interface   IAUPAppointmentData
	{
		bool Active { get; }
		bool Enabled { get; }
		AUPAppointmentDataType Type { get; }
		string Value { get; }
		AUPAppointmentData Clone();
		bool CompareContent( object a_other );
		bool CompareActiveData( object a_other );
	}

	public interface   IAUPAppointmentDataAgentState : IAUPAppointmentData
	{
		AUPAgentStateAction AgentStateAction { get; }
		string AgentID { get; }
		string AgentPIN { get; }
	}

	public interface   IAUPAppointmentDataCallForwarding : IAUPAppointmentData
	{
		string ForwardingNumber { get; }
		string ForwardingNumberHash { get; }
		AUPNumberTemplate ForwardingNumberTemplate { get; }
		AUPCallForwardingAction ForwardingAction { get; }
	}

	/// <summary>
	/// Guid and OwnerGuid here belong to the conference data. They are separate members from the
	/// appointment's own Guid and OwnerGuid, though they share names.
	/// </summary>
	public interface   IAUPAppointmentDataConference : IAUPAppointmentData
	{
		ATGuid Guid { get; }
		ATGuid OwnerGuid { get; }
	}

	/// <summary>
	/// Unlike IAUPAppointment, the name, active state, status and four data kinds each have their
	/// own read-only flag next to the combined ReadonlyMask. There is no Conference entry here.
	/// </summary>
	public interface   IAUPAppointmentPattern
	{
		ATGuid Guid { get; }
		string Name { get; }
		bool IsNameReadonly { get; }
		bool Active { get; }
		bool IsActiveReadonly { get; }
		AUPAppointmentStatus Status { get; }
		ATGuid StatusGuid { get; }
		bool IsStatusReadonly { get; }
		bool Default { get; }
		bool IsAdmin { get; }
		bool IsDirty { get; }
		ATGuid AdminPatternGuid { get; }
		ATGuid? CreationUser { get; }
		ATGuid OwnerGuid { get; }
		AUPAppointmentConfidentiality Confidentiality { get; }
		DateTime CreationDateUTC { get; }
		DateTime ModificationDateUTC { get; }
		AUPAppointmentPatternData ReadonlyMask { get; }
		IAUPAppointmentData GetData( AUPAppointmentDataType a_type );
		IEnumerable<IAUPAppointmentData> AppointmentData { get; }
		bool IsTeamStatusTextReadonly { get; }
		bool IsCompanyStatusTextReadonly { get; }
		bool IsAgentStateReadonly { get; }
		bool IsCallForwardingReadonly { get; }
		IAUPAppointmentData TeamStatusText { get; }
		IAUPAppointmentData CompanyStatusText { get; }
		IAUPAppointmentDataCallForwarding CallForwarding { get; }
		IAUPAppointmentDataAgentState AgentState { get; }
	}

	public partial interface   IAUPPeriod
	{
		int? ClientLocalUtcOffsetInMinutes { get; }
		bool IsDateIncluded( DateTime a_utcDate );
		bool IsMoreSpecificAs( IAUPPeriod a_period );
		bool Equals( object a_other );
		string Display { get; }
	}

	/// <summary>
	/// Both operations are one-way and carry no data, so the service neither waits for the client
	/// nor receives a reply or fault. The client must read the new status or config through
	/// IAUPClientContract.
	/// </summary>
	[ServiceContract]
	[ATContract(typeof(IAUPClientContract), null, IsCallback=true)]
	[ServiceKnownType(typeof(ATGuid))]
	[ATWcfShieldExceptions(true, true)]
	public   interface IAUPClientCallbackContract
	{
		[OperationContract(Name = @"IAUPClientCallbackContract.OnStatusChanged", IsOneWay = true)]
		[ATDynamicCallbackInvokerOperationBehavior]
		void OnStatusChanged();

		[OperationContract(Name = @"IAUPClientCallbackContract.OnConfigChanged", IsOneWay = true)]
		[ATDynamicCallbackInvokerOperationBehavior]
		void OnConfigChanged();
	}

	/// <summary>
	/// Any concrete type sent where an operation declares a base class or object must be listed as
	/// a known type, or the data-contract serializer rejects it. IAUPUserServiceContract carries
	/// the same list, so a new data type used by both needs adding in both places.
	/// </summary>
	[ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IAUPClientCallbackContract))]
	[ATContract(typeof(IAUPClientContract), null, CallbackContract = typeof(IAUPClientCallbackContract))]
	[ServiceKnownType(typeof(ATGuid))]
	[ServiceKnownType(typeof(AUPAppointmentStatus))]
	[ServiceKnownType(typeof(AUPAppointmentPattern))]
	[ServiceKnownType(typeof(AUPAppointment))]
	[ServiceKnownType(typeof(AUPTeamStatusText))]
	[ServiceKnownType(typeof(AUPCompanyStatusText))]
	[ServiceKnownType(typeof(AUPCallForwarding))]
	[ServiceKnownType(typeof(AUPAgentState))]
	[ServiceKnownType(typeof(AUPConference))]
	[ServiceKnownType(typeof( AUPStatusFlags ))]
	[ServiceKnownType(typeof( AUPPeriod ))]
	[ServiceKnownType(typeof( CALBEREL.Atlas.UserPresence.CalendarSync.CalendarAppointmentListData ))]
	[ATWcfShieldExceptions(true, true)]
	public   interface IAUPClientContract
	{
		/// <summary>
		/// a_user is nullable, unlike the ATGuid that every IAUPUserServiceContract call requires.
		/// The two booleans are named after the two callbacks of IAUPClientCallbackContract.
		/// </summary>
		[OperationContract(Name = @"IAUPClientContract.Attach")]
		void Attach(ATGuid? a_user, bool a_enableStatusEvent, bool a_enableConfigEvent);

		[OperationContract(Name = @"IAUPClientContract.Detach")]
		void Detach();

		[OperationContract(Name = @"IAUPClientContract.GetSystemCaps")]
		AUPSystemCaps GetSystemCaps();

		[OperationContract(Name = @"IAUPClientContract.GetUserCaps")]
		AUPUserCaps GetUserCaps();

		[OperationContract(Name = @"IAUPClientContract.GetUserCapsAsync")]
		Task<AUPUserCaps> GetUserCapsAsync();

		[OperationContract(Name = @"IAUPClientContract.GetUserConfig")]
		AUPUserConfig GetUserConfig();

		[OperationContract(Name = @"IAUPClientContract.SetUserConfig")]
		void SetUserConfig(AUPUserConfig a_newConfig);

		/// <summary>
		/// The property becomes two operations, one per accessor, each with its own operation name.
		/// The setter sends a whole collection, while SetAppointmentPatterns takes an order list
		/// and only the modified patterns.
		/// </summary>
		AUPAppointmentPatternCollection AppointmentPatterns { [OperationContract(Name = @"IAUPClientContract.AppointmentPatterns_get")]
		get; [OperationContract(Name = @"IAUPClientContract.AppointmentPatterns_set")]
		set; }

		[OperationContract(Name = @"IAUPClientContract.SetAppointmentPatterns")]
		void SetAppointmentPatterns(List<ATGuid> a_order, List<AUPAppointmentPattern> a_modified);

		[OperationContract(Name = @"IAUPClientContract.GetAppointmentPattern")]
		AUPAppointmentPattern GetAppointmentPattern(ATGuid a_appointmentPatternGuid);

		[OperationContract(Name = @"IAUPClientContract.AddAppointmentPattern")]
		void AddAppointmentPattern(AUPAppointmentPattern a_pattern);

		[OperationContract(Name = @"IAUPClientContract.UpdateAppointmentPattern")]
		void UpdateAppointmentPattern(AUPAppointmentPattern a_pattern);

		[OperationContract(Name = @"IAUPClientContract.DeleteAppointmentPattern")]
		void DeleteAppointmentPattern(ATGuid a_appointmentPatternGuid);

		/// <summary>
		/// The getter returns one pattern guid for a status guid, and SetDefaultAppointmentPattern
		/// below assigns that pair.
		/// </summary>
		[OperationContract(Name = @"IAUPClientContract.GetDefaultAppointmentPattern")]
		ATGuid GetDefaultAppointmentPattern(ATGuid a_appointmentStatusGuid);

		[OperationContract(Name = @"IAUPClientContract.SetDefaultAppointmentPattern")]
		void SetDefaultAppointmentPattern(ATGuid a_appointmentStatusGuid, ATGuid a_appointmentPatternGuid);

		[OperationContract(Name = @"IAUPClientContract.GetCurrentAppointment")]
		AUPAppointment GetCurrentAppointment();

		[OperationContract(Name = @"IAUPClientContract.GetAppointments")]
		AUPAppointmentCollection GetAppointments();

		[OperationContract(Name = @"IAUPClientContract.GetAppointment")]
		AUPAppointment GetAppointment(ATGuid a_appointmentGuid);

		/// <summary>
		/// WCF needs a distinct operation name for each overload, so this AddAppointment travels as
		/// AddAppointment and the next one as AddAppointmentByPattern. Keep those names when
		/// renaming the methods, since clients match on them.
		/// </summary>
		[OperationContract(Name = @"IAUPClientContract.AddAppointment")]
		ATGuid AddAppointment(AUPAppointment a_appointment, AUPAddAppointmentFlags a_flags, bool a_autoDelete);

		[OperationContract(Name = @"IAUPClientContract.AddAppointmentByPattern")]
		ATGuid AddAppointment(ATGuid a_appointmentPatternGuid, AUPPeriod a_period, AUPAddAppointmentFlags a_flags, bool a_autoDelete);

		[OperationContract(Name = @"IAUPClientContract.AddWellknownAppointment")]
		ATGuid AddWellknownAppointment(ATGuid a_appointmentStatusGuid, AUPPeriod a_period, AUPAddAppointmentFlags a_flags, bool a_autoDelete);

		[OperationContract(Name = @"IAUPClientContract.UpdateAppointment")]
		void UpdateAppointment(AUPAppointment a_appointment);

		/// <summary>
		/// Removes and writes in one call: a list of guids to delete and a list of appointments to
		/// add or update. UpdateAppointments2 instead takes a single CalendarAppointmentListData.
		/// </summary>
		[OperationContract(Name = @"IAUPClientContract.UpdateAppointments")]
		void UpdateAppointments(List<ATGuid> a_delete, List<AUPAppointment> a_addOrUpdate);

		[OperationContract(Name = @"IAUPClientContract.DeleteAppointment")]
		void DeleteAppointment(ATGuid a_appointmentGuid);

		[OperationContract(Name = @"IAUPClientContract.DeleteAllAppointments")]
		void DeleteAllAppointments();

		[OperationContract(Name = @"IAUPClientContract.DeleteCurrentAppointments")]
		void DeleteCurrentAppointments(AUPAddAppointmentFlags a_flags);

		/// <summary>
		/// Looks data up by a string identifier, not by AUPAppointmentDataType, and returns the
		/// concrete AUPAppointmentData class.
		/// </summary>
		[OperationContract(Name = @"IAUPClientContract.GetCurrentAppointmentData")]
		AUPAppointmentData GetCurrentAppointmentData(String a_identifier);

		[OperationContract(Name = @"IAUPClientContract.SetCurrentAppointmentData")]
		void SetCurrentAppointmentData(AUPAppointmentData a_data);

		/// <summary>
		/// Each of the three info calls takes a language string; GetAppointmentInfo also takes the
		/// DateTime to look at.
		/// </summary>
		[OperationContract(Name = @"IAUPClientContract.GetCurrentAppointmentInfo")]
		AUPAppointmentInfo GetCurrentAppointmentInfo(string a_language);

		[OperationContract(Name = @"IAUPClientContract.GetNextAppointmentInfo")]
		AUPAppointmentInfo GetNextAppointmentInfo(string a_language);

		[OperationContract(Name = @"IAUPClientContract.GetAppointmentInfo")]
		AUPAppointmentInfo GetAppointmentInfo(DateTime a_dateTime, string a_language);

		[OperationContract(Name = @"IAUPClientContract.AddAutoSignedOff")]
		void AddAutoSignedOff();

		[OperationContract(Name = @"IAUPClientContract.RemoveAutoSignedOff")]
		bool RemoveAutoSignedOff(bool a_doSignOff);

		/// <summary>
		/// Exchanges a generic user presence info.
		/// a_key - identifies the data block
		/// a_defaultValue - This data is returned if no data has been stored yet
		/// a_newValue - This data is stored and later returned by all other XPhone clients. If this parameter is null only data already stored is returned.
		/// a_forceModify - true: the command will overwrite info written by other client instances.
		/// returns value already existing with a_key or the value of a_defaultValue.
		/// </summary>
		[OperationContract(Name = @"IAUPClientContract.ExchangePresenceInfo")]
		string ExchangePresenceInfo(string a_key, string a_defaultValue, string a_newValue, bool a_forceModify);

		[OperationContract(Name = @"IAUPClientContract.UpdateAppointments2")]
		void UpdateAppointments2(CalendarAppointmentListData a_calendarAppointmentListData);
	}

	/// <summary>
	/// Action = "*" makes ProcessUnknownMessage receive every message whose action matches no other
	/// operation of the contract. ReplyAction = "*" lets the returned Message set its own action,
	/// and a contract may hold only one such catch-all.
	/// </summary>
	[ServiceContract(Namespace="http://CALBEREL.XPhone.AUPServicesContract")]
	[ATWcfShieldExceptions(true, true)]
	public   interface IAUPServicesCallbackContract : IATServiceBaseCallbackContract, IAUPClientCallbackContract
	{
		[OperationContract(Action = "*", ReplyAction = "*")]
		System.ServiceModel.Channels.Message ProcessUnknownMessage(System.ServiceModel.Channels.Message a_requestMessage);
	}

	/// <summary>
	/// The same catch-all as the callback contract above, here for requests. The session
	/// requirement and the IAUPServicesCallbackContract callback cover everything inherited from
	/// IATServiceBaseContract and IAUPClientContract.
	/// </summary>
	[ServiceContract(Namespace="http://CALBEREL.XPhone.AUPServicesContract", SessionMode = SessionMode.Required, CallbackContract = typeof(IAUPServicesCallbackContract))]
	[ATWcfShieldExceptions(true, true)]
	public   interface IAUPServicesContract : IATServiceBaseContract, IAUPClientContract
	{
		[OperationContract(Action = "*", ReplyAction = "*")]
		System.ServiceModel.Channels.Message ProcessUnknownMessage(System.ServiceModel.Channels.Message a_requestMessage);
	}

	/// <summary>
	/// Each call names its user as the first argument. It offers reads and appointment and
	/// current-data writes, but has no Attach, Detach, config write, pattern edits, auto sign-off
	/// or ExchangePresenceInfo.
	/// </summary>
	[ServiceContract(SessionMode = SessionMode.Required)]
	[ATContract(typeof(IAUPUserServiceContract), null)]
	[ServiceKnownType(typeof(ATGuid))]
	[ServiceKnownType(typeof(AUPAppointmentStatus))]
	[ServiceKnownType(typeof(AUPAppointmentPattern))]
	[ServiceKnownType(typeof(AUPAppointment))]
	[ServiceKnownType(typeof(AUPTeamStatusText))]
	[ServiceKnownType(typeof(AUPCompanyStatusText))]
	[ServiceKnownType(typeof(AUPCallForwarding))]
	[ServiceKnownType(typeof(AUPAgentState))]
	[ServiceKnownType(typeof(AUPConference))]
	[ServiceKnownType(typeof( AUPStatusFlags ))]
	[ServiceKnownType(typeof( AUPPeriod ))]
	[ServiceKnownType(typeof( CALBEREL.Atlas.UserPresence.CalendarSync.CalendarAppointmentListData ))]
	[ATWcfShieldExceptions(true, true)]
	public   interface IAUPUserServiceContract
	{
		[OperationContract(Name = @"IAUPUserServiceContract.GetSystemCaps")]
		AUPSystemCaps GetSystemCaps(ATGuid a_user);

		[OperationContract(Name = @"IAUPUserServiceContract.GetUserCaps")]
		AUPUserCaps GetUserCaps(ATGuid a_user);

		[OperationContract(Name = @"IAUPUserServiceContract.GetUserCapsAsync")]
		Task<AUPUserCaps> GetUserCapsAsync(ATGuid a_user);

		[OperationContract(Name = @"IAUPUserServiceContract.GetUserConfig")]
		AUPUserConfig GetUserConfig(ATGuid a_user);

		/// <summary>
		/// The method is named GetAppointmentPatterns, but its operation name ends in
		/// AppointmentPatterns_get, mirroring the client property's getter. The method can be
		/// renamed, but the Name must stay.
		/// </summary>
		[OperationContract(Name = @"IAUPUserServiceContract.AppointmentPatterns_get")]
		AUPAppointmentPatternCollection GetAppointmentPatterns(ATGuid a_user);

		[OperationContract(Name = @"IAUPUserServiceContract.GetAppointmentPattern")]
		AUPAppointmentPattern GetAppointmentPattern(ATGuid a_user, ATGuid a_appointmentPatternGuid);

		[OperationContract(Name = @"IAUPUserServiceContract.GetDefaultAppointmentPattern")]
		ATGuid GetDefaultAppointmentPattern(ATGuid a_user, ATGuid a_appointmentStatusGuid);

		[OperationContract(Name = @"IAUPUserServiceContract.GetCurrentAppointment")]
		AUPAppointment GetCurrentAppointment(ATGuid a_user);

		[OperationContract(Name = @"IAUPUserServiceContract.GetAppointments")]
		AUPAppointmentCollection GetAppointments(ATGuid a_user);

		[OperationContract(Name = @"IAUPUserServiceContract.GetAppointment")]
		AUPAppointment GetAppointment(ATGuid a_user, ATGuid a_appointmentGuid);

		[OperationContract(Name = @"IAUPUserServiceContract.AddAppointment")]
		ATGuid AddAppointment(ATGuid a_user, AUPAppointment a_appointment, AUPAddAppointmentFlags a_flags, bool a_autoDelete);

		[OperationContract(Name = @"IAUPUserServiceContract.AddAppointmentByPattern")]
		ATGuid AddAppointment(ATGuid a_user, ATGuid a_appointmentPatternGuid, AUPPeriod a_period, AUPAddAppointmentFlags a_flags, bool a_autoDelete);

		[OperationContract(Name = @"IAUPUserServiceContract.AddWellknownAppointment")]
		ATGuid AddWellknownAppointment(ATGuid a_user, ATGuid a_appointmentStatusGuid, AUPPeriod a_period, AUPAddAppointmentFlags a_flags, bool a_autoDelete);

		[OperationContract(Name = @"IAUPUserServiceContract.UpdateAppointment")]
		void UpdateAppointment(ATGuid a_user, AUPAppointment a_appointment);

		[OperationContract(Name = @"IAUPUserServiceContract.UpdateAppointments")]
		void UpdateAppointments(ATGuid a_user, List<ATGuid> a_delete, List<AUPAppointment> a_addOrUpdate);

		[OperationContract(Name = @"IAUPUserServiceContract.DeleteAppointment")]
		void DeleteAppointment(ATGuid a_user, ATGuid a_appointmentGuid);

		[OperationContract(Name = @"IAUPUserServiceContract.DeleteAllAppointments")]
		void DeleteAllAppointments(ATGuid a_user);

		[OperationContract(Name = @"IAUPUserServiceContract.DeleteCurrentAppointments")]
		void DeleteCurrentAppointments(ATGuid a_user, AUPAddAppointmentFlags a_flags);

		[OperationContract(Name = @"IAUPUserServiceContract.GetCurrentAppointmentData")]
		AUPAppointmentData GetCurrentAppointmentData(ATGuid a_user, string a_identifier);

		[OperationContract(Name = @"IAUPUserServiceContract.SetCurrentAppointmentData")]
		void SetCurrentAppointmentData(ATGuid a_user, AUPAppointmentData a_data);

		[OperationContract(Name = @"IAUPUserServiceContract.GetCurrentAppointmentInfo")]
		AUPAppointmentInfo GetCurrentAppointmentInfo(ATGuid a_user, string a_language);

		[OperationContract(Name = @"IAUPUserServiceContract.GetNextAppointmentInfo")]
		AUPAppointmentInfo GetNextAppointmentInfo(ATGuid a_user, string a_language);

		[OperationContract(Name = @"IAUPUserServiceContract.GetAppointmentInfo")]
		AUPAppointmentInfo GetAppointmentInfo(ATGuid a_user, DateTime a_dateTime, string a_language);

		/// <summary>
		/// Takes the same CalendarAppointmentListData payload as the client's UpdateAppointments2,
		/// with the user named explicitly.
		/// </summary>
		[OperationContract(Name = @"IAUPUserServiceContract.UpdateAppointments2")]
		void UpdateAppointments2(ATGuid a_user, CalendarAppointmentListData a_calendarAppointmentListData);
	}
}

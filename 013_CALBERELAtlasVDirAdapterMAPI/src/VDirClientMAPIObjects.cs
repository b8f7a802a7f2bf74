/*
 * Enumerations that give numbers to MAPI object kinds, message uses and MAPI result codes; they
 * hold no state and no behavior, so any code that compares or serializes them depends only on
 * these numeric values, and changing a value changes what a stored or compared code means.
 */
using System;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
	[Serializable]
	public enum eMapiObjectType
	{ 
		/// <summary>
		/// Unknown is 0, so a field of this type that was never assigned reads as Unknown.
		/// </summary>
		Unknown,
		Store,
		AddrBook,
		Folder,
		ABCont,
		Message
	}

	[Serializable]
	public enum eMAPIMessageUse
	{
		/// <summary>
		/// Default is 0, the value an unassigned eMAPIMessageUse holds.
		/// </summary>
		Default,
		MessageContainer
	}

	/// <summary>
	/// The uint base lets codes at or above 0x80000000, such as 0x8000000A, be written as plain
	/// literals, where an int base would need unchecked casts. Several names share one value (False
	/// and UserAbort are both 1; Fail, CallFailed and SyncError are all 0x80004005), so ToString on
	/// such a value may print any of its names, and a switch can list only one of them as a case.
	/// </summary>
	public enum eMapiError : uint
	{
		/// <summary>
		/// Success is 0, the enum default, so a result variable that was never assigned compares
		/// equal to Success.
		/// </summary>
		Success = 0,
		False = 1,
		UserAbort = 1,
		StgConverted = 0x30200,
		Failure = 2,
		/// <summary>
		/// The values mix decimal and hexadecimal literals and are not in numeric order, so only
		/// the value identifies a code, not its position in the list.
		/// </summary>
		StgMultipleOpens = 197124,
		NoService = 0x40203,
		LogonFailure = 3,
		StgConsolidationFailed = 197125,
		StgCannotConsolidate = 197126,
		ErrorsReturned = 0x40380,
		DiskFull = 4,
		PositionChanged = 0x40481,
		ApproxCount = 0x40482,
		InsufficientMemory = 5,
		CancelMessage = 0x40580,
		AccessDenied = 6,
		PartialCompletion = 0x40680,
		TooManySessions = 8,
		SyncProgress = 0x40820,
		TooManyFiles = 9,
		SyncClientChangeNewer = 0x40821,
		TooManyRecipients = 10,
		StgPending = 0x8000000A,
		AttachmentNotFound = 11,
		AttachmentOpenFailure = 12,
		InterfaceNotSupported = 0x80004002,
		AttachmentWriteFailure = 13,
		NoInterface = 0x80004002,
		UnknownRecipient = 14,
		StgInvalidFunction = 0x80030001,
		BadRecipType = 15,
		StgFileNotFound = 0x80030002,
		NoMessages = 16,
		StgTooManyOpenFiles = 0x80030004,
		InvalidMessage = 17,
		StgAccessDenied = 0x80030005,
		TextTooLarge = 18,
		StgInsufficientMemory = 0x80030008,
		InvalidSession = 19,
		StgInvalidPointer = 0x80030009,
		TypeNotSupported = 20,
		StgWriteFault = 0x8003001D,
		Fail = 0x80004005,
		CallFailed = 0x80004005,
		StgLockViolation = 0x80030021,
		AmbiguousRecipient = 21,
		StgFileAlreadyExists = 0x80030050,
		StgInvalidParameter = 0x80030057,
		MessageInUse = 22,
		StgMediumFull = 0x80030070,
		NetworkFailure = 23,
		StgInvalidName = 0x800300FC,
		StgInvalidFlag = 0x800300FF,
		InvalidEditFields = 24,
		StgNotCurrent = 0x80030101,
		StgReverted= 0x80030102,
		StgCantSave = 0x80030103,
		InvalidRecips = 25,
		NoSupport = 0x80040102,
		BadCharWidth = 0x80040103,
		NotSupported = 26,
		StringTooLong = 0x80040105,
		UnknownFlags = 0x80040106,
		SyncUnknownFlags = 0x80040106,
		InvalidEntryId = 0x80040107,
		InvalidObject = 0x80040108,
		ObjectChanged = 0x80040109,
		ObjectDeleted = 0x8004010A,
		Busy = 0x8004010B,
		NotEnoughDisk = 0x8004010D,
		NotEnoughResources = 0x8004010E,
		NotFound = 0x8004010F,
		Version = 0x80040110,
		LogonFailed = 0x80040111,
		SessionLimit = 0x80040112,
		UserCancel = 0x80040113,
		UnableToAbort = 0x80040114,
		NetworkError = 0x80040115,
		DiskError = 0x80040116,
		TooComplex = 0x80040117,
		BadColumn = 0x80040118,
		ExtendedError = 0x80040119,
		Computed = 0x8004011A,
		CorruptData = 0x8004011B,
		Unconfigured = 0x8004011C,
		FailOneProvider = 0x8004011D,
		UnknownCpid = 0x8004011E,
		UnknownLcid = 0x8004011F,
		PasswordChangeRequired = 0x80040120,
		PasswordExpired = 0x80040121,
		InvalidWorkstationAccount = 0x80040122,
		InvalidAccessTime = 0x80040123,
		AccountDisabled = 0x80040124,
		EndOfSession = 0x80040200,
		UnknownEntryId = 0x80040201,
		MissingRequiredColumn = 0x80040202,
		BadValue = 0x80040301,
		InvalidType = 0x80040302,
		TypeNoSupport = 0x80040303,
		UnexpectedType = 0x80040304,
		TooBig = 0x80040305,
		DeclineCopy = 0x80040306,
		UnexpectedId = 0x80040307,
		UnableToComplete = 0x80040400,
		Timeout = 0x80040401,
		TableEmpty = 0x80040402,
		TableTooBig = 0x80040403,
		InvalidBookmark = 0x80040405,
		Wait = 0x80040500,
		Cancel = 0x80040501,
		NotMe = 0x80040502,
		CorruptStore = 0x80040600,
		NotInQueue = 0x80040601,
		NoSuppress = 0x80040602,
		Collision = 0x80040604,
		NotInitialized = 0x80040605,
		NonStandard = 0x80040606,
		NoRecipients = 0x80040607,
		Submitted = 0x80040608,
		HasFolders = 0x80040609,
		HasMessages = 0x8004060A,
		FolderCycle = 0x8004060B,
		StoreFull = 0x8004060C,
		AmbiguousRecip = 0x80040700,
		SyncObjectDeleted = 0x80040800,
		SyncIgnore = 0x80040801,
		SyncConflict = 0x80040802,
		SyncNoParent = 0x80040803,
		SyncIncest = 0x80040804,
		SyncUnsynchronized = 0x80040805,
		SyncError = 0x80004005,
		NoAccess = 0x80070005,
		OutOfMemory = 0x8007000E,
		NotEnoughMemory = 0x8007000E,
		/// <summary>
		/// InvalidParameter and SyncInvalidParameter share 0x80070057, as OutOfMemory and
		/// NotEnoughMemory share 0x8007000E, so either name matches the same returned code.
		/// </summary>
		InvalidParameter = 0x80070057,
		SyncInvalidParameter = 0x80070057,
	}
}

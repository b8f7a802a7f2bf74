/*
 * Defines the enum values passed to and returned from the telephony config managers: the selectors
 * for how PBXs, PBX lines and virtual lines are queried, how a PBX line is used, how a TAPI line
 * is identified and which kinds of line a user has. Usage and user line types are flag enums, so
 * one value can combine several members.
 */
namespace CALBEREL.Atlas.Telephony.Config;

//----------------------------------------------------------------------------
// ATTPBXLineQueryParam
//
// Query parameter for PBX lines
//----------------------------------------------------------------------------
public enum ATTPBXLineQueryParam
{
	Guid = 0,
	All = 1,
	Name = 2,
	NameLike = 3,
	/// <summary>
	/// Values are set explicitly and are not in declaration order: NameLineAddressFulltext is 12
	/// and DialParamActive is 13, placed beside related members, so a new member needs the next
	/// unused number, 15, not its position.
	/// </summary>
	NameLineAddressFulltext = 12,
	PBX = 4,
	LineAddress = 5,
	LineAddressRightMatch = 6,
	DialParam = 7,
	DialParamActive = 13,
	PBXLineVarConfig = 8,
	Tag = 9,
	LineAddressHash = 10,
	ConsoleIdentification = 11,
	Parent = 14,
}

//----------------------------------------------------------------------------
// ATTPBXLineUsage
//
// Describes how a PBX line is used
//----------------------------------------------------------------------------
[System.Flags]
public enum ATTPBXLineUsage
{
	/// <summary>
	/// Unused is the no-bits value, so Usage(...) == Unused means no usage flag was set, while
	/// HasFlag(Unused) is true for every value.
	/// </summary>
	Unused = 0,
	/// <summary>
	/// Each member is a distinct power of two, so a line used both ways reads Static | Dynamic = 3.
	/// </summary>
	Static = 1,
	Dynamic = 2,
	Other = 4,
}

//----------------------------------------------------------------------------
// ATTPBXQueryParam
//
// Query parameter for PBXs
//----------------------------------------------------------------------------
public enum ATTPBXQueryParam
{
	Guid = 0,
	All = 1,
	DialParam = 2,
	Name = 3,
	PBXType = 4,
	PBXSystem = 5,
}

//----------------------------------------------------------------------------
// ATTPBXTapiMode
//
// TAPI line identification mode
//----------------------------------------------------------------------------
public enum ATTPBXTapiMode
{
	UseAddress = 0,
	UseNameAndPermanentID = 1,
	UseName = 2,
}

//----------------------------------------------------------------------------
// ATTUserLineTypes
//
// Line types of a user
//----------------------------------------------------------------------------
[System.Flags]
public enum ATTUserLineTypes
{
	/// <summary>
	/// Unknown (0) is the empty combination; HasFlag(Unknown) is true for any value, so test it
	/// with == instead.
	/// </summary>
	Unknown = 0,
	Fixnet = 1,
	Mobile = 2,
	AnyDevice = 4,
	/// <summary>
	/// Types combine bitwise, for example Fixnet | Mobile = 3 and adding Conference gives 11.
	/// </summary>
	Conference = 8,
}

//----------------------------------------------------------------------------
// ATTVirtualLineQueryParam
//
// Query parameter for virtual lines
//----------------------------------------------------------------------------
public enum ATTVirtualLineQueryParam
{
	Guid = 0,
	All = 1,
	Name = 2,
	Line = 3,
	RightInit = 4,
	RightInitOwner = 5,
	ParentGuid = 6,
	PrimaryLine = 7,
	System = 8,
}

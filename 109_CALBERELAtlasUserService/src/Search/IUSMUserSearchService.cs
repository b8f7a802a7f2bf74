using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;
using CALBEREL.Atlas.Connection;

namespace CALBEREL.Atlas.UserService.Search
{
	/// <summary>
	/// Enum of the type how the userpresence search for one user
	/// </summary>
	[Flags]
	public enum USMOneUserSearchType
	{
		/// <summary>
		/// Default
		/// </summary>
		Default = USMAllUsersSearchType.UsersWithAllCriteria,

		/// <summary>
		/// Combine the criteria for finding the user for telephony or im. Telehone and im have to be one user.
		/// </summary>
		CombineCriteria = USMAllUsersSearchType.UsersWithAllCriteria | USMAllUsersSearchType.UsersWithOneCriteria,

		#region FLAGS

		// Flag defined behaviour
		Flag_UserStatus = USMAllUsersSearchType.Flag_UserStatus,
		/// <summary>
		/// Returns the user's XMPP account as well (named by other client versions).
		/// </summary>
		ReturnXmppAccount = USMAllUsersSearchType.Flag_ReturnXmppAccount,

		// Masks
		TypeMask = USMAllUsersSearchType.TypeMask,
		/// <summary>
		/// The values are taken from USMAllUsersSearchType, so a cast converts between the two
		/// enums without changing the number. Default is 0, and CombineCriteria is 0 | 1 = 1, the
		/// same number as UsersWithOneCriteria.
		/// </summary>
		FlagsMask = USMAllUsersSearchType.FlagsMask
		#endregion
	}

	/// <summary>
	/// Enum for searching on server if one has been found returned UserIds list is empty.
	/// </summary>
	[Flags]
	public enum USMAllUsersSearchType
	{
		/// <summary>
		/// All users that matches all criteria
		/// </summary>
		UsersWithAllCriteria = 0x00000000,

		/// <summary>
		/// All users that matches one criteria
		/// </summary>
		UsersWithOneCriteria = 0x00000001,

		#region FLAGS

		// Flag defined behaviour
		Flag_UserStatus = 0x0000100,
		/// <summary>
		/// Returns the user's XMPP account as well (named by other client versions; the next flag
		/// bit).
		/// </summary>
		Flag_ReturnXmppAccount = 0x0000200,

		// Masks
		TypeMask = 0x000000FF,
		/// <summary>
		/// The low byte (TypeMask) holds the search type and the second byte (FlagsMask) the flags,
		/// so the two combine. For example, UsersWithOneCriteria | Flag_UserStatus = 0x101 masks to
		/// type 0x01 and flags 0x100. UsersWithAllCriteria is 0, so test it as (value &amp;
		/// TypeMask) == 0 rather than with HasFlag. New types must stay below 0x100 and new flags
		/// inside 0xFF00.
		/// </summary>
		FlagsMask = 0x0000FF00
		#endregion
	}

	/// <summary>
	/// Contract for user service user search
	/// </summary>
	[ATContract(typeof(IUSMUserSearchService), null)]
	[ATWcfShieldExceptions(true, true)]
	[ServiceContract(SessionMode = SessionMode.Required)]
	public interface IUSMUserSearchService
	{
		/// <summary>
		/// Find on user by one or more criteria
		/// </summary>
		/// <param name="a_paramlist">searchcriteria as generic URIs. ex: new List{ new ATUri(TelephoneNumber:1001) }</param>
		/// <param name="a_searchType">Type of search</param>
		/// <returns></returns>
		[OperationContract(Name = "IUSMUserSearchService.FindOneUser")]
		ATGuid FindOneUser(ATUri[] a_paramlist, USMOneUserSearchType a_searchType);

		/// <summary>
		/// Find all users that matches one or more criteria
		/// </summary>
		/// <param name="a_paramlist"></param>
		/// <param name="a_searchType"></param>
		/// <returns>returns all user id that matches this conditions a list of users or an empty list</returns>
		[OperationContract(Name = "IUSMUserSearchService.FindAllUsers")]
		List<ATGuid> FindAllUsers(ATUri[] a_paramlist, USMAllUsersSearchType a_searchType);

		/// <summary>
		/// Find one user info
		/// </summary>
		/// <param name="a_paramlist">list of infos for search</param>
		/// <param name="a_searchType">Type of search</param>
		/// <returns></returns>
		[OperationContract(Name = "IUSMUserSearchService.FindOneUserInfoAsync")]
		Task<USMUserInfo> FindOneUserInfoAsync(ATUri[] a_paramlist, USMOneUserSearchType a_searchType);

		/// <summary>
		/// Find many users info
		/// </summary>
		/// <param name="a_paramlist">list of infos for search</param>
		/// <param name="a_searchType">Type of search</param>
		/// <returns></returns>
		[OperationContract(Name = "IUSMUserSearchService.FindAllUsersInfoAsync")]
		Task<List<USMUserInfo>> FindAllUsersInfoAsync(ATUri[] a_paramlist, USMAllUsersSearchType a_searchType);

		/// <summary>
		/// Find one user info
		/// </summary>
		/// <param name="a_paramlist">list of infos for search</param>
		/// <param name="a_searchType">Type of search</param>
		/// <returns></returns>
		[OperationContract(Name = "IUSMUserSearchService.FindOneUserInfo")]
		USMUserInfo FindOneUserInfo(ATUri[] a_paramlist, USMOneUserSearchType a_searchType);

		/// <summary>
		/// Find many users info
		/// </summary>
		/// <param name="a_paramlist">list of infos for search</param>
		/// <param name="a_searchType">Type of search</param>
		/// <returns></returns>
		[OperationContract(Name = "IUSMUserSearchService.FindAllUsersInfo")]
		List<USMUserInfo> FindAllUsersInfo(ATUri[] a_paramlist, USMAllUsersSearchType a_searchType);
	}
}

namespace CALBEREL.Atlas.ContactList
{
	using CALBEREL.Atlas.Resource;
	using CALBEREL.Atlas.Model;
	/// <summary>
	/// A strongly-typed resource class, for looking up localized strings, etc.
	/// </summary>
	internal sealed class ResX
	{
		public static string Ids_ContactlistReadError( object arg0 )
		{
			return ATResourceServices.Format( "ContactListCltExport", "ids_ContactlistReadError", new object[] { arg0 });
		}

		public static ATResourceString Ids_ContactlistReadErrorObj( object arg0 )
		{
			return new ATResourceString( "ContactListCltExport", "ids_ContactlistReadError", new object[] { arg0 });
		}
		public static string Ids_ContactlistSyncError( object arg0 )
		{
			return ATResourceServices.Format( "ContactListCltExport", "ids_ContactlistSyncError", new object[] { arg0 });
		}

		public static ATResourceString Ids_ContactlistSyncErrorObj( object arg0 )
		{
			return new ATResourceString( "ContactListCltExport", "ids_ContactlistSyncError", new object[] { arg0 });
		}
		public static string Ids_UserNotFound( object arg0 )
		{
			return ATResourceServices.Format( "ContactListCltExport", "ids_UserNotFound", new object[] { arg0 });
		}

		public static ATResourceString Ids_UserNotFoundObj( object arg0 )
		{
			return new ATResourceString( "ContactListCltExport", "ids_UserNotFound", new object[] { arg0 });
		}
		/// <summary>
		/// Looks up a localized string similar to ids_GroupNotFound.
		/// </summary>
		public static string Ids_GroupNotFound
		{
			get
			{
				return ATResourceServices.GetString( "ContactListCltExport", "ids_GroupNotFound" );
			}
		}

		/// <summary>
		/// Looks up a localized string similar to ids_GroupNotFound.
		/// </summary>
		public static ATResourceString Ids_GroupNotFoundObj
		{
			get
			{
				return new ATResourceString( "ContactListCltExport", "ids_GroupNotFound" );
			}

		}
		/// <summary>
		/// Looks up a localized string similar to ids_RemoveGroupNotAllowed.
		/// </summary>
		public static string Ids_RemoveGroupNotAllowed
		{
			get
			{
				return ATResourceServices.GetString( "ContactListCltExport", "ids_RemoveGroupNotAllowed" );
			}
		}

		/// <summary>
		/// Looks up a localized string similar to ids_RemoveGroupNotAllowed.
		/// </summary>
		public static ATResourceString Ids_RemoveGroupNotAllowedObj
		{
			get
			{
				return new ATResourceString( "ContactListCltExport", "ids_RemoveGroupNotAllowed" );
			}

		}
		/// <summary>
		/// Looks up a localized string similar to ids_ChangeGroupNotAllowed.
		/// </summary>
		public static string Ids_ChangeGroupNotAllowed
		{
			get
			{
				return ATResourceServices.GetString( "ContactListCltExport", "ids_ChangeGroupNotAllowed" );
			}
		}

		/// <summary>
		/// Looks up a localized string similar to ids_ChangeGroupNotAllowed.
		/// </summary>
		public static ATResourceString Ids_ChangeGroupNotAllowedObj
		{
			get
			{
				return new ATResourceString( "ContactListCltExport", "ids_ChangeGroupNotAllowed" );
			}

		}
		/// <summary>
		/// Looks up a localized string similar to ids_ContactNotFound.
		/// </summary>
		public static string Ids_ContactNotFound
		{
			get
			{
				return ATResourceServices.GetString( "ContactListCltExport", "ids_ContactNotFound" );
			}
		}

		/// <summary>
		/// Looks up a localized string similar to ids_ContactNotFound.
		/// </summary>
		public static ATResourceString Ids_ContactNotFoundObj
		{
			get
			{
				return new ATResourceString( "ContactListCltExport", "ids_ContactNotFound" );
			}

		}
		/// <summary>
		/// Looks up a localized string similar to ids_ReminderNotSaved.
		/// </summary>
		public static string Ids_ReminderNotSaved
		{
			get
			{
				return ATResourceServices.GetString( "ContactListCltExport", "ids_ReminderNotSaved" );
			}
		}

		/// <summary>
		/// Looks up a localized string similar to ids_ReminderNotSaved.
		/// </summary>
		public static ATResourceString Ids_ReminderNotSavedObj
		{
			get
			{
				return new ATResourceString( "ContactListCltExport", "ids_ReminderNotSaved" );
			}

		}
		/// <summary>
		/// Looks up a localized string similar to ids_ChangeContactNotAllowed.
		/// </summary>
		public static string Ids_ChangeContactNotAllowed
		{
			get
			{
				return ATResourceServices.GetString( "ContactListCltExport", "ids_ChangeContactNotAllowed" );
			}
		}

		/// <summary>
		/// Looks up a localized string similar to ids_ChangeContactNotAllowed.
		/// </summary>
		public static ATResourceString Ids_ChangeContactNotAllowedObj
		{
			get
			{
				return new ATResourceString( "ContactListCltExport", "ids_ChangeContactNotAllowed" );
			}

		}
		/// <summary>
		/// Looks up a localized string similar to ids_MaxGroupsReached.
		/// </summary>
		public static string Ids_MaxGroupsReached
		{
			get
			{
				return ATResourceServices.GetString( "ContactListCltExport", "ids_MaxGroupsReached" );
			}
		}

		/// <summary>
		/// Looks up a localized string similar to ids_MaxGroupsReached.
		/// </summary>
		public static ATResourceString Ids_MaxGroupsReachedObj
		{
			get
			{
				return new ATResourceString( "ContactListCltExport", "ids_MaxGroupsReached" );
			}

		}
		/// <summary>
		/// Looks up a localized string similar to ids_MaxContactsReached.
		/// </summary>
		public static string Ids_MaxContactsReached
		{
			get
			{
				return ATResourceServices.GetString( "ContactListCltExport", "ids_MaxContactsReached" );
			}
		}

		/// <summary>
		/// Looks up a localized string similar to ids_MaxContactsReached.
		/// </summary>
		public static ATResourceString Ids_MaxContactsReachedObj
		{
			get
			{
				return new ATResourceString( "ContactListCltExport", "ids_MaxContactsReached" );
			}

		}
		/// <summary>
		/// Looks up a localized string similar to ids_CannotSetRelationship.
		/// </summary>
		public static string Ids_CannotSetRelationship
		{
			get
			{
				return ATResourceServices.GetString( "ContactListCltExport", "ids_CannotSetRelationship" );
			}
		}

		/// <summary>
		/// Looks up a localized string similar to ids_CannotSetRelationship.
		/// </summary>
		public static ATResourceString Ids_CannotSetRelationshipObj
		{
			get
			{
				return new ATResourceString( "ContactListCltExport", "ids_CannotSetRelationship" );
			}

		}
		/// <summary>
		/// Looks up a localized string similar to ids_CannotGetRelationship.
		/// </summary>
		public static string Ids_CannotGetRelationship
		{
			get
			{
				return ATResourceServices.GetString( "ContactListCltExport", "ids_CannotGetRelationship" );
			}
		}

		/// <summary>
		/// Looks up a localized string similar to ids_CannotGetRelationship.
		/// </summary>
		public static ATResourceString Ids_CannotGetRelationshipObj
		{
			get
			{
				return new ATResourceString( "ContactListCltExport", "ids_CannotGetRelationship" );
			}

		}
		public static string Ids_GroupExists( object arg0 )
		{
			return ATResourceServices.Format( "ContactListCltExport", "ids_GroupExists", new object[] { arg0 });
		}

		public static ATResourceString Ids_GroupExistsObj( object arg0 )
		{
			return new ATResourceString( "ContactListCltExport", "ids_GroupExists", new object[] { arg0 });
		}
		/// <summary>
		/// Looks up a localized string similar to ids_GroupNameEmpty.
		/// </summary>
		public static string Ids_GroupNameEmpty
		{
			get
			{
				return ATResourceServices.GetString( "ContactListCltExport", "ids_GroupNameEmpty" );
			}
		}

		/// <summary>
		/// Looks up a localized string similar to ids_GroupNameEmpty.
		/// </summary>
		public static ATResourceString Ids_GroupNameEmptyObj
		{
			get
			{
				return new ATResourceString( "ContactListCltExport", "ids_GroupNameEmpty" );
			}

		}
		/// <summary>
		/// Looks up a localized string similar to ids_AdapterName.
		/// </summary>
		public static string Ids_AdapterName
		{
			get
			{
				return ATResourceServices.GetString( "ContactListCltExport", "ids_AdapterName" );
			}
		}

		/// <summary>
		/// Looks up a localized string similar to ids_AdapterName.
		/// </summary>
		public static ATResourceString Ids_AdapterNameObj
		{
			get
			{
				return new ATResourceString( "ContactListCltExport", "ids_AdapterName" );
			}

		}
		/// <summary>
		/// Looks up a localized string similar to ids_CannotSetRelationshipMultiple.
		/// </summary>
		public static string Ids_CannotSetRelationshipMultiple
		{
			get
			{
				return ATResourceServices.GetString( "ContactListCltExport", "ids_CannotSetRelationshipMultiple" );
			}
		}

		/// <summary>
		/// Looks up a localized string similar to ids_CannotSetRelationshipMultiple.
		/// </summary>
		public static ATResourceString Ids_CannotSetRelationshipMultipleObj
		{
			get
			{
				return new ATResourceString( "ContactListCltExport", "ids_CannotSetRelationshipMultiple" );
			}

		}
		public static string Ids_AnyText( object arg0 )
		{
			return ATResourceServices.Format( "ContactListCltExport", "ids_AnyText", new object[] { arg0 });
		}

		public static ATResourceString Ids_AnyTextObj( object arg0 )
		{
			return new ATResourceString( "ContactListCltExport", "ids_AnyText", new object[] { arg0 });
		}
		/// <summary>
		/// Looks up a localized string similar to ids_NoUsersInTeamGroup.
		/// </summary>
		public static string Ids_NoUsersInTeamGroup
		{
			get
			{
				return ATResourceServices.GetString( "ContactListCltExport", "ids_NoUsersInTeamGroup" );
			}
		}

		/// <summary>
		/// Looks up a localized string similar to ids_NoUsersInTeamGroup.
		/// </summary>
		public static ATResourceString Ids_NoUsersInTeamGroupObj
		{
			get
			{
				return new ATResourceString( "ContactListCltExport", "ids_NoUsersInTeamGroup" );
			}

		}
		/// <summary>
		/// Looks up a localized string similar to ids_RosterSomeGroup.
		/// </summary>
		public static string Ids_RosterSomeGroup
		{
			get
			{
				return ATResourceServices.GetString( "ContactListCltExport", "ids_RosterSomeGroup" );
			}
		}

		/// <summary>
		/// Looks up a localized string similar to ids_RosterSomeGroup.
		/// </summary>
		public static ATResourceString Ids_RosterSomeGroupObj
		{
			get
			{
				return new ATResourceString( "ContactListCltExport", "ids_RosterSomeGroup" );
			}

		}
		/// <summary>
		/// Looks up a localized string similar to ids_RosterOneGroup.
		/// </summary>
		public static string Ids_RosterOneGroup
		{
			get
			{
				return ATResourceServices.GetString( "ContactListCltExport", "ids_RosterOneGroup" );
			}
		}

		/// <summary>
		/// Looks up a localized string similar to ids_RosterOneGroup.
		/// </summary>
		public static ATResourceString Ids_RosterOneGroupObj
		{
			get
			{
				return new ATResourceString( "ContactListCltExport", "ids_RosterOneGroup" );
			}

		}
	}
}

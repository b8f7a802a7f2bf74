namespace CALBEREL.Atlas.ClientConfig
{
	using System;
	using System.Collections.Generic;
	using System.Configuration;
	using System.Linq;
    using CALBEREL.Atlas.Log;
    using CALBEREL.Atlas.User;

	/// <summary>
	/// Section for Contact List.
	/// </summary>
	[SettingsGroupName("ContactList")]
	[SettingsProvider(typeof(LocalFileSettingsProvider))]
	public partial class CCServerSectionContactList : CCServerSectionBase
	{
		#region initialization and utilities
        internal CCServerSectionContactList(string aSettingsKey, CCUserSettings aUserSettings)
			: base(aSettingsKey, aUserSettings)
		{
		}

		/// <summary>
		/// Returns a snapshot of the current settings. Since the application returns a cached object and only checks for updates
		/// when the file changes, this method can be used to ensure that only consistent data is returned (ie. will not begin to 
		/// update while a property access is in progress, since it is taking a snapshot and from then on using its own data)
		/// </summary>
		/// 
        public new CCServerSectionContactList GetSnapshot()
		{
			lock (CCUserSettings.SyncConfigFileAccess)
			{
                // The copy gets its own cache below and is left writable, so later reloads do not
                // alter it.
                CCServerSectionContactList columns = (CCServerSectionContactList)Synchronized(new CCServerSectionContactList(this.SettingsKey, this.UserSettings));
				columns.Cache = new CCCache(this.CacheAccess);
				columns.IsReadOnly = false;

				return columns;
			}
		}

		public override CCSectionBase GetBaseSnapshot()
		{
			return this.GetSnapshot();
		}

		#endregion initialization and utilities

        public override CCServerSectionType GetServerSectionType()
		{
            return CCServerSectionType.ContactList;
		}

        public bool ShowPicture { get{return GetBool("ShowPicture", false);} set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("ShowPicture", value); } }
        public bool ShowLocation { get { return GetBool("ShowLocation", false); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("ShowLocation", value); } }
        /// <summary>
        /// The only relationship flag with a setter; the other relationship settings are read-only
        /// here.
        /// </summary>
        public bool DefaultRelationshipFromTemplate { get { return GetBool("DefaultRelationshipFromTemplate", false); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("DefaultRelationshipFromTemplate", value); } }
        public bool AllowChangingRelationship { get { return GetBool("AllowChangingRelationship", true); } }
        public bool AllowDefaultRelationship { get { return GetBool("AllowDefaultRelationship", false); } }
        /// <summary>
        /// The stored int is cast to the enum without validation; a missing key gives None.
        /// </summary>
        public ATUserRelationshipType DefaultRelationshipForOtherBranches { get { return (ATUserRelationshipType)GetInt("DefaultRelationshipForOtherBranches", (int)ATUserRelationshipType.None); } }
        public ATUserRelationshipType DefaultRelationshipForOwnBranch { get { return (ATUserRelationshipType)GetInt("DefaultRelationshipForOwnBranch", (int)ATUserRelationshipType.None); } }
        public ATUserRelationshipType DefaultRelationshipForExternal { get { return (ATUserRelationshipType)GetInt("DefaultRelationshipForExternal", (int)ATUserRelationshipType.None); } }
        /// <summary>
        /// Defaults to UserSetOnly when the key is absent.
        /// </summary>
        public ATUserRelationshipMode DefaultRelationshipMode { get { return (ATUserRelationshipMode)GetInt("DefaultRelationshipMode", (int)ATUserRelationshipMode.UserSetOnly); } }
	}
}

namespace CALBEREL.Atlas.ClientConfig
{
    using CALBEREL.Atlas.Log;
    using System.Configuration;

	/// <summary>
	/// Section for collaboration templates.
	/// </summary>
	[SettingsGroupName("CollaborationTemplate")]
	[SettingsProvider(typeof(LocalFileSettingsProvider))]
	public partial class CCServerSectionCollaborationTemplate : CCServerSectionBase
	{
		#region initialization and utilities
		internal CCServerSectionCollaborationTemplate(string aSettingsKey, CCUserSettings aUserSettings)
			: base(aSettingsKey, aUserSettings)
		{
		}

		/// <summary>
		/// Returns a snapshot of the current settings. Since the application returns a cached object and only checks for updates
		/// when the file changes, this method can be used to ensure that only consistent data is returned (ie. will not begin to 
		/// update while a property access is in progress, since it is taking a snapshot and from then on using its own data)
		/// </summary>
		/// 
		public new CCServerSectionCollaborationTemplate GetSnapshot()
		{
			// The lock keeps the file from reloading while the copy is made, so the snapshot holds
			// one consistent state with its own cache.
			lock (CCUserSettings.SyncConfigFileAccess)
			{
				CCServerSectionCollaborationTemplate columns = (CCServerSectionCollaborationTemplate)Synchronized(new CCServerSectionCollaborationTemplate(this.SettingsKey, this.UserSettings));
				columns.Cache = new CCCache(this.CacheAccess);
				// The snapshot is always writable, whatever this section's IsReadOnly is.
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
			return CCServerSectionType.CollaborationTemplate;
		}

		#region Meeting Options

		/// <summary>
		/// These switches have no setters; all default to enabled when the key is absent.
		/// </summary>
		public bool MeetingEnabled { get { return GetBool("MeetingEnabled", true); } }
		public bool MeetingVideoEnabled { get { return GetBool("MeetingVideoEnabled", true); } }
		public bool MeetingScreensharingEnabled { get { return GetBool("MeetingScreensharingEnabled", true); } }

		#endregion

		#region Collaboration Options

		public bool EnableWebMeeting { get { return GetBool("EnableWebMeeting", true); } }
		public bool EnableScreenSharing { get { return GetBool("EnableScreenSharing", true); } }
		/// <summary>
		/// Defaults to true, so resolution is limited unless configured otherwise.
		/// </summary>
		public bool LimitScreenSharingResolution { get { return GetBool("LimitScreenSharingResolution", true); } }

		#endregion
	}
}

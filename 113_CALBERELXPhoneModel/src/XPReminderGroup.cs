using CALBEREL.Atlas.Model;

namespace CALBEREL.XPhone.Model
{
	/// <summary> Contains on enum to describe the different groups. </summary>
	/// <seealso cref="XPReminderList"/>
	/// <seealso cref="XPReminderEntry"/>
	public class XPReminderGroup : ATPropertyChangedBase
	{
		#region Public Properties

		/// <summary> A public observable property for <see cref="IsExpanded"/> property. </summary>
		public static readonly ATPropertyInfo IsExpandedProperty =
			ATPropertyInfo.Create<XPReminderGroup>(a_g => a_g.IsExpanded);

		/// <summary> Gets the name of the group. </summary>
		public string Name
		{
			get { return AutoGet(null as string); }

			private set { AutoSet(value); }
		}

		/// <summary> Gets one of the REMINDER GROUP. </summary>
		public ReminderGroup Group
		{
			get { return AutoGet(default(ReminderGroup)); }

			private set { AutoSet(value); }
		}

		/// <summary> Gets whether this group is expanded yet.
		/// </summary>
		/// <seealso cref="XPApplicationSettings.GroupState" />
		[ATSupportPropertyChanged]
		public bool IsExpanded
		{
			get { return AutoGet(false); }

			set { AutoSet(value); }
		}

		/// <summary> Describes the different groups. </summary>
		/// <remarks> Integer is used for easy selective access in XAML </remarks>
		/// <remarks> The enum value corresponds with <see cref="XPReminderEntry.Group" />. </remarks>
		public enum ReminderGroup
		{
			/// <summary> Opened Reminders. </summary>
			Open = 100,
			/// <summary> Completed Appointments. </summary>
			Done = 300
		}

		#endregion

		#region Constructors

		/// <summary> Constructs a new instance. </summary>
		internal XPReminderGroup(string a_name, ReminderGroup a_group, bool a_isExpanded)
		{
			// Name and Group have private setters, so they are set only here.
			Name = a_name;
			Group = a_group;
			IsExpanded = a_isExpanded;
		}

		#endregion

		#region System Methods

		/// <summary> Returns a string that represents the current object. </summary>
		public override string ToString()
		{
			return base.ToString();
		}


		#endregion
	}
}

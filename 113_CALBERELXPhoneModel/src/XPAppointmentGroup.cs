/*
 * Represents one day heading in the appointment list, with a display name and an expand state. The
 * constructor trims the given date to its day and names it relative to the root's local date. It
 * also expands every group except AdditionalGroup, which is the day part of DateTime.MaxValue.
 */
namespace CALBEREL.XPhone.Model
{
	using System;
	using System.Globalization;
	using CALBEREL.Atlas.Model;

	public class XPAppointmentGroup : ATPropertyChangedBase
	{
		#region [public static] Property meta info

		public static readonly ATPropertyInfo IsExpandedProperty = ATPropertyInfo.Create<XPAppointmentGroup>(a_g => a_g.IsExpanded, true, false);

		#endregion

		#region Group data

		private readonly XPhoneClient m_root;

		public static readonly DateTime AdditionalGroup = DateTime.MaxValue.Date;

		public bool IsAdditionalGroup => Group == AdditionalGroup;

		public string Name
		{
			get { return AutoGet<string>(default(string)); }
			private set { AutoSet(value); }
		}

		public DateTime Group
		{
			get { return AutoGet(default(DateTime)); }
			private set { AutoSet(value); }
		}
		#endregion

		#region Dynamic properties

		[ATSupportPropertyChanged]
		public bool IsExpanded
		{
			get { return AutoGet(false); }
			set { AutoSet(value); }
		}

		#endregion

		#region Basic cycle

		internal XPAppointmentGroup(XPhoneClient a_root, DateTime a_group)
		{
			m_root = a_root;
			Group = a_group.Date;
			// The name is computed once, so it does not change when the local date moves on.
			Name = GetGroupName();
			IsExpanded = Group != AdditionalGroup;
		}

		#endregion

		#region Helpers

		private string GetGroupName()
		{
			var now = m_root.LocalNow.Date;

			// Example: with a local date of Monday, a Monday group is Today, a Tuesday group is
			// Tomorrow, and a Thursday group falls through to the weekday name.
			if (Group == now) return ResX.Ids_Today;
			if (Group == now.AddDays(1)) return ResX.Ids_Tomorrow;
			if (Group == AdditionalGroup) return ResX.Ids_Number_Additional;

			// The weekday name comes from the current culture's calendar names.
			return DateTimeFormatInfo.CurrentInfo.GetDayName(Group.DayOfWeek);
		}

		#endregion

		#region Debugging

		public override string ToString()
		{
			return base.ToString();
		}

		#endregion
	}
}

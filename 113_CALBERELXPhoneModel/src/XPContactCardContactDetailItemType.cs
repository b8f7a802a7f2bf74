namespace CALBEREL.XPhone.Model
{
	/// <summary>
	/// Enumeration of all XP contact card contact detail item types.
	/// </summary>
	public enum XPContactCardContactDetailItemType
	{
		/// <summary>
		/// None is 0, so it is the value of any field that was never set. The members have implicit
		/// values in declaration order, so a new member must be added at the end to keep existing
		/// numbers unchanged.
		/// </summary>
		None,
		PhoneOffice,
		PhoneMobile,
		PhonePrivate,
		FaxOffice,
		MailOffice,
		MailPrivate,
		Sms,
		Address,
		IMAddress
	}
}

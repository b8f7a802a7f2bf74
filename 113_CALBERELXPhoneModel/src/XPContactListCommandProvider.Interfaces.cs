using System;
using System.Collections.Generic;

using CALBEREL.Atlas;
using CALBEREL.Atlas.ContactList;


namespace CALBEREL.XPhone.Model
{
    public partial class XPContactListCommandProvider : 
		IXPCommandProvider<CLSGroup>,         

		IXPCommandProvider<XPContact>,
		IXPCommandProvider<List<Tuple<CLSGroup, XPContact>>>,

		IXPCommandProvider<XPEmptyContext>,

		IXPCommandProvider<XPJournalEntry>,

		IXPCommandProvider<XPConversation>,

		IXPCommandProvider<XPReminderEntry>,
		IXPCommandProvider<XPReminderGroup>,
		IXPCommandProvider<XPAppointmentGroup>,
		IXPCommandProvider<List<XPReminderEntry>>,
        IATSmartDisposable
    {
      
    }
}

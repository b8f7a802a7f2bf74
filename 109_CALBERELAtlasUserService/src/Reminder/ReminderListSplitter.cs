/*
 * Fixes the generic list splitter to pairs of a Guid and a reminder entry.
 */
using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.UserService.Reminder
{
	public class ReminderListSplitter : ATListSplitter<KeyValuePair<Guid, USMReminderEntry>>
	{
		public ReminderListSplitter()
		{

		}
	}
}

/*
 * Orders journal entries by the start time of their base entries, earliest first by default or
 * latest first when the invert flag is set, with Ascending and Descending as shared ready-made
 * instances.
 */
using System.Collections.Generic;

namespace CALBEREL.XPhone.Model
{
	/// <summary>
	/// Compares two <see cref="XPJournalEntry"/> instances by their start date
	/// </summary>
	internal class XPJournalEntryDateTimeComparer : IComparer<XPJournalEntry>
	{
		public static readonly XPJournalEntryDateTimeComparer Ascending = new XPJournalEntryDateTimeComparer(false);
		public static readonly XPJournalEntryDateTimeComparer Descending = new XPJournalEntryDateTimeComparer(true);

		private readonly bool m_invertOrder;

		public XPJournalEntryDateTimeComparer(bool a_invertOrder = false)
		{
			this.m_invertOrder = a_invertOrder;
		}

		public int Compare(XPJournalEntry a_entry1, XPJournalEntry a_entry2)
		{
			int compareResult = a_entry1.BaseEntry.TimeStarted.CompareTo(a_entry2.BaseEntry.TimeStarted);
			if(m_invertOrder)
			{
				// Negating flips only the sign: a -1 for an earlier first entry becomes 1, so that
				// entry sorts after the later one.
				compareResult *= -1;
			}
			return compareResult;
		}
	}
}

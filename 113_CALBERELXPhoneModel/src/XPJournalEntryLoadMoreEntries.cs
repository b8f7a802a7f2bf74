/*
 * Provides a placeholder journal row that exposes the journal's load-more command and fixed texts,
 * and shows whether more entries are loading. The row wraps an empty JournalEntry rather than
 * server data. In the constructor an observer is wired to the journal's IsLoadingMoreEntries
 * property; each change calls RefreshState, which copies the flag and sets a matching state text
 * through the change-notifying properties.
 */
using System;
using CALBEREL.Atlas.Journal;
using CALBEREL.Atlas.Model;

namespace CALBEREL.XPhone.Model
{
	public class XPJournalEntryLoadMoreEntries : XPJournalEntry
	{
// ================================================================================================= 
// MEMBERS 
// ================================================================================================= 

		public static readonly ATPropertyInfo IsLoadingMoreEntriesProperty = ATPropertyInfo.Create<XPJournalEntryLoadMoreEntries>(a_prop => a_prop.IsLoadingMoreEntries);
		public static readonly ATPropertyInfo StateTextProperty = ATPropertyInfo.Create<XPJournalEntryLoadMoreEntries>(a_prop => a_prop.StateText);

		/// <summary>
		/// Source of both LoadMoreEntriesCommand and the loading flag, so the row holds no command
		/// or loading logic of its own.
		/// </summary>
		private readonly XPComponentJournal m_journal;

		public ATCommand LoadMoreEntriesCommand
		{
			get { return m_journal.LoadMoreEntriesCommand; }
		}

		public string CommandText
		{
			get { return ResX.Ids_Journal_LoadMoreEntries; }
		}

		private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create();

// ================================================================================================= 
// CONSTRUCTORS 
// ================================================================================================= 

		internal XPJournalEntryLoadMoreEntries(XPComponentJournal a_journal, XPJournalDisplayHelper a_displayHelper, Func<Guid, XPContact> a_getPartnerContactFunc)
			: base(CreateEmptyEntry(), a_displayHelper, a_getPartnerContactFunc, a_journal, null, null)
		{
			this.m_journal = a_journal;

			// The handler is registered and registration completed before the journal is added as
			// a source, so its changes reach RefreshState once observation begins.
			this.m_observer.RegisterHandler<XPComponentJournal>(XPComponentJournal.IsLoadingMoreEntriesProperty, (arg1, arg2) => { RefreshState(); });
			this.m_observer.CompleteRegistration();
			this.m_observer.AddSource(this.m_journal);
		}

		private static JournalEntry CreateEmptyEntry()
		{
			// DateTime.MinValue is not later than any real start time, so under
			// XPJournalEntryDateTimeComparer.Descending this row sorts after every real entry.
			return new JournalEntry()
			{
				TimeStarted = DateTime.MinValue,
				ComState = ATComStateEnum.Unknown
			};
		}

// ================================================================================================= 
// PROPERTIES 
// ================================================================================================= 

		public override bool IsSelectable
		{
			// Reports false so the row is not handled as a selectable journal entry.
			get { return false; }
		}

		private void RefreshState()
		{
			// The flag is copied first because the branch below reads the local property, not the
			// journal, to pick the text.
			IsLoadingMoreEntries = m_journal.IsLoadingMoreEntries;
			if(IsLoadingMoreEntries)
			{
				StateText = ResX.Ids_Journal_MoreEntriesAreLoading;
			}
			else
			{
				StateText = String.Empty;
			}
		}

		[ATSupportPropertyChanged(true)]
		public Boolean IsLoadingMoreEntries
		{
			get { return AutoGet(false); }
			private set { AutoSet(value); }
		}

		[ATSupportPropertyChanged(true)]
		public String StateText
		{
			get { return AutoGet((String)null); }
			private set
			{
				// Null is stored as an empty string, so StateText only returns null before its
				// first assignment.
				if(value == null)
				{
					value = String.Empty;
				}
				AutoSet(value);
			}
		}

		public string NoEntriesText
		{
			get { return ResX.Ids_Journal_NoEntries; }
		}

		public string NoMoreEntriesOnServerText
		{
			get { return ResX.Ids_Journal_NoMoreEntriesOnServer; }
		}

// ================================================================================================= 
// PUBLIC METHODS 
// ================================================================================================= 

		public override string ToString()
		{
			return base.ToString();
		}

// ================================================================================================= 
// PROTECTED METHODS 
// ================================================================================================= 

// ================================================================================================= 
// PRIVATE METHODS 
// ================================================================================================= 
	}
}

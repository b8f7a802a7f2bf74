using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Journal;

namespace CALBEREL.XPhone.Model
{
// ========================================================================================
	internal sealed class XPJournalEntryCollection : IDisposable
// ========================================================================================
	{
// =================================================================================================
// MEMBERS 
// =================================================================================================

		private bool m_disposed = false;

		// Locks list and dictionary
		private readonly ReaderWriterLockSlim m_syncLock = new ReaderWriterLockSlim();

		// use list for preserving order
		private readonly Dictionary<XPJournalMainFilterType, List<XPJournalEntry>> m_list = new Dictionary<XPJournalMainFilterType, List<XPJournalEntry>>();
		/// <summary>
		/// Indexes every entry of all three lists by its base entry guid; each entry is in exactly
		/// one list and in this dictionary, so both are always changed together under the write
		/// lock.
		/// </summary>
		private readonly Dictionary<Guid, XPJournalEntry> m_dict = new Dictionary<Guid, XPJournalEntry>();

// =================================================================================================
// EVENTS 
// =================================================================================================

		/// Is called after a single item has been added or updated.
		public event EventHandler<XPJournalEntry[]> ItemsAddedOrUpdated;

		/// Is called after single items has been removed.
		public event EventHandler<XPJournalEntry[]> ItemsRemoved;

// =================================================================================================
// CONSTRUCTORS 
// =================================================================================================

		public XPJournalEntryCollection()
		{
			// Every main filter type used as a key must be added here, because the indexers
			// elsewhere throw for a type that has no list.
			this.m_list.Add(XPJournalMainFilterType.Voice, new List<XPJournalEntry>());
			this.m_list.Add(XPJournalMainFilterType.Fax, new List<XPJournalEntry>());
			this.m_list.Add(XPJournalMainFilterType.Chat, new List<XPJournalEntry>());
		}

// =================================================================================================
// PROPERTIES 
// =================================================================================================

		public bool IsEmpty
		{
			get
			{
				this.m_syncLock.EnterReadLock();
				try
				{
					return this.m_dict.Count == 0;
				}
				finally
				{
					this.m_syncLock.ExitReadLock();
				}
			}
		}
		
// =================================================================================================
// PUBLIC METHODS 
// =================================================================================================

		// public access should be blocked so that XPJournalEntries are only removed via call logic
		internal void SafeDisposeAllAndClear()
		{
			var entriesToRemove = new List<XPJournalEntry>();
			this.m_syncLock.EnterWriteLock();
			try
			{
				foreach(var a_kvp in this.m_list)
				{
					// Entries are copied before the lists are cleared so that listeners and
					// disposal still get the full set.
					entriesToRemove.AddRange(a_kvp.Value);
				}

				foreach(var a_kvp in this.m_list)
				{
					a_kvp.Value.Clear();
				}
				
				this.m_dict.Clear();
			}
			finally
			{
				this.m_syncLock.ExitWriteLock();
			}
			// Removal listeners run after the write lock is released, so a handler that reads this
			// collection cannot deadlock against it.
			OnRemovedItems(entriesToRemove.ToArray());
			// important: must be outside the lock, could create a lock when XPJournalChatEntry needs to access other journal entries (for its comparer)
			entriesToRemove.SafeDisposeAll();
		}

		/// Returns the number of all XPJournalEntries hold in this instance<br/>
		public Int32 Count(XPJournalMainFilterType a_filterType)
		{
			this.m_syncLock.EnterReadLock();
			try
			{
				// Throws KeyNotFoundException for a filter type other than Voice, Fax or Chat.
				return this.m_list[a_filterType].Count;
			}
			finally
			{
				this.m_syncLock.ExitReadLock();
			}
		}

		internal XPJournalEntry LastOrDefault(XPJournalMainFilterType a_filterType)
		{
			this.m_syncLock.EnterReadLock();
			try
			{
				var list = this.m_list[a_filterType];
				if(list.Count == 0)
				{
					return null;
				}
				// The lists are kept newest first, so the last element is the oldest entry of that
				// type.
				return list.Last();
			}
			finally
			{
				this.m_syncLock.ExitReadLock();
			}
		}

		/// Returns all XPJournalEntries hold in this instance<br/>
		public IEnumerable<XPJournalEntry> GetAllEntries()
		{
			this.m_syncLock.EnterReadLock();
			try
			{
				// Returns a copy, so callers can enumerate it after the read lock is released
				// while other threads change the collection.
				var entries = new List<XPJournalEntry>();
				foreach(var a_list in this.m_list.Values)
				{
					entries.AddRange(a_list);
				}
				return entries;
			}
			finally
			{
				this.m_syncLock.ExitReadLock();
			}
		}

		/// <summary>
		/// Returns the all XPJournalEntries which match the given filter functions parameters
		/// </summary>
		public IEnumerable<XPJournalEntry> FindAllEntries(Func<XPJournalEntry, bool> a_getJournalFunction = null, XPJournalMainFilterType[] a_mainFilterTypes = null)
		{
			this.m_syncLock.EnterReadLock();
			try
			{
				var entries = new List<XPJournalEntry>();
				foreach(var a_kvp in this.m_list)
				{
					if(a_mainFilterTypes == null || a_mainFilterTypes.Contains(a_kvp.Key))
					{
						if(a_getJournalFunction == null)
						{
							entries.AddRange(a_kvp.Value);
						}
						else
						{
							// The predicate runs inside the read lock; a predicate that writes to
							// this collection would throw because the lock does not allow
							// recursion.
							entries.AddRange(a_kvp.Value.Where(a_getJournalFunction));
						}
					}
				}
				return entries;
			}
			finally
			{
				this.m_syncLock.ExitReadLock();
			}
		}

		public XPJournalEntry FindFirstEntry(Func<XPJournalEntry, bool> a_getJournalFunction, XPJournalMainFilterType[] a_mainFilterTypes = null)
		{
			this.m_syncLock.EnterReadLock();
			try
			{
				foreach(var a_kvp in this.m_list)
				{
					if(a_mainFilterTypes == null || a_mainFilterTypes.Contains(a_kvp.Key))
					{
						// Lists are searched in dictionary order, so with several types the match
						// comes from the first list that has one, not from the newest entry
						// overall.
						var entry = a_kvp.Value.FirstOrDefault(a_getJournalFunction);
						if(entry != null)
						{
							return entry;
						}
					}
				}
				return null;
			}
			finally
			{
				this.m_syncLock.ExitReadLock();
			}
		}

		/// <summary>
		/// Gets an entry with the given guid
		/// </summary>
		public XPJournalEntry FirstOrDefault(Guid a_guid)
		{
			this.m_syncLock.EnterReadLock();
			try
			{
				XPJournalEntry entry;
				this.m_dict.TryGetValue(a_guid, out entry);
				return entry;
			}
			finally
			{
				this.m_syncLock.ExitReadLock();
			}
		}

		public IEnumerable<XPJournalEntry> GetEntries(IEnumerable<Guid> a_entryGuids)
		{
			// The guids are materialized before taking the lock, so a lazy source never runs while
			// the lock is held.
			var ids = a_entryGuids.ToList();
			var entries = new List<XPJournalEntry>();

			this.m_syncLock.EnterReadLock();
			try
			{
				foreach(var id in ids)
				{
					XPJournalEntry entry;
					// Unknown guids are skipped, so the result can be shorter than the input and
					// keeps the input order.
					if(this.m_dict.TryGetValue(id, out entry))
					{
						entries.Add(entry);
					}
				}
			}
			finally
			{
				this.m_syncLock.ExitReadLock();
			}
			return entries;
		}

		/// Removes the entry(-s) from the collection
		internal XPJournalEntry RemoveAndGetEntry(Guid a_guid)
		{
			XPJournalEntry removedItem;
			this.m_syncLock.EnterWriteLock();
			try
			{
				if(this.m_dict.TryGetValue(a_guid, out removedItem))
				{
					// The filter type is worked out from the stored entry, not from the guid, so
					// it is the list the entry was inserted into.
					var a_filterType = XPJournalFilterHelper.GetFilterType(removedItem);
					this.m_list[a_filterType].Remove(removedItem);
					this.m_dict.Remove(a_guid);
				}
			}
			finally
			{
				this.m_syncLock.ExitWriteLock();
			}

			if(removedItem != null)
			{
				// Listeners are told only when something was removed, and only after the lock is
				// released.
				OnRemovedItems(removedItem);
			}

			return removedItem;
		}

		/// Removes all items from the sets that are stored in XPJournalEntry
		public void Remove(XPJournalEntry a_xpEntry)
		{
			var filterType = XPJournalFilterHelper.GetFilterType(a_xpEntry);

			bool removed;
			this.m_syncLock.EnterWriteLock();
			try
			{
				// The dictionary decides whether the entry is known; the list removal is skipped
				// for an entry that was never inserted.
				removed = this.m_dict.Remove(a_xpEntry.BaseEntry.Guid);
				if(removed)
				{
					this.m_list[filterType].Remove(a_xpEntry);
				}
			}
			finally
			{
				this.m_syncLock.ExitWriteLock();
			}
			if(removed)
			{
				OnRemovedItems(a_xpEntry);
			}
		}

		internal List<JournalEntry> GetJournalEntriesForSerialization(int a_maxCount)
		{
			this.m_syncLock.EnterReadLock();
			try
			{
				var res = new List<JournalEntry>();
				foreach(var list in this.m_list.Values)
				{
					// Takes up to a_maxCount newest entries per type, so the result holds up to
					// three times a_maxCount entries, e.g. 100 gives at most 300.
					res.AddRange(list.Take(a_maxCount).Select(a_entry => a_entry.BaseEntry).ToList());
				}
				return res;
			}
			finally
			{
				this.m_syncLock.ExitReadLock();
			}
		}

		/// <summary>
		/// Finds the entries in <see cref="XPJournalEntryCollection"/> which fullfil the given predicate
		/// </summary>
		/// <param name="a_mainFilterType">Type to search</param>
		/// <param name="a_func">Search predicate</param>
		public List<XPJournalEntry> Where(XPJournalMainFilterType a_mainFilterType, Func<XPJournalEntry, bool> a_func)
		{
			this.m_syncLock.EnterReadLock();
			try
			{
				return this.m_list[a_mainFilterType].Where(a_func).ToList();
			}
			finally
			{
				this.m_syncLock.ExitReadLock();
			}
		}
// =================================================================================================
// PROTECTED METHODS 
// =================================================================================================

// =================================================================================================
// PRIVATE METHODS 
// =================================================================================================

		/// This method should always be used when an entry was modified and the position of the entry
		/// in the <see cref="m_list"/> list could have changed.
		internal void InsertOrUpdateInCorrectOrderPosition(XPJournalEntry a_journalEntry)
		{
			XPJournalMainFilterType filterType = XPJournalFilterHelper.GetFilterType(a_journalEntry);

			this.m_syncLock.EnterWriteLock();
			try
			{
				// A known entry is removed first so that an update with a new start time moves it
				// instead of adding a duplicate.
				if(this.m_dict.ContainsKey(a_journalEntry.BaseEntry.Guid))
				{
					this.m_list[filterType].Remove(a_journalEntry);
				}

				// Here a binary search would perform better but a linear search was faster (because list is mostly sorted 
				// and the order isn't changing frequently) after running some performance analysis with historic data.
				// Note: default sorting with List.Sort() or calling FindIndex + Insert was significantly slower then the below code - although List elements are mostly sorted + by ref! :-(
				var firstIndexGreaterThanNewEntry = this.m_list[filterType].TakeWhile(a_entry => a_journalEntry.BaseEntry.TimeStarted <= a_entry.BaseEntry.TimeStarted).Count();

				this.m_list[filterType].Insert(firstIndexGreaterThanNewEntry, a_journalEntry);
				// The indexer overwrites an existing key, so a second insert of the same guid
				// never throws.
				this.m_dict[a_journalEntry.BaseEntry.Guid] = a_journalEntry;
			}
			finally
			{
				this.m_syncLock.ExitWriteLock();
			}

			// Raised for inserts and updates alike, outside the lock.
			OnAddedItems(a_journalEntry);
		}

		private void OnAddedItems(XPJournalEntry a_addedItem)
		{
			OnAddedItems(new[] { a_addedItem });
		}

		private void OnAddedItems(XPJournalEntry[] a_addedItems)
		{
			try
			{
				// Handler exceptions are traced and swallowed, so a faulty listener cannot undo a
				// change that has already been applied.
				this.ItemsAddedOrUpdated?.Invoke(this, a_addedItems);
			}
			catch(Exception exc)
			{
				XPLog.Journal.TRACE(exc);
			}
		}

		private void OnRemovedItems(XPJournalEntry a_remoedItem)
		{
			OnRemovedItems(new[] { a_remoedItem });
		}

		private void OnRemovedItems(XPJournalEntry[] a_removedItems)
		{
			try
			{
				this.ItemsRemoved?.Invoke(this, a_removedItems);
			}
			catch(Exception exc)
			{
				XPLog.Journal.TRACE(exc);
			}
		}

		/// IDisposable implementation
		public void Dispose()
		{
			if(m_disposed)
			{
				return;
			}
			
			// The flag is set before disposing the lock, so a second call returns at once; the
			// other methods do not check it.
			this.m_disposed = true;
			try
			{
				this.m_syncLock.Dispose();
			}
			catch
			{
			}
		}
	}
// ========================================================================================
}

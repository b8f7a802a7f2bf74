using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas.Journal;

namespace CALBEREL.XPhone.Model
{
	/// <summary>
	/// Caches journal contacts by the journal guids.
	/// </summary>
	internal class XPJournalContactCache
	{
		private readonly Dictionary<System.Guid, XPContact> m_cache;
		private readonly Func<JournalContact, XPContact> m_createXPContact;
		private readonly object m_sync = new object();

		internal XPJournalContactCache(Func<JournalContact, XPContact> a_createXPContact)
		{
			this.m_createXPContact = a_createXPContact;
			this.m_cache = new Dictionary<System.Guid, XPContact>();
		}

		internal List<XPContact> AddRange(List<JournalContact> a_journalContacts)
		{
			List<XPContact> correspondingXPtelContacts;

			lock(this.m_sync)
			{
				// Null input contacts are dropped, so the result can be shorter than the input.
				correspondingXPtelContacts = a_journalContacts
					.Select(DoAddOrUpdate)
					.Where(a_contact => a_contact != null)
					.ToList();
			}
			return correspondingXPtelContacts;
		}

		internal XPContact AddOrUpdate(JournalContact a_journalContact)
		{
			XPContact correspondingXPtelContact;

			lock(this.m_sync)
			{
				correspondingXPtelContact = DoAddOrUpdate(a_journalContact);
			}
			return correspondingXPtelContact;
		}

		/// <summary>
		/// Returns the XPContact for the given journal contact guid. If not in the cache - an dummy contact will be returned!
		/// (use this when a journal contact needs to be displayed but might not be in cache! E.g. a recently online contact could have been set offline by the server)
		/// </summary>
		internal XPContact GetValue(System.Guid a_contactGuid)
		{
			XPContact i_journalEntry;
			// An empty guid is not traced, because TryGetValue never creates a contact for it and
			// returns null.
			if(!TryGetValue(a_contactGuid, out i_journalEntry) && a_contactGuid != System.Guid.Empty)
			{
				XPLog.Journal.TRACE("No journal contact found for: {0}!", new object[] { a_contactGuid });
			}
			return i_journalEntry;
		}

		/// <summary>
		/// Returns the corresponding XPContact for the given journal contact guid<br/>
		/// If no corresponding JournalContact exists: a dummy contact is created and false is returned (null for an empty guid)
		/// </summary>
		internal bool TryGetValue(System.Guid a_contactGuid, out XPContact a_xpContact)
		{
			a_xpContact = null;
			bool found = false;

			lock(this.m_sync)
			{
				found = this.m_cache.TryGetValue(a_contactGuid, out a_xpContact);

				if(!found && a_contactGuid != System.Guid.Empty)
				{
					a_xpContact = CreateEmptyContact(a_contactGuid);
					m_cache[a_contactGuid] = a_xpContact;
				}
			}

			// False even though a_xpContact now holds a new dummy; only an empty guid leaves it
			// null.
			return found;
		}

		private XPContact DoAddOrUpdate(JournalContact a_journalContact)
		{
			if(a_journalContact == null)
			{
				return null;
			}

			XPContact correspondingXPtelContact = null;
			var found = false;

			if(this.m_cache.TryGetValue(a_journalContact.JournalGuid, out correspondingXPtelContact))
			{
				// The cached instance is updated in place, so objects already holding that contact
				// see the new data.
				correspondingXPtelContact.BaseContact = a_journalContact;
				found = true;
			}

			if(!found)
			{
				correspondingXPtelContact = this.m_createXPContact(a_journalContact);
				this.m_cache[a_journalContact.JournalGuid] = correspondingXPtelContact;
			}

			return correspondingXPtelContact;
		}

		private XPContact CreateEmptyContact(Guid a_guid)
		{
			var journalContact = new JournalContact(new Dictionary<string, object>())
			{
				JournalGuid = a_guid
			};
			return this.m_createXPContact.Invoke(journalContact);
		}
	}
}

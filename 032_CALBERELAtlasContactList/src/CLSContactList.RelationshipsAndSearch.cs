using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;

using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.ContactList.Wcf;
using CALBEREL.Atlas.Model;

using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.User;
using CALBEREL.Atlas.VDir.Contacts;

namespace CALBEREL.Atlas.ContactList
{
	public partial class CLSContactList : ATPropertyChangedBase, IDisposable, ICLContactListManagerCallbackContract, IVDCFactory, IVDCFactoryInfo
	{
		/// <summary>
		/// Determine if a user has access to another user.
		/// </summary>
		/// <param name="a_user">The user who would like to access</param>
		/// <param name="a_userObj">The user who should be accessed</param>
		/// <returns>Returns two lists. The first list contains the images that are not available. 
		/// The second one returns the prefix of the teams, which are not available.
		/// If there are no lists, then the image is free or the team has the prefix.</returns>
		public async Task<Tuple<List<string>, List<string>>> HasAccessToUser(ATUri a_user, ATUri a_userObj)
		{
			// Every failure is logged here and then rethrown with its original stack trace. A lost
			// connection surfaces as ServerNotAvailable before any server call is made.
			try
			{
				CltLog.TRACE("{0} has access to user {1}", new object[] { a_user, a_userObj });
				if (!ServerAccess.IsConnected)
					throw ATConnectionException.ServerNotAvailable();

				return await ServerAccess.Interface.HasAccessToUser(a_user, a_userObj).ContinueWithThreadPool();
			}
			catch (Exception e)
			{
				CltLog.ERROR(e);
				throw;
			}
		}

		/// <summary>
		/// Determine if a user has access to a line (endpoint).
		/// 
		/// This method will not consider any user restrictions concerning the users in a team
		/// you are in.
		/// It's important to handle this in the client side with method HasAccessToUser().
		/// </summary>
		/// <param name="a_user">The user who would like to access</param>
		/// <param name="a_lineObj">The user who should be accessed</param>
		/// <returns>Returns two lists. The first list contains the images that are not available. 
		/// The second one returns the prefix of the teams, which are not available.
		/// If there are no lists, then the image is free or the team has the prefix.</returns>
		public async Task<Tuple<List<string>, List<string>>> HasAccessToLine(ATUri a_user, ATUri a_lineObj)
		{
			try
			{
				CltLog.TRACE("{0} has access to line {1}", new object[] { a_user, a_lineObj });
				if (!ServerAccess.IsConnected)
					throw ATConnectionException.ServerNotAvailable();

				return await ServerAccess.Interface.HasAccessToLine(a_user, a_lineObj).ContinueWithThreadPool();
			}
			catch (Exception e)
			{
				CltLog.ERROR(e);
				throw;
			}
		}

		/// <summary>
		/// Returns the reason why a user sees the other user.
		/// Allows both direction: a_user looks at a_userObj and the other way round.
		/// 
		/// The dictionary result is: UserId1, "Reason why user sees userId2",
		/// UserId2, "Reason why user sees userId1".
		/// </summary>
		/// <param name="a_user1">The user who would like to access</param>
		/// <param name="a_user2">The user who should be accessed</param>
		/// <returns>key: User Id; value: Reason why user can see user 2. If there is no dictionary null will be returned.</returns>
		public async Task<Dictionary<string, string>> RelationshipDiagnostic(ATUri a_user1, ATUri a_user2)
		{
			try
			{
				CltLog.TRACE("Diagnostic user1 {0} and user2 {1}", new object[] { a_user1, a_user2 });
				if (!ServerAccess.IsConnected)
					throw ATConnectionException.ServerNotAvailable();
				// Clients older than this version report the server as not available, even when it
				// is connected.
				if (ServerAccess.ClientVersion < ATClientVersionInfo.Version_35)
					throw ATConnectionException.ServerNotAvailable();

				return await ServerAccess.Interface.RelationshipDiagnostic(a_user1, a_user2).ContinueWithThreadPool();
			}
			catch (Exception e)
			{
				CltLog.ERROR(e);
				throw;
			}
		}

		/// <summary>
		/// Sets relationship (visibility) for a given user for the logged on user.
		/// </summary>
		/// <param name="a_contactId">ID of the contact to change visibility.</param>
		/// <param name="a_relationship">Explicit relationship to assign to the specified user.</param>
		public async Task SetRelationshipAsync(ATUri a_contactId, ATUserRelationshipType a_relationship)
		{
			try
			{
				CltLog.TRACE("Set relationship of contact {0} to {1} for {2} / {3}", new object[] { a_contactId, a_relationship, UserId, ServerId });
				if (!ServerAccess.IsConnected)
					throw ATConnectionException.ServerNotAvailable();

				await ServerAccess.Interface.SetRelationship(a_contactId, a_relationship).ContinueWithThreadPool();
			}
			catch (Exception e)
			{
				CltLog.ERROR(e);
				throw;
			}
		}

		/// <summary>
		/// Sets relationship (visibility) for multiple users for the logged on user.
		/// This is mainly used for bulk operations like using CTI to leave all HG.
		/// </summary>
		/// <param name="a_contactIds">IDs of the contacts to change visibility.</param>
		/// <param name="a_relationship">Explicit relationship to assign to the specified users.</param>
		public async Task SetRelationshipMultipleAsync(HashSet<ATUri> a_contactIds, ATUserRelationshipType a_relationship)
		{
			// The null check runs outside the try block, so this exception is neither logged nor
			// wrapped.
			if (a_contactIds == null)
				throw new ArgumentNullException("a_contactIds");

			try
			{
				CltLog.TRACE("Set relationship of {0} contacts to {1} for {2} / {3}", new object[] { a_contactIds.Count, a_relationship, UserId, ServerId });
				if (!ServerAccess.IsConnected)
					throw ATConnectionException.ServerNotAvailable();

				await ServerAccess.Interface.SetRelationshipMultiple(a_contactIds, a_relationship).ContinueWithThreadPool();
			}
			catch (Exception e)
			{
				CltLog.ERROR(e);
				throw;
			}
		}

		/// <summary>
		/// Sets relationship (visibility) for given contacts for the logged on user.
		/// If user has relationship "removed", the relationship will then be reset to default.
		/// If user has relationship "default" or unknown, the call has no effect.
		/// </summary>
		/// <param name="a_contactId">ID of the user for the new "remove" relationship.</param>
		public async Task SetDefaultRelationshipAsync(ATUri a_contactId)
		{
			try
			{
				CltLog.TRACE("Set default relationship of contact {0} for {1} / {2}", new object[] { a_contactId, UserId, ServerId });
				if (!ServerAccess.IsConnected)
					throw ATConnectionException.ServerNotAvailable();
				
				await ServerAccess.Interface.SetDefaultRelationship(a_contactId).ContinueWithThreadPool();
			}
			catch (Exception e)
			{
				CltLog.ERROR(e);
				throw;
			}
		}

		/// <summary>
		/// Sets relationship (visibility) for given contacts for the logged on user.
		/// If one of the users have relationship "removed", the relationship will then be reset to default.
		/// Users with relationship "default" or unknown, will be ignored.
		/// </summary>
		/// <param name="a_contactIds">IDs of the users for the new "remove" relationship.</param>
		public async Task SetDefaultRelationshipMultipleAsync(HashSet<ATUri> a_contactIds)
		{
			if (a_contactIds == null)
				throw new ArgumentNullException("a_contactIds");

			try
			{
				CltLog.TRACE("Set default relationship of {0} contacts for {1} / {2}", new object[] { a_contactIds.Count, UserId, ServerId });
				if (!ServerAccess.IsConnected)
					throw ATConnectionException.ServerNotAvailable();

				await ServerAccess.Interface.SetDefaultRelationshipMultiple(a_contactIds).ContinueWithThreadPool();
			}
			catch (Exception e)
			{
				CltLog.ERROR(e);
				throw;
			}
		}
		
		/// <summary>
		/// update the known server groups based on idenfity provider
		/// </summary>
		/// <param name="a_knownAddedGroups">added groups from identity provider</param>
		/// <param name="a_knownRemovedGroups">removed groups from identity provider</param>
		public async Task SetKnownGroupsAsync(IList<Guid> a_knownAddedGroups, IList<Guid> a_knownRemovedGroups)
		{
			try
			{
				// Returns null when no groups are cached; in that case the method returns before
				// logging or contacting the server.
				var knownGroups = GetCurrentKnownServerGroups();
				if (knownGroups == null)
					return;

				// Additions are applied before removals, so a GUID that appears in both lists ends
				// up removed.
				foreach (var group in a_knownAddedGroups)
					knownGroups.Add(group);

				foreach (var group in a_knownRemovedGroups)
					knownGroups.Remove(group);

				var kgString = GetKnownServerGroupsAsString(knownGroups);

				CltLog.TRACE("SetKnownGroupsAsync for {0} / {1}: KnownGroupsString: {2}", new object[] { UserId, ServerId, kgString });

				if (!ServerAccess.IsConnected)
					throw ATConnectionException.ServerNotAvailable();

				// Older clients get nothing sent to the server. The merged set is still built and
				// logged, but it is never stored.
				if (ServerAccess.ClientVersion >= ATClientVersionInfo.Version_32)
				{
					CLSKnownServerGroupsChangedResult result = await ServerAccess.Interface.SetKnownServerGroupsChanged(kgString).ContinueWithThreadPool();
					await DoChangeKnownServerGroupsChanged(result).ContinueWithThreadPool();
				}
			}
			catch (Exception e)
			{
				CltLog.ERROR(e);
				throw;
			}
		}

		private SortedSet<Guid> GetCurrentKnownServerGroups()
		{
			// Null means "no groups known", while an empty set means "groups exist but no known
			// server groups are stored". Entries that cannot be parsed as GUIDs are skipped.
			if (Cache == null || Cache.Groups.Count == 0)
				return null;

			var result = new SortedSet<Guid>();

			if (String.IsNullOrEmpty(Cache.KnownServerGroups))
				return result;

			foreach (var guidString in Cache.KnownServerGroups.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				Guid guid;
				if (Guid.TryParse(guidString, out guid))
					result.Add(guid);				
			}

			return result;
		}

		/// <summary>
		/// Joins the GUIDs with ';', the separator GetCurrentKnownServerGroups splits on. The
		/// SortedSet makes the output order stable, for example "a…;b…".
		/// </summary>
		private string GetKnownServerGroupsAsString(SortedSet<Guid> a_groups)
		{
			string result = "";

			foreach (Guid id in a_groups)
			{
				if (result.Length > 0)
					result += ";";

				result += id;
			}

			return result;
		}

		/// <summary>
		/// Indicates whether the callback object is connected
		/// </summary>
		public bool IsServerConnected
		{
			get
			{
                // Any failure is logged and reported as "not connected" instead of being thrown.
                try
                {
                    CltLog.TRACE("Check if server connected for {0} / {1}", new object[] { UserId, ServerId });
                    return ServerAccess.IsConnected;
                }
                catch (Exception e)
                {
                    CltLog.ERROR(e);
                    return false;
                }
			}
		}

		/// <summary>
		/// the client version
		/// </summary>
		public ATClientVersionInfo ClientVersion
		{
			get
			{
                try
                {
                    return ServerAccess.ClientVersion;
                }
                catch (Exception e)
                {
                    // A failure here falls back to the lowest client version, so any version
                    // checks built on it take the most limited path.
                    CltLog.ERROR(e);

                    // if client is null get the minimalist client version
                    return ATClientVersionInfo.Version_1;
                }
                
			}
		}
		public IList<CLSGroup> GetVisibleGroupsForContactList()
		{
			var groups = GetGroupsMergedWithServerGroups();

			if (Cache.HiddenServerGroupsInContactList != null)
				return groups.Where(a_group => !Cache.HiddenServerGroupsInContactList.Contains(a_group.Id)).ToList();

			return groups.ToList();
		}

		public IList<CLSGroup> GetVisibleGroupsForTeamPanel()
		{
			var groups = GetGroupsMergedWithServerGroups();

			if (Cache.HiddenServerGroupsInTeamPanel != null)
				return groups.Where(a_group => !Cache.HiddenServerGroupsInTeamPanel.Contains(a_group.Id)).ToList();

			return groups.ToList();
		}

		public IList<CLSGroup> GetAllMergedGroups()
		{
			return GetGroupsMergedWithServerGroups().ToList();
		}

		private IEnumerable<CLSGroup> GetGroupsMergedWithServerGroups()
		{
			// remove duplicates that have the same user group
			var serverGroupsWithUserGroup = new HashSet<Guid>(Groups.Where(a_group => a_group.ViewReference != Guid.Empty).Select(a_group => a_group.ViewReference));
			return Groups.Where(a_group => !a_group.Features.HasFlag(CLSGroup.Feature.IsSharedServerGroup) || !serverGroupsWithUserGroup.Contains(a_group.Id));
		}

		#region searching contacts

		/// <summary>
		/// Shared search core: yields contacts in the order the caller supplies them and stops once
		/// the size limit is reached. A null contact list or a null filter yields the shared empty
		/// result rather than throwing.
		/// </summary>
		private static IReadOnlyList<CLSContact> DoSearch(IEnumerable<CLSContact> a_contacts, VDCRequest a_request, Func<CLSContact, bool> a_filter)
		{
			if (a_contacts == null || a_filter == null)
				return m_emptySearchResult;

			// The list is only allocated on the first match, so a search with no hits allocates
			// nothing and returns the shared empty result.
			List<CLSContact> result = null;
			// A missing request and a SizeLimit of zero or below both mean "no limit". For
			// example, SizeLimit 0 becomes int.MaxValue, while SizeLimit 1 stops after the first
			// match.
			var maxResults = a_request?.SizeLimit ?? int.MaxValue;
			if (maxResults <= 0)
				maxResults = int.MaxValue;

			foreach (var contact in a_contacts)
			{
				if (!a_filter(contact))
					continue;

				if(result == null)
					result = new List<CLSContact>();
				result.Add(contact);
				if (result.Count >= maxResults)
					break;
			}
			return result ?? m_emptySearchResult;
		}

		internal IReadOnlyList<CLSContact> SearchFullText(string a_filter, VDCRequest a_request, HashSet<Guid> a_searchOnlyInThisGroups)
		{
			var groups = a_searchOnlyInThisGroups;
			// A null or empty group set is passed on unchanged. Otherwise the set is copied, so
			// that adding each group's user-view reference never changes the caller's set.
			if (a_searchOnlyInThisGroups != null && a_searchOnlyInThisGroups.Count > 0)
			{
				// add the user view of the server groups to freshly allocated sets
				groups = new HashSet<Guid>();
				foreach (var group in a_searchOnlyInThisGroups)
				{
					groups.Add(group);
					var serverGroup = GetGroupFromCache(group);
					if (serverGroup != null && serverGroup.ViewReference != Guid.Empty)
						groups.Add(serverGroup.ViewReference);
				}
			}

			var filter = new CLSExtensions.FulltextFilter(a_filter);
			// The sorted list and the search indexes are built lazily and shared, so every read of
			// them happens under m_syncRoot.
			lock (m_syncRoot)
			{
				return DoSearch(CacheSortedContacts, a_request, contact => contact.MatchGroup(groups) && contact.MatchFullText(filter, a_request?.SearchFields));
			}
		}

		#region different search methods for certain fields
		
		/// <summary>
		/// Must run whenever the cached contacts change; otherwise the indexes and the sorted list
		/// keep serving stale entries.
		/// </summary>
		private void ResetSearchCache()
		{
			m_searchCacheXmpp = null;
			m_searchCacheMailto = null;
			m_searchCacheSip = null;
			m_searchCacheIM = null;
			m_searchCacheTel = null;
			m_sortedContacts = null;
		}

		private string CreateSortString(CLSContact a_contact)
		{
			try
			{
				if (a_contact != null)
					return (FuncCreateSortString?.Invoke(a_contact));
			}
			catch
			{
			}

			// If no sort function is set or it throws, this fixed string is returned so that the
			// contact still gets a sort key.
			return "XXXXXXXXXXXXXXXXXXXXXXXXXXX";
		}

		/// <summary>
		/// The sorted snapshot is built on first use and is dropped by ResetSearchCache.
		/// </summary>
		private IReadOnlyList<CLSContact> CacheSortedContacts
		{
			get
			{
				var sorted = m_sortedContacts;
				if (sorted != null)
					return sorted;

				var list = Cache.Contacts.Values.ToList();
				list.Sort(new ContactComparer(CreateSortString, Cache.GroupOrder));
				m_sortedContacts = list;
				return list;
			}
		}

		/// <summary>
		/// Builds an index from URI to contacts over the given data fields on first use and keeps
		/// it in the caller's field until ResetSearchCache clears it. Duplicate values across
		/// fields or across contacts gather into one list, and each contact appears in a list only
		/// once. Contacts are visited in sorted order, so every list keeps the CacheSortedContacts
		/// order.
		/// </summary>
		private IReadOnlyList<CLSContact> SearchWithCache(ATUri a_uri, ref Dictionary<ATUri, List<CLSContact>> a_cache, Func<CLSContact, ATUri, bool> a_verifyMatch, params string[] a_cacheFields)
		{
			if (ATUri.IsUriNullOrEmpty(a_uri))
				return m_emptySearchResult;

			var cache = a_cache;

			if (cache == null)
			{
				cache = new Dictionary<ATUri, List<CLSContact>>();
				foreach (var contact in CacheSortedContacts)
				{
					foreach (var field in a_cacheFields)
					{
						var value = contact.GetData(field).TryGetValueOrDefault<ATUri>((ATUri)null);
						// Invalid or empty values are left out of the index, so they can never be
						// matched.
						if (!ATUri.IsUriValidAndNotEmpty(value, default(ATUri.UriKind), true))
							continue;

						List<CLSContact> contacts;
						if (cache.TryGetValue(value, out contacts))
						{
							if (!contacts.Contains(contact))
								contacts.Add(contact);
						}
						else
							cache.Add(value, new List<CLSContact> { contact });
					}
				}
			}

			// The index is written back through the ref parameter only after it is fully built.
			a_cache = cache;

			List<CLSContact> list;

			cache.TryGetValue(a_uri, out list);

			return list ?? m_emptySearchResult;
		}

		// search contacts, an empty uri returns all
		internal IReadOnlyList<CLSContact> SearchValue(ATUri a_uri, VDCRequest a_request, HashSet<Guid> a_searchOnlyInThisGroups)
		{
			lock (m_syncRoot)
			{
				// An empty URI returns every cached contact, limited to the given groups when a
				// non-empty group set is passed. This path ignores the request's SizeLimit and
				// always returns a fresh copy.
				if (a_uri == ATUri.Empty)
				{
					return (a_searchOnlyInThisGroups == null || a_searchOnlyInThisGroups.Count == 0)
						? new List<CLSContact>(CacheSortedContacts)
						: new List<CLSContact>(CacheSortedContacts.Where(contact => contact.MatchGroup(a_searchOnlyInThisGroups)));
				}

				if (a_request?.MatchMode.HasFlag(VDCMatchMode.IMAddress) == true)
				{
					switch (a_uri.SchemeKind)
					{
						case ATUri.UriKind.Mailto:
						case ATUri.UriKind.XMPP:
						case ATUri.UriKind.Sip:
						case ATUri.UriKind.Sip_Secure:
							// In IM matching mode, mail, SIP and XMPP addresses are all looked up
							// in the IM index under their XMPP form. If the conversion gives no
							// result, the URI is used as it stands.
							a_uri = a_uri.TryConvert(ATUri.UriKind.XMPP, null).Item2 ?? a_uri;
							return SearchWithCache(a_uri, ref m_searchCacheIM, (contact, uri) => contact.MatchIM(uri.Value), "imAddress").Where(contact => contact.MatchGroup(a_searchOnlyInThisGroups)).ToList();
						default:
							return m_emptySearchResult;
					}
				}

				switch (a_uri.SchemeKind)
				{
					case ATUri.UriKind.Tel:
						return SearchTelValue(a_uri.Value, a_request, a_searchOnlyInThisGroups);
					case ATUri.UriKind.VDir:
						// Only contact keys that contain this adapter's DN are searched; any other
						// key returns the empty result without scanning.
						return !string.IsNullOrEmpty(a_uri.Value) && a_uri.Value.Contains(CLSAdapter.Instance.AdapterDN)
							? CacheSortedContacts.Where(contact => contact.MatchGroup(a_searchOnlyInThisGroups) && contact.MatchDN(a_uri.Value)).ToList()
							: m_emptySearchResult;
					case ATUri.UriKind.Mailto:
						// The index narrows the candidates by address. The second MatchEmail call
						// then restricts the hits to the request's search fields.
						return SearchWithCache(a_uri, ref m_searchCacheMailto, (contact, uri) => contact.MatchEmail(uri.Value, null), VDCFields.EMailFieldNames).Where(contact => contact.MatchGroup(a_searchOnlyInThisGroups) && contact.MatchEmail(a_uri.Value, a_request?.SearchFields)).ToList();
					case ATUri.UriKind.XMPP:
						return SearchWithCache(a_uri, ref m_searchCacheXmpp, (contact, uri) => contact.MatchXMPP(uri.Value), "xmppAccount", "xmppAddress").Where(contact => contact.MatchGroup(a_searchOnlyInThisGroups)).ToList();
					case ATUri.UriKind.Sip:
					case ATUri.UriKind.Sip_Secure:
						return SearchWithCache(a_uri, ref m_searchCacheSip, (contact, uri) => contact.MatchSIP(uri.Value), "sipAddress").Where(contact => contact.MatchGroup(a_searchOnlyInThisGroups)).ToList();
					case ATUri.UriKind.UserGuid:
						{
							var guid = a_uri.ToUserGuid();
							// A user GUID maps directly onto the contact dictionary key, so no
							// index is needed here.
							if (Cache.Contacts.TryGetValue(guid.Guid, out var contact) && contact.MatchGroup(a_searchOnlyInThisGroups)) // search by using the guid is fast
								return new List<CLSContact> { contact };
						}
						break;
				}

				return m_emptySearchResult;
			}
		}
		
		public CLSContact FindFirst(ATUri a_uri, VDCMatchMode a_matchMode = VDCMatchMode.Default)
		{
			return SearchValue(a_uri, new VDCRequest { SizeLimit = 1, MatchMode = a_matchMode}, null).FirstOrDefault();
		}
		#endregion
		#endregion
	}
}

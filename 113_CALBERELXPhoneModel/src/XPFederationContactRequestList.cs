/*
 * Keeps a lock-guarded, sorted observable list of federation contact requests paired with their
 * group, together with observable sets of groups that have more entries to load and groups that
 * are loading. A group with no requests is shown by a placeholder tuple whose request is null, so
 * the list starts with one placeholder for Unprocessed and one for Processed. The federation
 * component changes the list through AddSortedOrUpdate, Remove, SetHasMoreEntries, SetIsLoading
 * and Clear, each running under the same lock. RequestComparer decides the order: Unprocessed
 * before Processed, then by request id or display name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using CALBEREL.Atlas.Federation;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;

namespace CALBEREL.XPhone.Model
{
	public class XPFederationContactRequestsList : ATPropertyChangedBase
	{
		/// <summary>
		/// Reference to federation component
		/// </summary>
		private readonly XPComponentFederation             m_component;
		/// <summary>
		/// Groups for which more requests can still be loaded; exposed read-only through
		/// HasMoreGroups.
		/// </summary>
		private readonly ATObservableCollection<XPFederationGroup> m_hasMoreGroups = new ATObservableCollection<XPFederationGroup>();

		/// <summary>
		/// Groups with a load in progress; exposed read-only through IsInLoadingGroups and changed
		/// by LoadMoreEntriesAsync and SetIsLoading.
		/// </summary>
		private readonly ATObservableCollection<XPFederationGroup> m_inLoadingGroups
			= new ATObservableCollection<XPFederationGroup>();

		/// <summary>
		/// Lock that serializes every change to the three collections through SyncAction.
		/// </summary>
		private readonly object                            m_syncLock = new object();

		private readonly RequestComparer m_processedRequestComparer;

		internal XPFederationContactRequestsList(XPComponentFederation a_federation)
		{
			m_processedRequestComparer = new RequestComparer();
			m_component = a_federation ?? throw new ArgumentNullException(nameof(a_federation) + " in " + nameof(XPFederationContactRequestsList));
			m_requests = new ATObservableCollection<Tuple<XPFederationGroup, XPFederationContactRequest>>();
			Requests = new ATReadOnlyObservableCollection<Tuple<XPFederationGroup, XPFederationContactRequest>>(m_requests);
			m_requests.Add(new Tuple<XPFederationGroup, XPFederationContactRequest>(XPFederationGroup.Unprocessed, null));
			m_requests.Add(new Tuple<XPFederationGroup, XPFederationContactRequest>(XPFederationGroup.Processed, null));
			HasMoreGroups = new ATReadOnlyObservableCollection<XPFederationGroup>(m_hasMoreGroups);
			IsInLoadingGroups = new ATReadOnlyObservableCollection<XPFederationGroup>(m_inLoadingGroups);
		}

		public ATReadOnlyObservableCollection<Tuple<XPFederationGroup, XPFederationContactRequest>> Requests { get; private set; }

		public ATReadOnlyObservableCollection<XPFederationGroup> HasMoreGroups { get; private set; }

		public ATReadOnlyObservableCollection<XPFederationGroup> IsInLoadingGroups { get; private set; }

		public static readonly ATPropertyInfo RequestsProperty     = ATPropertyInfo.Create<XPFederationContactRequestsList>(cc => cc.Requests, false);

		private readonly ATObservableCollection<Tuple<XPFederationGroup, XPFederationContactRequest>> m_requests;

		public Task LoadMoreEntriesAsync(XPFederationGroup a_group)
		{
			try
			{
				// Marks the group as loading before the component is asked to load it; the
				// Contains check keeps each group in the set at most once.
				SyncAction(() =>
				{
					if (!m_inLoadingGroups.Contains(a_group))
					{
						m_inLoadingGroups.Add(a_group);
					}
				});

				return m_component.LoadContactRequestsAsync(a_group);
			}
			catch (Exception ex)
			{
				XPLog.Federation.ERROR(ex);
				return Task.FromResult(false);
			}
			finally
			{

				SyncAction(() =>
				{
					if (m_inLoadingGroups.Contains(a_group))
					{
						m_inLoadingGroups.Remove(a_group);
					}
				});
			}
		}

		private void SyncAction(Action a_exe)
		{
			lock (m_syncLock)
			{
				a_exe();
			}
		}

		private T SyncAction<T>(Func<T> a_exe)
		{
			lock (m_syncLock)
			{
				return a_exe();
			}
		}

		/// <summary>
		/// Adds a federation contact request to the request list. It is inserted at its sorted position.
		/// 
		/// When the request list already contains the request, this request will be updated.
		/// 
		/// Groups: 
		/// Unprocessed: new (sorted by request id descending)
		/// Processed: stored, deleted, rejected (sorted by display name)
		/// </summary>
		/// <param name="a_request">The request to add or update</param>
		/// <param name="a_group">Group in which the request should be inserted or updated</param>
		/// <returns>True if successful</returns>
		internal bool AddSortedOrUpdate(XPFederationContactRequest a_request, XPFederationGroup a_group)
		{
			return SyncAction(() =>
			{
				if (a_request != null)
				{
					// Entries are matched by ContactRequestId, so an update arrives as a different
					// object and replaces the stored one; placeholders with a null request never
					// match.
					var preObj = m_requests.FirstOrDefault(x => x.Item2?.ContactRequestId.Equals(a_request.ContactRequestId) ?? false);
					if (preObj != null)
					{
						//If State of contactRequest got advanced outside the loaded group
						if (preObj.Item2?.State > a_request.State)
						{
							// An update whose state is earlier than the stored one is dropped and
							// reported as false, so a stale reload cannot move a request back,
							// e.g. from Processed to Unprocessed.
							return false;
						}

						m_requests.Remove(preObj);
						// When the request moves to another group and was the last entry of its
						// old group, a placeholder is appended so the old group stays present.
						if (preObj.Item1 != a_group && m_requests.All(x => x.Item1 != preObj.Item1))
						{
							m_requests.Add(new Tuple<XPFederationGroup, XPFederationContactRequest>(preObj.Item1, null));
						}
					}

					// The target group's placeholder is removed before the real request is
					// inserted, so a group never shows a placeholder beside real entries.
					if (m_requests.Any(x => x.Item1 == a_group && x.Item2 == null))
					{
						// Already loaded group currently empty
						m_requests.Remove(m_requests.FirstOrDefault(x => x.Item1 == a_group && x.Item2 == null));
					}
				}

				// With a null request nothing above runs, and a placeholder for the group is
				// inserted instead.
				return m_requests.TryAddSorted(new Tuple<XPFederationGroup, XPFederationContactRequest>(a_group, a_request), m_processedRequestComparer);
			});
		}

		internal bool Remove(XPFederationContactRequest a_request)
		{
			if (a_request == null)
			{
				return false;
			}

			return SyncAction(() =>
			{
				var request = m_requests.FirstOrDefault(x => x.Item2?.ContactRequestId == a_request.ContactRequestId);
				if (request == null)
				{
					return false;
				}
				m_requests.Remove(request);
				// Removing the last entry of a group inserts a placeholder for it in sorted
				// position.
				if (m_requests.Count(x => x.Item1 == request.Item1) == 0)
				{
					//Placeholder
					m_requests.TryAddSorted(new Tuple<XPFederationGroup, XPFederationContactRequest>(request.Item1, null), m_processedRequestComparer);
				}

				return true;
			});
		}

		internal void SetHasMoreEntries(XPFederationGroup a_group, bool a_hasMore)
		{
			SyncAction(() =>
			{
				// Adds or removes the group so that it appears in the set at most once.
				if (a_hasMore)
				{
					if (!m_hasMoreGroups.Contains(a_group))
					{
						m_hasMoreGroups.Add(a_group);
					}
				}
				else
				{
					if (m_hasMoreGroups.Contains(a_group))
					{
						m_hasMoreGroups.Remove(a_group);
					}
				}
			});
		}

		internal void SetIsLoading(XPFederationGroup a_group, bool a_isLoading)
		{
			SyncAction(() =>
			{
				if (a_isLoading)
				{
					if (!m_inLoadingGroups.Contains(a_group))
					{
						m_inLoadingGroups.Add(a_group);
					}
				}
				else
				{
					if (m_inLoadingGroups.Contains(a_group))
					{
						m_inLoadingGroups.Remove(a_group);
					}
				}
			});
		}

		internal void Clear()
		{
			SyncAction(() =>
			{
				m_requests?.Clear();
				m_hasMoreGroups?.Clear();
				m_inLoadingGroups?.Clear();
			});
		}
	}

	/// <summary>
	/// Sort order for the request list: group first, then entries without a contact last, then by
	/// id or display name.
	/// </summary>
	internal class RequestComparer : IComparer<Tuple<XPFederationGroup, XPFederationContactRequest>>
	{
		public int Compare(Tuple<XPFederationGroup, XPFederationContactRequest> x, Tuple<XPFederationGroup, XPFederationContactRequest> y)
		{
			if (ReferenceEquals(x, y))
			{
				return 0;
			}
			if (x.Item1 != y.Item1)
			{
				// Unprocessed entries always sort before Processed ones, whatever their contents.
				return x.Item1 == XPFederationGroup.Unprocessed ? -1 : 1;
			}
			// Entries without a contact, such as placeholders, sort after real requests of the
			// same group.
			if (x?.Item2?.Contact == null)
			{
				return 1;
			}
			if (y?.Item2?.Contact == null)
			{
				return -1;
			}
			if (x?.Item2?.ContactRequestId == y?.Item2?.ContactRequestId)
			{
				return 0;
			}
			//Sortierung unbearbeitet -> Höchste Request-Id zuerst
			if (x.Item1 == XPFederationGroup.Unprocessed && y.Item1 == XPFederationGroup.Unprocessed)
			{
				// Reversed comparison puts the highest id first: ids 5 and 9 give 9, then 5.
				return y.Item2.ContactRequestId.CompareTo(x.Item2.ContactRequestId);
			}
			//Sortierung bearbeitet -> Alphabetisch nach Anzeigename
			return string.Compare(x?.Item2.Contact.DisplayName, y?.Item2.Contact.DisplayName, StringComparison.Ordinal);
		}
	}
}

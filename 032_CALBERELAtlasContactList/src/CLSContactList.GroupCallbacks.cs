using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.ContactList.Wcf;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Contacts;
using Unity;

namespace CALBEREL.Atlas.ContactList
{
	public partial class CLSContactList : ATPropertyChangedBase, IDisposable, ICLContactListManagerCallbackContract, IVDCFactory, IVDCFactoryInfo
	{
		#region Implement ICLContactListManagerCallbackContract

		/// <summary>
		/// Event is fired by server to the client to update the current client timestamp. Or to get new full sync data.
		/// </summary>
		public void OnGetAll(CLSFullSyncData a_data)
		{
			try
			{
				if (a_data != null)
				{
					CltLog.TRACE("Event \'OnGetAll\' from server for {0} / {1}", new object[] { UserId, ServerId });
					DoGetAll(a_data);
				}
				else
				{
					// A null payload means the server wants the client to fetch everything itself;
					// older client versions skip this and the event is ignored.
					if(ServerAccess.ClientVersion >= ATClientVersionInfo.Version_13)
					{
						// Get new full sync result if full sync data is null.
						CltLog.TRACE("Event \'OnGetAll\' from server for {0} / {1}. Start task to get all.", new object[] { UserId, ServerId });

						// The reload runs on a thread pool task so the callback returns at once;
						// it waits for the version check to finish before calling the server.
						Task.Run(async () =>
							{
								await ServerAccess.ClientVersionChecked.ConfigureAwait(false);
								await GetAllAsync(false).ContinueWithThreadPool(false);
							});
					}
				}
			}
			catch (Exception ex)
			{
				CltLog.ERROR("Event \'OnGetAll\': Exception \'{0}\'", new object[] { ex });
			}
		}


		/// <summary>
		/// Adds a group client side.
		/// </summary>
		private async Task DoAddGroup(CLSAddGroupResult a_param)
		{
			try
			{
				if (a_param == null)
					throw new ArgumentNullException(nameof(a_param));

				string serverTimestampResult = a_param.ServerTimestamp;
				string serverTimestampExpected = a_param.ServerTimestampPrev;
				CLSGroup group = a_param.AddedGroup;
				List<Guid> groupOrder = a_param.GroupOrder;
				List<Guid> teamGroupOrder = a_param.TeamGroupOrder;

				// An empty timestamp is accepted; it only skips advancing the cache timestamp,
				// while null is rejected.
				if (serverTimestampResult == null)
					throw new ArgumentException("a_serverTimestamp");
				if (group == null)
					throw new ArgumentException("a_group");
				if (groupOrder == null)
					throw new ArgumentException("a_newGroupOrder");

				CltLog.TRACE("DoAddGroup for {0} / {1}, group {2} / {3}, timestamp {4} / {5}", new object[] { UserId, ServerId, group.Id, group.Name, serverTimestampResult, serverTimestampExpected });

                CltLog.TRACE($"DoAddGroup: {group}");

                bool serverTimestampResultConflict = false;
				string currentTimestamp = string.Empty;
				int contactsCount = 0;
				int groupsCount = 0;

				lock (m_syncRoot)
				{
					// The update delegate assigns the incoming group object rather than mutating
					// the cached one, so the server's data wins except for the expansion flag the
					// client keeps itself.
					Cache.Groups.AddOrUpdate(group.Id, group, (k, oldValue) =>
					{
						// Preserve expansion state stored in the client.
						group.IsExpanded = oldValue.IsExpanded;
						return group;

					});
					Cache.GroupOrder = groupOrder;
					Cache.TeamGroupOrder = teamGroupOrder;

					// Duplicates are removed before the rebuild, so a repeated id lists its group once.
					Cache.RemoveGroupOrderDuplicates();

					// Always refresh from cache
					Groups.Clear();
					AddToInternalGroupsFromCache();

					currentTimestamp = Cache.Timestamp;

					// Check for conflict
					serverTimestampResultConflict = serverTimestampExpected != currentTimestamp;

					// Correct time
					if (!string.IsNullOrEmpty(serverTimestampResult) && !serverTimestampResultConflict)
						Cache.Timestamp = serverTimestampResult;

					// The counts are read inside the lock so the trace shows a consistent
					// snapshot.
					contactsCount = Cache.Contacts.Count;
					groupsCount = Cache.Groups.Count;
				}

				CltLog.TRACE("DoAddGroup: Fire CacheChanged for {0} / {1}, {2} contacts {3} groups in cache", new object[] { UserId, ServerId, contactsCount, groupsCount });

				RaiseCacheChanged();
				CheckForRaiseGroupsChanged();

				// The full reload runs outside the lock and after the change events, so listeners
				// first see the partial update and then the reloaded state.
				if (serverTimestampResultConflict)
				{
					CltLog.TRACE("DoAddGroup, client timestamp {0} != {1} -> call GetAllAsync", new object[] { currentTimestamp, serverTimestampExpected });

					await GetAllAsync(false).ContinueWithThreadPool(false);
				}
			}
			catch (Exception ex)
			{
				CltLog.ERROR("DoAddGroup: Exception \'{0}\'", new object[] { ex });
				// The exception is rethrown after logging so the event handler can record it as
				// well.
				throw;
			}
		}


		/// <summary>
		/// Event is fired by server to the client to update a newly added group on the client.
		/// Tuple consists of timestamp before change, timestamp after change, new group, order of groups for which calling user has contacts.
		/// </summary>
		public async void OnAddGroup(Tuple<string, string, CLSGroup, List<Guid>> a_param)
		{
			try
			{
				CltLog.TRACE("Event \'OnAddGroup\' from server for {0} / {1}", new object[] { UserId, ServerId });

				// The tuple is wrapped in the newer result type; that type supplies the team group
				// order, which this older callback does not send.
				await DoAddGroup(new CLSAddGroupResult(a_param)).ContinueWithThreadPool(false);
			}
			catch (Exception ex)
			{
				CltLog.ERROR(ex);
			}
		}

		/// <summary>
		/// Event is fired by server to the client to update a newly added group on the client.
		/// Tuple consists of timestamp before change, timestamp after change, new group, order of groups for which calling user has contacts,
		/// order of groups for which team has contacts
		/// </summary>
		public async void OnAddGroup2(CLSAddGroupResult a_param)
		{
			try
			{
				CltLog.TRACE("Event \'OnAddGroup2\' from server for {0} / {1}", new object[] { UserId, ServerId });

				await DoAddGroup(a_param).ContinueWithThreadPool(false);
			}
			catch (Exception ex)
			{
				CltLog.ERROR(ex);
			}
		}


		/// <summary>
		/// Moves a group client side.
		/// </summary>
		private async Task DoMoveGroup(Tuple<string, string, List<Guid>> a_param, bool a_isTeamGroupOrder = false)
		{
			try
			{
				if (a_param == null)
					throw new ArgumentNullException(nameof(a_param));

				string serverTimestampResult = a_param.Item1;
				string serverTimestampExpected = a_param.Item2;
				List<Guid> groupOrder = a_param.Item3;

				if (serverTimestampResult == null)
					throw new ArgumentException("a_serverTimestamp");
				if (groupOrder == null)
					throw new ArgumentException("a_newGroupOrder");

				CltLog.TRACE("DoMoveGroup for {0} / {1}, {2} groups, timestamp {3} / {4}", new object[] { UserId, ServerId, groupOrder.Count, serverTimestampResult, serverTimestampExpected });

				bool serverTimestampResultConflict = false;
				string currentTimestamp = string.Empty;
				int contactsCount = 0;
				int groupsCount = 0;

				lock (m_syncRoot)
				{
					// Only one of the two orders is replaced; the flag chooses between the user's
					// own order and the team order.
					if (!a_isTeamGroupOrder)
						Cache.GroupOrder = groupOrder;
					else
						Cache.TeamGroupOrder = groupOrder;

					Cache.RemoveGroupOrderDuplicates();

					// Always refresh from cache
					Groups.Clear();
					AddToInternalGroupsFromCache();

					currentTimestamp = Cache.Timestamp;

					// Check for conflict
					serverTimestampResultConflict = serverTimestampExpected != currentTimestamp;
					// Correct time
					if (!string.IsNullOrEmpty(serverTimestampResult) && !serverTimestampResultConflict)
						Cache.Timestamp = serverTimestampResult;

					contactsCount = Cache.Contacts.Count;
					groupsCount = Cache.Groups.Count;
				}

				CltLog.TRACE("DoMoveGroup: Fire CacheChanged for {0} / {1}, {2} contacts {3} groups in cache", new object[] { UserId, ServerId, contactsCount, groupsCount });

				RaiseCacheChanged();

				if (serverTimestampResultConflict)
				{
					CltLog.TRACE("DoMoveGroup: client timestamp {0} != {1} -> call GetAllAsync", new object[] { currentTimestamp, serverTimestampExpected });
					await GetAllAsync(false).ContinueWithThreadPool(false);
				}
			}
			catch (Exception ex)
			{
				CltLog.ERROR("DoMoveGroup: Exception \'{0}\'", new object[] { ex });
				throw;
			}
		}


		/// <summary>
		/// Event is fired by server to the client to update an existing group (that has been moved) on the client.
		/// Tuple consists of timestamp before change, timestamp after change, order of groups for which calling user has contacts 
		/// </summary>
		public async void OnMoveGroup(Tuple<string, string, List<Guid>> a_param)
		{
			try
			{
				CltLog.TRACE("Event \'OnMoveGroup\' from server for {0} / {1}", new object[] { UserId, ServerId });

				await DoMoveGroup(a_param, false).ContinueWithThreadPool(false);
			}
			catch (Exception ex)
			{
				CltLog.ERROR(ex);
			}
		}

		/// <summary>
		/// Event is fired by server to the client to update an existing group (that has been moved) on the client.
		/// Tuple consists of timestamp before change, timestamp after change, order of groups for which calling user has contacts 
		/// </summary>
		public async void OnMoveTeamGroup(Tuple<string, string, List<Guid>> a_param)
		{
			try
			{

                CltLog.TRACE("Event \'OnMoveGroup\' from server for {0} / {1}", new object[] { UserId, ServerId });

				await DoMoveGroup(a_param, true).ContinueWithThreadPool(false);
			}
			catch (Exception ex)
			{
				CltLog.ERROR(ex);
			}
		}


		/// <summary>
		/// Remove a group client side.
		/// </summary>
		private async Task DoRemoveGroup(CLSRemoveGroupResult a_param)
		{
			try
			{
				if (a_param == null)
					throw new ArgumentNullException(nameof(a_param));

				string serverTimestampResult = a_param.ServerTimestamp;
				string serverTimestampExpected = a_param.ServerTimestampPrev;
				Guid removedGroupId = a_param.RemovedGroup;
				List<Guid> groupOrder = a_param.GroupOrder;
				List<Guid> teamGroupOrder = a_param.TeamGroupOrder;

					// The team group order is not checked for null and is stored as given.
					if (serverTimestampResult == null)
					throw new ArgumentException("a_serverTimestamp");
				if (groupOrder == null)
					throw new ArgumentException("a_newGroupOrder");

				CltLog.TRACE("DoRemoveGroup for {0} / {1}, group {2}, timestamp {3} / {4}", new object[] { UserId, ServerId, removedGroupId, serverTimestampResult, serverTimestampExpected });

				int removedContactsCount = 0;
				bool serverTimestampResultConflict = false;
				string currentTimestamp = string.Empty;
				int contactsCount = 0;
				int groupsCount = 0;

				lock (m_syncRoot)
				{
					Cache.GroupOrder = groupOrder;
					Cache.TeamGroupOrder = teamGroupOrder;

					CLSGroup dummy;
					// The group is removed from the application list only when it was actually
					// present in the cache; an unknown id leaves both lists untouched but the
					// timestamp check still runs.
					if (Cache.Groups.TryRemove(removedGroupId, out dummy))
						// Update application-facing list
						Groups.Remove(dummy);

					List<Guid> contactIdsToRemove = new List<Guid>();

					// Contacts left without any group are collected first and removed in a second
					// pass, so the dictionary being enumerated is not changed inside the loop. For
					// example, a contact in groups A and B survives removal of A, while a contact
					// only in A is dropped.
					foreach (CLSContact contact in Cache.Contacts.Values)
					{
						contact.GroupIds.Remove(removedGroupId);
						if (!contact.GroupIds.Any())
							contactIdsToRemove.Add(contact.Id);
					}

					foreach (Guid contactId in contactIdsToRemove)
					{
						CLSContact contact;
						if (Cache.Contacts.TryRemove(contactId, out contact))
							removedContactsCount++;
					}

					Cache.RemoveGroupOrderDuplicates();

					currentTimestamp = Cache.Timestamp;

					// Check for conflict
					serverTimestampResultConflict = serverTimestampExpected != currentTimestamp;
					// Correct time if this remove group does not conflict anymore
					if (!string.IsNullOrEmpty(serverTimestampResult) && !serverTimestampResultConflict)
						Cache.Timestamp = serverTimestampResult;

					contactsCount = Cache.Contacts.Count;
					groupsCount = Cache.Groups.Count;
				}

				CltLog.TRACE("DoRemoveGroup: {0} contacts removed, fire CacheChanged for {1} / {2}, {3} contacts {4} groups in cache", new object[] { removedContactsCount, UserId, ServerId, contactsCount, groupsCount });

				RaiseCacheChanged();

				if (serverTimestampResultConflict)
				{
					CltLog.TRACE("DoRemoveGroup: client timestamp {0} != {1} -> call GetAllAsync", new object[] { currentTimestamp, serverTimestampExpected });
					
					// Timestamp conflict -> do full update
					await GetAllAsync(false).ContinueWithThreadPool(false);
				}
			}
			catch (Exception ex)
			{
                CltLog.ERROR("DoRemoveGroup: Exception \'{0}\'", new object[] { ex });
				throw;
			}
		}

		/// <summary>
		/// Configures if server group is visible or invisible.
		/// </summary>
		/// <param name="a_param">Timestamps and visibility of server groups.</param>
		private Task DoChangeServerGroupVisibility(CLSChangeServerGroupsVisibilityResult a_param)
		{
			try
			{
				if (a_param == null)
					throw new ArgumentNullException("a_hideServerGroupResult");

				CltLog.TRACE("DoChangeServerGroupVisibility for {0} / {1}, timestamp {2} / {3}", new object[] { UserId, ServerId, a_param.ServerTimestamp, a_param.ServerTimestampPrev });

				bool serverTimestampResultConflict;
				string currentTimestamp;

				lock (m_syncRoot)
				{
					// A null list means that kind of visibility is unchanged, so the cached value
					// is kept rather than cleared.
					if(a_param.HiddenServerGroupsInContactList != null)
						Cache.HiddenServerGroupsInContactList = a_param.HiddenServerGroupsInContactList;
					if(a_param.HiddenServerGroupsInTeamPanel != null)
						Cache.HiddenServerGroupsInTeamPanel = a_param.HiddenServerGroupsInTeamPanel;

					currentTimestamp = Cache.Timestamp;

					// Check for conflict
					serverTimestampResultConflict = a_param.ServerTimestampPrev != currentTimestamp;

					// Correct time if this change does not conflict anymore
					if (!string.IsNullOrEmpty(a_param.ServerTimestamp) && !serverTimestampResultConflict)
						Cache.Timestamp = a_param.ServerTimestamp;
				}

				CltLog.TRACE("DoChangeServerGroupVisibility for {0} / {1}", new object[] { UserId, ServerId });

				// Must rerender tree
				RaiseCacheChanged();

				if (serverTimestampResultConflict)
				{
					CltLog.TRACE("DoChangeServerGroupVisibility: client timestamp {0} != {1} -> call GetAllAsync", new object[] { currentTimestamp, a_param.ServerTimestampPrev });

					// Start async task to refresh complete cache from server.
					return GetAllAsync(false);
				}
			}
			catch (Exception ex)
			{
				CltLog.ERROR("DoChangeServerGroupVisibility: Exception \'{0}\'", new object[] { ex });
				throw;
			}

			// A completed task is returned when no reload is needed, so callers can always await
			// the result.
			return Task.FromResult(true);
		}

		/// <summary>
		/// Change KnownServerGroups
		/// </summary>
		/// <param name="a_data">Known server groups.</param>
		private Task DoChangeKnownServerGroupsChanged(CLSKnownServerGroupsChangedResult a_data)
		{
			try
			{
				if (a_data == null)
					throw new ArgumentNullException(nameof(a_data));

				CltLog.TRACE("DoChangeKnownServerGroupsChanged for {0} / {1} timestamp {2} / {3}", new object[] { UserId, ServerId, a_data.ServerTimestamp, a_data.ServerTimestampPrev });

				bool serverTimestampResultConflict;
				string currentTimestamp;

				lock (m_syncRoot)
				{
					// Unlike the visibility lists, a null value here overwrites the cached known
					// server groups.
					Cache.KnownServerGroups = a_data.KnownServerGroups;
						
					currentTimestamp = Cache.Timestamp;

					// Check for conflict
					serverTimestampResultConflict = a_data.ServerTimestampPrev != currentTimestamp;

					// Correct time if this change does not conflict anymore
					if (!string.IsNullOrEmpty(a_data.ServerTimestamp) && !serverTimestampResultConflict)
						Cache.Timestamp = a_data.ServerTimestamp;
				}

				CltLog.TRACE("KnownServerGroups for {0} / {1}", new object[] { UserId, ServerId });

				// Must rerender tree
				RaiseCacheChanged();

				if (serverTimestampResultConflict)
				{
					CltLog.TRACE("KnownServerGroups: client timestamp {0} != {1} -> call GetAllAsync", new object[] { currentTimestamp, a_data.ServerTimestampPrev });

					// Start async task to refresh complete cache from server.
					return GetAllAsync(false);
				}

				// This runs only when there is no conflict; on a conflict the method returns
				// before reaching it.
				CheckForRaiseGroupsChanged();
			}
			catch (Exception ex)
			{
				CltLog.ERROR("DoChangeServerGroupVisibility: Exception \'{0}\'", new object[] { ex });
				throw;
			}

			return Task.FromResult(true);
		}

		/// <summary>
		/// Event is fired by server to the client to remove an existing group on client side.
		/// Tuple consists of timestamp before change, timestamp after change, id of group to remove, order of groups for which calling user has contacts 
		/// </summary>
		public async void OnRemoveGroup(Tuple<string, string, Guid, List<Guid>> a_param)
		{
			try
			{
				CltLog.TRACE("Event \'OnRemoveGroup\' from server for {0} / {1}", new object[] { UserId, ServerId });

				// The tuple is wrapped so the old and new remove notifications share one code
				// path.
				await DoRemoveGroup(new CLSRemoveGroupResult(a_param)).ContinueWithThreadPool(false);
			}
			catch (Exception ex)
			{
				CltLog.ERROR(ex);
			}
		}

		/// <summary>
		/// Event is fired by server to the client to remove an existing group on client side.
		/// Tuple consists of timestamp before change, timestamp after change, id of group to remove, order of groups for which calling user has contacts 
		/// </summary>
		public async void OnRemoveGroup2(CLSRemoveGroupResult a_param)
		{
			try
			{
				CltLog.TRACE("Event \'OnRemoveGroup2\' from server for {0} / {1}", new object[] { UserId, ServerId });

				await DoRemoveGroup(a_param).ContinueWithThreadPool(false);
			}
			catch (Exception ex)
			{
				CltLog.ERROR(ex);
			}
		}

		/// <summary>
		/// Event is fired by server to update client server group visibility.
		/// </summary>
		public void OnServerGroupsVisibilityChanged(CLSChangeServerGroupsVisibilityResult a_param)
		{
			try
			{
				CltLog.TRACE("Event \'OnServerGroupsVisibilityChanged\' from server for {0} / {1}", new object[] { UserId, ServerId });

				// The returned task is not awaited, so an exception thrown synchronously is logged
				// here, but a failure of the reload task is not.
				DoChangeServerGroupVisibility(a_param);
			}
			catch (Exception ex)
			{
				CltLog.ERROR(ex);
			}
		}

		/// <summary>
		/// Event is fired by server to update client known server groups.
		/// </summary>
		public void OnKnownServerGroupsChanged(CLSKnownServerGroupsChangedResult a_data)
		{
			try
			{
				CltLog.TRACE("Event \'OnKnownServerGroupsChanged\' from server for {0} / {1}", new object[] { UserId, ServerId });

				// As with visibility changes, the task is not awaited and only synchronous
				// exceptions reach this handler.
				DoChangeKnownServerGroupsChanged(a_data);
			}
			catch (Exception ex)
			{
				CltLog.ERROR(ex);
			}
		}
		#endregion
	}
}

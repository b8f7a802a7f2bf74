namespace CALBEREL.Atlas.ContactList
{
    #region Using directives.
    #region Atlas usings
    using CALBEREL.Atlas.Connection;
    using CALBEREL.Atlas.Log;
    using CALBEREL.Atlas.Model;
    using CALBEREL.Atlas.TPL;
    using CALBEREL.Atlas.User;
    using CALBEREL.Atlas.VDir;
    using CALBEREL.Atlas.VDir.Contacts;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    #endregion
    #endregion

    /// <summary>
    /// ContactList service client handler.
    /// </summary>
    public partial class CLSContactList : ATPropertyChangedBase
        , IVDCFactory, IVDCFactoryInfo
    {
        #region VDCFactory methods.

        /// <summary>
        /// Adds the or update contact. Updated on the server.
        /// </summary>
        /// <param name="a_clsContactId">Needed if the contact is not in the server AddressBook.</param>
        /// <param name="a_contact">The contact to add or update.</param>
        /// <param name="a_groupId">The group identifier.</param>
        /// <exception cref="System.ArgumentNullException">a_contact</exception>
        /// <exception cref="System.Exception">
        /// </exception>
        /// <exception cref="CLSException"></exception>
        public async System.Threading.Tasks.Task<CLSContact> AddOrUpdateContactAsync(Guid a_clsContactId, VDCContact a_contact, Guid a_groupId)
        {
            // Only the contact is checked. Guid.Empty is passed on to the server as it is, for
            // both ids.
            if (a_contact == null) { throw new ArgumentNullException("a_contact"); }

            try
            {
                // Name and FirstName are joined without a separator and only for the log, and a
                // missing part adds nothing.
                CltLog.TRACE("Add or update contact '{0}' / {1} to group {2} on server for {3} / {4}"
                            , a_contact.Name.GetValueOrDefault() + a_contact.FirstName.GetValueOrDefault()
                            , a_clsContactId
                            , a_groupId
                            , UserId
                            , ServerId);

                if (!ServerAccess.IsConnected)
                {
                    throw ATConnectionException.ServerNotAvailable();
                }

                // This is read only for the trace below. A null HasPicture counts as false.
                var hasPicture = a_contact.HasPicture.GetValueOrDefault(false);

                CltLog.TRACE("Contact dn='{0}', adapterId='{1}', hasPictuer={2}", a_contact.DistinguishedName.GetValueOrDefault(), a_contact.AdapterRef.Id, hasPicture);

                // The request is refused before any server call when not connected, so the cache
                // is only changed from a server answer.
                var srvResult = await ServerAccess.Interface.AddOrUpdateContact(a_clsContactId, CLSContact.ToWellKnown(a_contact), a_groupId).ContinueWithThreadPool();

                // A null contact from the server is treated as not found, and the cache and
                // timestamp stay untouched.
                if (srvResult.Item3 == null) 
                { 
                    throw new CLSException(ResX.Ids_ContactNotFoundObj);
                }
                var timeStampDiffers = false;
                var localTimestamp = string.Empty;
                int raiseCount = 0;
                int raiseGroupCount = 0;
                CLSContact contact;

                // Cache contents, the timestamp and the counts for the trace are read and written
                // under one lock, so a concurrent update cannot interleave between the merge and
                // the timestamp check.
                lock (m_syncRoot)
                {
                    var contactNew = srvResult.Item3;
                    // The cached instance is kept and refreshed in place with CopyData rather than
                    // replaced, so references already held elsewhere keep seeing current data. A
                    // new id adds the server object itself.
                    contact = Cache.Contacts.AddOrUpdate(contactNew.Id, contactNew, (k, oldValue) =>
                    {
                        oldValue.CopyData(contactNew);
                        return oldValue;
                    });
                    AddOrUpdateOrigReference(contact);

                    // Item2 is the cache timestamp the server's change was based on. Only when it
                    // matches the local one can the local cache be assumed current, and only then
                    // is it safe to adopt Item1, the new server timestamp.
                    localTimestamp = Cache.Timestamp;
                    timeStampDiffers = srvResult.Item2 != localTimestamp;
                    // An empty or null new timestamp is never stored, so the cache keeps its
                    // previous value. If the base timestamps differ, the new one is not taken here
                    // either; GetAllAsync below reloads the whole cache.
                    if (!string.IsNullOrEmpty(srvResult.Item1) && !timeStampDiffers)
                    {
                        Cache.Timestamp = srvResult.Item1;
                    }
                    // The counts are taken inside the lock so the trace shows the cache state this
                    // update produced.
                    raiseCount = Cache.Contacts.Count;
                    raiseGroupCount = Cache.Groups.Count;
                }

                CltLog.TRACE("AddOrUpdateContactAsync: Fire CacheChanged for {0} / {1}, {2} contacts {3} groups in cache", UserId, ServerId, raiseCount, raiseGroupCount);
                // This is raised outside the lock so handlers that read the cache or call back
                // into this class do not run while m_syncRoot is held.
                RaiseCacheChanged();

                // The server changed the list from a state this client did not have, so the local
                // cache is missing changes. A full reload (GetAllAsync) brings it back in line,
                // after listeners have already seen the partial merge.
                if (timeStampDiffers)
                {
                    CltLog.TRACE("Add or update contact, client timestamp {0} != {1} -> call GetAllAsync"
                                , localTimestamp, srvResult.Item2);
                    // The reload is awaited, so the caller's task finishes only after the cache is
                    // in sync again. An error in the reload is logged and rethrown to the caller,
                    // even though the contact itself was already saved.
                    await GetAllAsync(false).ContinueWithThreadPool();
                }
                return contact;
            }
            catch (System.Exception ex)
            {
                // Every failure, the connection one included, is logged once here and rethrown
                // unchanged, so callers get the original exception type.
                CltLog.ERROR(ex);
                throw;
            }
        }

        /// <summary>
        /// Adds the or updates a list of contacts on the server, and to the cache.
        /// </summary>
        /// <param name="a_contacts">The list of contacts items to add or update on the server.
        /// TUPLE.ITEM1: the client contact id,
		/// must be different from the contact guid if the contact is added like
		/// a default group (has no relationship with an address book).<br/>
        /// TUPLE.ITEM2: the contact itself.
        /// </param>
        /// <param name="a_groupId">The group identifier.</param>
        /// <exception cref="System.ArgumentNullException">a_contact</exception>
        /// <exception cref="System.Exception">
        /// </exception>
        /// <exception cref="CLSException"></exception>
        public async System.Threading.Tasks.Task AddOrUpdateContactsAsync(List<Tuple<Guid, VDCContact>> a_contacts, Guid a_groupId)
        {
            if (a_contacts == null) { throw new ArgumentNullException("a_contacts"); }

            try
            {
                CltLog.TRACE("Add or update {0} contacts on server for {1} / {2} to group {3}"
                            , a_contacts.Count
                            , UserId
                            , ServerId
                            , a_groupId);

                if (!ServerAccess.IsConnected)
                {
                    throw ATConnectionException.ServerNotAvailable();
                }

                // The contact list is passed to the server as given, so a null list was already
                // refused above. An empty list is still sent, and the server's empty answer then
                // ends in CLSException.
                var srvResult = await ServerAccess.Interface.AddOrUpdateContacts(a_contacts, a_groupId).ContinueWithThreadPool();

                // Both null and an empty list count as failure, so the cache is not touched and no
                // CacheChanged is raised.
                if (srvResult.Item3 == null || srvResult.Item3.Count == 0)
                {
                    throw new CLSException(ResX.Ids_ContactNotFoundObj);
                }

                var timeStampDiffers = false;
                var localTimestamp = string.Empty;
                int raiseCount = 0;
                int raiseGroupCount = 0;

                lock (m_syncRoot)
                {
                    // Each returned contact is merged the same way as in AddOrUpdateContactAsync.
                    // Duplicate ids in the answer end up as one cache entry that holds the data of
                    // the last one.
                    foreach (var t in srvResult.Item3)
                    {
                        var contactNew = t;
                        CLSContact by = Cache.Contacts.AddOrUpdate(contactNew.Id, contactNew, (k, oldValue) =>
                        {
                            oldValue.CopyData(contactNew);
                            return oldValue;
                        });
                        AddOrUpdateOrigReference(by);
                    }

                    // The timestamp is checked once for the whole batch, after all contacts are
                    // merged.
                    localTimestamp = Cache.Timestamp;
                    timeStampDiffers = srvResult.Item2 != localTimestamp;
                    if (!string.IsNullOrEmpty(srvResult.Item1) && !timeStampDiffers)
                    {
                        Cache.Timestamp = srvResult.Item1;
                    }
                    raiseCount = Cache.Contacts.Count;
                    raiseGroupCount = Cache.Groups.Count;
                }

                CltLog.TRACE("AddOrUpdateContactsAsync: Fire CacheChanged for {0} / {1}, {2} contacts {3} groups in cache", UserId, ServerId, raiseCount, raiseGroupCount);
                RaiseCacheChanged();

                if (timeStampDiffers)
                {
                    CltLog.TRACE("Add or update contact, client timestamp {0} != {1} -> call GetAllAsync"
                                , localTimestamp, srvResult.Item2);
                    await GetAllAsync(false).ContinueWithThreadPool();
                }
            }
            catch (System.Exception ex)
            {
                CltLog.ERROR(ex);
                throw;
            }
        }

        /// <summary>
        /// Moves the contact to group.
        /// </summary>
        /// <param name="a_contactId">The contact identifier.</param>
        /// <param name="a_bUserContact">if set to <c>true</c> a user contact. otherwise an normal contact.</param>
        /// <param name="a_fromGroupGuid">From group GUID.</param>
        /// <param name="a_toGroupGuid">To group GUID.</param>
        /// <returns></returns>
        /// <exception cref="Exception">Move contact {0} on server for {1} / {2} from group {3} to {4}
        ///                 , contactId
        ///                 , UserId
        ///                 , ServerId
        ///                 , a_fromGroupGuid
        ///                 , a_toGroupGuid
        ///                 , ex</exception>
        public async System.Threading.Tasks.Task MoveContactToGroupAsync(Guid a_contactId, bool a_bUserContact, Guid a_fromGroupGuid, Guid a_toGroupGuid)
        {
            // The other operations follow the same pattern: check the connection, call the server,
            // apply the result, and log and rethrow on failure.
            try
            {
                CltLog.TRACE("Move contact {0} / {1} on server for {2} / {3} from group {4} to {5} ",
                                 a_contactId,
                                 a_bUserContact,
                                 UserId, ServerId, a_fromGroupGuid, a_toGroupGuid);

                if (!ServerAccess.IsConnected)
                {
                    throw ATConnectionException.ServerNotAvailable();
                }

                Tuple<string, string, List<Guid>, List<CLSContact>> srvResult;
                srvResult = await ServerAccess.Interface.MoveContactToGroup(a_contactId, a_bUserContact, a_fromGroupGuid, a_toGroupGuid).ContinueWithThreadPool();

                // Move, copy and remove operations all return the same tuple shape, and
                // DoOnUpdateContactsAsync is the single place where it is applied to the cache.
                await DoOnUpdateContactsAsync(srvResult).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                CltLog.ERROR(ex);
                throw;
            }
        }

        /// <summary>
        /// Moves the contacts to group.
        /// </summary>
        /// <param name="a_contacts">The contacts, A tuple containing: Id, continue if not found, bUserContact, groupId</param>
        /// <param name="a_toGroupGuid">To group GUID.</param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task MoveContactsToGroupAsync(List<Tuple<Guid,bool, Guid>> a_contacts, Guid a_toGroupGuid)
        {
            try
            {
                // A null a_contacts is not checked, so it fails here with NullReferenceException,
                // which is logged and rethrown.
                CltLog.TRACE("Move {0} contacts on server for {1} / {2} to group {3} ",
                                 a_contacts.Count,
                                 UserId, ServerId, a_toGroupGuid);

                if (!ServerAccess.IsConnected)
                {
                    throw ATConnectionException.ServerNotAvailable();
                }

                Tuple<string, string, List<Guid>, List<CLSContact>> srvResult;
                srvResult = await ServerAccess.Interface.MoveContactsToGroup(a_contacts, a_toGroupGuid).ContinueWithThreadPool();

                await DoOnUpdateContactsAsync(srvResult).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                CltLog.ERROR(ex);
                throw;
            }
        }

        /// <summary>
        /// Copies the contact to group.
        /// </summary>
        /// <param name="a_contactId">The contact identifier.</param>
        /// <param name="a_bUserContact">if set to <c>true</c> a user contact. otherwise an normal contact.</param>
        /// <param name="a_toGroupGuid">To group GUID.</param>
        /// <returns></returns>
        /// <exception cref="Exception">Copy contact {0} / {1} on server for {2} / {3} to group {4}
        ///                 , contactId
        ///                 , UserId
        ///                 , ServerId
        ///                 , a_toGroupGuid
        ///                 , ex</exception>
        public async System.Threading.Tasks.Task CopyContactToGroupAsync(Guid a_contactId, bool a_bUserContact, Guid a_toGroupGuid)
        {
            try
            {
                CltLog.TRACE("Copy contact {0} / {1} on server for {2} / {3} to group {4}",
                                 a_contactId,
                                 a_bUserContact, 
                                 UserId, ServerId, a_toGroupGuid);

                if (!ServerAccess.IsConnected)
                {
                    throw ATConnectionException.ServerNotAvailable();
                }

                Tuple<string, string, List<Guid>, List<CLSContact>> srvResult;
                srvResult = await ServerAccess.Interface.CopyContactToGroup(a_contactId, a_bUserContact, a_toGroupGuid).ContinueWithThreadPool();

                await DoOnUpdateContactsAsync(srvResult).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                CltLog.ERROR(ex);
                throw;
            }
        }

        /// <summary>
        /// Removes the contact on server and in cache, this method ignores missing groups.
        /// </summary>
        /// <param name="a_contactId">The contact identifier.</param>
        /// <returns></returns>
        /// <exception cref="System.Exception">
        /// </exception>
        /// <exception cref="CLSException"></exception>
        public async System.Threading.Tasks.Task RemoveContactAsync(Guid a_contactId)
        {
            try
            {
                CltLog.TRACE("Remove contact {0} on server for {1} / {2} from all groups",
                                 a_contactId,
                                 UserId, ServerId);

                if (!ServerAccess.IsConnected)
                {
                    throw ATConnectionException.ServerNotAvailable();
                }

                Tuple<string, string, List<Guid>, List<CLSContact>> srvResult;
                srvResult = await ServerAccess.Interface.RemoveContact(a_contactId).ContinueWithThreadPool();
                // The cache is only changed after the server has accepted the removal. A server
                // failure throws before the cache is touched.
                await DoOnUpdateContactsAsync(srvResult).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                CltLog.ERROR(ex);
                throw;
            }
        }

        /// <summary>
        /// Removes a list of contacts.
        /// </summary>
        /// <param name="a_tuple">A tuple containing a list of contact IDs dand groups to exclude.</param>
        /// <returns>The task to execute.</returns>
        /// <exception cref="ArgumentNullException">a_tuple</exception>
        public async System.Threading.Tasks.Task RemoveContactsAsync(Tuple<List<Guid>, List<Guid>> a_tuple)
        {
            if (a_tuple == null) { throw new ArgumentNullException(nameof(a_tuple)); }

            try
            {
                CltLog.TRACE("Remove contacts on server for {0} / {1} from all groups", UserId, ServerId);

                if (!ServerAccess.IsConnected)
                {
                    throw ATConnectionException.ServerNotAvailable();
                }

                Tuple<string, string, List<Guid>, List<CLSContact>> srvResult;
                // a_tuple is forwarded unchanged: Item1 holds the contact ids and Item2 the groups
                // to exclude.
                srvResult = await ServerAccess.Interface.RemoveContacts(a_tuple).ContinueWithThreadPool();
                await DoOnUpdateContactsAsync(srvResult).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                CltLog.ERROR(ex);
                throw;
            }
        }

        /// <summary>
        /// Removes the contact from a group on server and in cache, this method ignores missing groups.
        /// </summary>
        /// <param name="a_contactId">The contact identifier.</param>
        /// <param name="a_groupId">The group identifier.</param>
        /// <exception cref="System.Exception"></exception>
        /// <exception cref="CLSException"></exception>
        public async System.Threading.Tasks.Task RemoveContactFromGroupAsync(Guid a_contactId, Guid a_groupId)
        {
            try
            {
                CltLog.TRACE("Remove contact {0} on server for {1} / {2} from group {3}",
                                 a_contactId, UserId, ServerId, a_groupId);

                if (!ServerAccess.IsConnected)
                {
                    throw ATConnectionException.ServerNotAvailable();
                }

                Tuple<string, string, List<Guid>, List<CLSContact>> srvResult;

                srvResult = await ServerAccess.Interface.RemoveContactFromGroup(a_contactId, a_groupId).ContinueWithThreadPool();
                await DoOnUpdateContactsAsync(srvResult).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                CltLog.ERROR(ex);
                throw;
            }
        }

        /// <summary>
        /// Removes contacts from the groups, given in the list.
        /// </summary>
        /// <param name="a_list">The list.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">a_list</exception>
        /// <exception cref="ATConnectionException"></exception>
        /// <exception cref="CLSException"></exception>
        public async System.Threading.Tasks.Task RemoveContactsFromGroupsAsync(List<Tuple<Guid, List<Guid>, List<Guid>>> a_list)
        {
            if (a_list == null) { throw new ArgumentNullException(nameof(a_list)); }

            try
            {
                CltLog.TRACE("Remove contacts on server for {0} / {1} from {2} groups", UserId, ServerId, a_list.Count);

                if (!ServerAccess.IsConnected)
                {
                    throw ATConnectionException.ServerNotAvailable();
                }

                Tuple<string, string, List<Guid>, List<CLSContact>> srvResult;
                // Each entry of a_list is forwarded unchanged, and the server decides what each of
                // its lists means.
                srvResult = await ServerAccess.Interface.RemoveContactsFromGroups(a_list).ContinueWithThreadPool();

                await DoOnUpdateContactsAsync(srvResult).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                CltLog.ERROR(ex);
                throw;
            }
        }
        #endregion

        #region Relationship
        /// <summary>
        /// Gets the collection containing all roles assign to other users.
        /// </summary>
        /// <param name="a_userid">User id</param>
        /// <returns>List of relationship info objects</returns>
        public async System.Threading.Tasks.Task<List<CLSRelationshipInfo>> GetAllRelationships(ATUri a_userid)
        {
            try
            {
                // Servers below client version 51 have no relationship listing, so callers get
                // null instead of an exception and must handle a null result.
                if (ClientVersion < ATClientVersionInfo.Version_51)
                {
                    CltLog.TRACE("Wrong server version < {0}, a_userid={1}", ATClientVersionInfo.Version_51, a_userid);

                    // This returns before the connection check, so with an old version the result
                    // is null even when disconnected.
                    return null;
                }

                CltLog.TRACE("Get collection of rolls assign to other users. User : {0} Server : {1}"
                            , UserId, ServerId);

                if (!ServerAccess.IsConnected)
                {
                    throw ATConnectionException.ServerNotAvailable();
                }

                return await ServerAccess.Interface.GetAllRelationships(a_userid).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                CltLog.ERROR(ex);
                throw;
            }
        }

        /// <summary>
        /// Gets the relationShip V5.
        /// </summary>
        /// <param name="a_contactId">The contact identifier.</param>
        public async System.Threading.Tasks.Task<ATUserRelationshipType> GetRelationshipV5Async(ATUri a_contactId)
        {
            try
            {
                CltLog.TRACE("Get relationship V5 of contact {0} for {1} / {2}",
                    a_contactId,
                    UserId, ServerId);

                if (!ServerAccess.IsConnected)
                {
                    throw ATConnectionException.ServerNotAvailable();
                }

                // This call has no version check, so it is sent to every connected server.
                return await ServerAccess.Interface.GetRelationship(a_contactId).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                CltLog.ERROR(ex);
                throw;
            }
        }

        /// <summary>
        /// Gets the relationship V6.
        /// </summary>
        /// <param name="a_contactId">The contact identifier.</param>
        /// <returns>Returns the relationship of a User in V6 style.
        /// The first entry is the effective relationship, i.e. applying the merge strategy.
        /// The second contains all relationships. 
        /// The third value tells whether we don't have to do the bit inverting when sending the relationsip back to the server</returns>
        /// <exception cref="ATConnectionException.ServerNotAvailable">
        /// or
        /// </exception>
        public async System.Threading.Tasks.Task<Tuple<ATUserRelationshipType, List<ATUserRelationshipType>, bool >> GetRelationshipV6Async(ATUri a_contactId)
        {
            try
            {
                CltLog.TRACE("Get relationship V6 of contact {0} for {1} / {2}",
                    a_contactId,
                    UserId, ServerId);

                if (!ServerAccess.IsConnected)
                {
                    throw ATConnectionException.ServerNotAvailable();
                }
                // An older server is reported the same way as an unreachable one, so callers
                // cannot tell the two apart by exception type.
                if (ServerAccess.ClientVersion < ATClientVersionInfo.Version_51)
                {
                    throw ATConnectionException.ServerNotAvailable();
                }
             
                return await ServerAccess.Interface.GetRelationshipV6(a_contactId).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                CltLog.ERROR(ex);
                throw;
            }
        }
     

        /// <summary>
        /// Gets the relationship V7.
        /// </summary>
        /// <param name="a_contactId">The contact identifier.</param>
        /// <returns><para>Returns the relationship of a user, tuple: </para>
        /// <para>Item1: the effective relationship, that resulted after applying the merge strategy.</para>
        /// <para>Item2: all relationships.</para>
        /// <para>Item3: if server/client talk V6 or V7.</para>
        /// <para>Item4: if we have to invert the relations before sending to server.</para>
        /// </returns>
        /// <exception cref="ATConnectionException.ServerNotAvailable">
        /// or
        /// </exception>
        public async System.Threading.Tasks.Task<Tuple<ATUserRelationshipType, List<ATUserRelationshipType>, bool, bool>> GetRelationshipV7Async(ATUri a_contactId)
        {
            try
            {
                CltLog.TRACE("Get relationship V7 of contact {0} for {1} / {2}",
                    a_contactId,
                    UserId, ServerId);

                if (!ServerAccess.IsConnected)
                {
                    throw ATConnectionException.ServerNotAvailable();
                }
                // Below Ver5_1_0 neither the V6 nor the V7 call exists, which is reported as
                // server not available.
                if (ServerAccess.ClientVersion < ATClientVersionInfo.Version_51)
                {
                    throw ATConnectionException.ServerNotAvailable();
                }
                // Between Ver5_1_0 and Ver6_4_0 the V6 call is used and its result is widened to
                // the V7 shape. The V6 third value is kept as Item3, and Item4 is always false for
                // these servers.
                if (ServerAccess.ClientVersion < ATClientVersionInfo.Version_64)
                {
                    // V6
                    var res = await ServerAccess.Interface.GetRelationshipV6(a_contactId).ContinueWithThreadPool();
                    // The order of Item3 and Item4 must stay as callers of GetRelationshipV7Async
                    // expect. Swapping them would change how relations are inverted before they
                    // are sent back.
                    return new Tuple<ATUserRelationshipType, List<ATUserRelationshipType>, bool, bool>(res.Item1, res.Item2, res.Item3, false);
                }

                // V7
                return await ServerAccess.Interface.GetRelationshipV7(a_contactId).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                CltLog.ERROR(ex);
                throw;
            }
        }
        #endregion Relationship
    }
}

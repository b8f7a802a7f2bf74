namespace CALBEREL.Atlas.ContactList
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using CALBEREL.Atlas.TPL;
    using CALBEREL.Atlas.VDir.Contacts;

    /// <summary>
    /// Implements <see cref="IVDCSearch"/> for VDir.
    /// </summary>
    internal class CLSSearch : IVDCSearch, IVDCEdit
    {
        #region vars

        /// <summary>
        /// The contact list to perform the searches on.
        /// </summary>
        private readonly CLSContactList m_contactList;

        /// <summary>
        /// An empty, read-only list of contacts.
        /// </summary>
        private static IReadOnlyList<CLSContact> m_emptySearchResult = new List<CLSContact>().AsReadOnly();

        #endregion


        #region ctor()

        /// <summary>
        /// Creates a new instance of this type.
        /// </summary>
        /// <param name="a_contactList">The contact list to perform the searches on.</param>
        internal CLSSearch(CLSContactList a_contactList)
        {
            // The list is required here, yet the later methods still check m_contactList for null.
            if (a_contactList == null)
            {
                throw new ArgumentNullException("a_contactList");
            }

            m_contactList = a_contactList;
        }

        #endregion ctor()


        #region IVDCSearch


        /// <summary>
        /// Is called when search adapter configuration changed.
        /// </summary>
        public event EventHandler<EventArgs> OnAdaptersChanged
        {
            // XPhone's contact list has a fixed adapter and therefore cannot change it.
            // This never raises this event.
            add { }
            // Handlers are discarded, because the adapter set is fixed and this event is never
            // raised.
            remove { }
        }


        /// <summary>
        /// Returns VDCProvider.ATOS.
        /// </summary>
        public VDCProvider Provider => VDCProvider.ATOS;

        /// <summary>
        /// Returns always true (for XPhone contact list).
        /// </summary>
        public bool IsInService => true;

        /// <summary>
        /// Returns a single element list with the XPhone list client adapter.
        /// </summary>
        public Task<List<IVDCAdapter>> GetAdaptersAsync()
        {
            // The list always contains exactly one adapter, the one that ValidateArguments
            // requires in a given adapter list.
            return Task.FromResult(new List<IVDCAdapter>() { CLSAdapter.Instance });
        }


        /// <summary>
        /// Validates the arguments passed to SearchAsync and returns an empty VDCSearchResponse on parameter errors.
        /// </summary>
        /// <param name="a_searchValue">One of the search values from SearchAsync</param>
        /// <param name="a_request">One of the requests from SearchAsync</param>
        /// <param name="a_category">One of the categories from SearchAsync</param>
        /// <param name="a_adaptersToSearch">One of the adapters from SearchAsync</param>
        private VDCSearchResponse ValidateArguments(object a_searchValue, ref VDCRequest a_request, VDCCategory? a_category = null, IReadOnlyList<IVDCAdapter> a_adaptersToSearch = null)
        {
            // No contact list => return nothing
            if (m_contactList == null)
            {
                return VDCSearchResponse.Empty;
            }


            // Invalid search value => return nothing
            if ((a_searchValue != ATUri.Empty) && !VDCRequest.IsValidSearchValue(a_searchValue))
            {
                return VDCSearchResponse.Empty;
            }


            // Invalid category => return nothing
            if (a_category != null && a_category != VDCCategory.Private)
            {
                return VDCSearchResponse.Empty;
            }


            // Adapters not "ours" => return nothing
            if (a_adaptersToSearch != null && !a_adaptersToSearch.Contains<IVDCAdapter>(CLSAdapter.Instance))
            {
                return VDCSearchResponse.Empty;
            }


            // Normalize given parameters
            a_request = a_request?.Clone() ?? new VDCRequest();


            // Validate request parameters
            if (!a_request.ValidateMatchMode(a_searchValue))
            {
                return VDCSearchResponse.ErrorInvalidMatchMode;
            }


            // Must proceed
            return null;
        }


        /// <summary>
        /// Asynchronously performs a contact search.
        /// </summary>
        /// <param name="a_searchValue">The search value used for the search operation (a phone number, extension, email address, skype SIP or name)</param>
        /// <param name="a_request">Details for the search operation</param>
        /// <param name="a_category">The category of objects to get (contacts or calllogs)</param>
        /// <param name="a_cancellationToken">The cancellation token to abort the operation</param>
        /// <param name="a_progress">Optional progress callback interface</param>
        public Task<VDCSearchResponse> SearchAsync(ATUri a_searchValue, VDCRequest a_request, VDCCategory a_category, CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null)
        {
            // Check arguments
            VDCSearchResponse lv_errorResponse = ValidateArguments(a_searchValue, ref a_request, a_category);
            if (lv_errorResponse != null)
            {
                return Task.FromResult(lv_errorResponse);
            }

            // The list search runs on the thread pool so that callers never block on it. The
            // cancellation token is not passed on, so a started search runs to the end.
            return Task.Run(() =>
            {
                CLSContactList.CltLog.TRACE("CLSSearch.SearchAsync 1 begin");
                //Get the list if is equal, if not will return null:
                TryGetSearchFilter(a_request, out CLSSearchFilter l_SearchFilter);//check group filter
                IReadOnlyList<CLSContact> contacts = m_contactList.SearchValue(a_searchValue, a_request, l_SearchFilter?.SearchOnlyInThisGroups);
                CLSContactList.CltLog.TRACE("CLSSearch.SearchAsync 1 end: '{0}', {1} contacts found", new object[] { a_searchValue, contacts?.Count });
                // Response runs inside the pool task, so the progress callback is also raised on a
                // pool thread.
                return Task.FromResult(Response(contacts, a_request, a_progress));
            });
        }
        /// <summary>
        /// Asynchronously performs a contact search.
        /// </summary>
        /// <param name="a_searchValue">The search value used for the search operation (a phone number, extension, email address, skype SIP or name)</param>
        /// <param name="a_request">Details for the search operation</param>
        /// <param name="a_adaptersToSearch">The adapters to be searched.</param>
        /// <param name="a_cancellationToken">The cancellation token to abort the operation</param>
        /// <param name="a_progress">Optional progress callback interface</param>
        public Task<VDCSearchResponse> SearchAsync(ATUri a_searchValue, VDCRequest a_request, IReadOnlyList<IVDCAdapter> a_adaptersToSearch = null, CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null)
        {
            // Check arguments
            VDCSearchResponse lv_errorResponse = ValidateArguments(a_searchValue, ref a_request, null, a_adaptersToSearch);
            if (lv_errorResponse != null)
            {
                return Task.FromResult(lv_errorResponse);
            }

            return Task.Run(() =>
            {
                CLSContactList.CltLog.TRACE("CLSSearch.SearchAsync 2 begin");
                //Get the list if is equal, if not will return null:
                TryGetSearchFilter(a_request, out CLSSearchFilter l_SearchFilter);//check group filter
                IReadOnlyList<CLSContact> contacts = m_contactList.SearchValue(a_searchValue, a_request, l_SearchFilter?.SearchOnlyInThisGroups);
                CLSContactList.CltLog.TRACE("CLSSearch.SearchAsync 2 end: '{0}', {1} contacts found", new object[] { a_searchValue, contacts?.Count });
                return Task.FromResult(Response(contacts, a_request, a_progress));
            });
        }


        /// <summary>
        /// Asynchronously performs a contact search.
        /// </summary>
        /// <param name="a_searchValue">The search value used for the search operation (a phone number, extension, email address, skype SIP or name)</param>
        /// <param name="a_request">Details for the search operation</param>
        /// <param name="a_category">The category of objects to get (contacts or calllogs)</param>
        /// <param name="a_cancellationToken">The cancellation token to abort the operation</param>
        /// <param name="a_progress">Optional progress callback interface</param>
        public Task<VDCSearchResponse> SearchAsync(ATUri[] a_searchValue, VDCRequest a_request, VDCCategory a_category, CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null)
        {
            // Check arguments
            VDCSearchResponse lv_errorResponse = ValidateArguments(a_searchValue, ref a_request, a_category);
            if (lv_errorResponse != null)
            {
                return Task.FromResult(lv_errorResponse);
            }
            return Task.Run(() =>
            {
                // MatchMode is a flag set, so ExactMatch may be combined with other modes and
                // still select strict combining.
                bool lv_searchStrict = (a_request?.MatchMode ?? VDCMatchMode.Default).HasFlag(VDCMatchMode.EqualsValue);
                CLSContactList.CltLog.TRACE("CLSSearch.SearchAsync 3 begin");
                //Get the list if is equal, if not will return null:
                TryGetSearchFilter(a_request, out CLSSearchFilter l_SearchFilter);//check group filter
                List<CLSContact> contacts = null;
                foreach (ATUri searchValue in a_searchValue)
                {
                    // A null result from SearchValue is treated as an empty hit, so the
                    // intersection and union below never see null.
                    IReadOnlyList<CLSContact> searchResult = (m_contactList.SearchValue(searchValue, a_request, l_SearchFilter?.SearchOnlyInThisGroups) ?? m_emptySearchResult);
                    if (contacts == null)
                    {
                        // The first search value seeds the set, so a single value gives the same
                        // result in strict and non-strict mode.
                        contacts = searchResult.ToList();
                    }
                    else if (lv_searchStrict)
                    {
                        // Strict (exact-match) mode keeps only contacts found for every search
                        // value, so each further value can only shrink the set. Example: if A
                        // yields {1,2,3} and B yields {2,4}, the result is {2}.
                        contacts = contacts.Intersect(searchResult).ToList();
                    }
                    else
                    {
                        // Non-strict mode collects the hits of all search values. A contact hit by
                        // several values is added more than once here and is reduced to one entry
                        // after the loop.
                        contacts.AddRange(searchResult);
                    }
                    // Once a strict intersection is empty, no later search value can add anything
                    // back, so the remaining searches are skipped.
                    if (lv_searchStrict && (contacts.Count == 0)) // for strict search we abort at the first empty search
                    {
                        break;
                    }
                }
                // Only the non-strict union can hold duplicates. Intersect already returns
                // distinct elements, so strict results need no second pass. contacts stays null
                // only when the array of search values was empty.
                if ((contacts != null) && (!lv_searchStrict))
                {
                    // Distinct relies on the default equality of CLSContact. Order is kept by
                    // first appearance, so the contacts from the first search value come first.
                    contacts = contacts.Distinct().ToList();
                }
                CLSContactList.CltLog.TRACE("CLSSearch.SearchAsync 3 end: '{0}', {1} contacts found", new object[] { new ATUriTrace(a_searchValue), contacts?.Count });
                return Task.FromResult(Response(contacts, a_request, a_progress));
            });
        }


        /// <summary>
        /// Asynchronously performs a contact search.
        /// </summary>
        /// <param name="a_searchValue">The search value used for the search operation (a phone number, extension, email address, skype SIP or name)</param>
        /// <param name="a_request">Details for the search operation</param>
        /// <param name="a_adaptersToSearch">The adapters to be searched.</param>
        /// <param name="a_cancellationToken">The cancellation token to abort the operation</param>
        /// <param name="a_progress">Optional progress callback interface</param>
        public Task<VDCSearchResponse> SearchAsync(ATUri[] a_searchValue, VDCRequest a_request, IReadOnlyList<IVDCAdapter> a_adaptersToSearch = null, CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null)
        {
            // Check arguments
            VDCSearchResponse lv_errorResponse = ValidateArguments(a_searchValue, ref a_request, null, a_adaptersToSearch);
            if (lv_errorResponse != null)
            {
                return Task.FromResult(lv_errorResponse);
            }

            return Task.Run(() =>
            {
                // A flag test, as in the category overload; any MatchMode containing ExactMatch
                // intersects the per-value results.
                bool lv_searchStrict = (a_request?.MatchMode ?? VDCMatchMode.Default).HasFlag(VDCMatchMode.EqualsValue);
                CLSContactList.CltLog.TRACE("CLSSearch.SearchAsync 4 begin");
                //Get the list if is equal, if not will return null:
                TryGetSearchFilter(a_request, out CLSSearchFilter l_SearchFilter);//check group filter
                List<CLSContact> contacts = null;
                foreach (ATUri searchValue in a_searchValue)
                {
                    IReadOnlyList<CLSContact> searchResult = (m_contactList.SearchValue(searchValue, a_request, l_SearchFilter?.SearchOnlyInThisGroups) ?? m_emptySearchResult);
                    if (contacts == null)
                    {
                        contacts = searchResult.ToList();
                    }
                    else if (lv_searchStrict)
                    {
                        // This is the same strict intersection as in the category overload above.
                        // Keep the two loops in step when changing either one.
                        contacts = contacts.Intersect(searchResult).ToList();
                    }
                    else
                    {
                        contacts.AddRange(searchResult);
                    }
                    // This early exit is only correct for the intersection, because the union can
                    // still grow after an empty hit.
                    if (lv_searchStrict && (contacts.Count == 0)) // for strict search we abort at the first empty search
                    {
                        break;
                    }
                }
                if ((contacts != null) && (!lv_searchStrict))
                {
                    // Duplicates from the union are removed here; strict results are already
                    // distinct.
                    contacts = contacts.Distinct().ToList();
                }
                CLSContactList.CltLog.TRACE("CLSSearch.SearchAsync 4 end: '{0}', {1} contacts found", new object[] { new ATUriTrace(a_searchValue), contacts?.Count });
                return Task.FromResult(Response(contacts, a_request, a_progress));
            });
        }


        /// <summary>
        /// Asynchronously performs a contact search.
        /// </summary>
        /// <param name="a_text">The fulltext search text used for the search operation</param>
        /// <param name="a_request">Details for the search operation</param>
        /// <param name="a_adaptersToSearch">The adapters to be searched.</param>
        /// <param name="a_cancellationToken">The cancellation token to abort the operation</param>
        /// <param name="a_progress">Optional progress callback interface</param>
        public Task<VDCSearchResponse> SearchFulltextAsync(string a_text, VDCRequest a_request, IReadOnlyList<IVDCAdapter> a_adaptersToSearch = null, CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null)
        {
            // Check arguments
            VDCSearchResponse lv_errorResponse = ValidateArguments(a_text, ref a_request, null, a_adaptersToSearch);
            if (lv_errorResponse != null)
            {
                return Task.FromResult(lv_errorResponse);
            }

            return Task.Run(() =>
            {
                CLSContactList.CltLog.TRACE("CLSSearch.SearchFulltextAsync 1 begin");
                //Get the list if is equal, if not will return null:
                TryGetSearchFilter(a_request, out CLSSearchFilter l_SearchFilter);//check group filter
                IReadOnlyList<CLSContact> contacts = m_contactList.SearchFullText(a_text, a_request, l_SearchFilter?.SearchOnlyInThisGroups);
                CLSContactList.CltLog.TRACE("CLSSearch.SearchFulltextAsync 1 end: '{0}', {1} contacts found", new object[] { a_text, contacts?.Count });
                return Task.FromResult(Response(contacts, a_request, a_progress));
            });
        }


        /// <summary>
        /// Asynchronously performs a contact search.
        /// </summary>
        /// <param name="a_text">The fulltext search text used for the search operation</param>
        /// <param name="a_request">Details for the search operation</param>
        /// <param name="a_category">The category of objects to get (contacts or calllogs)</param>
        /// <param name="a_cancellationToken">The cancellation token to abort the operation</param>
        /// <param name="a_progress">Optional progress callback interface</param>
        public Task<VDCSearchResponse> SearchFulltextAsync(string a_text, VDCRequest a_request, VDCCategory a_category, CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null)
        {
            // Check arguments
            VDCSearchResponse lv_errorResponse = ValidateArguments(a_text, ref a_request, a_category);
            if (lv_errorResponse != null)
            {
                return Task.FromResult(lv_errorResponse);
            }

            return Task.Run(() =>
            {
                CLSContactList.CltLog.TRACE("CLSSearch.SearchFulltextAsync 2 begin");
                //Get the list if is equal, if not will return null:
                TryGetSearchFilter(a_request, out CLSSearchFilter l_SearchFilter);//check group filter
                IReadOnlyList<CLSContact> contacts = m_contactList.SearchFullText(a_text, a_request, l_SearchFilter?.SearchOnlyInThisGroups);
                CLSContactList.CltLog.TRACE("CLSSearch.SearchFulltextAsync 2 end: '{0}', {1} contacts found", new object[] { a_text, contacts?.Count });
                return Task.FromResult(Response(contacts, a_request, a_progress));
            });
        }

        /// <summary>
        /// Returns the first search filter stored in this request that was declared for XPhone.
        /// </summary>
        /// <param name="a_request">Additional search parameters to be used for the search.</param>
        /// <param name="a_searchFilter">The search filter found, or null.</param>
        private bool TryGetSearchFilter(VDCRequest a_request, out CLSSearchFilter a_searchFilter)
        {
            a_searchFilter = null;
            
            if (a_request == null || a_request.SearchFilter == null)
                return false;

            // Only an entry keyed by the ATOS provider together with this module's adapter counts.
            // Of several matching entries the first one wins, and a value of any other type gives
            // false.
            object l_DataObject = a_request.SearchFilter
                                .Where(a_kv => a_kv.Key.Item1 == VDCProvider.ATOS && a_kv.Key.Item2 == CLSAdapter.Instance)
                                .Select(a_kv => a_kv.Value)
                                .FirstOrDefault();
            a_searchFilter = l_DataObject as CLSSearchFilter;
            return a_searchFilter != null;
        }

        /// <summary>
        /// Returns the IVDCEdit interface for this search instance.
        /// </summary>
        public Task<IVDCEdit> CreateEditAsync()
        {
            return Task.FromResult((IVDCEdit)this);
        }


        /// <summary>
        /// Post-processes the result (filter contact groups, apply maximum result size, etc).
        /// </summary>
        /// <param name="a_contacts">The contacts found.</param>
        /// <param name="a_request">The request of the search.</param>
        /// <param name="a_progress">Optional progress callback interface.</param>
        private VDCSearchResponse Response(IReadOnlyList<CLSContact> a_contacts, VDCRequest a_request, IProgress<IReadOnlyList<VDCContact>> a_progress)
        {
            // Apply post-processing
            if (a_request != null)
            {
                if (a_request.SearchFilter != null)
                {
                    // Only the provider is compared here, not the adapter as in
                    // TryGetSearchFilter. The first ATOS entry decides: if that entry is a
                    // CLSSearchFilter rather than a CLSGroup, the cast yields null and this step
                    // is skipped.
                    CLSGroup l_group = a_request.SearchFilter.Where(x => x.Key.Item1 == VDCProvider.ATOS).Select(x => x.Value as CLSGroup).FirstOrDefault();
                    if (l_group != null)
                    {
                        a_contacts = a_contacts.Where(c =>
                        {
                            // The predicate keeps only members of the requested group, in their
                            // original order.
                            return c.GroupIds.Any(g => Equals(g, l_group.Id));
                        }).ToList();
                    }
                }

                // Limit number of search results
                if (a_request.SizeLimit != 0 && a_request.SizeLimit < a_contacts.Count)
                {
                    // Without a request, none of this post-processing runs and the full list is
                    // returned.
                    a_contacts = a_contacts.Take(a_request.SizeLimit).ToList();
                }

            }

            // Progress is reported once, with the final list, so the callback sees the same
            // contacts that the response carries.
            if (a_progress != null)
            {
                // Invoke progress
                a_progress.Report(a_contacts);
            }

            //Return a valid response:
            return new VDCSearchResponse(VDCSearchState.Success, a_contacts);
        }


        #region IDisposable

        /// <summary>
        /// Releases all resources held by this instance.
        /// </summary>
        public void Dispose()
        {
            // Nothing to do here
        }

        #endregion IDisposable

        #endregion IVDCSearch


        #region IVDCEdit

        /// <summary>
        /// These are the capabilities of the list as a whole. GetEditCapabilities narrows them per
        /// contact.
        /// </summary>
        public VDCEditCaps EditCapabilities => VDCEditCaps.Delete | VDCEditCaps.Update;

        public VDCEditCaps GetEditCapabilities(VDCContact a_contact)
        {
            if (a_contact == null)
            {
                return VDCEditCaps.Empty;
            }

            // Contacts not created by this list only allow personal changes. Contacts from the
            // ATOS provider may also be changed in the contact list.
            if (!(a_contact is CLSContact l_clsContact))
            {
                if (a_contact != null && a_contact.AdapterRef.Provider == VDCProvider.ATOS)
                {
                    return VDCEditCaps.Add | VDCEditCaps.Update;
                }

                return VDCEditCaps.Add;
            }

            // A contact without an original distinguished name belongs to the list itself, so it
            // gets the same capabilities as a deleted user contact.
            if (String.IsNullOrEmpty(l_clsContact.OrigDistinguishedName))
            {
                return VDCEditCaps.Delete | VDCEditCaps.Update;
            }
            else if (l_clsContact.IsUserContact && l_clsContact.IsDeletedUserContact)
            {
                return VDCEditCaps.Delete | VDCEditCaps.Update;
            }

            // All other contacts that carry an origin get CanModifyOrDeleteContacts without
            // CanModifyContacts.
            return VDCEditCaps.Delete;
        }

        public Task DeleteAsync(VDCContact a_contact)
        {
            if (m_contactList == null)
            {
                throw new InvalidOperationException("No contact list");
            }

            // A null contact and a contact of another type are both reported as
            // ArgumentNullException, because only CLSContact carries the Id to remove.
            if (!(a_contact is CLSContact clsContact ))
            {
                throw new ArgumentNullException("a_contact");
            }
            return m_contactList.RemoveContactAsync(clsContact.Id);
        }


        public async Task<VDCContact> AddOrUpdateAsync(VDCContact a_contact, VDCContact a_originalReference, IEnumerable<string> a_filter = null, Dictionary<Tuple<VDCProvider, IVDCAdapter>, object> a_providerInfo = null)
        {
            CLSContactList.CltLog.TRACE("CLSSearch.AddOrUpdateAsync begin");
            if (a_contact == null)
            {
                throw new ArgumentNullException(nameof(a_contact));
            }

            if (m_contactList == null)
            {
                throw new InvalidOperationException("No contact list");
            }

            // Whether this is an update depends only on the original reference: a CLSContact gives
            // an update, anything else an add.
            CLSContact l_originalContact = a_originalReference as CLSContact;
            Guid? l_oldContactId = l_originalContact?.Id;
            CLSContact l_result = null;
            if (l_oldContactId != null)
            {
                // An empty Guid is passed as the target group when no ATOS group is given.
                Guid l_selectedTargetGroup = Guid.Empty;
                //Keep the same group:
                CLSGroup l_Group = a_providerInfo?.Where(x => x.Key.Item1 == VDCProvider.ATOS && x.Value is CLSGroup).Select(x => x.Value as CLSGroup).FirstOrDefault();
                if(l_Group != null)
                    l_selectedTargetGroup = l_Group.Id;

                // The identity, the origin data and the group memberships come from the original
                // contact, and the field values come from a_contact, so an edit cannot change
                // which stored contact is updated.
                CLSContact l_mergedContact = new CLSContact(l_originalContact.Id, l_originalContact.IsUserContact, l_originalContact.IsDeletedUserContact, l_originalContact.OrigDistinguishedName, l_originalContact.OrigAdapterId, l_originalContact.GroupIds, a_contact, true);
                // ContinueWithThreadPool is applied to the awaited call before the trace and the
                // return run.
                l_result = await m_contactList.AddOrUpdateContactAsync(
                       l_oldContactId.Value,
                       l_mergedContact,
                       l_selectedTargetGroup).ContinueWithThreadPool();
            }
            else
            {
                CLSGroup l_Group = a_providerInfo?.Where(x => x.Key.Item1 == VDCProvider.ATOS && x.Value is CLSGroup).Select(x => x.Value as CLSGroup).FirstOrDefault();
                // If no group is given, the default group is used. A list without a default group
                // cannot take new contacts and throws.
                if (l_Group == null)
                    l_Group = m_contactList.Groups.FirstOrDefault(x => x.Features.HasFlag(CLSGroup.Feature.IsDefault));
            
                if (l_Group == null)
                    throw new InvalidOperationException("No group");

                // Guid.Empty as the old id marks this call as an add.
                l_result = await m_contactList.AddOrUpdateContactAsync(
                    Guid.Empty,
                    a_contact,
                    l_Group.Id).ContinueWithThreadPool();
            }
            CLSContactList.CltLog.TRACE("CLSSearch.AddOrUpdateAsync end, contact '{0}'", new object[] { l_result != null ? l_result.ToString() : "null" });
            return l_result;
        }

        public async Task<VDCContact> AddAsync(
            IReadOnlyList<VDCField> a_fields,
            Dictionary<Tuple<VDCProvider, IVDCAdapter>, object> a_providerInfo = null)
        {
            CLSContactList.CltLog.TRACE("CLSSearch.AddAsync begin");
            if (a_fields == null)
                throw new ArgumentNullException(nameof(a_fields));

            if (m_contactList == null)
                throw new InvalidOperationException("No contact list");

            CLSGroup l_Group = a_providerInfo?.Where(x => x.Key.Item1 == VDCProvider.ATOS && x.Value is CLSGroup).Select(x => x.Value as CLSGroup).FirstOrDefault();
            // The group is chosen the same way as in AddOrUpdateAsync: the given ATOS group first,
            // then the list's default group.
            if (l_Group == null)
                l_Group = m_contactList.Groups.FirstOrDefault(x => x.Features.HasFlag(CLSGroup.Feature.IsDefault));
            
            if (l_Group == null)
                throw new InvalidOperationException("No group");

            Guid l_groupId = l_Group.Id;
            // The fields are wrapped in a new contact bound to this list's adapter before it is
            // stored.
            CLSContact l_result = await m_contactList.AddOrUpdateContactAsync(Guid.Empty, new VDCContact(CLSAdapter.Instance, a_fields), l_groupId).ContinueWithThreadPool();
            CLSContactList.CltLog.TRACE("CLSSearch.AddAsync end, contact '{0}'", new object[] { l_result != null ? l_result.ToString() : "null" });
            return l_result;
        }


        #endregion IVDCEdit
    }
}

/*
 * Wraps an inner directory search and forwards every search, adapter query and adapter-change
 * event to it unchanged. The one capability it adds is adding a contact. An add finds the target
 * adapter again by Id and builds a field list that starts with CREATENEWDATA. It wraps that list
 * in DashboardContactSearchWrapper and runs the adapter application's "NewContact" dashboard
 * action, together with optional JSON taken from the provider info. Failures inside the add are
 * logged to DirectorySearchLog rather than thrown. A constructor flag decides whether Dispose also
 * disposes the inner search, and CreateEditAsync builds a fresh inner search from the factory for
 * each edit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.DirectorySearch;
using CALBEREL.Dashboard.Actions;
using CALBEREL.DashboardLibrary;

namespace CALBEREL.Atlas.VDir
{
    public class VDServerSearchClient : IVDCEdit
    {
        private readonly IVDCFactory _decoratedFactory;
        private readonly IVDCSearch _decoratedSearch;
        private readonly ActionFactory _actionFactory;
        private readonly VDCConfig _config;
        private readonly Unity.IUnityContainer _unityContainer;
        /// <summary>
        /// When true, Dispose leaves the inner search alive.
        /// </summary>
        private readonly bool _isCreatedByProvider;

        public VDServerSearchClient(VDCConfig a_config, Unity.IUnityContainer a_unityContainer,
            IVDCSearch a_decoratedSearch, IVDCFactory a_decoratedFactory,
            bool a_isCreatedByProvider = false)
        {
            _config = a_config;
            _unityContainer = a_unityContainer;
            _decoratedSearch = a_decoratedSearch;
            // Subscribed through a named method rather than a lambda so that Dispose can remove
            // the same handler.
            _decoratedSearch.OnAdaptersChanged += _decoratedSearch_OnAdaptersChanged;
            _decoratedFactory = a_decoratedFactory;
            _isCreatedByProvider = a_isCreatedByProvider;
            _actionFactory = new ActionFactory();
        }

        /// <summary>
        /// Re-raises with the inner search's sender, so subscribers see the inner object rather
        /// than this wrapper as the source.
        /// </summary>
        private void _decoratedSearch_OnAdaptersChanged(object sender, EventArgs e)
        {
            // forward - since only the inner object can know when this happened
            OnAdaptersChanged?.Invoke(sender, e);
        }

        public void Dispose()
        {
            // Unsubscribing happens whatever the flag, so the inner search drops its reference to
            // this wrapper even when it is not disposed here.
            _decoratedSearch.OnAdaptersChanged -= _decoratedSearch_OnAdaptersChanged;
            // Instances created with this flag set do not dispose the inner search here.
            if (_isCreatedByProvider) return;

            _decoratedSearch.Dispose();
        }

        public event EventHandler<EventArgs> OnAdaptersChanged;

        public VDCProvider Provider => _decoratedSearch.Provider;

        public bool IsInService => _decoratedSearch.IsInService;

        public Task<List<IVDCAdapter>> GetAdaptersAsync()
        {
            return _decoratedSearch.GetAdaptersAsync();
        }

        /// <summary>
        /// This and the other search overloads below pass every argument, including a null
        /// cancellation token or progress, straight to the inner search.
        /// </summary>
        public Task<VDCSearchResponse> SearchAsync(ATUri a_searchValue, VDCRequest a_request, VDCCategory a_category,
            CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null)
        {
            return _decoratedSearch.SearchAsync(a_searchValue, a_request, a_category, a_cancellationToken, a_progress);
        }

        public Task<VDCSearchResponse> SearchAsync(ATUri a_searchValue, VDCRequest a_request,
            IReadOnlyList<IVDCAdapter> a_adaptersToSearch = null,
            CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null)
        {
            return _decoratedSearch.SearchAsync(a_searchValue, a_request, a_adaptersToSearch, a_cancellationToken,
                a_progress);
        }

        public Task<VDCSearchResponse> SearchAsync(ATUri[] a_searchValue, VDCRequest a_request, VDCCategory a_category,
            CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null)
        {
            return _decoratedSearch.SearchAsync(a_searchValue, a_request, a_category, a_cancellationToken, a_progress);
        }

        public Task<VDCSearchResponse> SearchAsync(ATUri[] a_searchValue, VDCRequest a_request,
            IReadOnlyList<IVDCAdapter> a_adaptersToSearch = null,
            CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null)
        {
            return _decoratedSearch.SearchAsync(a_searchValue, a_request, a_adaptersToSearch, a_cancellationToken,
                a_progress);
        }

        public Task<VDCSearchResponse> SearchFulltextAsync(string a_text, VDCRequest a_request,
            IReadOnlyList<IVDCAdapter> a_adaptersToSearch = null,
            CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null)
        {
            return _decoratedSearch.SearchFulltextAsync(a_text, a_request, a_adaptersToSearch, a_cancellationToken,
                a_progress);
        }

        public Task<VDCSearchResponse> SearchFulltextAsync(string a_text, VDCRequest a_request, VDCCategory a_category,
            CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null)
        {
            return _decoratedSearch.SearchFulltextAsync(a_text, a_request, a_category, a_cancellationToken,
                a_progress);
        }

        /// <summary>
        /// Only adding is offered: DeleteAsync throws, and GetEditCapabilities reports Add for any
        /// contact.
        /// </summary>
        public VDCEditCaps EditCapabilities => VDCEditCaps.Add;

        public Task<IVDCEdit> CreateEditAsync()
        {
            // The new client gets the same factory, so its own CreateEditAsync chains the same
            // way; the Task completes synchronously.
            var search = _decoratedFactory.CreateSearch(_config, _unityContainer);
            // Each edit gets a new inner search from the factory, which it owns and disposes.
            return Task.FromResult((IVDCEdit) new VDServerSearchClient(_config, _unityContainer, search, _decoratedFactory, false));
        }

        /// <summary>
        /// Any delete request throws NotSupportedException.
        /// </summary>
        public Task DeleteAsync(VDCContact a_contact)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Sends only the company, mobile and fax numbers that are not empty, as call-number fields
        /// named telephoneNumber, mobile and facsimileTelephoneNumber, to the contact's AdapterRef.
        /// A null a_contact fails inside the try and is only logged. The method returns null
        /// whether or not the action ran.
        /// </summary>
        public async Task<VDCContact> AddOrUpdateAsync(VDCContact a_contact, VDCContact a_originalReference,
            IEnumerable<string> a_filter = null,
            Dictionary<Tuple<VDCProvider, IVDCAdapter>, object> a_providerInfo = null)
        {
            try
            {
                // The fields are built in a delegate, so they are collected only after a matching
                // adapter has been found.
                var newContact =
                    DoAddAsync(a_contact.AdapterRef, a_providerInfo, () =>
                        {
                            // add other fields we can cope with
                            List<VDCField> drinInFields = new List<VDCField>();
                            if (!a_contact.CnoCompany.IsEmpty)
                                drinInFields.Add(new VDCFieldCallNumber("telephoneNumber",
                                    a_contact.CnoCompany.RawValue));
                            if (!a_contact.CnoMobile.IsEmpty)
                                drinInFields.Add(new VDCFieldCallNumber("mobile", a_contact.CnoMobile.RawValue));
                            if (!a_contact.CnoFax.IsEmpty)
                                drinInFields.Add(new VDCFieldCallNumber("facsimileTelephoneNumber",
                                    a_contact.CnoFax.RawValue));
                            return drinInFields;
                        }
                        );

                // DoAddAsync catches its own errors, so this catch mostly sees failures from
                // reading a_contact.
                await newContact.ContinueWithThreadPool();
            }
            catch (Exception e)
            {
                // log - but do not kill 
                DirectorySearchLog.Log.ERROR(e);
            }
            
            return null;
        }

        /// <summary>
        /// Argument checks happen before the try, so these exceptions reach the caller, while
        /// failures during the add itself are only logged and null is returned.
        /// </summary>
        public async Task<VDCContact> AddAsync(IReadOnlyList<VDCField> a_fields,
            Dictionary<Tuple<VDCProvider, IVDCAdapter>, object> a_providerInfo = null)
        {
            // make sure we have at least the creatematch
            if (a_fields == null || !a_fields.Any())
                throw new ArgumentException("Required VDCFields are missing");

            if (a_providerInfo == null)
                throw new ArgumentNullException("Required ProviderInfo is null");

            // we are only able to handle the directorysearchclient's provider contacts
            var currentProvider = a_providerInfo.Where(i => i.Key.Item1 == VDCProvider.VDir);

            // Provider info with no VDir key is rejected before any adapter is queried.
            if (!currentProvider.Any())
                throw new ArgumentException("Required Providerinfo (VDCProvider.VDir) is missing.");

            // get the adapter the query was done - since we can only create an edit with that very same adapter
            var adapterFromContact = currentProvider.First().Key.Item2;

            // Where is lazy, so Any and First each enumerate the dictionary; with several VDir
            // keys, the first in enumeration order selects the adapter.
            try
            {
                // a_fields is used as given; DoAddAsync puts CREATENEWDATA in front of it.
                var newContact = DoAddAsync(adapterFromContact, a_providerInfo, () => a_fields);
                await newContact.ContinueWithThreadPool();
            }
            catch (Exception e)
            {
                // log - but do not kill 
                DirectorySearchLog.Log.ERROR(e);
            }
            
            return null;
        }

        /// <summary>
        /// Re-fetches the adapter list and considers only VDSAdapterInfo entries whose Id equals
        /// the given adapter's Id. The first match is processed and the loop returns, so later
        /// matches are never reached. It returns null when nothing matches, when the action reports
        /// itself invalid, or when anything throws.
        /// </summary>
        private async Task<VDCContact> DoAddAsync(IVDCAdapter a_adapterFromContact,
            Dictionary<Tuple<VDCProvider, IVDCAdapter>, object> a_providerInfo, 
            Func<IReadOnlyList<VDCField>> a_getFields)
        {
            try
            {
                // get all adapters again
                var adapters = _decoratedSearch.GetAdaptersAsync();
                await adapters.ContinueWithThreadPool();
                // find the one we are interested in
                foreach (var adapter in adapters.Result)
                {
                    if (!(adapter is VDSAdapterInfo serverAdapterExtension)) continue;
                    // The match is by Id, not by reference, against the freshly fetched list.
                    if (serverAdapterExtension.Id != a_adapterFromContact.Id) continue;

                				    // CREATENEWDATA goes first so that the wrapper's
                				    // FirstOrDefault returns the adapter's value, even if
                				    // a_getFields also supplies a field with that name.
                				    List<VDCField> drinInFields = new List<VDCField>();
                				    // The list is then wrapped in a DashboardContext with a zero
                				    // handle and the current culture. The "NewContact" action of
                				    // the adapter's DbApplicationId is checked with IsValid; if
                				    // that fails, null is returned without executing. Otherwise
                				    // the action string and the JSON from GetJsonData go to the
                				    // executor, and a VDCContact built from this adapter and the
                				    // same field list is returned.
                				    VDCField createField = new VDCField("CREATENEWDATA", serverAdapterExtension.CreateNewData);
                				    drinInFields.Add(createField);
                
                				    // add new fields
                				    drinInFields.AddRange(a_getFields());

                    // get all and fill it with the list of known fields
                    DashboardContactSearchWrapper wrapperContact = new DashboardContactSearchWrapper(drinInFields);

                    // create a new DashboardContext
                    var context = new DashboardContext(IntPtr.Zero, wrapperContact, CultureInfo.CurrentCulture, null);

                    // Get the action
                    var action = _actionFactory.GetAction(serverAdapterExtension.DbApplicationId, "NewContact");

                    // check whether the action is valid
                    if (!action.IsValid(context)) return null;

                    // get the action executor to set in motion
                    var actionExecutor = _actionFactory.GetActionExecutor(serverAdapterExtension.DbApplicationId, "NewContact");

                    // get the xml action string
                    var actionString = action.GetActionString(context);
                    // do we have a JsonBlob-something?
                    var jsonData = GetJsonData(a_adapterFromContact, a_providerInfo);
                    // execute the action with the executor
                    actionExecutor.Execute(actionString, jsonData);
                    
                    // return contact with singular adapter - since clt is not prepared to handle any possible combination
                    // Since drin-vd is online - update the contact
                    return new VDCContact(serverAdapterExtension, drinInFields);
                }
            }
            catch (Exception e)
            {
                // log - but do not kill 
                DirectorySearchLog.Log.ERROR(e);
            }
            // Reached when no adapter matched or after a logged exception.
            return null;
        }

        /// <summary>
        /// The lookup key is the adapter's own Provider paired with the adapter. Tuple equality
        /// compares both items with Equals, so only an entry built from that provider and an equal
        /// adapter matches. A null dictionary, a missing entry or a null value gives an empty
        /// string; any other value is passed on through ToString.
        /// </summary>
        private string GetJsonData(IVDCAdapter a_adapter, Dictionary<Tuple<VDCProvider, IVDCAdapter>, object> a_providerInfo)
        {
            if (a_providerInfo == null) return string.Empty;
            object data = null;
            string jsonData = string.Empty;
            if (a_providerInfo.TryGetValue(new Tuple<VDCProvider, IVDCAdapter>(a_adapter.Provider, a_adapter), out data) && data != null)
                jsonData = data.ToString();

            return jsonData;
        }

        public VDCEditCaps GetEditCapabilities(VDCContact a_contact)
        {
            // Add is reported even for a null contact, since the argument is not read.
            return VDCEditCaps.Add;
        }
    }
}

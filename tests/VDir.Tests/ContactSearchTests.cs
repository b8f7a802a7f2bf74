/*
 * Tests ContactSearch over several directory sources. DirectoryServerStandIn answers
 * IVDSearchServiceContract from the static Directories map, which each test fills:
 * SetConfigurationAsync picks the records of a configuration name, and a number or full-text
 * search sends its hits and then a Success state through the callback's FoundContacts.
 * ContactSearch gets the configurations, a Unity container that maps the contract wrapper to that
 * class, and the factories. The tests check how address books are listed and ordered, how results
 * are merged with their adapter references, that null text or an empty adapter selection is
 * refused without reaching the server, full-text match mode, and that a source that threw while
 * listing books is asked again. Directories and Searches are static, so every test in the process
 * shares them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.DirectorySearch;
using CALBEREL.Atlas.VDir.DirectorySearchService;
using Unity;
using Xunit;

namespace VDir.Tests
{
    /// <summary>
    /// The server side of IVDSearchServiceContract for the tests: each VDir configuration (by name)
    /// has its address books and records; a search answers through FoundContacts like the server.
    /// </summary>
    public class DirectoryServerStandIn : ATContractWrapper<IVDSearchServiceContract, IVDSearchServiceCallbackContract>, IVDSearchServiceContract
    {
        /// <summary>
        /// Keyed by VDCConfig.Name, with each record pairing its address book and its attribute
        /// dictionary. Tests overwrite the "VDir" and "Branch" keys before they search.
        /// </summary>
        public static readonly Dictionary<string, List<Tuple<VDSAdapterInfo, Dictionary<string, object>>>> Directories = new Dictionary<string, List<Tuple<VDSAdapterInfo, Dictionary<string, object>>>>();
        /// <summary>
        /// Counts calls to Answer across all instances, incremented atomically.
        /// </summary>
        public static int Searches;

        private readonly IVDSearchServiceCallbackContract m_callback;
        /// <summary>
        /// Set by SetConfigurationAsync; AdaptersAsync and the searches read it, so configuration
        /// has to come first.
        /// </summary>
        private List<Tuple<VDSAdapterInfo, Dictionary<string, object>>> m_records;

        public DirectoryServerStandIn(IVDSearchServiceCallbackContract a_callback)
        {
            m_callback = a_callback;
        }

        public override IVDSearchServiceContract Interface => this;

        protected override void Release()
        {
        }

        public Task<ATOperationResult> SetConfigurationAsync(VDCConfig config)
        {
            // The dictionary indexer throws for an unknown name, so every configuration passed to
            // Init needs an entry.
            m_records = Directories[config.Name];
            return Task.FromResult(ATOperationResult.CreateSucceeded());
        }

        public Task<List<IVDCAdapter>> AdaptersAsync()
        {
            // Each book once, in record order; records built from the same Book instance give one
            // adapter.
            return Task.FromResult(m_records.Select(r => (IVDCAdapter)r.Item1).Distinct().ToList());
        }

        private Task Answer(ATGuid a_requestId, Func<Dictionary<string, object>, bool> a_match)
        {
            // Counted before matching, so a search with no hits still counts as reaching the
            // server.
            System.Threading.Interlocked.Increment(ref Searches);
            // Each hit carries a copy of its attributes, an empty second dictionary, and its
            // book's Id and Priority.
            var found = m_records.Where(r => a_match(r.Item2))
                .Select(r => Tuple.Create(new Dictionary<string, object>(r.Item2), new Dictionary<string, object>(), r.Item1.Id, r.Item1.Priority)).ToList();
            // Hits go out in one call, which is skipped when there are none. The closing call that
            // follows always holds only ResponseKey set to Success, with an empty guid and
            // priority 0.
            if (found.Count > 0)
                m_callback.FoundContacts(a_requestId, found);
            m_callback.FoundContacts(a_requestId, new List<Tuple<Dictionary<string, object>, Dictionary<string, object>, ATGuid, int>>
            {
                Tuple.Create(new Dictionary<string, object> { { VDSSearchResponse.ResponseKey, VDCSearchState.Success.ToString() } }, new Dictionary<string, object>(), ATGuid.EmptyGuid(), 0)
            });
            return Task.FromResult(true);
        }

        public Task BeginSearchAsync(ATUri a_searchValue, VDCRequest a_request, ATGuid a_requestId, VDCCategory? a_category, List<IVDCAdapter> a_adaptersToSearch)
        {
            // Matches when any call number field holds exactly the URI's original string;
            // "tel:+4930555" matches the Branch record's telephoneNumber.
            return Answer(a_requestId, r => VDCFields.CallNumberFieldNames.Any(f => r.TryGetValue(f, out var v) && Equals(v, a_searchValue.OriginalString)));
        }

        public Task BeginSearchAsync2(ATUri[] a_searchValue, VDCRequest a_request, ATGuid a_requestId, VDCCategory? a_category, List<IVDCAdapter> a_adaptersToSearch)
        {
            // Searches by several numbers at once are not answered here.
            throw new NotSupportedException();
        }

        public Task BeginSearchFulltextAsync(string a_text, VDCRequest a_request, ATGuid a_requestId, VDCCategory? a_category, List<IVDCAdapter> a_adaptersToSearch)
        {
            // Matches any string attribute that contains the text, ignoring case; "meier" hits the
            // sn values "Meier" and "Meier-Lang".
            return Answer(a_requestId, r => r.Values.OfType<string>().Any(v => v.IndexOf(a_text, StringComparison.OrdinalIgnoreCase) >= 0));
        }

        public Task CancelAsync(ATGuid requestId)
        {
            // Accepted without effect, since Answer has already replied in full.
            return Task.FromResult(true);
        }
    }

    public class ContactSearchTests
    {
        /// <summary>
        /// A VDir-provider configuration named "Branch", so the server answers it from
        /// Directories["Branch"].
        /// </summary>
        private class BranchConfig : VDCConfig
        {
            public BranchConfig() : base(VDCProvider.VDir, ATGuid.NewGuid(), "Branch") { }
        }

        /// <summary>
        /// Named "Outlook" with the VDCProvider.Outlook provider; it is paired only with
        /// StoreNotReadySearch as its factory.
        /// </summary>
        private class OutlookConfig : VDCConfig
        {
            public OutlookConfig() : base(VDCProvider.Outlook, ATGuid.NewGuid(), "Outlook") { }
        }

        /// <summary>
        /// An Outlook source whose store is not ready at the first question for its address books:
        /// it throws then, and answers with one book afterwards.
        /// </summary>
        private class StoreNotReadySearch : IVDCSearch, IVDCFactory
        {
            /// <summary>
            /// Counts the calls to GetAdaptersAsync.
            /// </summary>
            private int m_calls;
            public event EventHandler<EventArgs> OnAdaptersChanged { add { } remove { } }
            public VDCProvider Provider => VDCProvider.Outlook;
            public int Priority => 0;
            public bool IsInService => true;
            public VDCEditCaps EditCapabilities => VDCEditCaps.Empty;
            /// <summary>
            /// The first call throws directly instead of returning a faulted task; every later call
            /// returns a single "Contacts" book.
            /// </summary>
            public Task<List<IVDCAdapter>> GetAdaptersAsync() =>
                ++m_calls == 1 ? throw new InvalidOperationException("store not ready") : Task.FromResult(new List<IVDCAdapter> { Book("Contacts", 0) });
            public Task<VDCSearchResponse> SearchAsync(ATUri a_searchValue, VDCRequest a_request, VDCCategory a_category, System.Threading.CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null) => throw new NotSupportedException();
            public Task<VDCSearchResponse> SearchAsync(ATUri a_searchValue, VDCRequest a_request, IReadOnlyList<IVDCAdapter> a_adaptersToSearch = null, System.Threading.CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null) => throw new NotSupportedException();
            public Task<VDCSearchResponse> SearchAsync(ATUri[] a_searchValue, VDCRequest a_request, VDCCategory a_category, System.Threading.CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null) => throw new NotSupportedException();
            public Task<VDCSearchResponse> SearchAsync(ATUri[] a_searchValue, VDCRequest a_request, IReadOnlyList<IVDCAdapter> a_adaptersToSearch = null, System.Threading.CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null) => throw new NotSupportedException();
            public Task<VDCSearchResponse> SearchFulltextAsync(string a_text, VDCRequest a_request, IReadOnlyList<IVDCAdapter> a_adaptersToSearch = null, System.Threading.CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null) => throw new NotSupportedException();
            public Task<VDCSearchResponse> SearchFulltextAsync(string a_text, VDCRequest a_request, VDCCategory a_category, System.Threading.CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null) => throw new NotSupportedException();
            public Task<IVDCEdit> CreateEditAsync() => Task.FromResult<IVDCEdit>(null);
            /// <summary>
            /// Returns itself as the search for any configuration, so the one instance keeps its
            /// call count.
            /// </summary>
            public IVDCSearch CreateSearch(VDCConfig a_config, IUnityContainer a_unity) => this;
            public IVDCEdit CreateEdit(VDCConfig a_config, IUnityContainer a_unity) => null;
            public void Dispose() { }
        }

        /// <summary>
        /// Category, provider and "ODBC" are the same for every book; only the name and priority
        /// differ, and each call draws a new Id.
        /// </summary>
        private static VDSAdapterInfo Book(string a_name, int a_priority) =>
            new VDSAdapterInfo(ATGuid.NewGuid(), VDCCategory.Common, a_name, a_name, 1, "ODBC", VDCProvider.VDir, "VDir", a_priority, string.Empty, string.Empty);

        /// <summary>
        /// distinguishedName places the entry under its book's AdapterDN; sn is the name the tests
        /// read back and telephoneNumber the number searched for.
        /// </summary>
        private static Tuple<VDSAdapterInfo, Dictionary<string, object>> Record(VDSAdapterInfo a_book, string a_entry, string a_name, string a_number) =>
            Tuple.Create(a_book, new Dictionary<string, object>
            {
                { "distinguishedName", $"entryID={a_entry},{a_book.AdapterDN}" }, { "sn", a_name }, { "givenName", "Anna" }, { "telephoneNumber", a_number }
            });

        [Fact]
        public async Task SearchMergesBothSourcesInOrderAndRefusesAMissingText()
        {
            var crm = Book("Crm", 2);
            var phonebook = Book("Phonebook", 0);
            var branch = Book("Branch", 1);
            // The default VDir configuration is looked up under "VDir". Here Phonebook has
            // priority 0, Branch 1 and Crm 2.
            DirectoryServerStandIn.Directories["VDir"] = new List<Tuple<VDSAdapterInfo, Dictionary<string, object>>>
            {
                Record(phonebook, "1", "Meier", "tel:+4971112345"), Record(crm, "2", "Meier-Lang", "tel:+4971199"), Record(crm, "3", "Huber", "tel:+4989777")
            };
            DirectoryServerStandIn.Directories["Branch"] = new List<Tuple<VDSAdapterInfo, Dictionary<string, object>>>
            {
                Record(branch, "4", "Meier", "tel:+4930555")
            };
            var unity = new UnityContainer();
            // The server search client resolves its contract wrapper from this mapping, and the
            // instance receives its callback through the constructor.
            unity.RegisterType<ATContractWrapper<IVDSearchServiceContract, IVDSearchServiceCallbackContract>, DirectoryServerStandIn>();

            using (var search = new ContactSearch())
            {
                // Two configurations and two factories; the next line expects VDServerSearchClient
                // to serve both.
                Assert.True(search.Init(new List<VDCConfig> { VDCConfig.CreateDefault(VDCProvider.VDir), new BranchConfig() }, unity,
                    new IVDCFactory[] { new VDServerSearchFactory(), new VDSearchFactory() }));
                Assert.All(search.ConfigurationState, s => Assert.IsType<VDServerSearchClient>(s.Item1));

                // Address books of both sources, each source's books by priority.
                var adapters = await search.GetAdaptersAsync();
                // Crm (2) comes before Phonebook (0), yet Branch (1) comes last. Books are
                // therefore ordered by descending priority within their source, and the sources
                // keep configuration order.
                Assert.Equal(new[] { "Crm", "Phonebook", "Branch" }, adapters.Select(a => a.Name));

                var byName = await search.SearchFulltextAsync("meier");
                Assert.Equal(VDCSearchState.Success, byName.State);
                // The contacts follow the server's record order within a source instead:
                // Phonebook's Meier, then Crm's Meier-Lang, then Branch's Meier.
                Assert.Equal(new[] { "Meier", "Meier-Lang", "Meier" }, byName.Contacts.Select(c => c.Name.Value));
                Assert.Equal(new[] { phonebook.Id, crm.Id, branch.Id }, byName.Contacts.Select(c => c.AdapterRef.Id));
                // The contact's AdapterRef keeps its book's priority, 2 for Crm.
                Assert.Equal(2, byName.Contacts[1].AdapterRef.Priority);

                var byNumber = await search.SearchAsync(new ATUri("tel:+4930555"));
                Assert.Equal(branch.Id, Assert.Single(byNumber.Contacts).AdapterRef.Id);
                // The matched telephoneNumber is expected in CnoCompany.
                Assert.Equal("tel:+4930555", byNumber.Contacts[0].CnoCompany.RawValue);

                // A snapshot of the counter, so the next two calls can be shown not to reach the
                // server.
                int searches = DirectoryServerStandIn.Searches;
                // Null text is expected to return the shared VDCSearchResponse.Empty instance
                // itself.
                Assert.Same(VDCSearchResponse.Empty, await search.SearchFulltextAsync(null));
                // An empty adapter array is expected to give an Error state rather than search
                // everything.
                Assert.Equal(VDCSearchState.Error, (await search.SearchFulltextAsync("meier", null, new IVDCAdapter[0])).State);
                Assert.Equal(searches, DirectoryServerStandIn.Searches);
            }
        }

        /// <summary>A search in full-text match mode without an adapter selection returns the contacts of every source.</summary>
        [Fact]
        public async Task FulltextMatchModeWithoutSelectionFindsTheContactsOfEverySource()
        {
            var phonebook = Book("Phonebook", 0);
            var branch = Book("Branch", 1);
            DirectoryServerStandIn.Directories["VDir"] = new List<Tuple<VDSAdapterInfo, Dictionary<string, object>>> { Record(phonebook, "1", "Meier", "tel:+4971112345") };
            DirectoryServerStandIn.Directories["Branch"] = new List<Tuple<VDSAdapterInfo, Dictionary<string, object>>> { Record(branch, "4", "Meier", "tel:+4930555") };
            var unity = new UnityContainer();
            unity.RegisterType<ATContractWrapper<IVDSearchServiceContract, IVDSearchServiceCallbackContract>, DirectoryServerStandIn>();

            using (var search = new ContactSearch())
            {
                Assert.True(search.Init(new List<VDCConfig> { VDCConfig.CreateDefault(VDCProvider.VDir), new BranchConfig() }, unity,
                    new IVDCFactory[] { new VDServerSearchFactory(), new VDSearchFactory() }));
                // Full-text match mode with no adapter list; contacts of both sources are
                // expected, in configuration order.
                var found = await search.SearchFulltextAsync("meier", new SearchRequest { MatchMode = VDCMatchMode.SearchFulltext });
                Assert.Equal(VDCSearchState.Success, found.State);
                Assert.Equal(new[] { phonebook.Id, branch.Id }, found.Contacts.Select(c => c.AdapterRef.Id));
            }
        }

        [Fact]
        public async Task AddressBooksAreAskedAgainAfterASourceFailedToListThem()
        {
            var outlook = new StoreNotReadySearch();
            using (var search = new ContactSearch())
            {
                // A single configuration, with a factory that is also its own search.
                Assert.True(search.Init(new List<VDCConfig> { new OutlookConfig() }, new UnityContainer(), new IVDCFactory[] { outlook }));

                // The failed first answer is not kept: the next question reaches the source again.
                Assert.Empty(await search.GetAdaptersAsync());
                // The first call had come back empty rather than throwing; this second call
                // reaches the source again and gets the "Contacts" book.
                Assert.Equal(new[] { "Contacts" }, (await search.GetAdaptersAsync()).Select(a => a.Name));
            }
        }
    }
}

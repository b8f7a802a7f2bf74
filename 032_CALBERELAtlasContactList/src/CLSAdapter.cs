using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.VDir.Contacts;
using Unity;

namespace CALBEREL.Atlas.ContactList {
    
    /// <summary>
    /// The Roster Adapter 
    /// </summary>
    public static class CLSAdapter {
        /// <summary>
        /// Contains the instance of the adapter.
        /// </summary>
        public static readonly IVDCAdapter Instance = VDCAdapter.WellKnownRoster;
        
        #region Search in groups

        /// <summary>
        /// The fake roster adapter exposed to clients. This adapter provides a way to configure the results.
        /// </summary>
        public static readonly IVDCAdapter RosterOnlyOneGroup = new CLSGroupAdapter {Id=new ATGuid("8CA19205-0978-4E3C-8AC8-D277409AB24E"), Name = ResX.Ids_RosterOneGroup, IconIndex = -1, Diagnostic = "Adapter search only in one roster group." };

        /// <summary>
        /// The fake roster adapter exposed to clients. This adapter provides a way to configure the results.
        /// </summary>
        public static readonly IVDCAdapter RosterSomeGroups = new CLSGroupAdapter { Id = new ATGuid("85876C29-04F3-4FE0-8249-EA4556C08CB2"), Name = ResX.Ids_RosterSomeGroup, IconIndex = -1, Diagnostic = "Adapter search only in some roster groups." };

        /// <summary>
        /// Exists only to identify a search scope: it reports the roster provider and adapter type,
        /// has no DN, and its Id, Name, IconIndex and Diagnostic are set by the static fields
        /// above.
        /// </summary>
        internal class CLSGroupAdapter : IVDCAdapter {
            public VDCProvider Provider { get { return VDCProvider.Roster; } }
            public ATGuid Id { get; internal set; }
            public VDCCategory Category { get { return VDCCategory.Private; } }
            public string Name { get; internal set; }
            public int IconIndex { get; internal set; }
            public string AdapterDN { get { return string.Empty; } }
            public string Description { get { return string.Empty; } }
            public string Diagnostic { get; internal set; }
            /// <summary>
            /// Reports the same adapter type string as the roster, so these entries count as roster
            /// adapters.
            /// </summary>
            public string AdapterType { get { return "WELLKNOWNROSTER"; } }
            public int Priority { get { return 0; } }

        }

        /// <summary>
        /// Create an adapter filter to search groups
        /// </summary>
        /// <param name="a_searchInThisGroup"></param>
        /// <returns></returns>
        public static Dictionary<Tuple<VDCProvider, IVDCAdapter>, object> CreateSearchFilterForGroups(CLSGroup a_searchInThisGroup) {
            // Throws NullReferenceException on a null group, because Id is read before any check.
            return CreateSearchFilterForGroups(a_searchInThisGroup.Id);
        }

        /// <summary>
        /// Create an adapter filter to search groups
        /// </summary>
        /// <param name="a_searchInThisGroup"></param>
        /// <returns></returns>
        public static Dictionary<Tuple<VDCProvider, IVDCAdapter>, object> CreateSearchFilterForGroups(Guid a_searchInThisGroup)
        {
            CLSSearchFilter searchFilter = new CLSSearchFilter(a_searchInThisGroup);
            return CreateSearchFilter(searchFilter);
        }

        /// <summary>
        /// Create an adapter filter to search in some groups
        /// </summary>
        /// <param name="a_searchInThisGroups"></param>
        /// <returns></returns>
        public static Dictionary<Tuple<VDCProvider, IVDCAdapter>, object> CreateSearchFilterForGroups(IEnumerable<CLSGroup> a_searchInThisGroups) {
            // Group Ids are projected lazily; a null sequence or a null group fails during the
            // projection or its enumeration.
            return CreateSearchFilterForGroups(a_searchInThisGroups.Select(a_group=>a_group.Id));
        }

        /// <summary>
        /// Create an adapter filter to search in some groups
        /// </summary>
        /// <param name="a_searchInThisGroups"></param>
        /// <returns></returns>
        public static Dictionary<Tuple<VDCProvider, IVDCAdapter>, object> CreateSearchFilterForGroups(IEnumerable<Guid> a_searchInThisGroups)
        {
            CLSSearchFilter searchFilter = new CLSSearchFilter(a_searchInThisGroups);
            return CreateSearchFilter(searchFilter);
        }

        /// <summary>
        /// Create possible search filter
        /// </summary>
        /// <param name="a_searchFilter"></param>
        /// <returns></returns>
        private static Dictionary<Tuple<VDCProvider, IVDCAdapter>, object> CreateSearchFilter(CLSSearchFilter a_searchFilter) {
            // The key always uses the well-known roster adapter Instance, not RosterOnlyOneGroup
            // or RosterSomeGroups, so the group restriction is carried only by the filter value.
            var searchFilterItem = new Tuple<VDCProvider, IVDCAdapter>(VDCProvider.Roster, CLSAdapter.Instance);
            // Returns a single entry that maps the roster provider and adapter to the
            // CLSSearchFilter holding the chosen group Ids.
            var searchFilterArgs = new Dictionary<Tuple<VDCProvider, IVDCAdapter>, object>
                                    {{searchFilterItem, a_searchFilter}};
            return searchFilterArgs;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Builds a distinguished name from a ID.
        /// </summary>
        /// <param name="a_EntryId"></param>
        /// <returns></returns>
        public static string BuildDistinguishedName(string a_EntryId) {
            if (a_EntryId == null) {
                throw new ArgumentNullException("a_EntryId");
            }
            // For example, an entry ID "42" becomes "entryID=42," followed by the roster adapter's
            // AdapterDN.
            return string.Format("entryID={0},{1}", a_EntryId, CLSAdapter.Instance.AdapterDN);
        }

        #endregion
    }
}

/*
 * Describes the data sources (adapters) of contacts and keeps an ID-keyed cache of them. A fixed
 * set of static adapters covers unknown, temporary, roster and server-user sources. It also has
 * group adapters whose Category combines flags to span several sources. Both caches are seeded
 * with these nine adapters. LookupCache and UpdateCache read and replace entries in the lookup
 * cache. ToWellKnown copies foreign IVDCAdapter implementations into this serializable class once
 * per ID. Properties have private setters, so instances are shaped only by the initializers and
 * factory methods here, or by data-contract deserialization. ExtensionData keeps unknown members
 * across a round trip.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.VDir.Contacts
{
    // ------------------------------------------------------------------------
    #region VDCAdapter

    [DataContract]
    public class VDCAdapter : IVDCAdapter, IExtensibleDataObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Unknown adapter
        /// </summary>
        public static readonly IVDCAdapter Unknown = new VDCAdapter
        {
            Provider = VDCProvider.Unknown,
            Id = ATGuid.EmptyGuid(),
            Category = VDCCategory.Unknown,
            Name = @"Unknown Adapter",
            IconIndex = -1,
            AdapterDN = String.Empty,
            Description = String.Empty,
            Diagnostic = @"Adapter for invalid/default usage",
            AdapterType = @"UNKNOWN",
            Priority = 0
        };

        /// <summary>
        /// Used to temporary/new contact objects
        /// </summary>
        public static readonly IVDCAdapter Temporary = new VDCAdapter
        {
            Provider = VDCProvider.Temporary,
            Id = new ATGuid(@"B43C7747-F9BB-4811-84E3-FDD8E5FC0113"),
            Category = VDCCategory.Unknown,
            Name = @"Temporary Adapter",
            IconIndex = -1,
            AdapterDN = String.Empty,
            Description = String.Empty,
            Diagnostic = @"Adapter for usage with new or temporary contact objects",
            AdapterType = @"TEMPORARY",
            Priority = 0
        };

        /// <summary>
        /// Predefined adapter for XPhone Server
        /// </summary>
        public static readonly IVDCAdapter WellKnownXPhoneServer = new VDCAdapter
        {
            Provider = VDCProvider.VDir,
            Id = new ATGuid(@"9E4365CA-7DFE-4F56-8D09-4EEA7586E901"),
            Category = VDCCategory.Common,
            Name = VDirCltResX.Ids_AdapterNameXPhoneServer,
            IconIndex = 12,
            AdapterDN = @"adapter=XPhoneServerUser,vdir=VDir",
            Description = String.Empty,
            Diagnostic = @"Wellknown adapter for XPhone Server Users",
            AdapterType = @"XPSUSER",
            Priority = 0
        };

        /// <summary>
        /// Set multiple source priority, -1: should be deleted, 0: should not exist, +1: should be overwritten
        /// </summary>
        /// <param name="a_priority"></param>
        /// <returns></returns>
        public static bool SetWellKnownXPhoneServerPriority(Int32 a_priority)
        {
            // Locks on the shared static instance itself, so concurrent calls see and write
            // Priority one at a time.
            lock (VDCAdapter.WellKnownXPhoneServer)
            {
                if (VDCAdapter.WellKnownXPhoneServer.Priority == a_priority)
                {
                    // Returns false when the value is already set, so the caller can tell whether
                    // anything changed.
                    return false;
                }

                (VDCAdapter.WellKnownXPhoneServer as VDCAdapter).Priority = a_priority;
            }

            // A true result means Priority now holds a_priority.
            return true;
        }

        /// <summary>
        /// Predefined adapter for Roster
        /// </summary>
        public static readonly IVDCAdapter WellKnownRoster = new VDCAdapter
        {
            Provider = VDCProvider.Roster,
            Id = new ATGuid(@"183112B9-65AE-44AB-9525-4A5F71D7A0A0"),
            Category = VDCCategory.Private,
            Name = VDirCltResX.Ids_AdapterNameRoster,
            IconIndex = 100,
            AdapterDN = @"adapter=ROSTER,vdir=ROSTER",
            Description = String.Empty,
            Diagnostic = @"Wellknown adapter for Roster",
            AdapterType = @"WELLKNOWNROSTER",
            Priority = 0
        };

        /// <summary>
        /// Predefined aggregated adapter
        /// </summary>
        public static readonly IVDCAdapter GroupAll = new VDCAdapter
        {
            Provider = VDCProvider.Unknown,
            Id = new ATGuid(@"63B8C094-2AA8-4694-8F24-2A4DF8EB8375"),
            Category = VDCCategory.Common | VDCCategory.Private | VDCCategory.Public,
            Name = VDirCltResX.Ids_AdapterNameAll,
            IconIndex = -1,
            AdapterDN = String.Empty,
            Description = String.Empty,
            Diagnostic = @"Adapter collects all sources",
            AdapterType = @"GROUPALL",
            Priority = 0
        };

        /// <summary>
        /// Predefined aggregated adapter
        /// </summary>
        public static readonly IVDCAdapter GroupPrivate = new VDCAdapter
        {
            Provider = VDCProvider.Unknown,
            Id = new ATGuid(@"CEFDA284-B454-423D-916A-482FB844520F"),
            Category = VDCCategory.Private,
            Name = VDirCltResX.Ids_AdapterNamePrivate,
            IconIndex = -1,
            AdapterDN = String.Empty,
            Description = String.Empty,
            Diagnostic = @"Adapter collects multiple sources for private data",
            AdapterType = @"GROUPPRIVATE",
            Priority = 0
        };

        /// <summary>
        /// Predefined aggregated adapter
        /// </summary>
        public static readonly IVDCAdapter GroupPublic = new VDCAdapter
        {
            Provider = VDCProvider.Unknown,
            Id = new ATGuid(@"1CCA8317-1317-4AFF-B909-50D06F025F88"),
            Category = VDCCategory.Public,
            Name = VDirCltResX.Ids_AdapterNamePublic,
            IconIndex = -1,
            AdapterDN = String.Empty,
            Description = String.Empty,
            Diagnostic = @"Adapter collects multiple sources for public data",
            AdapterType = @"GROUPPUBLIC",
            Priority = 0
        };

        /// <summary>
        /// Predefined aggregated adapter
        /// </summary>
        public static readonly IVDCAdapter GroupCommon = new VDCAdapter
        {
            Provider = VDCProvider.Unknown,
            Id = new ATGuid(@"E4953B61-9CD0-4E8B-86FE-FD053FAFDBA0"),
            Category = VDCCategory.Common,
            Name = VDirCltResX.Ids_AdapterNameCommon,
            IconIndex = -1,
            AdapterDN = String.Empty,
            Description = String.Empty,
            Diagnostic = @"Adapter collects multiple sources for common data",
            AdapterType = @"GROUPCOMMON",
            Priority = 0
        };

        /// <summary>
        /// Predefined aggregated adapter
        /// </summary>
        public static readonly IVDCAdapter GroupPrivateOrCommon = new VDCAdapter
        {
            Provider = VDCProvider.Temporary,
            Id = new ATGuid(@"4E507219-D005-46EC-B9F7-63D1DBE69270"),
            Category = VDCCategory.Private | VDCCategory.Common,
            Name = VDirCltResX.Ids_AdapterNamePrivateOrCommon,
            IconIndex = -1,
            AdapterDN = String.Empty,
            Description = String.Empty,
            Diagnostic = @"Adapter collects multiple sources for private or common data",
            AdapterType = @"GROUPPRIVATEORCOMMON",
            Priority = 0
        };

        /// <summary>
        /// Declared after all the static adapters on purpose: static fields initialize in text
        /// order, so moving these caches above them would read .Id from null references.
        /// </summary>
        private static readonly ConcurrentDictionary<ATGuid, IVDCAdapter> m_cacheWellKnown = new ConcurrentDictionary<ATGuid, IVDCAdapter>(new Dictionary<ATGuid, IVDCAdapter>
        {
            { VDCAdapter.Unknown.Id, VDCAdapter.Unknown },
            { VDCAdapter.Temporary.Id, VDCAdapter.Temporary },
            { VDCAdapter.WellKnownRoster.Id, VDCAdapter.WellKnownRoster },
            { VDCAdapter.WellKnownXPhoneServer.Id, VDCAdapter.WellKnownXPhoneServer },
            { VDCAdapter.GroupPrivate.Id, VDCAdapter.GroupPrivate },
            { VDCAdapter.GroupCommon.Id, VDCAdapter.GroupCommon },
            { VDCAdapter.GroupPublic.Id, VDCAdapter.GroupPublic },
            { VDCAdapter.GroupPrivateOrCommon.Id, VDCAdapter.GroupPrivateOrCommon },
            { VDCAdapter.GroupAll.Id, VDCAdapter.GroupAll },
        });

        /// <summary>
        /// A separate dictionary seeded with the same nine adapters. UpdateCache may replace
        /// entries here, while m_cacheWellKnown keeps its first copies.
        /// </summary>
        private static readonly ConcurrentDictionary<ATGuid, IVDCAdapter> m_cacheLookup = new ConcurrentDictionary<ATGuid, IVDCAdapter>(new Dictionary<ATGuid, IVDCAdapter>
        {
            { VDCAdapter.Unknown.Id, VDCAdapter.Unknown },
            { VDCAdapter.Temporary.Id, VDCAdapter.Temporary },
            { VDCAdapter.WellKnownRoster.Id, VDCAdapter.WellKnownRoster },
            { VDCAdapter.WellKnownXPhoneServer.Id, VDCAdapter.WellKnownXPhoneServer },
            { VDCAdapter.GroupPrivate.Id, VDCAdapter.GroupPrivate },
            { VDCAdapter.GroupCommon.Id, VDCAdapter.GroupCommon },
            { VDCAdapter.GroupPublic.Id, VDCAdapter.GroupPublic },
            { VDCAdapter.GroupPrivateOrCommon.Id, VDCAdapter.GroupPrivateOrCommon },
            { VDCAdapter.GroupAll.Id, VDCAdapter.GroupAll },
        });

        /// <summary>
        /// Convert an adapter into a wellknown version (which will be exported as a string only)
        /// </summary>
        /// <param name="a_adapter"></param>
        /// <returns></returns>
        public static IVDCAdapter ToWellKnown(IVDCAdapter a_adapter)
        {
            // A null adapter maps to the Unknown adapter, never to null.
            if (a_adapter == null)
            {
                return VDCAdapter.Unknown;
            }
            else if (a_adapter.GetType().IsAssignableFrom(typeof(VDCAdapter)))
            {
                return a_adapter;
            }

            // GetOrAdd keeps the first copy made for an ID. Later calls with the same ID return
            // that copy even if the source adapter's values have changed since.
            return VDCAdapter.m_cacheWellKnown.GetOrAdd(a_adapter.Id, (id) =>
            {
                // Priority and ExtensionData are not copied, so the copy has Priority 0 and no
                // extension data.
                return new VDCAdapter
                {
                    Provider = a_adapter.Provider,
                    Id = a_adapter.Id,
                    Category = a_adapter.Category,
                    Name = a_adapter.Name,
                    IconIndex = a_adapter.IconIndex,
                    AdapterDN = a_adapter.AdapterDN,
                    Description = a_adapter.Description,
                    Diagnostic = a_adapter.Diagnostic,
                    AdapterType = a_adapter.AdapterType
                };
            });
        }

        /// <summary>
        /// Creates a unique temporary DN string
        /// </summary>
        /// <returns></returns>
        public static String BuildTemporaryDistinguishedName()
        {
            // Each call embeds a new GUID, giving "entryID=<new guid>,adapter=TEMP,vdir=TEMP".
            return String.Format(@"entryID={0},adapter=TEMP,vdir=TEMP", ATGuid.NewGuid());
        }

        /// <summary>
        /// Build a distinguished name for an XPhone Server User
        /// </summary>
        /// <param name="a_userGuid"></param>
        /// <returns></returns>
        public static String BuildWellKnownXPhoneServerDistinguishedName(ATGuid a_userGuid)
        {
            // An empty GUID would produce the same DN for every user, so it is rejected.
            if (a_userGuid.IsEmptyGuid)
            {
                throw new ArgumentException(@"Empty user guid", @"a_userGuid");
            }

            // Prefixes the user GUID as entryID to the AdapterDN of WellKnownXPhoneServer.
            return String.Format(@"entryID={0},{1}", a_userGuid, VDCAdapter.WellKnownXPhoneServer.AdapterDN);
        }

        /// <summary>
        /// Build a distinguished name for an XPhone Server User
        /// </summary>
        /// <param name="a_userUri"></param>
        /// <returns></returns>
        public static String BuildWellKnownXPhoneServerDistinguishedName(ATUri a_userUri)
        {
            // Only a valid, non-empty URI of kind Tel is accepted; any other URI throws.
            if (!ATUri.IsUriValidAndNotEmpty(
                    a_userUri,
                    ATUri.UriKind.Tel,
                    true))
            {
                throw new ArgumentException(@"Invalid user URI", @"a_userGuid");
            }

            // Converts the URI to a user GUID and delegates, so an empty GUID from the conversion
            // still throws in the other overload.
            return VDCAdapter.BuildWellKnownXPhoneServerDistinguishedName(
                ATUri.ToUserGuid(a_userUri));
        }

        /// <summary>
        /// Create an instance for unit tests
        /// </summary>
        /// <param name="a_name"></param>
        /// <param name="a_description"></param>
        /// <param name="a_category"></param>
        /// <param name="a_provider"></param>
        /// <returns></returns>
        public static IVDCAdapter CreateInstanceForUnitTest(
            String adapterDN,
            String a_name,
            String a_description,
            String a_adapterType,
            VDCCategory a_category,
            VDCProvider a_provider)
        {
            // Each call gets a fresh ID, so test adapters never collide with the seeded ones in
            // the caches.
            return new VDCAdapter
            {
                Provider = a_provider,
                Id = ATGuid.NewGuid(),
                Category = a_category,
                Name = a_name,
                IconIndex = -1,
                AdapterDN = adapterDN,
                Description = a_description,
                Diagnostic = @"Adapter for unit test",
                AdapterType = a_adapterType,
                Priority = 0
            };
        }


        /// <summary>
        /// Look for adapter in cache, return known adapter object or default
        /// </summary>
        /// <param name="a_id"></param>
        /// <param name="a_default"></param>
        /// <returns></returns>
        public static IVDCAdapter LookupCache(ATGuid a_id, IVDCAdapter a_default = null)
        {
            IVDCAdapter adapter;
            // Seeded adapters are found without any UpdateCache call. The empty ID, for example,
            // returns Unknown.
            if (VDCAdapter.m_cacheLookup.TryGetValue(a_id, out adapter))
            {
                return adapter;
            }

            // An unknown ID returns a_default, which is null when the caller passes none.
            return a_default;
        }

        /// <summary>
        /// Update adapter info in cache
        /// </summary>
        /// <param name="a_adapter"></param>
        public static void UpdateCache(IVDCAdapter a_adapter)
        {
            // Null adapters and the empty ID are ignored, so the seeded Unknown entry can never be
            // replaced.
            if (a_adapter == null || a_adapter.Id.IsEmptyGuid)
            {
                return;
            }

            // Adds the adapter, or overwrites whatever the cache held for that ID, so the last
            // update wins.
            VDCAdapter.m_cacheLookup.AddOrUpdate(a_adapter.Id, a_adapter, (g, a) =>
            {
                return a_adapter;
            });
        }

        /// <summary>
        /// DataContract only
        /// </summary>
        private VDCAdapter()
        {
            // AdapterType starts empty, not null; the other string properties stay null unless an
            // initializer sets them.
            this.AdapterType = String.Empty;
        }

        /// <summary>
        /// The provider implementing this adapter
        /// </summary>
        [DataMember]
        public VDCProvider Provider { get; private set; }

        /// <summary>
        /// Unique adapter id
        /// </summary>
        [DataMember]
        public ATGuid Id { get; private set; }

        /// <summary>
        /// Category
        /// </summary>
        [DataMember]
        public VDCCategory Category { get; private set; }

        /// <summary>
        /// Localized Name
        /// </summary>
        [DataMember]
        public String Name { get; private set; }

        /// <summary>
        /// Index to imagelist
        /// </summary>
        [DataMember]
        public Int32 IconIndex { get; private set; }

        /// <summary>
        /// AdapterDN
        /// </summary>
        [DataMember]
        public String AdapterDN { get; private set; }

        /// <summary>
        /// Localized Description
        /// </summary>
        [DataMember]
        public String Description { get; private set; }

        /// <summary>
        /// Diagnostic text
        /// </summary>
        [DataMember]
        public String Diagnostic { get; private set; }

        /// <summary>
        /// Adapter/Source type
        /// </summary>
        [DataMember]
        public String AdapterType { get; private set; }

        /// <summary>
        /// Adapter (or source) priority.
        /// 0: default priority, -1: overwritten/obsolete, 1: overwrites other sources data
        /// </summary>
        [DataMember]
        public Int32 Priority { get; private set; }

        /// <summary>
        /// Unknown data members kept from deserialization
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// The attribute targets the compiler-generated delegate field, so subscribers are excluded
        /// from binary serialization.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        internal void OnPropertyChanged(String a_name)
        {
            try
            {
                // Any exception from the invocation helper or a handler is swallowed, so raising
                // the event never fails the caller.
                ATCSServices.SaveInvoke(
                    this.PropertyChanged,
                    this,
                    new PropertyChangedEventArgs(a_name));
            }
            catch (Exception)
            {
                // will not and should not happen
            }
        }
    }

    #endregion //VDCAdapter
}

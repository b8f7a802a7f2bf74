using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// This holds the paging settings for one client session. PageSize and CacheLifeTime keep their
    /// default of 0 unless the three-argument constructor is used.
    /// </summary>
    [DataContractAttribute()]
    public class ATVisualPagingInformation : IExtensibleDataObject
    {
        [DataMemberAttribute()]
        public int    CacheLifeTime           { get; private set; }

        [DataMemberAttribute()]
        public string ClientSessionId         { get; private set; }

        /// <summary>
        /// Gets or sets the extension data object that contains data that is not recognized as belonging to the data contract.
        /// </summary>
        /// <returns>The extension data object.</returns>
        public ExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// Sorting and ordering infos
        /// </summary>
        [DataMemberAttribute()]
        public ATVisualPagingColumnSortingInfos PagingSortingInfo { get; set; }

        [DataMemberAttribute()]
        public int    PageSize                { get; set; }

        public ATVisualPagingInformation(string a_clientSessionId)
        {
            ClientSessionId = a_clientSessionId;
            PagingSortingInfo = null;
        }

        public ATVisualPagingInformation(string a_clientSessionId, int a_pageSize, int a_cacheLifeTime)
            : this(a_clientSessionId)
        {
            PageSize          = a_pageSize;
            CacheLifeTime     = a_cacheLifeTime;
        }
    }
}

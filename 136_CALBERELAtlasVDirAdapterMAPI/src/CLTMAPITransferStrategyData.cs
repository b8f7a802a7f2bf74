using System;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    /// <summary>
    /// Data to expose to the transfer strategy
    /// </summary>
    internal class CLTMAPITransferStrategyData
    {
        /// <summary>
        /// Store Id of the mapi item
        /// </summary>
        public System.String StoreId { get; set; }

        /// <summary>
        /// Folder Id of the mapi item
        /// </summary>
        public System.String FolderId { get; set; }

        /// <summary>
        /// Entry Id of the mapi item
        /// </summary>
        public System.String EntryId { get; set; }

        /// <summary>
        /// Empty defaults make sure the record info text never contains null parts.
        /// </summary>
        public CLTMAPITransferStrategyData()
        {
            StoreId = System.String.Empty;
            FolderId = System.String.Empty;
            EntryId = System.String.Empty;
        }
    }
}

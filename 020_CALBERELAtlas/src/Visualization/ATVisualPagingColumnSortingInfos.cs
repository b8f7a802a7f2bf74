using System.Runtime.Serialization;
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace CALBEREL.Atlas.Visualization
{
    [CollectionDataContractAttribute()]
    public class ATVisualPagingColumnSortingInfos : List<ATVisualPagingColumnSortingInfo>, IExtensibleDataObject
    {
        /// <summary>
        /// Gets or sets the extension data object that contains data that is not recognized as belonging to the data contract.
        /// </summary>
        /// <returns>The extension data object.</returns>
        public ExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// The list counts as empty when it has no items, or when every item has an empty column
        /// name and so cannot drive a sort.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return
                    // No subitems there?
                    Count.Equals(0) ||
                    // No subitem values there?
                    !Exists(s => !string.IsNullOrEmpty(s.ColumnName));
            }
        }
    }
}

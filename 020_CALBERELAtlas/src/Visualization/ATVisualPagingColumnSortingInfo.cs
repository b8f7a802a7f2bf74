/*
 * Describes one sort column for paged lists: a column name that the property keeps trimmed and
 * non-null, plus a direction that defaults to ascending.
 */
using System.Runtime.Serialization;
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization
{
    [DataContractAttribute()]
    public class ATVisualPagingColumnSortingInfo : IExtensibleDataObject
    {
        [DataContractAttribute()]
        public enum EnumOrderDirection
        {
            [EnumMemberAttribute()]
            Ascending,
            [EnumMemberAttribute()]
            Descending
        }

        /// <summary>
        /// Because this serialized field is the backing store, deserialization bypasses the setter
        /// and can leave the name null or untrimmed.
        /// </summary>
        [DataMemberAttribute()]
        private string columnName;

        /// <summary>
        /// Gets or sets the extension data object that contains data that is not recognized as belonging to the data contract.
        /// </summary>
        /// <returns>The extension data object.</returns>
        public ExtensionDataObject ExtensionData { get; set; }

        public string ColumnName
        {
            get { return columnName; }
            // Null becomes the empty string and surrounding whitespace is trimmed, so " Name " is
            // stored as "Name".
            set { columnName = (value ?? string.Empty).Trim(); }
        }

        [DataMemberAttribute()]
        public EnumOrderDirection OrderDirection { get; set; }

        public ATVisualPagingColumnSortingInfo()
        {
            ColumnName = null;
            OrderDirection = EnumOrderDirection.Ascending;
        }

        /// <summary>
        /// Chains to the parameterless constructor, then overwrites both defaults with the given
        /// values.
        /// </summary>
        public ATVisualPagingColumnSortingInfo(string columnName, EnumOrderDirection orderDirection)
            : this()
        {
            ColumnName = columnName;
            OrderDirection = orderDirection;
        }
    }
}

using System.Runtime.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// A filter holds the chosen elements in order, taken from a fixed set of valid elements keyed
    /// by member name. Both lists are serialized.
    /// </summary>
    [DataContractAttribute()]
    public class ATVisualFilter : IATVisualFilter, IExtensibleDataObject
    {
        [DataMember]
        private List<IATVisualFilterElement>                  filterElements;
        [DataMember]
        private Dictionary<string, IATVisualFilterElement>    validFilterElements;

        /// <summary>
        /// Gets or sets the extension data object that contains data that is not recognized as belonging to the data contract.
        /// </summary>
        /// <returns>The extension data object.</returns>
        public ExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// Gets or sets if the list is refreshed from database (true) 
        /// or from a cache (false).
        /// </summary>
        [DataMember]
        public bool ForceRefresh { get; set; }

        /// <summary>
        /// Name of the filter
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// the selected page of the elements list
        /// </summary>
        [DataMember]
        public int Page { get; set; }

        /// <summary>
        /// Information about the paging function
        /// </summary>
        [DataMember]
        public ATVisualPagingInformation PagingInformation { get; set; }

        internal ATVisualFilter(string name, Dictionary<string, IATVisualFilterElement> validFilterElements)
        {
            filterElements          = new List<IATVisualFilterElement>();
            // The dictionary of valid elements is kept by reference, not copied, so later changes
            // to it by the caller show up here.
            this.validFilterElements = validFilterElements;
            ForceRefresh            = false;
            Name                    = name;
            Page                    = 0;
            PagingInformation       = null;
        }

        public IATVisualFilterElement AddFilterElement(string memberName)
        {
            if(validFilterElements.ContainsKey(memberName))
            {
                // A clone is added so that each use has its own operator and value, and the shared
                // template stays untouched. The cast assumes that every template derives from
                // ATVisualFilterElement.
                IATVisualFilterElement newFilterElement = ((ATVisualFilterElement)validFilterElements[memberName]).Clone();

                // Before appending, the current last element is linked to the new one with And if
                // it has no connector yet. The connector on an element joins it to the next one,
                // and the last element keeps None.
                if(filterElements.Count > 0 )
                {
                    if(filterElements[filterElements.Count-1].ConcatOperator == ATVisualFilterService.Concat.None)
                    {
                        filterElements[filterElements.Count - 1].ConcatOperator = ATVisualFilterService.Concat.And;
                    }
                }

                filterElements.Add(newFilterElement);
                return newFilterElement;
            }
            else
            {
                // Unknown member names throw instead of being skipped.
                throw new Exception(ResX.Ids_Ex_unknownedFilterElement(memberName));
            }
        }
        
        /// <summary>
        /// Get the filterElement with the given name
        /// </summary>
        /// <param name="memberName">The name of the filter element as it is used in the query</param>
        /// <returns></returns>
        public IATVisualFilterElement GetFilterElement(string memberName)
        {
            foreach(IATVisualFilterElement e in filterElements)
            {
                // This returns the first added element with this name, or null. Names can repeat
                // because AddFilterElement allows duplicates.
                if(e.MemberName == memberName)
                {
                    return e;
                }
            }
            return null;
        }

        /// <summary>
        /// Get all filter elements
        /// </summary>
        /// <returns></returns>
        public IATVisualFilterElement[] GetFilterElements()
        {
            // A copy is returned, so changes to the array do not change the filter.
            return filterElements.ToArray();
        }

        /// <summary>
        /// Gets the valid members for the current visualization container
        /// </summary>
        /// <param name="memberName">name of the valid filter element</param>
        /// <returns></returns>
        public IATVisualFilterElement GetValidFilterElement(string memberName)
        {
            if(validFilterElements.ContainsKey(memberName))
            {
                return validFilterElements[memberName];
            }
            else
            {
                throw new Exception(ResX.Ids_Ex_unknownedFilterElement(memberName));
            }
        }

        /// <summary>
        /// Remove the filter element from the index
        /// </summary>
        /// <param name="index">index of the element to delete</param>
        public void RemoveFilterElement(int index)
        {
            // An index out of range is ignored instead of throwing. The connector of the element
            // before it is not reset.
            if(index >= 0 && index <= filterElements.Count -1)
            {
                filterElements.RemoveAt(index);
            }
        }

        /// <summary>
        /// removes all filter elements
        /// </summary>
        public void RemoveAllFilterElements()
        {
            filterElements.Clear();
        }


    }
}

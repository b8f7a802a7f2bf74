namespace CALBEREL.Atlas.Visualization.Config
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.Runtime.Serialization;

    /// <summary>
    /// Request parameter.
    /// </summary>
    [DataContract]
    public class CFGResourceListRequestParm : ATVisualParamObject
    {
        /// <summary>
        /// Filter data.
        /// </summary>
        [DataContract]
        public class FilterData
        {
            /// <summary>
            /// The filter field.
            /// </summary>
            [DataMember]
            private String m_field;

            /// <summary>
            /// Gets the field.
            /// </summary>
            /// <value>The field.</value>
            public string Field
            {
                get
                {
                    return m_field;
                }
            }

            /// <summary>
            /// The filter value.
            /// </summary>
            [DataMember]
            private String m_value;

            /// <summary>
            /// Gets the filter value.
            /// </summary>
            /// <value>The filter value.</value>
            public string FilterValue
            {
                get
                {
                    return m_value;
                }
            }

            #region Constructors
            /// <summary>
            /// Filter value has '%' and '*' removed, so callers cannot pass their own wildcards;
            /// null becomes an empty string.
            /// </summary>
            public FilterData(String a_field, String a_value)
            {
                m_field = a_field;
                m_value = a_value == null ? string.Empty
                                          : a_value.Replace("%", "").Replace("*", "");
            }
            #endregion
        }

        #region Fields

        /// <summary>
        /// The force refresh flag.
        /// </summary>
        [DataMember]
        private bool m_forceRefresh;

        /// <summary>
        /// The remove item list.
        /// </summary>
        [DataMember]
        private StringCollection m_removeItemList;

        /// <summary>
        /// The page.
        /// </summary>
        [DataMember]
        private int m_page;

        /// <summary>
        /// The paging information.
        /// </summary>
        [DataMember]
        private ATVisualPagingInformation m_pagingInformation;

        /// <summary>
        /// The whitelist of class names which should be requested.
        /// </summary>
        [DataMember]
        private Hashtable m_objectTypes;

        /// <summary>
        /// The filter list.
        /// </summary>
        [DataMember]
        private Hashtable m_filter;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public CFGResourceListRequestParm()
            : base()
        {
            // The collections are created here so callers can add to them at once.
            m_filter = new Hashtable();
            m_objectTypes = new Hashtable();
            m_removeItemList = new StringCollection();
        }
        #endregion

        #region Class Properties

        /// <summary>
        /// Gets or sets the force refresh flag.
        /// </summary>
        /// <value>The force refresh flag.</value>
        public bool ForceRefresh
        {
            get
            {
                return m_forceRefresh;
            }

            set
            {
                m_forceRefresh = value;
            }
        }

        /// <summary>
        /// Gets the filter.
        /// </summary>
        /// <value>The filter.</value>
        public Hashtable ObjectFilter
        {
            get
            {
                return m_filter;
            }
        }

        /// <summary>
        /// Gets the object types.
        /// </summary>
        /// <value>The object types.</value>
        public Hashtable ObjectTypes
        {
            get
            {
                return m_objectTypes;
            }
        }

        /// <summary>
        /// Gets or sets the page.
        /// </summary>
        /// <value>The page.</value>
        public int Page
        {
            get
            {
                return m_page;
            }

            set
            {
                m_page = value;
            }
        }

        /// <summary>
        /// Gets or sets the paging information.
        /// </summary>
        /// <value>The paging information.</value>
        public ATVisualPagingInformation PagingInformation
        {
            get
            {
                return m_pagingInformation;
            }

            set
            {
                m_pagingInformation = value;
            }
        }

        /// <summary>
        /// Gets or sets the full name list of item which nneds to be removed on client side.
        /// </summary>
        /// <value>The remove item list.</value>
        public StringCollection RemoveItemList
        {
            get
            {
                return m_removeItemList;
            }

            set
            {
                m_removeItemList = value;
            }
        }

        /// <summary>
        /// Adds a object filter.
        /// </summary>
        public void AddObjectFilter(FilterData a_filter)
        {
            // Hashtable.Add throws on a duplicate field, so only one filter per field is allowed;
            // remove the old one first.
            m_filter.Add(a_filter.Field, a_filter);
        }

        /// <summary>
        /// Adds an object type.
        /// </summary>
        public void AddObjectType(String a_objectType)
        {
            // Adding the same type twice throws, as the type is also the key.
            m_objectTypes.Add(a_objectType, a_objectType);
        }

        /// <summary>
        /// Removes a object filter.
        /// </summary>
        public void RemoveObjectFilter(String a_filterName)
        {
            // Removing a field with no filter does nothing.
            m_filter.Remove(a_filterName);
        }
        #endregion

        #region Public Methods


        /// <summary>
        /// Returns a string that represents the current object.
        /// <returns>A string that represents the current object.</returns>
        /// </summary>
        public override string ToString()
        {
            return "CFGResourceListRequestParm";
        }

        #endregion
    }
}

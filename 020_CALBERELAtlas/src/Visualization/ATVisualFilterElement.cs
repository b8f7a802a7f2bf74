using System.Runtime.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// This is the base class for typed filter elements. Subclasses override FilterValue to convert
    /// or check input, and implement Clone and IsValid.
    /// </summary>
    [DataContractAttribute()]
    public abstract class ATVisualFilterElement : IATVisualFilterElement, IExtensibleDataObject
    {
        /// <summary>
        /// Gets or sets the concat operator (only relevant for the second
        /// following filter element)
        /// </summary>
        [DataMemberAttribute]
        public ATVisualFilterService.Concat                    ConcatOperator               { get; set; }
        
        /// <summary>
        /// The filter element that is shown on the client
        /// </summary>
        [DataMemberAttribute]
        public string                           DisplayName     { get; set; }

        /// <summary>
        /// Gets or sets the extension data object that contains data that is not recognized as belonging to the data contract.
        /// </summary>
        /// <returns>The extension data object.</returns>
        public ExtensionDataObject              ExtensionData   { get; set; }

        /// <summary>
        /// The operator is stored in a field so that the checked setter is not used during
        /// deserialization. The field starts as undefined until a valid operator is set.
        /// </summary>
        [DataMemberAttribute]
        protected ATVisualFilterService.Operators m_operator;
        /// <summary>
        /// Gets or sets the operator for the filter element
        /// </summary>
        public ATVisualFilterService.Operators CompareOperator
        {
            get
            {
                return this.m_operator;
            }
            set
            {
                // Only operators given at construction are accepted, and any other value throws.
                // The undefined starting value can only be set again if it is in that list.
                if(this.m_validOperators.Contains(value) )
                {
                    this.m_operator = value;
                }
                else
                {
                    throw new Exception(ResX.Ids_Ex_invalidCompareOperator(
                            value.ToString(),
                            this.MemberName)
                        );
                }
            }
        }

        /// <summary>
        /// Clones pass this same list back in, and the constructor copies it with AddRange. Each
        /// element therefore owns its own list.
        /// </summary>
        [DataMemberAttribute]
        protected List<ATVisualFilterService.Operators> m_validOperators;

        /// <summary>
        /// The value to be searched for
        /// </summary>
        [DataMemberAttribute]
        public virtual object                   FilterValue     { get; set; }

        /// <summary>
        /// The name of the filter element
        /// </summary>
        [DataMemberAttribute]
        public string                           MemberName      { get; set; }

        /// <summary>
        /// If a validation error occurs (in the IsValid method), then this 
        /// contains the error message
        /// </summary>
        [DataMemberAttribute]
        public string                           ValidationError { get; set; }

        /// <summary>
        /// The data type of the searched for element
        /// </summary>
        public abstract string ElementDataType { get; }

        internal ATVisualFilterElement(string a_memberName,
                                       string a_displayName,
                                       List<ATVisualFilterService.Operators> a_compareOperators)
        {
            m_operator             = ATVisualFilterService.Operators.undefined;
            m_validOperators       = new List<ATVisualFilterService.Operators>();

            // The operators are copied so that later changes to the caller's list do not affect
            // this element. A null list throws ArgumentNullException.
            m_validOperators.AddRange(a_compareOperators);

            MemberName             = a_memberName;
            DisplayName            = a_displayName;
            FilterValue            = null;
            ValidationError        = "";
            // A new element starts with no connector. ATVisualFilter.AddFilterElement sets it to
            // And once a later element is added.
            ConcatOperator         = ATVisualFilterService.Concat.None;
        }

        /// <summary>
        /// Clone the current object
        /// </summary>
        /// <returns></returns>
        public abstract IATVisualFilterElement Clone();

        /// <summary>
        /// Check if this filter element is valid
        /// </summary>
        /// <returns></returns>
        public abstract bool IsValid();
    }
}

using System.Runtime.Serialization;
using System;

namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// Description of ATVisualGenericParameter.
    /// </summary>
    [DataContractAttribute()]
    public class ATVisualGenericParameter : IExtensibleDataObject
    {
        /// <summary>
        /// Gets or sets the extension data object that contains data that is not recognized as belonging to the data contract.
        /// </summary>
        /// <returns>The extension data object.</returns>
        public ExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// the name of the genericParameter
        /// </summary>
        public string Name
        {
            get { return m_name; }
        }
        [DataMemberAttribute]
        private string          m_name;

        /// <summary>
        /// the type of the generic parameter
        /// </summary>
        public string Type
        {
            get { return m_type; }
        }
        [DataMemberAttribute]
        private string          m_type;

        /// <summary>
        /// the value of the generic parameter
        /// </summary>
        public object Value
        {
            get
            {
                return m_value;
            }
            set
            {
                // Null is refused. The value's runtime type name must equal the stored type name
                // exactly, for example "System.Int32". A subclass or an alias such as "int"
                // throws.
                if(value == null )
                {
                    throw new Exception( ResX.Ids_Ex_genericParmNullNotAllowed( m_name ) );
                }
                else if (value.GetType().ToString() == m_type)
                {
                    m_value = value;
                }
                else
                {
                    throw new Exception( ResX.Ids_Ex_genericParmWrongType( m_name, m_type ) );
                }
            }
        }
        [DataMemberAttribute]
        private object          m_value;

        /// <summary>
        /// The constructor stores the value without the type check the Value setter performs, so a
        /// mismatched or null starting value is accepted.
        /// </summary>
        public ATVisualGenericParameter(string a_name, 
                                        string a_type,
                                        object a_value)
        {
            m_name     = a_name;
            m_type     = a_type;
            m_value    = a_value;
        }
    }
}

namespace CALBEREL.Atlas.Visualization.Config
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Cfg key value item.
    /// </summary>
    [DataContract]
    public class CFGKeyValue : IExtensibleDataObject
    {
        /// <summary>
        /// Names of the Key and Value properties, for lookup by name.
        /// </summary>
        public const string ParamName_Key = "Key";
        public const string ParamName_Value = "Value";

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public CFGKeyValue(string a_key, string a_value)
        {
            // Neither key nor value is checked; null is kept as given.
            Key = a_key;
            Value = a_value;
        }

        #endregion

        #region IExtensibleDataObject Members

        /// <summary>
        /// Used for backward compatible serialization issues
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        #endregion

        /// <summary>
        /// The key name.
        /// </summary>
        [DataMember]
        public string Key { get; set; }

        /// <summary>
        /// The value.
        /// </summary>
        [DataMember]
        public string Value { get; set; }
    }
}

using System.Runtime.Serialization;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Represents infos about an VCard "Adapter" which is instanteated on the PC and which can be selected in the Mappings UI for import.
    /// </summary>
    [DataContract]
    public class VDAdapterInfo : IExtensibleDataObject
    {
        /// <summary>
        /// Parameterless constructor for serializer
        /// </summary>
        public VDAdapterInfo()
        {
            // Defaults are an empty ATGuid and empty strings, never null, so an instance built
            // here already has a usable Name for ToString.
            Guid = ATGuid.EmptyGuid();
            Name = string.Empty;
            AdapterType = string.Empty;
            VDirName = string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VDAdapterInfo"/> class.
        /// </summary>
        /// <param name="a_guid">The unique adapter guid.</param>
        /// <param name="a_name">The displayname of adapter.</param>
        /// <param name="a_adapterType">Type of the adapter.</param>
        /// <param name="a_vdirName">Name of the virtual directory.</param>
        public VDAdapterInfo(ATGuid a_guid, string a_name, string a_adapterType, string a_vdirName)
        {
            Guid = a_guid;
            Name = a_name;
            AdapterType = a_adapterType;
            VDirName = a_vdirName;
        }

        /// <summary>
        /// unique adapter guid
        /// </summary>
        [DataMember]
        public ATGuid Guid { get; private set; }

        /// <summary>
        /// displayname of adapter
        /// </summary>
        [DataMember]
        public string Name { get; private set; }

        /// <summary>
        /// e.g. for filtering Mapping UI etc. Is the identifier of the adapterconfig.
        /// </summary>
        [DataMember]
        public string AdapterType { get; private set; }

        /// <summary>
        /// name of virtual directory
        /// </summary>
        [DataMember]
        public string VDirName { get; private set; }

        /// <summary>
        /// Returns Name. That is empty after the parameterless constructor and can be null after
        /// the other one, which stores its arguments unchecked.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        //Implementation of IExtensibleDataObject for future extensions when property is added
        #region [--- IExtensibleDataObject Members ---]
        public ExtensionDataObject ExtensionData
        {
            // Keeps data members this type does not know, so extra fields from a newer sender
            // survive when this version serializes the object again.
            get;
            set;
        }
        #endregion
    }
}

/*
 * Base for directory and file entries. It carries a name and a path that are set only through its
 * constructors, and both default to empty strings rather than null.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.FileSystem
{
    [DataContract]
    public class CFGFileSystemDirectory_Item : IExtensibleDataObject
    {
        #region Constructor

        public CFGFileSystemDirectory_Item()
        {
            Name = string.Empty;
            Path = string.Empty;
        }

        public CFGFileSystemDirectory_Item(string name, string path)
        {
            Name = name;
            Path = path;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Required by IExtensibleDataObject so that data members this contract does not know
        /// survive a deserialize-then-serialize round trip.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember]
        public string Name { get; private set; }
        [DataMember]
        public string Path { get; private set; }

        #endregion
    }
}

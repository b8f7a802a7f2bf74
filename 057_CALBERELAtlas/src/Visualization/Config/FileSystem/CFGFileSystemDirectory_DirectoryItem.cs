/*
 * Marks an entry as a subdirectory and adds nothing to the inherited name and path. The
 * parameterless constructor leaves both as empty strings.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.FileSystem
{
    [DataContract]
    public class CFGFileSystemDirectory_DirectoryItem : CFGFileSystemDirectory_Item
    {
        #region Constructor

        public CFGFileSystemDirectory_DirectoryItem()
        {
            
        }

        public CFGFileSystemDirectory_DirectoryItem(string name, string path) : base(name, path)
        {
        }

        #endregion
    }
}

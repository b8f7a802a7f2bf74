/*
 * Describes a file entry: the inherited name and path plus an extension and a length.
 * CFGFileSystemDirectory.ToDirectoryItem passes all four to each Telerik FileItem it builds.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.FileSystem
{
    [DataContract]
    public class CFGFileSystemDirectory_FileItem : CFGFileSystemDirectory_Item
    {
        #region Constructor

        public CFGFileSystemDirectory_FileItem()
        {
            // These defaults keep Extension non-null and Length at zero when no values are
            // supplied.
            Extension = string.Empty;
            Length = 0L;
        }

        public CFGFileSystemDirectory_FileItem(string name, string extension, string path, long length) : base(name, path)
        {
            Extension = extension;
            Length = length;
        }

        #endregion

        #region Properties

        [DataMember]
        public string Extension { get; private set; }
        [DataMember]
        public long Length { get; private set; }

        #endregion
    }
}

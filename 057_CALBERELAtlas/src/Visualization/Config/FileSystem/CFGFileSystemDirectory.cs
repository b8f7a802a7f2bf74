/*
 * Holds one directory's name, path and its immediate subdirectory and file entries as
 * data-contract members, and turns them into a Telerik file-explorer DirectoryItem. Both entry
 * types derive from CFGFileSystemDirectory_Item. ToDirectoryItem reads the two lists set by a
 * constructor and builds a read-only tree exactly one level deep.
 */
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Telerik.Web.UI;
using Telerik.Web.UI.Widgets;

namespace CALBEREL.Atlas.Visualization.Config.FileSystem
{
    [DataContract]
    public class CFGFileSystemDirectory : CFGFileSystemDirectory_Item
    {
        #region Constructor

        public CFGFileSystemDirectory()
        {
            // Starting both lists empty lets ToDirectoryItem enumerate them at once; the other
            // constructor stores the lists it is given as they are.
            DirecoryItems = new System.Collections.Generic.List<CFGFileSystemDirectory_DirectoryItem>();
            FileItems = new System.Collections.Generic.List<CFGFileSystemDirectory_FileItem>();
        }

        public CFGFileSystemDirectory(string name, string path, System.Collections.Generic.List<CFGFileSystemDirectory_DirectoryItem> direcoryItems, System.Collections.Generic.List<CFGFileSystemDirectory_FileItem> fileItems) : base(name, path)
        {
            DirecoryItems = direcoryItems;
            FileItems = fileItems;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Full paths are made URL-style by swapping directorySeparatorChar for '/', so with '\'
        /// the path a\b becomes a/b. When openUrl is not blank, it is a format string whose {0}
        /// receives the URL-encoded file path with '+' turned into %20, so a b.txt becomes
        /// a%20b.txt. Otherwise each file URL is empty. Subdirectories get empty file and directory
        /// arrays, so their contents are not listed.
        /// </summary>
        public Telerik.Web.UI.Widgets.DirectoryItem ToDirectoryItem(char directorySeparatorChar, string openUrl = null)
        {
            return new DirectoryItem(Name, Path, Path.Replace(directorySeparatorChar, '/'), string.Empty, PathPermissions.Read, this.FileItems.Select(f => new FileItem(f.Name, f.Extension, f.Length, f.Path, string.IsNullOrWhiteSpace(openUrl) ? string.Empty : string.Format(openUrl, System.Web.HttpUtility.UrlEncode(f.Path).Replace("+", "%20")), string.Empty, PathPermissions.Read)).ToArray(), this.DirecoryItems.Select(d => new DirectoryItem(d.Name,d.Path, d.Path.Replace(directorySeparatorChar, '/'), string.Empty, PathPermissions.Read, new FileItem[0], new DirectoryItem[0])).ToArray());
        }

        #endregion

        #region Properties

        [DataMember]
        public System.Collections.Generic.List<CFGFileSystemDirectory_DirectoryItem> DirecoryItems { get; private set; }
        [DataMember]
        public System.Collections.Generic.List<CFGFileSystemDirectory_FileItem> FileItems { get; private set; }

        #endregion
    }   
}

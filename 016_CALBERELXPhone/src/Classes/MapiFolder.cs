/*
 * A MAPI folder tree node holding names plus folder, store and container ids, with a subfolder
 * list created once and filled by whoever builds the tree.
 */
using System.Collections.Generic;

namespace CALBEREL.XPhone.Classes
{
    class MapiFolder
    {
        public IList<MapiFolder> MapiSubFolder
        {
            get { return this._mapiSubFolder; }
        }

        public string FriendlyName { get; set; }
        public string FolderID { get; set; }
        public string StoreID { get; set; }
        public string ContainerClass { get; set; }

        private readonly List<MapiFolder> _mapiSubFolder = new List<MapiFolder>();
    }
}

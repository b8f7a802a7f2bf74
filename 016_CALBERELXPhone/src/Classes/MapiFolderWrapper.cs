// ReSharper disable once RedundantUsingDirective
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace CALBEREL.XPhone.Classes
{
    /// <summary>
    /// Tree-view wrapper over a MapiFolder that adds expand and selection state with change
    /// notification, plus a link to its parent wrapper.
    /// </summary>
    class MapiFolderWrapper : INotifyPropertyChanged
    {
        public MapiFolderWrapper(MapiFolder mapiFolder) : this(mapiFolder, null)
        {
        }

        /// <summary>
        /// Wraps the whole subtree at once, recursively, passing itself as each child's parent. The
        /// child list is a snapshot, so folders added to the MapiFolder later do not appear.
        /// </summary>
        private MapiFolderWrapper(MapiFolder folder, MapiFolderWrapper parent)
        {
            this._mapiFolder = folder;
            this._parent = parent;

            this._mapiSubFolder = new ReadOnlyCollection<MapiFolderWrapper>(
                (from folderMapiSubFolder in this._mapiFolder.MapiSubFolder
                 select new MapiFolderWrapper(folderMapiSubFolder, this))
                    .ToList());
        }

        public ReadOnlyCollection<MapiFolderWrapper> MapiSubFolder
        {
            get { return this._mapiSubFolder; }
        }

        public string FriendlyName
        {
            get { return this._mapiFolder.FriendlyName; }
        }

        public string FolderID
        {
            get { return this._mapiFolder.FolderID; }
        }

        public string StoreID
        {
            get { return this._mapiFolder.StoreID; }
        }

        public string ContainerClass
        {
            get { return this._mapiFolder.ContainerClass; }
        }

        public bool IsExpanded
        {
            get { return this._isExpanded; }

            // Raises IsExpanded only when the value changes. Whenever the node ends up expanded,
            // it also expands the parent, so expanding a deep node opens every ancestor up to the
            // root. Setting false collapses only this node.
            set
            {
                if (value != this._isExpanded)
                {
                    this._isExpanded = value;
                    this.OnPropertyChanged("IsExpanded");
                }

                if (this._isExpanded && this._parent != null)
                {
                    this._parent.IsExpanded = true;
                }
            }
        }

        public bool IsSelected
        {
            get { return this._isSelected; }

            set
            {
                if (value != this._isSelected)
                {
                    this._isSelected = value;
                    this.OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// Returns false when text or FolderID is null or empty; otherwise it does a
        /// case-insensitive substring test, so "ab" matches a FolderID of "00AB12".
        /// </summary>
        public bool UniqueIDContainsText(string text)
        {
            return string.IsNullOrEmpty(text) || string.IsNullOrEmpty(FolderID) ? false : this.FolderID.IndexOf(text, System.StringComparison.InvariantCultureIgnoreCase) > -1;
        }

        public MapiFolderWrapper Parent
        {
            get { return this._parent; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when a handler is attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private readonly ReadOnlyCollection<MapiFolderWrapper> _mapiSubFolder;
        private readonly MapiFolderWrapper _parent;
        private readonly MapiFolder _mapiFolder;
        private bool _isExpanded;
        private bool _isSelected;
    }
}

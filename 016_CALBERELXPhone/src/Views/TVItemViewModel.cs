/*
 * Builds a lazily loaded tree of MAPI folders for a tree view. Each item created with lazy loading
 * starts with a shared placeholder child, so it shows as expandable. The first time IsExpanded is
 * set while that placeholder is the only child, the placeholder is removed and the virtual
 * LoadChildren fills in real items, which MailboxFolderViewModel gets from the adapter
 * configuration. Selecting an item pushes its folder into the address-book view model, and
 * expanding one also expands every ancestor.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using CALBEREL.Atlas.VDir.Adapter.MAPI;
using CALBEREL.XPhone.ViewModels;
using CALBEREL.XPhone.Classes;
using System.Collections;

namespace CALBEREL.XPhone.Views
{
    internal class TVItemViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Shared placeholder built with the private constructor, so it has no parent, folder or
        /// view model; it is recognised by reference.
        /// </summary>
        private static readonly TVItemViewModel s_dummyChild = new TVItemViewModel();

        private readonly CtrlAdressbooksViewModel m_adressbookVM;
        private readonly MAPIFolders m_folder;
        private bool m_isExpanded;
        private bool m_isSelected;

        protected TVItemViewModel(TVItemViewModel a_parent, bool a_lazyLoadChildren, CtrlAdressbooksViewModel a_viewModel, MAPIFolders a_folder)
        {
            Parent = a_parent;
            m_folder = a_folder;

            Children = new ObservableCollection<TVItemViewModel>();
            m_adressbookVM = a_viewModel;

            if (a_lazyLoadChildren)
            {
                Children.Add(s_dummyChild);
            }
        }

        private TVItemViewModel()
        { }

        public ObservableCollection<TVItemViewModel> Children { get; }
        /// <summary>
        /// True only while the placeholder is the sole child, that is, before the first load.
        /// </summary>
        public bool HasDummyChild => Children.Count == 1 && ReferenceEquals(Children[0], s_dummyChild);

        public bool IsExpanded
        {
            get { return m_isExpanded; }
            set
            {
                if (value != m_isExpanded)
                {
                    m_isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }

                // Expand all the way up to the root.
                if (m_isExpanded && Parent != null)
                {
                    // Each parent's setter repeats this step, so the expansion climbs to the root
                    // even past ancestors that are already expanded.
                    Parent.IsExpanded = true;
                }

                // Lazy load the child items, if necessary.
                if (HasDummyChild)
                {
                    // Removing the placeholder first keeps HasDummyChild false afterwards, so
                    // children load only once per item.
                    Children.Remove(s_dummyChild);
                    LoadChildren();
                }
            }
        }

        public bool IsSelected
        {
            get { return m_isSelected; }
            set
            {
                if (value != m_isSelected)
                {
                    m_isSelected = value;
                    // Deselecting leaves SelectedFolder unchanged; only a newly selected item with
                    // a view model replaces it and clears the error message.
                    if (m_adressbookVM != null && m_isSelected)
                    {
                        m_adressbookVM.SelectedFolder = new MapiFolderWrapper(ConvertFolder(m_folder));
                        m_adressbookVM.ResetErrorMessage();
                    }
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        private MapiFolder ConvertFolder(MAPIFolders a_mapifolders)
        {
            return new MapiFolder()
            {
                ContainerClass = a_mapifolders.ContainerClass,
                FolderID = a_mapifolders.FolderId,
                FriendlyName = a_mapifolders.DisplayName,
                StoreID = a_mapifolders.StoreId
            };
        }

        protected virtual void LoadChildren()
        { }

        public TVItemViewModel Parent { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string a_propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(a_propertyName));
        }
    }

    /// <summary>
    /// Provides information about an MAPI directory tree item
    /// for display in a Tree View.
    /// </summary>
    internal class MailboxFolderViewModel : TVItemViewModel
    {
        private readonly IVDAdapterAdminConfigCLTMAPI m_adapterConfig;
        private readonly CtrlAdressbooksViewModel m_adressbookVM;
        /// <summary>
        /// Compared with the root folder's Type to decide whether the default-subtree search runs.
        /// </summary>
        private const int PrivateMailBoxFolderType = 3;

        public MAPIFolders MailboxFolder { get; }

        /// <summary>
        /// Always asks for lazy loading, so every folder item starts with the placeholder and
        /// queries subfolders only when first expanded.
        /// </summary>
        internal MailboxFolderViewModel(IVDAdapterAdminConfigCLTMAPI a_adapterConfig, MAPIFolders a_folder, MailboxFolderViewModel a_parent, CtrlAdressbooksViewModel a_viewModel)
            : base(a_parent, true, a_viewModel, a_folder)
        {
            m_adapterConfig = a_adapterConfig;
            MailboxFolder = a_folder;
            m_adressbookVM = a_viewModel;
        }

        public string DisplayName { get { return MailboxFolder.DisplayName; } }

        public string FolderContainerClass { get { return MailboxFolder.ContainerClass; } }

        protected override void LoadChildren()
        {
            ArrayList subMAPIFolders = new ArrayList();

            if (Parent == null && MailboxFolder.Type == PrivateMailBoxFolderType)
            {
                subMAPIFolders = SearchDefaultFolder(MailboxFolder);
            }
            // An empty search result falls back to the folder's cached SubFolders, then to an
            // adapter query when HasSubfolders is set; otherwise no children are added.
            if (subMAPIFolders.Count == 0)
            {
                if (MailboxFolder.SubFolders.Count > 0)
                {
                    subMAPIFolders = MailboxFolder.SubFolders;
                }
                else if (MailboxFolder.HasSubfolders)
                {
                    subMAPIFolders = m_adapterConfig.GetSubFolders(MailboxFolder).SubFolders;
                }
            }

            foreach (MAPIFolders mapiFolder in subMAPIFolders)
            {
                // Hidden folders are skipped; each visible one becomes a lazily loaded child with
                // this item as its parent.
                if (!mapiFolder.IsHidden)
                {
                    Children.Add(new MailboxFolderViewModel(m_adapterConfig, mapiFolder, this, m_adressbookVM));
                }
            }
        }

        private ArrayList SearchDefaultFolder(MAPIFolders a_folder)
        {
            MAPIFolders defaultFolder = m_adapterConfig.GetStoreDefaultSubtreeFolder(MailboxFolder);
            ArrayList folders = m_adapterConfig.GetSubFolders(a_folder).SubFolders;

            // A single subfolder is treated as a wrapper level, and the search moves one level
            // down into it before matching.
            if (folders.Count == 1)
            {
                folders = m_adapterConfig.GetSubFolders((MAPIFolders)folders[0]).SubFolders;
            }

            foreach (MAPIFolders folder in folders)
            {
                // Both FolderId and StoreId must equal the default subtree folder's; the first
                // match supplies the children, and no match returns an empty list that sends
                // LoadChildren to its fallback.
                if (folder.FolderId == defaultFolder.FolderId && folder.StoreId == defaultFolder.StoreId)
                {
                    return m_adapterConfig.GetSubFolders(folder).SubFolders;
                }
            }
            return new ArrayList();
        }
    }
}

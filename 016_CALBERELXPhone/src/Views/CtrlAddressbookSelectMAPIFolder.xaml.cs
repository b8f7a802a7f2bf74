using CALBEREL.Atlas.VDir.Adapter.MAPI;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace CALBEREL.XPhone.Views
{
    /// <summary>
    /// Interaction logic for CtrlAddressbookSelectMAPIFolder.xaml
    /// </summary>
    public partial class CtrlAddressbookSelectMAPIFolder : UserControl
    {
        #region Instance Attributes
        /// <summary>
        /// Set each time the control becomes visible and cleared on unload.
        /// </summary>
        private IVDAdapterAdminConfigCLTMAPI m_adapterConfig = null;
        private Style m_focusVisualStyle = null;
        #endregion

        #region Creator + Destructor
        /// <summary>
        /// Constructor
        /// </summary>
        public CtrlAddressbookSelectMAPIFolder()
        {
            InitializeComponent();

            // Hook up loaded and unloaded events
            Loaded += this.OnLoaded;
            Unloaded += this.OnUnloaded;
        }
        #endregion

        #region Methods
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Enhanced Accessibility: Apply the focus visual style to TreeViewItems 
            if (AccessibilityHelper.IsEnhancedAccessibilityActivated())
            {
                m_focusVisualStyle = Application.Current.TryFindResource("EnhancedAccessibilityFocusVisual") as Style;

                // Subscribe to StatusChanged to apply style when containers are ready
                MapiFolderTreeView.ItemContainerGenerator.StatusChanged += OnItemContainerGeneratorStatusChanged;
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Unhook events and release references
            if (MapiFolderTreeView?.ItemContainerGenerator != null)
            {
                MapiFolderTreeView.ItemContainerGenerator.StatusChanged -= OnItemContainerGeneratorStatusChanged;
            }

            m_adapterConfig = null;
            m_focusVisualStyle = null;
        }

        /// <summary>
        /// Called when the ItemContainerGenerator status changes
        /// </summary>
        private void OnItemContainerGeneratorStatusChanged(object sender, EventArgs e)
        {
            // Apply focus visual style when containers are ready
            if (MapiFolderTreeView.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
            {
                // Applies only to containers present now; children of collapsed nodes have none
                // yet and get the style on a later pass.
                ApplyFocusVisualStyleToTreeViewItems(MapiFolderTreeView);
            }
        }

        /// <summary>
        /// Recursively applies the focus visual style to all TreeViewItems
        /// </summary>
        private void ApplyFocusVisualStyleToTreeViewItems(ItemsControl itemsControl)
        {
            if (m_focusVisualStyle == null || itemsControl == null)
                return;

            foreach (var item in itemsControl.Items)
            {
                // Recursion goes only through generated containers, so unexpanded subtrees are
                // skipped.
                if (itemsControl.ItemContainerGenerator.ContainerFromItem(item) is TreeViewItem treeViewItem)
                {
                    treeViewItem.FocusVisualStyle = m_focusVisualStyle;

                    // Recursively apply style to child items
                    ApplyFocusVisualStyleToTreeViewItems(treeViewItem);
                }
            }
        }

        private void OnIsVisibleChanged(object a_sender, DependencyPropertyChangedEventArgs a_e)
        {
            // Check if this user control is visible and is not collapsed
            if (this.IsVisible)
            {
                // Any failure while building folders is logged rather than thrown, and the cursor
                // is reset in finally in every case.
                try
                {
                    // Show the tree view
                    MapiFolderTreeView.Visibility = Visibility.Visible;

                    // Get ViewModel
                    var viewModel = this.DataContext as CtrlAdressbooksViewModel;
                    if (viewModel != null)
                    {
                        // Get adapter config and create mailbox folders
                        m_adapterConfig = viewModel.GetAdapterConfig();
                        // Folders are rebuilt on every change to visible, not only the first one.
                        viewModel.CreateMailboxFolders(m_adapterConfig, viewModel);
                    }

                    // Reset mouse override cursor
                    Mouse.OverrideCursor = Cursors.Arrow;

                    // Ensure focus visual style is applied when control is shown
                    if (m_focusVisualStyle != null)
                    {
                        // Applied straight after the folders are rebuilt; containers not generated
                        // yet are covered by the StatusChanged handler.
                        ApplyFocusVisualStyleToTreeViewItems(MapiFolderTreeView);
                    }

                    // Defer focus setting until UI is fully rendered
                    // This prevents "Layout cycle did not stabilize" exception
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Input, new System.Action(() =>
                    {
                        // Get the TreeView to focus
                        MapiFolderTreeView.Focus();

                        // Explicitly focus the first TreeViewItem if available
                        if (MapiFolderTreeView.Items.Count > 0)
                        {
                            // Returns null when the first container is not generated yet, in which
                            // case only the tree view keeps focus.
                            var firstItem = MapiFolderTreeView.ItemContainerGenerator.ContainerFromIndex(0) as TreeViewItem;
                            if (firstItem != null)
                            {
                                firstItem.Focus();
                            }
                        }
                    }));
                }
                catch (Exception ex)
                {
                    XPConfigLog.Main.ERROR(ex);
                }
                finally
                {
                    Mouse.OverrideCursor = Cursors.Arrow;
                }
            }
        }
        #endregion
    }
}

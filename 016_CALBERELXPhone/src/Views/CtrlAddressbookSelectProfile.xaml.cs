using CALBEREL.XPhone.Classes;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace CALBEREL.XPhone.Views
{
    /// <summary>
    /// Interaction logic for CtrlAddressbookSelectProfile.xaml
    /// </summary>
    public partial class CtrlAddressbookSelectProfile : UserControl
    {
        /// <summary>
        /// Stays null unless enhanced accessibility is active at load, which turns
        /// ApplyFocusVisualStyleToComboBoxItems into a no-op.
        /// </summary>
        private Style m_focusVisualStyle = null;

        #region Creator + Destructor
        /// <summary>
        /// Constructor
        /// </summary>
        public CtrlAddressbookSelectProfile()
        {
            InitializeComponent();

            // Hook up events
            Loaded += this.OnLoaded;
            IsVisibleChanged += OnIsVisibleChanged;
            Unloaded += OnUnloaded;
        }
        #endregion

        #region Methods
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Enhanced Accessibility: Apply the focus visual style to ComboBoxItems 
            if (AccessibilityHelper.IsEnhancedAccessibilityActivated())
            {
                m_focusVisualStyle = Application.Current.TryFindResource("EnhancedAccessibilityFocusVisual") as Style;

                // Handlers are added only in enhanced mode; OnUnloaded removes them
                // unconditionally, which is harmless when they were never added.
                SelectProfileComboBox.ItemContainerGenerator.StatusChanged += OnItemContainerGeneratorStatusChanged;
                SelectProfileComboBox.DropDownOpened += OnDropDownOpened;
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Unloading detaches even Loaded, so a control that is unloaded and reloaded never
            // reapplies its focus style.
            Loaded -= this.OnLoaded;
            IsVisibleChanged -= OnIsVisibleChanged;
            Unloaded -= OnUnloaded;

            if (SelectProfileComboBox != null)
            {
                SelectProfileComboBox.ItemContainerGenerator.StatusChanged -= OnItemContainerGeneratorStatusChanged;
                SelectProfileComboBox.DropDownOpened -= OnDropDownOpened;
            }

            m_focusVisualStyle = null;
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Set focus only if this control is current visible
            if (this.IsVisible)
            {
                // Deferred to Input priority so the combo box exists in the visual tree and can
                // take focus once it becomes visible.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Input, new System.Action(() =>
                {
                    SelectProfileComboBox.Focus();
                }));
            }
        }

        /// <summary>
        /// Called when the ComboBox item container generator status changes
        /// </summary>
        private void OnItemContainerGeneratorStatusChanged(object sender, EventArgs e)
        {
            // Apply focus visual style when containers are generated
            if (SelectProfileComboBox.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
            {
                ApplyFocusVisualStyleToComboBoxItems();
            }
        }

        /// <summary>
        /// Called when the ComboBox dropdown is opened
        /// </summary>
        private void OnDropDownOpened(object sender, EventArgs e)
        {
            // Ensure focus visuals are applied when dropdown opens
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new System.Action(() =>
            {
                // Deferred to Loaded priority because the drop-down containers are generated only
                // after the popup opens.
                ApplyFocusVisualStyleToComboBoxItems();
            }));
        }

        /// <summary>
        /// Applies the enhanced accessibility focus visual style to all ComboBoxItems
        /// </summary>
        private void ApplyFocusVisualStyleToComboBoxItems()
        {
            if (m_focusVisualStyle == null)
                return;

            // Iterate through items and apply style to their containers
            foreach (var item in SelectProfileComboBox.Items)
            {
                // Items without a generated container are skipped; they get the style on a later
                // generator or drop-down event.
                var container = SelectProfileComboBox.ItemContainerGenerator.ContainerFromItem(item) as ComboBoxItem;
                if (container != null)
                {
                    container.FocusVisualStyle = m_focusVisualStyle;
                }
            }
        }
        #endregion
    }
}

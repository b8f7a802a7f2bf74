using CALBEREL.XPhone.Classes;
using System.Windows;
using System.Windows.Controls;

namespace CALBEREL.XPhone.Views
{
    /// <summary>
    /// Interaction logic for CtrlAddressbookGeneralSettings.xaml
    /// </summary>
    public partial class CtrlAddressbookGeneralSettings : UserControl
    {
        #region Creator + Destructor
        /// <summary>
        /// Constructor
        /// </summary>
        public CtrlAddressbookGeneralSettings()
        {
            InitializeComponent();

            // Hook up events
            Loaded += this.OnLoaded;
            // Both handlers detach on Unloaded, so the focus style is applied at most once per
            // instance.
            Unloaded += this.OnUnloaded;
        }
        #endregion

        #region Methods
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ApplyAccessibilitySettings();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Loaded -= this.OnLoaded;
            Unloaded -= this.OnUnloaded;
        }

        /// <summary>
        /// Applies accessibility settings (FocusVisualStyle) to the General Settings tab
        /// </summary>
        private void ApplyAccessibilitySettings()
        {
            // Only apply if Enhanced Accessibility is activated
            if (!AccessibilityHelper.IsEnhancedAccessibilityActivated())
                return;

            // Get the global accessibility style from Application.Resources
            var focusVisualStyle = Application.Current.TryFindResource("EnhancedAccessibilityFocusVisual") as Style;
            // Without the application resource the labels keep their default focus visual.
            if (focusVisualStyle == null)
                return;

            // Apply FocusVisualStyle to all Label elements
            ApplyFocusVisualToLabel(ProfileNameLabel, focusVisualStyle);
            ApplyFocusVisualToLabel(ProfileName, focusVisualStyle);
            ApplyFocusVisualToLabel(SelectedFolderLabel, focusVisualStyle);
            ApplyFocusVisualToLabel(SelectedFolderName, focusVisualStyle);
            ApplyFocusVisualToLabel(LastUpdateLabel, focusVisualStyle);
            ApplyFocusVisualToLabel(LastUpdateText, focusVisualStyle);
        }

        private void ApplyFocusVisualToLabel(Label label, Style focusVisualStyle)
        {
            if (label != null)
            {
                label.FocusVisualStyle = focusVisualStyle;
            }
        }
        #endregion
    }
}

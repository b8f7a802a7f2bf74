using System.Windows;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.ViewModel;


namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// Dialpad
    /// </summary>
    public sealed partial class DialPad
    {
        #region [public methods]

        public DialPad()
        {
            InitializeComponent();
            // The flag is read once at construction, so a later change to the setting does not
            // affect a dial pad that is already open.
            IsEnhancedAccessibility = MasterViewModel.Instance.IsEnhancedAccessibilityActivated;
        }

        #endregion

        #region [public properties]

        /// <summary>
        /// Gets value indicating whether enhanced accessibility is activated
        /// </summary>
        public bool IsEnhancedAccessibility { get; }

        #endregion
    }
}

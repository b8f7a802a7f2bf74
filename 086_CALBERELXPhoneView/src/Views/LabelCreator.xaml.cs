/*
 * Window code-behind that prefills the view model's LabelName with a name passed by the caller and
 * closes the window on Escape; the key handler and the Closed handler are both removed when the
 * window closes.
 */
using System;
using System.Windows;
using System.Windows.Input;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewModel;
using CALBEREL.XPhone.ViewModel.ViewModels;

namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// Interaction logic for labelCreator.xaml
    /// </summary>
    public partial class LabelCreator
    {
        #region [public methods]
        /// <summary>
        /// Ctor of the LabelCreator
        /// </summary>
        public LabelCreator(string a_groupOldName) : base()
        {
            InitializeComponent();

            IsEnhancedAccessibility = MasterViewModel.Instance.IsEnhancedAccessibilityActivated;

            LabelCreatorViewModel vm = DataContext as LabelCreatorViewModel;
            if (vm != null)
            {
                // This step is skipped without notice when the XAML sets no view model of this
                // type.
                vm.LabelName = a_groupOldName;
            }

            PreviewKeyDown += LabelCreator_PreviewKeyDown;
            Closed += LabelCreator_Closed;
        }

        private void LabelCreator_Closed(object sender, EventArgs e)
        {
            PreviewKeyDown -= LabelCreator_PreviewKeyDown;
            Closed -= LabelCreator_Closed;
        }

        private void LabelCreator_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the window whatever modifier keys are held, and marking the key
            // handled keeps it from reaching controls inside the window.
            if (e.Key == Key.Escape)
            {
                Close();
                e.Handled = true;
            }
        }
        #endregion
    }
}

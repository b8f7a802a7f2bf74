/*
 * Window that loads its XAML-defined content and then copies the application-wide enhanced
 * accessibility setting from the master view model into its own IsEnhancedAccessibility flag.
 */
using System.Windows;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewModel;

namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// Interaction logic for ContactDetails.xaml
    /// </summary>
    public partial class ContactDetails : XWindow
    {
        public ContactDetails() : base()
        {
            InitializeComponent();
            this.IsEnhancedAccessibility = MasterViewModel.Instance.IsEnhancedAccessibilityActivated;
        }
    }
}

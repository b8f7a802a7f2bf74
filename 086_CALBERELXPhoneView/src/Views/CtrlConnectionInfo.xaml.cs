using System.Windows.Controls;

namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// Interaction logic for CtrlConnectionInfo.xaml
    /// </summary>
    public partial class CtrlConnectionInfo : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; bindings and layout live in the markup.
        /// </summary>
        public CtrlConnectionInfo() => InitializeComponent();
    }
}

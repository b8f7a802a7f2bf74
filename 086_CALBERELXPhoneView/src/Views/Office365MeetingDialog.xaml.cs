/*
 * Code-behind for an Office 365 meeting dialog window that only loads its XAML content.
 */
using CALBEREL.XPhone.Controls;

namespace CALBEREL.XPhone.View.Views
{
    public partial class Office365MeetingDialog : XWindow
    {
        public Office365MeetingDialog()
        {
            InitializeComponent();
        }
    }
}

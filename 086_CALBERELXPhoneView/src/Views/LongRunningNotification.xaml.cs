namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// Interaction logic for LongRunningNotification.xaml
    /// </summary>
    public partial class LongRunningNotification : CALBEREL.XPhone.Controls.XWindow
    {
        /// <summary>
        /// Only loads the XAML; this window has no code-behind behaviour.
        /// </summary>
        public LongRunningNotification()
        {
            InitializeComponent();
        }
    }
}

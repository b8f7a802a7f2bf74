namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// Dialpad as a window of its own (popped out of the contacts view)
    /// </summary>
    public sealed partial class DialPadWindow
    {
        public DialPadWindow()
        {
            InitializeComponent();
        }
    }
}

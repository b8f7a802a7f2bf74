namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// Window shown while a long load runs (DataContext: an IWaitingInfo such as the fax viewer loader).
    /// </summary>
    public partial class WaitingInfo
    {
        public WaitingInfo()
        {
            InitializeComponent();
        }
    }
}

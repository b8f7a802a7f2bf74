/*
 * View model without state; constructing it only writes a trace entry.
 */
namespace CALBEREL.XPhone.ViewModel.ViewModels
{
    public sealed class ActionDlgViewModel : ViewModel
    {
        public ActionDlgViewModel()
        {
            Logger.TRACE("ActionDlgViewModel constructed");
        }
    }
}

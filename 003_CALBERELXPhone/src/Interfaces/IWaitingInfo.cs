/*
 * Read-only loading state: info text, cancel text and ATCommand, error message, IsLoading flag.
 */
using CALBEREL.Atlas.Model;

namespace CALBEREL.XPhone.Interfaces;

public interface IWaitingInfo
{
    string LoadingInfoText { get; }
    string CancelText { get; }
    ATCommand CancelCommand { get; }
    string ErrorMessage { get; }
    bool IsLoading { get; }
}

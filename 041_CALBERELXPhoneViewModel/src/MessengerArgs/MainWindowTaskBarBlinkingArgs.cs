/*
 * Immutable payload saying whether the main window's taskbar entry should blink, fixed at
 * construction.
 */
namespace CALBEREL.XPhone.ViewModel.MessengerArgs
{
    public class MainWindowTaskBarBlinkingArgs
    {
        public bool IsBlinking { get; }

        public MainWindowTaskBarBlinkingArgs(bool a_isBlinking)
        {
            IsBlinking = a_isBlinking;
        }
    }
}

using System.Windows;

namespace CALBEREL.XPhone.ViewControllerMessages
{
    /// <summary>
    /// Asks the pop-out conversation window to open its screen sharing presentation column.
    /// </summary>
    public class WDSConstructPresentationViewMessage
    {
        public WDSConstructPresentationViewMessage(Window a_popOutWindow, Size a_screenSharingPresenterSize, double a_screenSharingWindowCaptionAndToolbarHeights)
        {
            PopOutWindow = a_popOutWindow;
            ScreenSharingPresenterSize = a_screenSharingPresenterSize;
            ScreenSharingWindowCaptionAndToolbarHeights = a_screenSharingWindowCaptionAndToolbarHeights;
        }

        public Window PopOutWindow { get; }

        public Size ScreenSharingPresenterSize { get; }

        public double ScreenSharingWindowCaptionAndToolbarHeights { get; }
    }

    /// <summary>
    /// Asks the pop-out conversation window to close its screen sharing presentation column.
    /// </summary>
    public class WDSDestructPresentationViewMessage
    {
        public WDSDestructPresentationViewMessage(Window a_popOutWindow)
        {
            PopOutWindow = a_popOutWindow;
        }

        public Window PopOutWindow { get; }
    }
}

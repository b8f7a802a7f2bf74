using System.Windows;
using System.Windows.Controls;

namespace CALBEREL.XPhone.Controls
{
    /// <summary>
    /// Caption bar of an XWindow, styled by the theme; its Tag allows maximizing (see XWindow).
    /// </summary>
    public class WindowCaption : Control
    {
        static WindowCaption()
        {
            DefaultStyleKeyProperty.OverrideMetadata( typeof( WindowCaption ), new FrameworkPropertyMetadata( typeof( WindowCaption ) ) );
        }
    }
}

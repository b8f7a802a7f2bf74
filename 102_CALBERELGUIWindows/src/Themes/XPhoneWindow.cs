using System.Windows;

namespace CALBEREL.GUI.Windows.Themes
{
    /// <summary>
    /// Base window of the GUI windows (image viewer). HideIcon tells the window's template to show no icon.
    /// </summary>
    public class XPhoneWindow : Window
    {
        public static readonly DependencyProperty HideIconProperty = DependencyProperty.Register(nameof(HideIcon), typeof(bool), typeof(XPhoneWindow), new FrameworkPropertyMetadata(false));

        public bool HideIcon
        {
            get { return (bool)GetValue(HideIconProperty); }
            set { SetValue(HideIconProperty, value); }
        }
    }
}

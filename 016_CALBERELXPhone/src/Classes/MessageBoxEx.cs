using System.Windows;

namespace CALBEREL.XPhone.Classes
{
    /// <summary>
    /// Message box of the configuration dialogs, shown over the given owner window.
    /// </summary>
    internal static class MessageBoxEx
    {
        public static MessageBoxResult Show(Window a_owner, string a_text, string a_caption, MessageBoxButton a_button, MessageBoxImage a_icon = MessageBoxImage.None)
        {
            // Without an owner the box is shown on its own.
            return a_owner == null
                ? MessageBox.Show(a_text, a_caption, a_button, a_icon)
                : MessageBox.Show(a_owner, a_text, a_caption, a_button, a_icon);
        }
    }
}

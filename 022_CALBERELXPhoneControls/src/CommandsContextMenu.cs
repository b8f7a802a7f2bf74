using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CALBEREL.XPhone.Controls
{
    /// <summary>
    /// Context menu that shows the commands of a command toolbar (see ControlHelper); the theme
    /// styles its items with HighlightBrush.
    /// </summary>
    public class CommandsContextMenu : ContextMenu
    {
        public static readonly DependencyProperty HighlightBrushProperty = DependencyProperty.Register(nameof(HighlightBrush), typeof(Brush), typeof(CommandsContextMenu), new PropertyMetadata(null));

        public Brush HighlightBrush
        {
            get { return (Brush)GetValue(HighlightBrushProperty); }
            set { SetValue(HighlightBrushProperty, value); }
        }

        /// <summary>
        /// Empties the menu before new commands are set as ItemsSource.
        /// </summary>
        public void Initialize()
        {
            ItemsSource = null;
            Items.Clear();
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new AccessibleMenuItem();
        }
    }
}

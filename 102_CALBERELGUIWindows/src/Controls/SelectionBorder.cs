using System.Windows;
using System.Windows.Controls;

namespace CALBEREL.GUI.Windows.Controls
{
    /// <summary>
    /// Border of a tool or option in the image viewer that can be marked as selected.
    /// </summary>
    public class SelectionBorder : Border
    {
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(SelectionBorder), new FrameworkPropertyMetadata(false));

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }
    }
}

// Stand-in for WPF's controls that project classes carry in their fields (a view model's dashboard control is a
// UserControl), so that these classes load in tests under Mono (see Window.cs).
namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
    }

    public class UserControl : Control
    {
    }
}

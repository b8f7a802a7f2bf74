// Stand-in for WPF's PresentationFramework (not in Mono): only the types that project classes carry in their
// fields, and the members that the message handlers run in tests touch, so that these classes load in tests under
// Mono. Nothing here draws anything.
[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public class FrameworkElement
    {
        public object DataContext { get; set; }
    }

    public class Window : FrameworkElement
    {
    }

    /// <summary>As in WPF, the application created is the current one (none until a test creates it).</summary>
    public class Application : System.Windows.Threading.DispatcherObject
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public Window MainWindow { get; set; }
    }
}

namespace System.Windows
{
    public class DataTemplate
    {
    }
}

namespace System.Windows.Controls
{
    public class Label
    {
    }

    /// <summary>WPF's values: where a panel is docked.</summary>
    public enum Dock
    {
        Left,
        Top,
        Right,
        Bottom
    }

    public class DataTemplateSelector
    {
        public virtual DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return null;
        }
    }
}

namespace System.Windows.Documents
{
    public class InlineCollection
    {
    }
}

namespace System.Windows.Shapes
{
    public class Rectangle
    {
    }
}

namespace System.Windows.Navigation
{
    public delegate void RequestNavigateEventHandler(object sender, RequestNavigateEventArgs e);

    public class RequestNavigateEventArgs
    {
    }
}

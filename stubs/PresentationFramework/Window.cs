// Stand-in for WPF's PresentationFramework (not in Mono): only the types that project classes carry in their
// fields, so that these classes load in tests under Mono. Nothing here draws anything.
[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public class Window
    {
    }
}

namespace System.Windows.Controls
{
    public class Label
    {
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

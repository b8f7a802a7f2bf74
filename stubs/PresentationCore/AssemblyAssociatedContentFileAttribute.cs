// Stand-in for WPF's PresentationCore (not in Mono): only the assembly attribute that the WPF build writes into a
// program with content files (the Commander exe), so that its attributes can be read in tests under Mono, and the
// Brush and Visibility types that the chat message parser and the view models carry in their fields.
[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]

namespace System.Windows.Resources
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AssemblyAssociatedContentFileAttribute : Attribute
    {
        public AssemblyAssociatedContentFileAttribute(string relativeContentFilePath)
        {
            RelativeContentFilePath = relativeContentFilePath;
        }

        public string RelativeContentFilePath { get; }
    }
}

namespace System.Windows
{
    public enum Visibility : byte
    {
        Visible,
        Hidden,
        Collapsed
    }
}

namespace System.Windows.Media
{
    public abstract class Brush
    {
    }
}

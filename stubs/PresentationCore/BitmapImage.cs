// Stand-in for WPF's image types that view-model classes carry in their fields (the contact editor's picture), so
// that these classes load in tests under Mono (see AssemblyAssociatedContentFileAttribute.cs).
namespace System.Windows.Media
{
    public abstract class ImageSource
    {
    }
}

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
    }

    public class BitmapImage : BitmapSource
    {
    }
}

using System;
using System.Windows;
using System.Windows.Media;

namespace CALBEREL.XPhone.Classes
{
  /// <summary>
  /// Facility to read <see cref="DrawingBrush">GeometryDrawings</see> from the vector icons XAML at runtime.
  /// </summary>
  public static class VectorIconsCache
  {
    private const string IconFileUri = "/CALBEREL.GarveNix.Styling;component/VectorGraphics/VectorIcons.xaml";
    private static ResourceDictionary s_dictionary;

    /// <summary>
    /// Initializes the <see cref="VectorIconsCache"/> class.
    /// </summary>
    static VectorIconsCache()
    {
      // The dictionary loads once per process; a failed load throws here and makes the type
      // unusable afterwards.
      if (s_dictionary == null)
      {
        // The as cast leaves the dictionary null if the XAML root is not a ResourceDictionary.
        s_dictionary = Application.LoadComponent(new Uri(IconFileUri, UriKind.RelativeOrAbsolute)) as ResourceDictionary;
      }
    }

    /// <summary>
    /// Returns a DrawingBrush with provided icon key from resource dictionary.
    /// </summary>
    /// <param name="a_iconKey">Value of the resource key.</param>
    /// <returns>A <see cref="Brush"/>, or <see cref="Brushes.Transparent"/> if no key matches in the dictionary.</returns>
    public static Brush GetIcon(string a_iconKey)
    {
      if (!s_dictionary.Contains(a_iconKey))
      {
        // Unknown keys yield a transparent brush instead of an error.
        return Brushes.Transparent;
      }
      // A key that holds something other than a DrawingBrush returns null, not a transparent
      // brush.
      return s_dictionary[a_iconKey] as DrawingBrush;
    }
  }
}

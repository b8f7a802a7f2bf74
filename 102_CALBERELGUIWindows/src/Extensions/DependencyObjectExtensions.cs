/*
 * Searches the WPF visual tree depth-first for an element of type T with the given Name, checking
 * the starting element before its children in index order.
 */
using System.Windows;
using System.Windows.Media;

namespace CALBEREL.GUI.Windows.Extensions
{
  public static class DependencyObjectExtensions
  {
    public static T FindChild<T>(
      this DependencyObject parent,
      string childName)
      where T : DependencyObject
    {
      if (parent is null)
      {
        return null;
      }

      if (parent is T t && ((FrameworkElement)parent).Name == childName)
      {
        return t;
      }

      // The first match found in any subtree ends the search, so later siblings are never visited.
      for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
      {
        var childOfChild = VisualTreeHelper.GetChild(parent, i).FindChild<T>(childName);
        if (childOfChild is not null)
        {
          return childOfChild;
        }
      }

      return null;
    }
  }
}

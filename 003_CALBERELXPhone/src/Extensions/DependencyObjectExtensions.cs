using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace CALBEREL.XPhone.Extensions {

  /// <summary>
  /// Visual tree searches and screen placement of elements.
  /// </summary>
  public static class DependencyObjectExtensions {
    /// <summary>
    /// Removes all bindings of the element (BindingOperations.ClearAllBindings).
    /// </summary>
    public static void ClearAllBindings(this DependencyObject a_element) {
      BindingOperations.ClearAllBindings(a_element);
    }

    /// <summary>
    /// Takes the logical and the keyboard focus away from the element.
    /// </summary>
    public static void ClearFocus(this DependencyObject a_element) {
      FocusManager.SetFocusedElement(FocusManager.GetFocusScope(a_element), null);
      Keyboard.ClearFocus();
    }

    /// <summary>
    /// Cleans up the element's view model (MvvmLight ICleanup) once its view is done.
    /// </summary>
    public static void CleanUpViewModel(this FrameworkElement a_element) {
      (a_element.DataContext as GalaSoft.MvvmLight.ICleanup)?.Cleanup();
    }

    /// <summary>
    /// The nearest ancestor of type T; starts at the parent, so the element itself never counts.
    /// </summary>
    public static T FindVisualAncestor<T>(this DependencyObject a_element) where T : DependencyObject {
      var parent = a_element == null ? null : VisualTreeHelper.GetParent(a_element);
      while (parent != null) {
        if (parent is T result) {
          return result;
        }
        parent = VisualTreeHelper.GetParent(parent);
      }
      return null;
    }

    /// <summary>
    /// Depth-first search that returns the first descendant of type T in child order.
    /// </summary>
    public static T FindVisualChild<T>(this DependencyObject a_parent) where T : DependencyObject {
      if (a_parent == null) {
        return null;
      }
      int childCount = VisualTreeHelper.GetChildrenCount(a_parent);
      for (int i = 0; i < childCount; i++) {
        var child = VisualTreeHelper.GetChild(a_parent, i);
        var result = child as T ?? child.FindVisualChild<T>();
        if (result != null) {
          return result;
        }
      }
      return null;
    }

    /// <summary>
    /// All descendants of type T, depth-first in child order.
    /// </summary>
    public static System.Collections.Generic.IEnumerable<T> FindVisualChilds<T>(this DependencyObject a_parent) where T : DependencyObject {
      int childCount = a_parent == null ? 0 : VisualTreeHelper.GetChildrenCount(a_parent);
      for (int i = 0; i < childCount; i++) {
        var child = VisualTreeHelper.GetChild(a_parent, i);
        if (child is T result) {
          yield return result;
        }
        foreach (var descendant in child.FindVisualChilds<T>()) {
          yield return descendant;
        }
      }
    }

    /// <summary>
    /// The element's bounds in screen coordinates.
    /// </summary>
    public static Rect GetAbsolutePlacement(this FrameworkElement a_element) {
      Point topLeft = a_element.PointToScreen(new Point(0, 0));
      return new Rect(topLeft.X, topLeft.Y, a_element.ActualWidth, a_element.ActualHeight);
    }
  }

}

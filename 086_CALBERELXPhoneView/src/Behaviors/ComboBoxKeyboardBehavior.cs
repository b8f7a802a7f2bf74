/*
 * Adds keyboard and mouse handling to a ComboBox: Return opens or closes its drop-down, and a
 * mouse press that lands on the ComboBox itself closes an open drop-down. The mouse part is set up
 * lazily: on the first focus the behavior finds the enclosing Window, keeps it in m_parent and
 * listens to that window's PreviewMouseDown. Detaching removes both element handlers and the
 * window handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CALBEREL.XPhone.Extensions;
using Microsoft.Xaml.Behaviors;
using KeyEventHandler = System.Windows.Input.KeyEventHandler;

namespace CALBEREL.XPhone.View.Behaviors
{
  sealed class ComboBoxKeyboardBehavior : Behavior<FrameworkElement>
  {
    /// <summary>
    /// Enclosing window found on first focus. It stays null if none is found, so a later focus
    /// repeats the lookup.
    /// </summary>
    private Window m_parent;
    protected override void OnAttached()
    {
      base.OnAttached();

      AssociatedObject.PreviewKeyDown += OnAssociatedObjectPreviewKeyDown;
      AssociatedObject.GotFocus += OnAssociatedObjectGotFocus;
    }

    protected override void OnDetaching()
    {
      if (AssociatedObject != null)
      {
        AssociatedObject.PreviewKeyDown -= OnAssociatedObjectPreviewKeyDown;
        AssociatedObject.GotFocus -= OnAssociatedObjectGotFocus;
      }

      if (m_parent != null)
      {
        m_parent.PreviewMouseDown -= OnPrincipalWindowPreviewMouseDown;
      }

      base.OnDetaching();
    }

    private void OnAssociatedObjectGotFocus(object a_sender, RoutedEventArgs a_args)
    {
      if (m_parent == null)
      {
        m_parent = AssociatedObject.FindVisualAncestor<Window>();

        if (m_parent != null)
        {
          m_parent.PreviewMouseDown += OnPrincipalWindowPreviewMouseDown;
        }
      }
      // Marks focus as handled, so the routed GotFocus goes no further than this element.
      a_args.Handled = true;
    }

    private void OnAssociatedObjectPreviewKeyDown(object a_sender, KeyEventArgs a_args)
    {
      // Only Return on a ComboBox is consumed; other keys and other element types pass through
      // unhandled.
      if (AssociatedObject is ComboBox comboBox && a_args.Key == Key.Return)
      {
        comboBox.IsDropDownOpen = !comboBox.IsDropDownOpen;
        a_args.Handled = true;
      }
    }

    private static void OnPrincipalWindowPreviewMouseDown(object a_sender, MouseButtonEventArgs a_args)
    {
      // OriginalSource is the deepest element hit, so this acts only when the press lands on the
      // ComboBox element itself and not on a part inside its template.
      if (a_args.OriginalSource is FrameworkElement element && element is ComboBox comboBox)
      {
        if (comboBox.IsDropDownOpen)
        {
          comboBox.IsDropDownOpen = false;
        }
      }
    }
  }
}

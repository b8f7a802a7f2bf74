/*
 * Links a ToggleButton to its enclosing MenuItem. Pressing the left button queues keyboard focus
 * to that MenuItem. For a button with ClickMode.Hover, moving the mouse also queues focus if it is
 * not already inside the MenuItem, then checks the button, so hovering opens it. Both actions are
 * deferred to ContextIdle. CommandsMenuPopupBehavior unchecks such a toggle when its popup closes.
 */
#region Using Directives

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Xaml.Behaviors;
using CALBEREL.XPhone.Extensions;

#endregion

namespace CALBEREL.XPhone.Behaviors
{
  #region CommandsMenuToggleButtonBehavior

  /// <summary>
  /// Provides the funtionality of the context data commands menu behavior.
  /// </summary>
  public sealed class CommandsMenuToggleButtonBehavior : Behavior<ToggleButton>
  {
    /// <summary>
    /// See base class.
    /// </summary>
    protected override void OnAttached()
    {
      base.OnAttached();

      var toggleButton = AssociatedObject;
      if (toggleButton == null)
      {
        return;
      }
      toggleButton.PreviewMouseLeftButtonDown += this.OnPreviewMouseLeftButtonDown;
      toggleButton.PreviewMouseMove += this.OnPreviewMouseMove;
    }

    /// <summary>
    /// See base class.
    /// </summary>
    protected override void OnDetaching()
    {
      var toggleButton = AssociatedObject;
      if (toggleButton != null)
      {
        toggleButton.PreviewMouseLeftButtonDown -= this.OnPreviewMouseLeftButtonDown;
        toggleButton.PreviewMouseMove -= this.OnPreviewMouseMove;
      }

      base.OnDetaching();
    }

    #region Events handling

    #region OnPreviewMouseLeftButtonDown

    /// <summary>
    /// Handles the PreviewMouseLeftButtonDown event fired with the associated toggle button.
    /// </summary>
    private void OnPreviewMouseLeftButtonDown(object a_sender, MouseButtonEventArgs a_args)
    {
      // A toggle button with no MenuItem ancestor is ignored.
      var menuItem = AssociatedObject?.FindVisualAncestor<MenuItem>();
      if (menuItem == null)
      {
        return;
      }
      Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
      {
        Keyboard.Focus(menuItem);
      }));
    }

    #endregion

    #region OnPreviewMouseMove

    /// <summary>
    /// Handles the PreviewMouseMove event fired with the associated toggle button.
    /// </summary>
    private void OnPreviewMouseMove(object a_sender, MouseEventArgs a_args)
    {
      var toggleButton = AssociatedObject;

      // Buttons with any other ClickMode get no hover handling.
      if (toggleButton?.ClickMode == ClickMode.Hover)
      {
        var menuItem = toggleButton.FindVisualAncestor<MenuItem>();
        // Focus is not moved when it is already inside the MenuItem, which avoids a focus change
        // on every mouse move.
        if (menuItem != null && !menuItem.IsKeyboardFocusWithin)
        {
          Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
          {
            Keyboard.Focus(menuItem);
          }));
        }
        Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
        {
          // The button is checked on each hover move, even when no MenuItem was found.
          AssociatedObject.IsChecked = true;
        }));
      }
    }

    #endregion

    #endregion
  }

  #endregion
}

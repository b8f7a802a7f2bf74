/*
 * Keeps keyboard navigation and list selection in step with a commands popup. While the popup is
 * open, Right on a submenu item with a closed submenu checks that item's toggle button; if the
 * drop-down's toolbar has no commands yet, the drop-down is executed first. Down on such an item
 * moves focus to the button inside it. On opening, if the parent ListBox has a Tag of "True", the
 * selection is cleared and a single selected item is kept in m_selectedItem. On closing, the
 * nearby toggle button is unchecked and the kept item is selected again. Most of these changes are
 * queued at ContextIdle so they run after the current input has been processed.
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
using CALBEREL.XPhone.Model;

#endregion

namespace CALBEREL.XPhone.Behaviors
{
  #region CommandsMenuPopupBehavior

  /// <summary>
  /// Provides the functionality of the contact data commands menu behavior.
  /// </summary>
  public sealed class CommandsMenuPopupBehavior : Behavior<Popup>
  {
    /// <summary>
    /// Holds the item that OnOpened deselected so that OnClosed can select it again. It is set only
    /// in OnOpened's deferred callback and cleared once it has been restored.
    /// </summary>
    private ListBoxItem m_selectedItem;

    /// <summary>
    /// See base class.
    /// </summary>
    protected override void OnAttached()
    {
      base.OnAttached();

      var popup = AssociatedObject;
      if (popup == null)
      {
        return;
      }
      popup.PreviewKeyDown += OnPreviewKeyDown;
      popup.Opened += OnOpened;
      popup.Closed += OnClosed;
    }

    /// <summary>
    /// See base class.
    /// </summary>
    protected override void OnDetaching()
    {
      var popup = AssociatedObject;
      if (popup != null)
      {
        popup.PreviewKeyDown -= OnPreviewKeyDown;
        popup.Opened -= OnOpened;
        popup.Closed -= OnClosed;
      }

      base.OnDetaching();
    }

    #region Events handling

    #region OnPreviewKeyDown

    /// <summary>
    /// Handles the PreviewKeyDown-event fired with the AssociatedObject.
    /// </summary>
    private void OnPreviewKeyDown(object a_sender, KeyEventArgs a_args)
    {
      var menuItem = a_args.OriginalSource as MenuItem;
      // Only submenu headers and submenu items whose submenu is still closed are handled. Any
      // other source returns without acting.
      if (menuItem == null
        || (menuItem.Role != MenuItemRole.SubmenuHeader
          && menuItem.Role != MenuItemRole.SubmenuItem)
        || menuItem.IsSubmenuOpen)
      {
        return;
      }
      if (a_args.Key == Key.Right)
      {
        var toggleButton = menuItem.FindVisualChild<ToggleButton>();
        if (toggleButton != null)
        {
          if (toggleButton.DataContext is XPCommandDropDown<XPContact> commandDropDown
            && commandDropDown.CommandToolbar != null)
          {
            // A null or empty command collection makes the code call Execute(null) on the
            // drop-down before the toggle is checked.
            if (commandDropDown.CommandToolbar.Collection == null
              || commandDropDown.CommandToolbar.Collection.Count == 0)
            {
              commandDropDown.Execute(null);
            }
          }
          // Checking the toggle is deferred until the current key event has finished.
          Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
          {
            toggleButton.IsChecked = true;
          }));
        }
        return;
      }
      if (a_args.Key == Key.Down)
      {
        var button = menuItem.FindVisualChild<Button>();
        if (button != null)
        {
          Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
          {
            button.Focus();
            Keyboard.Focus(button);
          }));
        }
      }
    }

    #endregion

    #region OnOpened

    /// <summary>
    /// Handles the Opened-event of the popup.
    /// </summary>
    private void OnOpened(object a_sender, EventArgs a_args)
    {
      var popup = AssociatedObject;

      var parentListBox = popup?.FindVisualAncestor<ListBox>();
      // The Tag must be the string "True". A null selection, a missing ListBox, or any other Tag
      // leaves the selection alone.
      if (parentListBox?.SelectedItem == null || (parentListBox.Tag as string) != bool.TrueString)
      {
        return;
      }
      // With more than one item selected, the selection is cleared and nothing is remembered, so
      // OnClosed has nothing to restore.
      if (parentListBox.SelectedItems.Count > 1)
      {
        Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
        {
          parentListBox.SelectedIndex = -1;
        }));
        return;
      }
      // ContainerFromItem returns null when the item has no generated container, for example a
      // virtualized row. In that case nothing changes.
      var selectedListBoxItem = parentListBox.ItemContainerGenerator.ContainerFromItem(
        parentListBox.SelectedItem) as ListBoxItem;
      if (selectedListBoxItem == null)
      {
        return;
      }
      Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
      {
        // IsSelected is checked again when the callback runs because the selection may have
        // changed after the popup opened.
        if (selectedListBoxItem.IsSelected)
        {
          selectedListBoxItem.IsSelected = false;
          m_selectedItem = selectedListBoxItem;
        }
      }));
    }

    #endregion

    #region OnClosed

    /// <summary>
    /// Handles the Closed-event of the popup.
    /// </summary>
    private void OnClosed(object a_sender, EventArgs a_args)
    {
      var popup = AssociatedObject;
      if (popup == null)
      {
        return;
      }
      // The toggle is the first ToggleButton below the popup's nearest Grid ancestor.
      var grid = popup.FindVisualAncestor<Grid>();
      var toggleButton = grid?.FindVisualChild<ToggleButton>();
      if (toggleButton != null)
      {
        if (toggleButton.IsChecked ?? false)
        {
          Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
          {
            toggleButton.IsChecked = false;
          }));
        }
      }
      // The selection is restored at once, not deferred, and the field is reset so the next close
      // does not restore it again.
      if (m_selectedItem != null)
      {
        m_selectedItem.IsSelected = true;
        m_selectedItem = null;
      }
    }

    #endregion

    #endregion
  }

  #endregion
}

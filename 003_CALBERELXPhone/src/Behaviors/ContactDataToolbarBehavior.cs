/*
 * Drives a contact commands menu from list item mouse events. Each element's Tag holds the menu
 * Control, and the menu's DataContext is a Tuple<CLSGroup, XPContact>. The view model is the
 * DataContext of the nearest ListBox, and its members are found by name through reflection.
 * Hovering for 510 ms, or releasing the left button, runs GetContactDataCommand with the menu and
 * the contact. m_canExecute lets MouseLeave cancel a hover that is still waiting. A double click
 * runs the contact's default toolbar command. Leaving through the left, top or bottom edge resets
 * the menu through its Initialize method and clears its ItemsSource.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Microsoft.Xaml.Behaviors;

using CALBEREL.Atlas.ContactList;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;

using GalaSoft.MvvmLight.Messaging;
using CALBEREL.XPhone.Enums;

#endregion

namespace CALBEREL.XPhone.Behaviors
{
  #region ContactDataToolbarBehavior

  /// <summary>
  /// Provides the functionality of the contact data toolbars behavior.
  /// </summary>
  public sealed class ContactDataToolbarBehavior : Behavior<FrameworkElement>
  {
    #region Variables

    /// <summary>
    /// Set to true when a hover starts and cleared by MouseLeave. The delayed hover command runs
    /// only while it is still true.
    /// </summary>
    private bool m_canExecute;

    /// <summary>
    /// These names are resolved at runtime. If a member is renamed, the lookup returns null and the
    /// handler quietly does nothing.
    /// </summary>
    private const string GetContactDataCommandStr = "GetContactDataCommand";
    private const string InitializeStr = "Initialize";
    private const string ItemsSourceStr = "ItemsSource";
    private const string CommandManagerStr = "CommandManager";

    #endregion

    #region AttachedProperties and Events

    /// <summary>
    /// See base class.
    /// </summary>
    protected override void OnAttached()
    {
      base.OnAttached();

      var associatedObject = AssociatedObject;
      if (associatedObject == null)
      {
        return;
      }
      associatedObject.MouseEnter += this.OnAssociatedObjectMouseEnter;
      associatedObject.MouseLeave += this.OnAssociatedObjectMouseLeave;
      associatedObject.PreviewMouseLeftButtonDown += OnAssociatedObjectPreviewMouseLeftButtonDown;
      associatedObject.PreviewMouseLeftButtonUp += this.OnAssociatedObjectPreviewMouseLeftButtonUp;
    }

    /// <summary>
    /// See base class.
    /// </summary>
    protected override void OnDetaching()
    {
      var associatedObject = AssociatedObject;
      if (associatedObject != null)
      {
        associatedObject.MouseEnter -= this.OnAssociatedObjectMouseEnter;
        associatedObject.MouseLeave -= this.OnAssociatedObjectMouseLeave;
        associatedObject.PreviewMouseLeftButtonDown -= OnAssociatedObjectPreviewMouseLeftButtonDown;
        associatedObject.PreviewMouseLeftButtonUp -= this.OnAssociatedObjectPreviewMouseLeftButtonUp;
      }

      base.OnDetaching();
    }

    #endregion

    #region OnAssociatedObjectMouseEnter

    /// <summary>
    /// Handles the MouseEnter-event.
    /// </summary>
    private async void OnAssociatedObjectMouseEnter(object a_sender, MouseEventArgs a_args)
    {
      // The sender must be a FrameworkElement whose Tag is a Control.
      if (!(a_sender is FrameworkElement listBoxItem)
        || !(listBoxItem.Tag is Control commandsMenu))
      {
        return;
      }
      var windowVM = listBoxItem.FindVisualAncestor<ListBox>().DataContext;
      var vmType = windowVM.GetType();

      if (!(commandsMenu.DataContext is Tuple<CLSGroup, XPContact> contactTuple))
      {
        return;
      }
      var selectedListBox = listBoxItem.FindVisualAncestor<ListBox>();

      // With several items selected and none of them the hovered contact, the menu is reset
      // instead of loaded. For example, with A and B selected, hovering C resets the menu, while
      // hovering A falls through and loads it. A selected tuple whose contact is null makes All
      // false, so loading proceeds.
      if (selectedListBox != null && selectedListBox.SelectedItems.Count > 1
        && selectedListBox.SelectedItems.Cast<Tuple<CLSGroup, XPContact>>()
          .All(a_item => a_item.Item2 != null && !a_item.Item2.Equals(contactTuple.Item2, false)))
      {
        var menuType = commandsMenu.GetType();
        // ItemsSource is cleared only when the menu type has a public Initialize method.
        var initializeMethodInfo = menuType.GetMethod(InitializeStr);
        if (initializeMethodInfo != null)
        {
          initializeMethodInfo.Invoke(commandsMenu, null);

          // The property must have the type IReadOnlyList<XPCommand>, otherwise GetProperty
          // returns null.
          var itemsSourcePropertyInfo = menuType.GetProperty(ItemsSourceStr,
            typeof(IReadOnlyList<XPCommand>));
          if (itemsSourcePropertyInfo != null)
          {
            itemsSourcePropertyInfo.SetValue(commandsMenu, null);
          }
        }
        return;
      }
      var cmdPropertyInfo = vmType.GetProperty(GetContactDataCommandStr);
      if (cmdPropertyInfo != null)
      {
        if (cmdPropertyInfo.GetValue(windowVM) is ICommand getContactDataCommand)
        {
          // The command runs only if no MouseLeave clears the flag during the delay. For example,
          // if the mouse leaves after 300 ms, the flag is false at 510 ms and nothing runs.
          m_canExecute = true;
          await Task.Delay(510);
          if (m_canExecute)
          {
            getContactDataCommand.Execute(Tuple.Create(commandsMenu, contactTuple));
          }
        }
      }
    }

    #endregion

    #region OnAssociatedObjectPreviewMouseLeftButtonDown

    /// <summary>
    /// Handles the PreviewMouseLeftButtonDown-event.
    /// </summary>
    private static async void OnAssociatedObjectPreviewMouseLeftButtonDown(object a_sender,
      MouseButtonEventArgs a_args)
    {
      // Only the second press of a double click acts. A single click or a third click returns.
      if (a_args.ClickCount != 2)
      {
        return;
      }
      if (!(a_sender is FrameworkElement listBoxItem)
        || !(listBoxItem.Tag is Control commandsMenu))
      {
        return;
      }
      // Every failure, including one raised by the command, is sent as ErrorMessage through the
      // Messenger instead of escaping this async void handler.
      try
      {
        var windowVM = listBoxItem.FindVisualAncestor<ListBox>().DataContext;
        var commandManagerPropertyInfo = windowVM.GetType().GetProperty(CommandManagerStr);
        if (commandManagerPropertyInfo != null)
        {
          if (commandManagerPropertyInfo.GetValue(windowVM) is XPCommandManager commandManager)
          {
            // A new ContactListItem toolbar is created on every double click and bound to the
            // current SynchronizationContext.
            var toolbar = commandManager.CreateCommandToolbar<XPContact>(
              XPCommandToolbarId.ContactListItem, null, null, null, null,
              SynchronizationContext.Current);
            if (toolbar == null)
            {
              return;
            }
            if (!(commandsMenu.DataContext is Tuple<CLSGroup, XPContact> contactTuple) || contactTuple.Item2 == null)
            {
              return;
            }
            // A null default command, or one whose CanExecute is false, means nothing runs.
            var command = toolbar.GetDefaultCommand(contactTuple.Item2, true);
            if (command != null && command.CanExecute(null))
            {
              // The main window is passed as the owner window, and Principal as the source of the
              // execution.
              command.SetCommandData("CommandOwnerWindow",
                Application.Current.MainWindow);
              command.SetCommandData("CommandExecutionSource",
                Classes.CommonDeclarations.CommandExecutionSource.Principal);

              await command.ExecuteAsync();
              // ExecuteAsync reports failure through ExecuteException. Rethrowing it routes the
              // failure to the catch block.
              if (command.ExecuteException != null)
              {
                throw command.ExecuteException;
              }
            }
          }
        }
      }
      catch (Exception exc)
      {
        Messenger.Default.Send(exc.Message, MessengerToken.ErrorMessage);
      }
    }

    #endregion

    #region OnAssociatedObjectPreviewMouseLeftButtonUp

    /// <summary>
    /// Handles the PreviewMouseLeftButtonUp-event.
    /// </summary>
    private void OnAssociatedObjectPreviewMouseLeftButtonUp(object a_sender, MouseButtonEventArgs a_args)
    {
      // A click runs the data command immediately, without the hover delay.
      var listBoxItem = a_sender as FrameworkElement;
      if (!(listBoxItem?.Tag is Control commandsMenu)
        || !(commandsMenu.DataContext is Tuple<CLSGroup, XPContact> contactTuple))
      {
        return;
      }
      var selectedListBox = listBoxItem.FindVisualAncestor<ListBox>();
      if (selectedListBox?.SelectedItems != null)
      {
        var windowVM = selectedListBox.DataContext;
        var cmdPropertyInfo = windowVM.GetType().GetProperty(GetContactDataCommandStr);
        if (cmdPropertyInfo == null)
        {
          return;
        }
        if (cmdPropertyInfo.GetValue(windowVM) is ICommand getContactDataCommand)
        {
          // case: click on listboxitem while the mouse is on the toolbar / popup
          m_canExecute = true;
          if (m_canExecute)
          {
            getContactDataCommand.Execute(Tuple.Create(commandsMenu, contactTuple));
          }
        }
      }
    }

    #endregion

    #region OnAssociatedObjectMouseLeave

    /// <summary>
    /// Handles the MouseLeave-event.
    /// </summary>
    private void OnAssociatedObjectMouseLeave(object a_sender, MouseEventArgs a_args)
    {
      // The flag is cleared before any check, so a pending hover is cancelled even when this
      // handler returns early.
      m_canExecute = false;

      if (!(a_sender is FrameworkElement sourceControl))
      {
        return;
      }
      // The position is relative to the element. Negative X or Y means the pointer left through
      // the left or top edge. Y at or above ActualHeight − 1.5 means it left through the bottom.
      // For example, with a height of 30, Y = 28.6 resets the menu. Leaving through the right edge
      // keeps the menu.
      var point = Mouse.GetPosition(a_sender as FrameworkElement);
      if (point.X < 0 || point.Y < 0 || point.Y >= sourceControl.ActualHeight - 1.5)
      {
        if (!(sourceControl.Tag is Control controlToolbar))
        {
          return;
        }
        var menuType = controlToolbar.GetType();
        var initializeMethodInfo = menuType.GetMethod(InitializeStr);
        if (initializeMethodInfo == null)
        {
          return;
        }
        // Resets the menu the same way as the multi-selection case in
        // OnAssociatedObjectMouseEnter.
        initializeMethodInfo.Invoke(controlToolbar, null);

        var itemsSourcePropertyInfo = menuType.GetProperty(ItemsSourceStr,
          typeof(IReadOnlyList<XPCommand>));
        if (itemsSourcePropertyInfo != null)
        {
          itemsSourcePropertyInfo.SetValue(controlToolbar, null);
        }
      }
    }

    #endregion
  }

  #endregion
}

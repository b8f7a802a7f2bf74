/*
 * Gives a row element inside a ListBox of federation contact requests its hover, click and
 * double-click handling. The row's Tag holds a commands menu control whose DataContext is the
 * request, and the ListBox's DataContext is a view model whose commands are found by reflection
 * under the names in the constants below. Hovering for 510 ms runs the contact-data command, a
 * left-button release runs the set-as-read and then the contact-data command, and a double-click
 * runs the toolbar's default command. Leaving the row resets the menu, and the m_canExecute flag
 * links the enter and leave handlers so that leaving cancels a pending hover command.
 */
namespace CALBEREL.XPhone.Behaviors
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Threading;
    using System.Threading.Tasks;
    using CALBEREL.XPhone.Classes.CommonDeclarations;
    using CALBEREL.XPhone.Enums;
    using CALBEREL.XPhone.Extensions;
    using CALBEREL.XPhone.Model;
    using GalaSoft.MvvmLight.Messaging;
    using Microsoft.Xaml.Behaviors;

    /// <summary>
    /// Represents a behavior that can be attached to a <see cref="FrameworkElement"/> inside a <see cref="ListBox"/>.
    /// </summary>
    public sealed class FederationContactRequestDataToolbarBehavior : Behavior<FrameworkElement>
    {
        #region [Private methods]

        #region Behavior implementation

        /// <summary>
        /// Called after the behavior is attached to the <see cref="Microsoft.Xaml.Behaviors.Behavior.AssociatedObject"/>.
        /// </summary>
        /// <remarks>
        /// Override this to hook up functionality to the <see cref="Microsoft.Xaml.Behaviors.Behavior.AssociatedObject"/>.
        /// </remarks>
        protected override void OnAttached()
        {
            base.OnAttached();

            var _associatedObject = AssociatedObject;
            if (_associatedObject != null)
            {
                _associatedObject.MouseEnter += this.OnAssociatedObjectMouseEnter;
                _associatedObject.MouseLeave += this.OnAssociatedObjectMouseLeave;
                _associatedObject.PreviewMouseLeftButtonDown += OnAssociatedObjectPreviewMouseLeftButtonDown;
                _associatedObject.PreviewMouseLeftButtonUp += this.OnAssociatedObjectPreviewMouseLeftButtonUp;
            }
        }

        /// <summary>
        /// Called when the behavior is being detached from its <see cref="Microsoft.Xaml.Behaviors.Behavior.AssociatedObject"/>, but before it has actually
        /// occurred.
        /// </summary>
        /// <remarks>
        /// Override this to unhook functionality from the <see cref="Microsoft.Xaml.Behaviors.Behavior.AssociatedObject"/>.
        /// </remarks>
        protected override void OnDetaching()
        {
            var _associatedObject = AssociatedObject;
            if (_associatedObject != null)
            {
                // Each handler removed here must match one added in OnAttached, or the element
                // keeps referencing this behavior and its handlers keep firing after detach.
                _associatedObject.MouseEnter -= this.OnAssociatedObjectMouseEnter;
                _associatedObject.MouseLeave -= this.OnAssociatedObjectMouseLeave;
                _associatedObject.PreviewMouseLeftButtonDown -= OnAssociatedObjectPreviewMouseLeftButtonDown;
                _associatedObject.PreviewMouseLeftButtonUp -= this.OnAssociatedObjectPreviewMouseLeftButtonUp;
            }

            base.OnDetaching();
        }

        #endregion

        #region Mouse event handling

        private async void OnAssociatedObjectMouseEnter(object a_sender, MouseEventArgs a_args)
        {
            var _associatedObject = a_sender as FrameworkElement;
            if (_associatedObject == null)
            {
                return;
            }

            // The Tag carries the commands menu control; rows without one are ignored by all four
            // handlers.
            var _commandsMenu = _associatedObject.Tag as Control;
            if (_commandsMenu == null)
            {
                return;
            }

            // The container view model is taken from the nearest ListBox ancestor, and its runtime
            // type is probed by reflection for the command properties.
            var _contactRequestContainerVM = _associatedObject.FindVisualAncestor<ListBox>().DataContext;
            var _contactRequestContainerVMType = _contactRequestContainerVM.GetType();
            var _rowContact = _commandsMenu.DataContext as XPFederationContactRequest;
            if (_rowContact == null)
            {
                return;
            }

            var _parentListBox = _associatedObject.FindVisualAncestor<ListBox>();
            // When this request is part of a multi-selection (more than one selected item,
            // including this row), the menu is reset through its Initialize method and its
            // ItemsSource is cleared, so no per-row data is loaded.
            if (_parentListBox != null && _parentListBox.SelectedItems.Count > 1 && _parentListBox.SelectedItems.Contains(_rowContact))
            {
                var _commandsMenuType = _commandsMenu.GetType();
                var _initializeMethod = _commandsMenuType.GetMethod(InitializeStr);
                if (_initializeMethod != null)
                {
                    _initializeMethod.Invoke(_commandsMenu, null);
                    
                    // The lookup requires the property type IReadOnlyList<XPCommand>; if the
                    // property has another type, GetProperty returns null and ItemsSource is left
                    // as is.
                    var _itemsSourceProperty = _commandsMenuType.GetProperty(ItemsSourceStr, typeof(IReadOnlyList<XPCommand>));
                    if (_itemsSourceProperty != null)
                    {
                        _itemsSourceProperty.SetValue(_commandsMenu, null);
                    }
                }
                return;
            }

            var _getContactDataCommandProperty = _contactRequestContainerVMType.GetProperty(GetContactDataCommandStr);
            if (_getContactDataCommandProperty != null)
            {
                var _value = _getContactDataCommandProperty.GetValue(_contactRequestContainerVM);
                var _getContactDataCommand = _value as ICommand;
                if (_getContactDataCommand != null)
                {
                    // The flag is armed before the 510 ms wait, and MouseLeave may clear it
                    // meanwhile. For example, if the pointer enters and leaves through the bottom
                    // edge after 200 ms, the flag is false when the wait ends and the command is
                    // skipped.
                    m_canExecute = true;
                    await Task.Delay(510);
                    if (m_canExecute)
                    {
                        // The command parameter is a tuple of the menu control and the row's
                        // request, the same shape used by the button-up handler.
                        _getContactDataCommand.Execute(Tuple.Create(_commandsMenu, _rowContact));
                    }
                }
            }
        }

        private static async void OnAssociatedObjectPreviewMouseLeftButtonDown(object a_sender, MouseButtonEventArgs a_args)
        {
            // Only the second press of a double-click continues; single clicks are handled by the
            // button-up handler.
            if (a_args.ClickCount != 2)
            {
                return;
            }

            var _associatedObject = a_sender as FrameworkElement;
            if (_associatedObject == null)
            {
                return;
            }

            var _commandsMenu = _associatedObject.Tag as Control;
            if (_commandsMenu == null)
            {
                return;
            }

            try
            {
                var _contactRequestContainerVM = _associatedObject.FindVisualAncestor<ListBox>().DataContext;
                var _contactRequestContainerVMProperty = _contactRequestContainerVM.GetType().GetProperty(CommandManagerStr);
                if (_contactRequestContainerVMProperty == null)
                {
                    return;
                }
                if (!(_contactRequestContainerVMProperty.GetValue(_contactRequestContainerVM) is XPCommandManager _commandManager))
                {
                    return;
                }

                // A fresh federation contact request toolbar is built on each double-click, bound
                // to the current synchronization context.
                var _commandToolbar = _commandManager.CreateCommandToolbar<XPFederationContactRequest>(XPCommandToolbarId.FederationContactRequestsToolbar, null, null, null, null, SynchronizationContext.Current);
                if (_commandToolbar == null)
                {
                    return;
                }

                var _contactRequest = _commandsMenu.DataContext as XPFederationContactRequest;
                if (_contactRequest == null)
                {
                    return;
                }

                var _defaultCommand = _commandToolbar.GetDefaultCommand(_contactRequest, true);
                if (_defaultCommand == null)
                {
                    return;
                }

                // An unavailable default command becomes an exception carrying its tooltip text,
                // so it reaches the user through the catch block below.
                if (!_defaultCommand.CanExecute(_contactRequest))
                {
                    throw new Exception(_defaultCommand.ToolTipText?.ToString());
                }

                // The command receives the main window as its owner and is marked as started from
                // the principal source.
                _defaultCommand.SetCommandData("CommandOwnerWindow", Application.Current.MainWindow);
                _defaultCommand.SetCommandData("CommandExecutionSource", CommandExecutionSource.Principal);
                await _defaultCommand.ExecuteAsync();
                // Failures inside ExecuteAsync are reported through ExecuteException rather than
                // thrown, so they are rethrown here to take the same error path.
                if (_defaultCommand.ExecuteException != null)
                {
                    throw _defaultCommand.ExecuteException;
                }
            }
            catch (Exception _exc)
            {
                // Every failure in this handler is turned into an ErrorMessage notification, so no
                // exception escapes the async void method.
                Messenger.Default.Send(_exc.Message, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// This runs on every left-button release over the row, including the releases that belong
        /// to a double-click.
        /// </summary>
        private void OnAssociatedObjectPreviewMouseLeftButtonUp(object a_sender, MouseButtonEventArgs a_args)
        {
            var _associatedObject = a_sender as FrameworkElement;
            var _commandsMenu = _associatedObject?.Tag as Control;
            if (_commandsMenu == null)
            {
                return;
            }

            var _rowContact = _commandsMenu.DataContext as XPFederationContactRequest;
            if (_rowContact == null)
            {
                return;
            }

            var _parentListBox = _associatedObject.FindVisualAncestor<ListBox>();
            // The handler stops here when no ListBox ancestor is found.
            if (_parentListBox?.SelectedItems == null)
            {
                return;
            }

            var _contactRequestContainerVM = _parentListBox.DataContext;
            var _contactRequestContainerType = _contactRequestContainerVM.GetType();

            // The request is marked as read first, and then its contact data is requested; both
            // commands get the same tuple.
            var _setAsReadCommandProperty = _contactRequestContainerType.GetProperty(SetAsReadCommandStr);
            if (_setAsReadCommandProperty != null)
            {
                var _value = _setAsReadCommandProperty.GetValue(_contactRequestContainerVM);
                if (_value is ICommand _setAsReadCommand)
                {
                    _setAsReadCommand.Execute(Tuple.Create(_commandsMenu, _rowContact));
                }
            }

            _setAsReadCommandProperty = _contactRequestContainerType.GetProperty(GetContactDataCommandStr);
            if (_setAsReadCommandProperty != null)
            {
                var _value = _setAsReadCommandProperty.GetValue(_contactRequestContainerVM);
                if (_value is ICommand _setAsReadCommand)
                {
                    _setAsReadCommand.Execute(Tuple.Create(_commandsMenu, _rowContact));
                }
            }
        }

        private void OnAssociatedObjectMouseLeave(object a_sender, MouseEventArgs a_args)
        {
            // Clearing the flag first cancels any hover command still waiting in
            // OnAssociatedObjectMouseEnter.
            m_canExecute = false;

            var _associatedObject = a_sender as FrameworkElement;
            if (_associatedObject == null)
            {
                return;
            }

            // The position is taken relative to the row. Leaving through the left or top edge, or
            // within 1.5 px of the bottom, counts as a real exit; for example, with ActualHeight
            // 40 and Y 39, 39 >= 38.5, so the menu is reset.
            Point _mousePoint = Mouse.GetPosition((FrameworkElement)a_sender);

            if (_mousePoint.X < 0 || _mousePoint.Y < 0 || _mousePoint.Y >= _associatedObject.ActualHeight - 1.5)
            {
                var _commandsMenu = _associatedObject.Tag as Control;
                if (_commandsMenu == null)
                {
                    return;
                }

                var _commandsMenuType = _commandsMenu.GetType();
                var _initializeMethod = _commandsMenuType.GetMethod(InitializeStr);
                if (_initializeMethod != null)
                {
                    _initializeMethod.Invoke(_commandsMenu, null);
                }
            }
            else
            {
                // Any other exit, such as through the right edge, re-arms the flag, so a pending
                // hover command still runs.
                m_canExecute = true;
            }
        }

        #endregion

        #endregion

        #region [Attributes]

        /// <summary>
        /// The flag is shared by MouseEnter and MouseLeave and gates the delayed contact-data
        /// command.
        /// </summary>
        private bool m_canExecute;

        /// <summary>
        /// These member names are resolved by reflection at run time; if a view model or menu
        /// member is renamed, the lookup returns null and that step is skipped without any error.
        /// </summary>
        private const string GetContactDataCommandStr = "GetContactDataCommand";
        private const string SetAsReadCommandStr = "SetAsReadCommand";
        private const string InitializeStr = "Initialize";
        private const string ItemsSourceStr = "ItemsSource";
        private const string CommandManagerStr = "CommandManager";

        #endregion
    }
}

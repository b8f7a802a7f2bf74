/*
 * Shows a commands menu for call center agent and contact list items, and runs their commands on
 * hover, click and double click. The host element's Tag must hold that menu control. The enclosing
 * ListBox's DataContext supplies the commands, which are found by reflection through the name
 * constants. Hovering arms m_canExecute and, after about half a second, runs the
 * GetContactDataCommand only if the flag is still set. A left-button release runs the same command
 * at once with the contact tuple. A double click runs the contact toolbar's default command.
 * Leaving the element clears the flag and, unless the pointer left to the right, resets the menu.
 */
using CALBEREL.Atlas.CallCenter.API;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Xaml.Behaviors;
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CALBEREL.XPhone.Behaviors
{
    public sealed class CallCenterQueueAgentToolbarBehavior : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            if (AssociatedObject is FrameworkElement associateObj)
            {
                associateObj.MouseEnter += OnAssociatedObjectMouseEnter;
                associateObj.MouseLeave += OnAssociatedObjectMouseLeave;
                associateObj.PreviewMouseLeftButtonDown += OnAssociatedObjectPreviewMouseLeftButtonDown;
                associateObj.PreviewMouseLeftButtonUp += OnAssociatedObjectPreviewMouseLeftButtonUp;
            }
        }

        protected override void OnDetaching()
        {
            if (AssociatedObject is FrameworkElement associateObj)
            {
                associateObj.MouseEnter -= OnAssociatedObjectMouseEnter;
                associateObj.MouseLeave -= OnAssociatedObjectMouseLeave;
                associateObj.PreviewMouseLeftButtonDown -= OnAssociatedObjectPreviewMouseLeftButtonDown;
                associateObj.PreviewMouseLeftButtonUp -= OnAssociatedObjectPreviewMouseLeftButtonUp;
            }

            base.OnDetaching();
        }

        private void OnAssociatedObjectMouseEnter(object a_sender, MouseEventArgs a_args)
        {
            if (!(a_sender is FrameworkElement source))
            {
                return;
            }

            if (!(source.Tag is Control commandsMenu))
            {
                return;
            }

            // An agent tuple is reduced to its User, so the command always receives a
            // (ATCallCenterUser, XPContactListObserver) tuple; a DataContext of the user tuple
            // type is passed through as is.
            if (commandsMenu.DataContext is Tuple<ATCallCenterAgent, XPContactListObserver> agentTuple)
            {
                Tuple<ATCallCenterUser, XPContactListObserver> tuple = Tuple.Create(agentTuple.Item1.User,
                                                                                    agentTuple.Item2);
                GetAtCallCenterAgentCommands(source, tuple);
            }

            if (commandsMenu.DataContext is Tuple<ATCallCenterUser, XPContactListObserver> user)
            {
                GetAtCallCenterAgentCommands(source, user);
            }
        }

        private async void GetAtCallCenterAgentCommands(FrameworkElement a_target, Tuple<ATCallCenterUser, XPContactListObserver> a_agentTuple)
        {
            if (a_target == null)
            {
                return;
            }

            var tag = a_target.Tag;

            if (!(tag is Control commandsMenu))
            {
                return;
            }

            ListBox callerAgentControlItem = a_target.FindVisualAncestor<ListBox>();
            object callCenterAgent = callerAgentControlItem.DataContext;
            // The command is looked up by name on whatever object the ListBox is bound to, so any
            // view model with a GetContactDataCommand property works here.
            PropertyInfo pinfo = callCenterAgent.GetType().GetProperty(GetContactDataCommandStr);
            if (pinfo != null)
            {
                tag = pinfo.GetValue(callCenterAgent);
                if (tag is ICommand getContactDataCommand)
                {
                    m_canExecute = true;
                    // Waits 510 ms. For example, entering and then leaving after 300 ms sets
                    // m_canExecute to false before the check, so no command runs. Re-entering
                    // within the wait sets it true again, and the earlier pending call then runs
                    // as well.
                    await Task.Delay(500 + 10);
                    if (m_canExecute)
                    {
                        getContactDataCommand.Execute(Tuple.Create(commandsMenu, a_agentTuple));
                    }
                }
            }
        }

        /// <summary>
        /// Acts only on the second press of a double click (ClickCount 2); single presses fall
        /// through without effect.
        /// </summary>
        private static async void OnAssociatedObjectPreviewMouseLeftButtonDown(object a_sender, MouseButtonEventArgs a_args)
        {
            if (a_args.ClickCount == 2)
            {
                if (!(a_sender is FrameworkElement source))
                {
                    return;
                }

                if (!(source.Tag is Control commandsTag))
                {
                    return;
                }

                try
                {
                    object itemControlDataContext = source.FindVisualAncestor<ListBox>().DataContext;
                    // The CommandManager property is read by reflection from the ListBox's
                    // DataContext; if it is absent or not an XPCommandManager, nothing happens.
                    PropertyInfo pinfo = itemControlDataContext.GetType().GetProperty(CommandManagerStr);
                    if (pinfo != null && pinfo.GetValue(itemControlDataContext) is XPCommandManager commandManager)
                    {
                        XPCommandToolbar<XPContact> toolbar = commandManager.CreateCommandToolbar<XPContact>(XPCommandToolbarId.ContactListItem, null, null, null, null, SynchronizationContext.Current);
                        if (toolbar == null)
                        {
                            return;
                        }

                        // Requires the menu's DataContext to be a (CLSGroup, XPContact) tuple with
                        // a non-null contact, because the default command is chosen for that
                        // contact.
                        if (!(commandsTag.DataContext is Tuple<Atlas.ContactList.CLSGroup, XPContact> tuple) || tuple.Item2 == null)
                        {
                            return;
                        }

                        XPCommand defaultCommand = toolbar.GetDefaultCommand(tuple.Item2, true);
                        if (defaultCommand != null && defaultCommand.CanExecute(null))
                        {
                            // The owner window and execution source are set on the command before
                            // ExecuteAsync, so the command can use them while it runs.
                            defaultCommand.SetCommandData<Window>("CommandOwnerWindow", Application.Current.MainWindow);
                            defaultCommand.SetCommandData<Classes.CommonDeclarations.CommandExecutionSource>("CommandExecutionSource", Classes.CommonDeclarations.CommandExecutionSource.Principal);
                            await defaultCommand.ExecuteAsync(null);
                            // Rethrowing the command's stored exception sends it into the catch
                            // below, so it is reported like any other failure.
                            if (defaultCommand.ExecuteException != null)
                            {
                                throw defaultCommand.ExecuteException;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors go out as a string message with the ErrorMessage token for whichever
                    // recipient is registered for it.
                    Messenger.Default.Send<string>(ex.Message, MessengerToken.ErrorMessage);
                }
            }
        }

        private void OnAssociatedObjectPreviewMouseLeftButtonUp(object a_sender, MouseButtonEventArgs a_args)
        {
            var source = a_sender as FrameworkElement;
            if (!(source?.Tag is Control commandsTag))
            {
                return;
            }

            if (!(commandsTag.DataContext is Tuple<Atlas.ContactList.CLSGroup, XPContact> tuple))
            {
                return;
            }

            ListBox listBox = source.FindVisualAncestor<ListBox>();
            // Does nothing when no ListBox ancestor exists or it has no SelectedItems collection.
            if (listBox?.SelectedItems is null)
            {
                return;
            }

            object itemControlDataContext = listBox.DataContext;
            PropertyInfo pinfo = itemControlDataContext.GetType().GetProperty(GetContactDataCommandStr);
            if (pinfo == null)
            {
                return;
            }

            if (pinfo.GetValue(itemControlDataContext) is ICommand getContactDataCommand)
            {
                // Unlike the hover path there is no delay, so the command runs at once. Setting
                // the flag also lets a pending hover call still run.
                m_canExecute = true;
                if (m_canExecute)
                {
                    getContactDataCommand.Execute(Tuple.Create(commandsTag, tuple));
                }
            }
        }

        private void OnAssociatedObjectMouseLeave(object a_sender, MouseEventArgs a_args)
        {
            // Cleared first, so a pending hover call is cancelled even when the method returns
            // early below.
            m_canExecute = false;

            if (!(a_sender is FrameworkElement source))
            {
                return;
            }

            Point p = Mouse.GetPosition(a_sender as FrameworkElement);
            // Only Y is checked against the height, so a pointer that left through the right edge
            // keeps the menu. For example, with ActualHeight 30 a pointer at Y 20 returns here,
            // while Y 29 (not below 28.5) resets the menu.
            if ((p.X >= 0) && (p.Y >= 0) && (p.Y < source.ActualHeight - 1.5))
            {
                return;
            }

            if (!(source.Tag is Control commandsMenu))
            {
                return;
            }

            Type type = commandsMenu.GetType();
            MethodInfo minfo = type.GetMethod(InitializeStr);
            if (minfo == null)
            {
                return;
            }

            // Calls a public parameterless Initialize on the menu, then clears its ItemsSource,
            // but only if a property of type IReadOnlyList<XPCommand> has that name.
            minfo.Invoke(commandsMenu, null);
            PropertyInfo pinfo = type.GetProperty(ItemsSourceStr, typeof(System.Collections.Generic.IReadOnlyList<XPCommand>));
            if (pinfo != null)
            {
                pinfo.SetValue(commandsMenu, null);
            }
        }

        /// <summary>
        /// Shared between hover, release and leave; true means a delayed hover command may still
        /// run.
        /// </summary>
        private bool m_canExecute;
        /// <summary>
        /// These member names are resolved by reflection at runtime, so renaming the target members
        /// silently turns off the matching feature.
        /// </summary>
        private const string GetContactDataCommandStr = "GetContactDataCommand";
        private const string InitializeStr = "Initialize";
        private const string ItemsSourceStr = "ItemsSource";
        private const string CommandManagerStr = "CommandManager";
    }
}

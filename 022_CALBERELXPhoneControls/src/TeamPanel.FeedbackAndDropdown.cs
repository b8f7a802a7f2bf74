using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewControllerMessages;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace CALBEREL.XPhone.Controls
{
    /// <summary>
    /// Team panel to display Team members and handle Team related actions
    /// </summary>
    public sealed partial class TeamPanel : Control
    {
        public enum Presentation { Normal, Small }

        private void SendInfoWhenAvailableFeedback(XPCommand a_command, string a_message)
        {
            // Only commands whose context is an XPContact produce a notification. Everything else
            // is ignored silently.
            if (!(a_command?.CommandContext is XPContact contact))
                return;

            // The display name is preferred. The IM address is used when the display name is
            // empty, and it can still be null.
            string callerName = string.IsNullOrEmpty(contact.DisplayName)
                ? contact.IMAddress?.Value
                : contact.DisplayName;

            // Formatowanie komunikatu z nazwiskiem i imieniem
            string messageText = string.Format(a_message, callerName, "").Replace("  ", " ");
            // When both first name and surname exist, a_message is formatted again with {0} as the
            // first name and {1} as the surname. Otherwise {1} is empty and the doubled space is
            // collapsed, e.g. "{0} {1} is online" becomes "Anna is online".
            if (!string.IsNullOrEmpty(contact.BaseContact?.FirstName?.Value))
                if (!string.IsNullOrEmpty(contact.BaseContact?.Name?.Value))
                    messageText = string.Format(a_message, contact.BaseContact.FirstName.Value, contact.BaseContact.Name.Value);

            NotificationMessage = messageText;
        }

        private MessageBoxResult ShowMessageDialog(string a_message, string a_caption, MessageBoxButton a_messageBoxButton)
        {
            // Stays None unless a recipient calls the callback synchronously during Send, because
            // the result is read right after Send returns.
            MessageBoxResult result = MessageBoxResult.None;

            // Can be null when the panel is not in a window. The null is passed on to the dialog
            // message as the owner.
            Window hostWindow = Window.GetWindow(this);
            Messenger.Default.Send(new MessageDialogMessage(a_message, a_caption, a_messageBoxButton, hostWindow, a_messageBoxResult => result = a_messageBoxResult));

            return result;
        }

        private void ComponentTelephony_PropertyChanged(XPComponentTelephony a_componentTelephony, PropertyChangedEventArgs a_args)
        {
            UpdateActiveForwarding(a_componentTelephony);
        }
        private void ComponentTelephony_ActiveDeviceId_PropertyChanged(XPComponentTelephony a_componentTelephony, PropertyChangedEventArgs a_args)
        {
            UpdateActiveDevice(a_componentTelephony);
        }
        private void CommandManager_PropertyChanged(XPCommandManager a_commandManager, PropertyChangedEventArgs a_args)
        {
            var commandExecuteException = a_commandManager.CommandExecuteException;
            // Only an exception together with command data raised from a CommandContext execution
            // is shown here. Errors from other sources are left to other handlers.
            if (commandExecuteException?.Item1 != null)
            {
                IATCommandData commandData = commandExecuteException.Item2;
                if (commandData != null
                    && commandData.GetCommandData("CommandExecutionSource", out XPhone.Classes.CommonDeclarations.CommandExecutionSource executionSource)
                    && executionSource == XPhone.Classes.CommonDeclarations.CommandExecutionSource.CommandContext)
                {
                    ErrorMessage = commandExecuteException.Item1.Message;
                }
            }
        }

        private void DropDownMenu_ExecuteChange(object s, EventArgs e)
        {
            // Any change in the drop-down menu execution ends the interaction state.
            IsInteractionInProgress = false;
        }

        // A form of OpenTeamGroupDropdownMenu that opens the first menu entry; TeamPanel.ScreenReaderAndTeamTabs.xaml.cs holds
        // the form its caller uses (bool, opens the selected group's menu), so this one stays out of the build.
#if TEAMPANEL_FIRST_ENTRY_MENU
        private void OpenTeamGroupDropdownMenu()
        {
            try
            {
                // Containers are only generated after layout runs, so without this
                // ContainerFromIndex(0) can return null for a menu that was just bound.
                commandsMenu.UpdateLayout();

                if (commandsMenu.Items.Count == 0)
                    return;

                // Only the first top-level entry is opened. If it is not a realized MenuItem,
                // nothing is opened and no announcement is made.
                if (!(commandsMenu.ItemContainerGenerator.ContainerFromIndex(0) is MenuItem mi))
                    return;
                mi.UpdateLayout();

                if (mi.FindVisualChild<ToggleButton>() is ToggleButton tb)
                {
                    // Handle XPCommandDropDown population
                    XPCommandToolbar toolbar = null;
                    if (tb.DataContext is XPCommand firstCommand && firstCommand.IsDropDown)
                    {
                        // The toolbar is read by name through reflection, so a command type
                        // without a CommandToolbar property leaves toolbar null and the menu opens
                        // at once.
                        PropertyInfo toolbarProp = firstCommand.GetType().GetProperty("CommandToolbar");
                        if (toolbarProp != null)
                        {
                            toolbar = toolbarProp.GetValue(firstCommand) as XPCommandToolbar;
                            if (toolbar != null)
                            {
                                // If toolbar is empty, execute command to populate it
                                if (toolbar.Collection == null || toolbar.Collection.Count == 0)
                                {
                                    try
                                    {
                                        // Running the command is what fills an empty toolbar. The
                                        // fill may finish later, which is why the popup opening
                                        // below polls instead of opening immediately.
                                        firstCommand.Execute(null);
                                    }
                                    catch
                                    {
                                        // Execution may fail, but toolbar may still be populated
                                    }
                                }
                            }
                        }
                    }

                    // Focus the MenuItem
                    mi.Focus();

                    // Wait for the toolbar to be populated before opening the menu
                    void waitAndOpenPopup(int retryCount = 0)
                    {
                        try
                        {
                            // Check if the toolbar contains items
                            bool hasItems = toolbar?.Collection?.Count > 0;

                            // The popup opens once items exist, when there is no toolbar to wait
                            // for, or after ten retries. It therefore always opens, possibly
                            // empty, after at most eleven dispatcher passes.
                            if (toolbar == null || hasItems || retryCount >= 10)
                            {
                                // Open the menu - trigger ToggleButton click for XPCommandDropDown
                                tb.IsChecked = true;

                                // Wait for the popup with menu items to open
                                Popup popup = mi.Template?.FindName("Popup", mi) as Popup;

                                void waitForPopupItems(int popupRetryCount = 0)
                                {
                                    try
                                    {
                                        // The popup is found by its template part name "Popup". If
                                        // the template has no such part, popup stays null, and
                                        // focus is never moved after the ten retries.
                                        if (popup != null && popup.IsOpen)
                                        {
                                            // Check if the popup contains items
                                            var itemsControl = (popup.Child as FrameworkElement)?.FindVisualChild<ItemsControl>();
                                            if (itemsControl != null && itemsControl.Items.Count > 0)
                                            {
                                                // Find the first MenuItem in the popup and set focus
                                                MenuItem firstMi = popup.FindVisualChild<MenuItem>();
                                                if (firstMi != null)
                                                {
                                                    firstMi.Focus();
                                                    // Focus() and Keyboard.Focus() are both called so
                                                    // that the item gets logical focus and keyboard
                                                    // focus, which screen readers and arrow-key
                                                    // navigation follow.
                                                    Keyboard.Focus(firstMi);
                                                }
                                            }
                                            else if (popupRetryCount < 10)
                                            {
                                                // Items are not ready yet, retry
                                                Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                                                {
                                                    waitForPopupItems(popupRetryCount + 1);
                                                }));
                                            }
                                        }
                                        else if (popupRetryCount < 10)
                                        {
                                            // Popup has not opened yet, retry
                                            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                                            {
                                                waitForPopupItems(popupRetryCount + 1);
                                            }));
                                        }
                                    }
                                    catch
                                    {
                                        // Ignore focus errors
                                    }
                                }

                                // Start checking if popup is open
                                Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                                {
                                    waitForPopupItems(0);
                                }));
                            }
                            else
                            {
                                // Toolbar is still empty, retry
                                Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                                {
                                    waitAndOpenPopup(retryCount + 1);
                                }));
                            }
                        }
                        catch
                        {
                            // Ignore errors - don't break menu opening
                        }
                    }

                    // Start with a small delay to allow execution to complete
                    Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
                    {
                        // Input priority runs this after queued input, and Background priority for
                        // the retries runs it after layout and rendering. Each retry therefore
                        // sees the results of the previous pass.
                        waitAndOpenPopup(0);
                    }));
                }
                else
                {
                    mi.Focus();
                    // Plain MenuItems without a toggle button open their submenu directly. Nothing
                    // is awaited, and focus stays on the top-level item.
                    if (mi.HasItems)
                        mi.IsSubmenuOpen = true;
                }

                // The announcement is made as soon as opening has been scheduled, before the popup
                // is actually open or focused.
                AnnounceToScreenReader(CALBEREL.XPhone.Properties.Resource.ScreenReader_TeamGroupActionsMenuOpened);
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed so that a keyboard shortcut never raises from
                // the panel.
                Log.Team.WARNING(ex, null, ATLogLevel.MID);
            }
        }
#endif

        /// <summary>
        /// Waits for XPCommandToolbar.Collection to be populated, then opens the dropdown and focuses the first item.
        /// </summary>
        private void OpenDropdownAndFocusFirstItem(MenuItem a_menuItem, ToggleButton a_toggleButton, XPCommandToolbar a_toolbar)
        {
            // The retry counters here are independent: up to ten passes waiting for the toolbar,
            // then up to ten waiting for popup items. Each pass is one Background dispatcher
            // round.
            void waitAndOpenSubmenu(int retryCount)
            {
                try
                {
                    // Get the current count (may change during polling)
                    int currentCount = a_toolbar?.Collection?.Count ?? 0;

                    // A null toolbar skips the wait. Otherwise the dropdown opens as soon as items
                    // exist, or after ten empty passes.
                    if (a_toolbar == null || currentCount > 0 || retryCount >= 10)
                    {
                        // The toggle button is preferred because it drives the XPCommandDropDown
                        // popup. IsSubmenuOpen is used only when no toggle button was passed.
                        if (a_toggleButton != null)
                        {
                            a_toggleButton.IsChecked = true;
                        }
                        else
                        {
                            a_menuItem.IsSubmenuOpen = true;
                        }

                        void waitForSubmenuItems(int popupRetryCount)
                        {
                            try
                            {
                                // Falls back to any Popup in the visual tree when the template has
                                // no part named "Popup".
                                if (!(a_menuItem.Template?.FindName("Popup", a_menuItem) is Popup popup))
                                {
                                    popup = a_menuItem.FindVisualChild<Popup>();
                                }

                                if (popup != null && popup.IsOpen)
                                {
                                    // Removing the handler before adding it keeps exactly one
                                    // subscription, even though this code runs on every retry and
                                    // on every opening.
                                    popup.PreviewKeyDown -= OnDropdownPopupPreviewKeyDown;
                                    popup.PreviewKeyDown += OnDropdownPopupPreviewKeyDown;

                                    var itemsControl = (popup.Child as FrameworkElement)?.FindVisualChild<ItemsControl>();
                                    if (itemsControl != null && itemsControl.Items.Count > 0)
                                    {
                                        MenuItem firstMi = popup.FindVisualChild<MenuItem>();
                                        if (firstMi != null)
                                        {
                                            firstMi.Focus();
                                            Keyboard.Focus(firstMi);
                                        }
                                    }
                                    else if (popupRetryCount < 10)
                                    {
                                        Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                                        {
                                            waitForSubmenuItems(popupRetryCount + 1);
                                        }));
                                    }
                                }
                                else if (popupRetryCount < 10)
                                {
                                    Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                                    {
                                        waitForSubmenuItems(popupRetryCount + 1);
                                    }));
                                }
                                else if (a_menuItem.Items.Count > 0)
                                {
                                    // Fallback: try to focus an item anyway
                                    if (a_menuItem.ItemContainerGenerator.ContainerFromIndex(0) is MenuItem firstMi)
                                    {
                                        firstMi.Focus();
                                        Keyboard.Focus(firstMi);
                                    }
                                }
                            }
                            catch
                            {
                                // Ignore focus errors
                            }
                        }

                        Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                        {
                            waitForSubmenuItems(0);
                        }));
                    }
                    else
                    {
                        Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                        {
                            waitAndOpenSubmenu(retryCount + 1);
                        }));
                    }
                }
                catch
                {
                    // Ignore errors - don't break menu opening
                }
            }

            // Start the check
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                waitAndOpenSubmenu(0);
            }));
        }
    }

    /// <summary>
    /// A button that UI automation reports as static text, so screen readers read it instead of
    /// presenting it as a clickable button.
    /// </summary>
    public class TextDisplayButton : System.Windows.Controls.Button
    {
        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            return new TextDisplayButtonAutomationPeer(this);
        }
    }

    public class TextDisplayButtonAutomationPeer : System.Windows.Automation.Peers.ButtonAutomationPeer
    {
        public TextDisplayButtonAutomationPeer(Button owner) : base(owner) { }

        protected override AutomationControlType GetAutomationControlTypeCore() => AutomationControlType.Text;

        protected override string GetClassNameCore() => "TextDisplay";

        /// <summary>
        /// The spoken name combines the explicit name and the help text, e.g. "Anna, available".
        /// Either part alone is used when the other is empty, and the content is used as a last
        /// resort.
        /// </summary>
        protected override string GetNameCore()
        {
            // 1. Base Name (if set explicitly)
            var baseName = base.GetNameCore();

            // 2. HelpText from AutomationProperties
            var helpText = System.Windows.Automation.AutomationProperties.GetHelpText(base.Owner);

            // 3. Combine: BaseName first, then HelpText
            if (!string.IsNullOrEmpty(baseName) && !string.IsNullOrEmpty(helpText))
                return $"{baseName}, {helpText}";
            if (!string.IsNullOrEmpty(baseName))
                return baseName;
            if (!string.IsNullOrEmpty(helpText))
                return helpText;

            // 4. Fallback: Button content
            if (base.Owner is System.Windows.Controls.Button btn && btn.Content != null)
                return btn.Content.ToString();

            // Reached when the name, help text and content are all empty or null. The result is
            // the base name, which is empty here.
            return base.GetNameCore();
        }

        /// <summary>
        /// The help text is already part of the name, so returning it here would make it be read
        /// twice.
        /// </summary>
        protected override string GetHelpTextCore()
        {
            // Avoid reading text aloud again
            return string.Empty;
        }
    }
}

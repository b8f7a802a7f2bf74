/*
 * A WPF behavior hooks mouse events either on the ListBoxItem that contains its element or, if
 * there is none, on the element itself when it is a Border. A right-button press asks the
 * enclosing TeamPanel to reset its search. When the mouse enters, the item's CommandsMenu is
 * refilled from the panel's command toolbar for the group in the data context. OnAttached picks
 * which element gets the handlers, and OnDetaching removes them from that same element.
 */
namespace CALBEREL.XPhone.Controls {
    using CALBEREL.Atlas.ContactList;
    using CALBEREL.Atlas.Model;
    using CALBEREL.XPhone.Enums;
    using CALBEREL.XPhone.Extensions;
    using CALBEREL.XPhone.Model;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Messaging;
    using Microsoft.Xaml.Behaviors;
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;

    public sealed class TeamPanelTeamGroupListBoxItemBehavior : Behavior<FrameworkElement> {

        /// <summary>
        /// At most one of these two fields is set. m_border is assigned only when no ListBoxItem
        /// ancestor exists.
        /// </summary>
        private ListBoxItem m_listBoxItem;
        private Border m_border;

        private Window m_dragdropWindow;

        protected override void OnAttached() {
            base.OnAttached();

            //  Attach to either the listboxitem for the teamchats
            //  or to the border for the user representations.
            //
            m_listBoxItem = this.AssociatedObject.FindVisualAncestor<ListBoxItem>();
            // The ListBoxItem wins: a Border hosted inside a list item gets no handlers of its
            // own. An element that is neither stays unhooked.
            if(m_listBoxItem != null)
                RegisterEventHandler(m_listBoxItem);
            else if ((m_border = (this.AssociatedObject as Border)) != null)
                RegisterEventHandler(m_border);
        }

        protected override void OnDetaching() {
            // This mirrors the choice made in OnAttached, so exactly the element that was hooked
            // gets unhooked.
            if(m_listBoxItem != null)
                UnRegisterEventHandler(m_listBoxItem);
            else if(m_border != null)
                UnRegisterEventHandler(m_border);
            if(m_dragdropWindow != null) {
                m_dragdropWindow.Close();
                m_dragdropWindow = null;
            }

            base.OnDetaching();
        }

        private void RegisterEventHandler(UIElement a_uIElement) {
            a_uIElement.PreviewMouseRightButtonDown += UIElement_PreviewMouseRightButtonDown;
            a_uIElement.MouseEnter += UIElement_MouseEnter;
        }

        private void UnRegisterEventHandler(UIElement a_uIElement) {
            a_uIElement.PreviewMouseRightButtonDown -= UIElement_PreviewMouseRightButtonDown;
            a_uIElement.MouseEnter -= UIElement_MouseEnter;
        }

        /// <summary>
        /// Preview events tunnel from the root, so this handler runs before any descendant handles
        /// the right-click.
        /// </summary>
        private void UIElement_PreviewMouseRightButtonDown(object a_sender, MouseButtonEventArgs a_args) {
            ResetSearchOnTeamTabClick();
        }

        private void ResetSearchOnTeamTabClick() {
            TeamPanel teamPanel;
            // Without a TeamPanel ancestor the click is ignored.
            if ((teamPanel = this.AssociatedObject.FindVisualAncestor<TeamPanel>()) == null)
                return;
            teamPanel.ResetSearchOnTeamTabClick();
        }

        /// <summary>
        /// The handler is static, so it relies only on the sender, not on the behavior's fields. It
        /// tells list items and borders apart by the sender's type.
        /// </summary>
        private static void UIElement_MouseEnter(object a_sender, MouseEventArgs a_args) {
            try {
                ListBoxItem listBoxItem;
                if((listBoxItem = a_sender as ListBoxItem) != null) {
                    // The template must define a part named "Menu" of type CommandsMenu, or
                    // nothing is shown.
                    var commandsMenu = listBoxItem.Template.FindName("Menu", listBoxItem) as CommandsMenu;
                    if (commandsMenu == null)
                        return;
                    TeamPanel teamPanel;
                    if ((teamPanel = listBoxItem.FindVisualAncestor<TeamPanel>()) == null)
                        return;
                    // The data context must be a tuple of the group and its team items. Any other
                    // context silently skips the menu.
                    var dataContext = listBoxItem.DataContext as Tuple<CLSGroup, ATReadOnlyObservableCollection<XPTeamItem>>;
                    if (dataContext == null)
                        return;
                    var groupId = dataContext.Item1;
                    // The group serves both as the toolbar key and as the value of the "group"
                    // parameter.
                    var commandToolbar = teamPanel.GetCommandToolbar(groupId, XPCommandToolbarId.TeamPanelTabContextMenu, "group", groupId);
                    commandsMenu.Initialize();
                    // A null or empty command collection clears ItemsSource instead of showing an
                    // empty menu. Otherwise the commands are copied into a new collection.
                    commandsMenu.ItemsSource = (commandToolbar.Collection != null && commandToolbar.Collection.Count > 0)
                        ? new ObservableCollection<XPCommand>(commandToolbar.Collection) : null;
                }
                else {
                    Border border;
                    if((border = a_sender as Border) == null)                           //  Avoid presenting for the Member list-box items.
                        return;

                    //  As not all presentations of a client use the border-element,
                    //  we need to check for the commands control if present.
                    //
                    var pnlCommandsMenu = border.FindVisualChild<CommandsMenu>();
                    if (pnlCommandsMenu == null)
                        return;

                    TeamPanel teamPanel;
                    if ((teamPanel = border.FindVisualAncestor<TeamPanel>()) == null)
                        return;
                    var dataContext = border.DataContext as Tuple<CLSGroup, ATReadOnlyObservableCollection<XPTeamItem>>;
                    if (dataContext == null)
                        return;
                    var groupId = dataContext.Item1;
                    var commandToolbar = teamPanel.GetCommandToolbar(groupId, XPCommandToolbarId.TeamPanelTabContextMenu, "group", groupId);
                    pnlCommandsMenu.Initialize();
                    pnlCommandsMenu.ItemsSource = (commandToolbar.Collection != null && commandToolbar.Collection.Count > 0)
                        ? new ObservableCollection<XPCommand>(commandToolbar.Collection) : null;
                }
            }
            catch (Exception exc) {
                // Failures while building the menu are sent as messages under the ShowError token
                // instead of escaping the event handler.
                Messenger.Default.Send(exc, MessengerToken.ShowError);
            }
        }
    }
}

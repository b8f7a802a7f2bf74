/*
 * Connects command toolbars to their CommandsMenu and CommandsContextMenu controls. Callers first
 * store a weak reference to a menu control in a toolbar's data container under a fixed key. When a
 * toolbar reports new commands, FindToolbarAndSetItemSource matches its generic type, takes the
 * menu back from that reference and replaces its items. Initialize is called before every
 * ItemsSource assignment. Context menus are filled and opened directly from a toolbar. A one-shot
 * visibility handler turns off their popup animation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CALBEREL.Atlas.CallCenter.API;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;

namespace CALBEREL.XPhone.ViewModel.Classes
{
    public class CommandsMenuHelper
    {
        #region Private Constants

        /// <summary>
        /// Key shared by the SetToolbarDataWeakReference overloads, which write it, and
        /// SetCommandsMenuItemsource, which reads it.
        /// </summary>
        private const string ToolbarDataCommandsMenuStr = "View.CommandsMenu";

        #endregion

        #region Public Methods

        public bool ClearItemsSource(Control a_menu)
        {
            return SetItemsSource(a_menu, null);
        }

        /// <summary>
        /// Returns false and changes nothing when the control is not a CommandsMenu. The list is
        /// assigned as given, not copied, so a null list clears the menu.
        /// </summary>
        public bool SetItemsSource(Control a_menu, IReadOnlyList<XPCommand> a_commands)
        {
            if (!(a_menu is CommandsMenu commandsMenu)) return false;

            commandsMenu.Initialize();
            commandsMenu.ItemsSource = a_commands;

            return true;
        }

        /// <summary>
        /// Only four toolbar generic types are recognised. Any other source returns false. The out
        /// values stay Unknown and 0 on every path.
        /// </summary>
        public bool FindToolbarAndSetItemSource(object a_source, out XPCommandToolbarId a_toolbarId, out int a_itemsCount)
        {
            a_itemsCount = 0;
            a_toolbarId = XPCommandToolbarId.Unknown;

            // Each branch hands the toolbar's data container and command collection to the same
            // private lookup. Its result is returned as is.
            if (a_source is XPCommandToolbar<XPFederationContactRequest> toolbarFederationContactRequest)
            {
                return SetCommandsMenuItemsource(toolbarFederationContactRequest.ToolbarData, toolbarFederationContactRequest.Collection);
            }

            if (a_source is XPCommandToolbar<List<XPFederationContactRequest>> toolbarListFederationContactRequest)
            {
                return SetCommandsMenuItemsource(toolbarListFederationContactRequest.ToolbarData, toolbarListFederationContactRequest.Collection);
            }

            if (a_source is XPCommandToolbar<XPContact> toolbarXpContact)
            {
                return SetCommandsMenuItemsource(toolbarXpContact.ToolbarData, toolbarXpContact.Collection);
            }

            if (a_source is XPCommandToolbar<List<Tuple<CLSGroup, XPContact>>> toolbarListTupleCLSGroupXpContact)
            {
                return SetCommandsMenuItemsource(toolbarListTupleCLSGroupXpContact.ToolbarData, toolbarListTupleCLSGroupXpContact.Collection);
            }

            return false;
        }

        /// <summary>
        /// Each overload stores a weak reference to the control cast with "as". A control that is
        /// not a CommandsMenu stores a reference to null, so later lookups find no target. The weak
        /// reference lets the control be collected while the toolbar still holds its data.
        /// </summary>
        public void SetToolbarDataWeakReference<T>(Tuple<Control, Tuple<CLSGroup, XPContact>> a_param, XPCommandToolbar<T> a_toolbar) where T : class
        {
            a_toolbar.ToolbarData.SetValue(ToolbarDataCommandsMenuStr, new WeakReference<CommandsMenu>(a_param.Item1 as CommandsMenu));
        }

        public void SetToolbarDataWeakReference<T>(Tuple<Control, XPFederationContactRequest> a_param, XPCommandToolbar<T> a_toolbar) where T : class
        {
            a_toolbar.ToolbarData.SetValue(ToolbarDataCommandsMenuStr, new WeakReference<CommandsMenu>(a_param.Item1 as CommandsMenu));
        }

        public void SetToolbarDataWeakReference<T>(Tuple<Control, Tuple<ATCallCenterUser, XPContactListObserver>> a_param, XPCommandToolbar<T> a_toolbar) where T : class
        {
            a_toolbar.ToolbarData.SetValue(ToolbarDataCommandsMenuStr, new WeakReference<CommandsMenu>(a_param.Item1 as CommandsMenu));
        }

        public void SetToolbarDataWeakReference<T>(Control a_param, XPCommandToolbar<T> a_toolbar) where T : class
        {
            a_toolbar.ToolbarData.SetValue(ToolbarDataCommandsMenuStr, new WeakReference<CommandsMenu>(a_param as CommandsMenu));
        }

        /// <summary>
        /// Unlike SetItemsSource, this copies the toolbar's commands into a new
        /// ObservableCollection, so later changes to the toolbar list do not reach the menu.
        /// </summary>
        public void SetCommandsMenuItemsSource(Control a_control, XPCommandToolbar a_toolbar)
        {
            if (!(a_control is CommandsMenu commandsMenu)) return;

            // prevent setting items source while using command Manager dropdown list
            if (commandsMenu.IsKeyboardFocusWithin && commandsMenu.ItemsSource != null) return;

            commandsMenu.Initialize();
            // A null toolbar, a null collection or an empty collection all leave the menu with no
            // items.
            if (a_toolbar?.Collection != null && a_toolbar.Collection.Count > 0)
            {
                commandsMenu.ItemsSource = new ObservableCollection<XPCommand>(a_toolbar.Collection);
                return;
            }

            commandsMenu.ItemsSource = null;
        }

        public void OpenContextMenu(XPCommandToolbar a_toolbar, ListBox a_listBox, ListBoxItem a_listBoxItem, PlacementMode a_placementMode)
        {
            if (a_listBox.ContextMenu is CommandsContextMenu commandsContextMenu)
            {
                InitContextmenu(a_listBoxItem, a_placementMode, a_toolbar, commandsContextMenu);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns true only when the stored menu is still alive, its row's presence control is not
        /// hovered, and the new commands were assigned.
        /// </summary>
        private bool SetCommandsMenuItemsource(ATCommandDataContainer a_toolbarData, IReadOnlyList<XPCommand> a_toolbarCollection)
        {
            // A missing key yields the null default, which is handled in the next check.
            var commandMenuWeakRef = a_toolbarData.GetValue<WeakReference<CommandsMenu>>(ToolbarDataCommandsMenuStr, default(WeakReference<CommandsMenu>), false);
            if (commandMenuWeakRef != null && commandMenuWeakRef.TryGetTarget(out var commandMenu))
            {
                // prevent updating command menu as long as it has a mouse on it (command are having a callflyout, if this updates the commands, the callflyout may be hidden away again)
                var listBoxItem = commandMenu.FindVisualAncestor<ListBoxItem>();
                // Looks for the ListBoxItem that holds the menu, then for a ContactPresence inside
                // that item. If either is missing the update goes ahead.
                var contactPresenceCtrl = listBoxItem?.FindVisualChild<ContactPresence>();
                if (contactPresenceCtrl != null && contactPresenceCtrl.IsHovered)
                {
                    // The items are left as they are while the presence control is hovered. The
                    // method returns false so callers know the new commands were not applied.
                    return false;
                }

                commandMenu.Initialize();
                commandMenu.ItemsSource = a_toolbarCollection;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Opens the menu only when the toolbar has commands. The visibility handler is attached
        /// before IsOpen is set so it sees the opening change.
        /// </summary>
        private void InitContextmenu(ListBoxItem a_listBoxItem, PlacementMode a_placementMode, XPCommandToolbar a_toolbar, CommandsContextMenu a_commandsMenu)
        {
            if (a_toolbar?.Collection != null && a_toolbar.Collection.Count > 0)
            {
                a_commandsMenu.IsVisibleChanged += CommandsMenuOnIsVisibleChanged;

                a_commandsMenu.Initialize();
                a_commandsMenu.ItemsSource = new ObservableCollection<XPCommand>(a_toolbar.Collection);
                a_commandsMenu.IsOpen = true;
                a_commandsMenu.PlacementTarget = a_listBoxItem;
                a_commandsMenu.Placement = a_placementMode;
            }
            else
            {
                // An empty toolbar clears the items but neither opens nor closes the menu.
                a_commandsMenu.Initialize();
                a_commandsMenu.ItemsSource = null;
            }
        }

        /// <summary>
        /// Turns off popup animation on each visibility change. When the menu becomes hidden it
        /// detaches itself, so each opening adds one handler and removes it on close.
        /// </summary>
        private void CommandsMenuOnIsVisibleChanged(object a_sender, DependencyPropertyChangedEventArgs a_args)
        {
            var newValue = (bool)a_args.NewValue;
            var commandsMenu = a_sender as ContextMenu;
            if (commandsMenu?.Parent is Popup popup)
            {
                popup.PopupAnimation = PopupAnimation.None;
            }

            // Stays attached while the menu is visible, or when the sender is not a ContextMenu.
            if (newValue || commandsMenu == null) return;

            commandsMenu.IsVisibleChanged -= CommandsMenuOnIsVisibleChanged;
        }

        #endregion
    }
}

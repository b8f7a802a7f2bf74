/*
 * Builds and shows three command context menus for the team panel: one for a contact item, one for
 * a label, and one for free positioning on the team list. It also keeps track of whether any of
 * those menus is open. Each Open method unpacks a tuple of event objects and reads the selected
 * group from the list box's SelectedItem. It then asks GetCommandToolbar for commands and fills
 * and opens the CommandsContextMenu, or empties and hides it when there are no commands. The
 * opening, closing and visibility handlers are detached and reattached on each successful open,
 * and they remove themselves when their menu closes or hides. Each handler sets a per-menu flag
 * and recomputes IsContextMenuOpen as the OR of the three flags. ErrorMessage is cleared at the
 * start of each Open method and set from any exception that method catches.
 */
using CALBEREL.Atlas.ContactList;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Label = System.Windows.Controls.Label;

namespace CALBEREL.XPhone.Controls
{
	///<summary>
	/// TeamPanel control represents an items control which displays XPhone Team contacts.
	///</summary>
    public sealed partial class TeamPanel : Control
    { 
        /// <summary>
        /// Opens new context menu.
        /// </summary>
        /// <param name="a_param">Event param.</param>
        private void OpenContactContextMenu(Tuple<object, object, object, object> a_param)
        {
            // ErrorMessage is cleared first so a message from an earlier failed call does not
            // survive a successful one; the catch block below sets it again on failure.
            ErrorMessage = string.Empty;

            try
            {
                // Search mode is inferred only from SearchResults being non-null, and it selects
                // the search-result variant of each toolbar id below.
                var isSearchMode = (null != SearchResults);
                // The null-conditional guards only this log text; a null a_param still reaches the
                // catch block through the member access on the next line.
                Log.Team.TRACE(() => "OpenContactContextMenu: Param: " + a_param?.ToString());

                // Expected tuple layout: Item1 is the selected items, Item2 the border that owns
                // the menu, Item3 the team list box, Item4 the highlighted team item. Each as-cast
                // yields null on a type mismatch, and all four are checked together below.
                var selectedItems = a_param.Item1 as IList<object>;
                var border = a_param.Item2 as Border;
                var lstBoxTeam = a_param.Item3 as ListBox;
                var highlightedItem = a_param.Item4 as XPTeamItem;

                // All four pieces must be present; otherwise only a trace is written and the menu
                // is left as it is.
                if ((null != selectedItems) && (null != border) && (null != lstBoxTeam) && (null != highlightedItem))
                {
                    #region selectedGroupTuple

                    CLSGroup selectedTeamGroup = null;

                    // The list box's selected entry is expected to be a pair of a group and its
                    // item collection. Any other shape, or no selection, leaves selectedTeamGroup
                    // null, which later sends the menu down the hide branch.
                    var selectedGroupTuple = lstBoxTeam.SelectedItem as Tuple<CLSGroup, Atlas.Model.ATReadOnlyObservableCollection<XPTeamItem>>;

                    if (null != selectedGroupTuple)
                    {
                        selectedTeamGroup = selectedGroupTuple.Item1;
                    }

                    #endregion // selectedGroupTuple

                    #region contextMenu

                    // The menu is stored in a field so the handlers can detach from it later. The
                    // open flag is reset here, but IsContextMenuOpen is not recomputed until one
                    // of the handlers runs.
                    m_contactCommandsMenu = (border.ContextMenu as CommandsContextMenu);
                    m_isContactContextMenuOpen = false;

                    if (null != m_contactCommandsMenu)
                    {
                        #region commandToolbar

                        XPCommandToolbar commandToolbar = null;

                        // Without a group, commandToolbar stays null and the menu is hidden below.
                        if (null != selectedTeamGroup)
                        {
                            #region selectedItems handling

                            // Removing the handlers here drops any subscription left from an
                            // earlier opening; they are attached again only if there are commands
                            // to show.
                            m_contactCommandsMenu.IsVisibleChanged -= ContactCommandsMenuOnIsVisibleChanged;
                            m_contactCommandsMenu.ContextMenuOpening -= ContactCommandsMenuOnContextMenuOpening;
                            m_contactCommandsMenu.ContextMenuClosing -= ContactCommandsMenuOnContextMenuClosing;

                            // With zero or one selected item, the highlighted item is used rather
                            // than the selection, so the commands act on the item under the
                            // cursor. For example, if A is selected and B is right-clicked, the
                            // commands are built for B.
                            if (selectedItems.Count <= 1)
                            {
                                // The group and contact pair is handed to GetCommandToolbar as an
                                // extra value under the key "selected_contact_tuple".
                                var selectedContactTuple = new Tuple<CLSGroup, XPContact>(selectedTeamGroup, highlightedItem.Contact);

                                commandToolbar = GetCommandToolbar(highlightedItem.Contact, isSearchMode ? XPCommandToolbarId.TeamPanelContactFromSearchResultContextMenu : XPCommandToolbarId.TeamPanelContactContextMenu, "selected_contact_tuple", selectedContactTuple);
                            }
                            else if (selectedItems.Count > 1)
                            {
                                var selectedContacts = new List<Tuple<CLSGroup, XPContact>>(selectedItems.Count);
                                // Every selected item must be an XPTeamItem, or Cast throws and
                                // the method ends in the catch block. Each contact is paired with
                                // the same group, so three selected items give three tuples that
                                // all share selectedTeamGroup.
                                selectedContacts.AddRange(selectedItems.Cast<XPTeamItem>().Select(item => Tuple.Create(selectedTeamGroup, item.Contact)));
                                // The multi-select value uses the same key name as the single case
                                // but wraps the group together with the whole list of pairs.
                                var selectedContactsTuple = new Tuple<CLSGroup, List<Tuple<CLSGroup, XPContact>>>(selectedTeamGroup, selectedContacts);

                                commandToolbar = GetCommandToolbar(selectedContacts, isSearchMode ? XPCommandToolbarId.TeamPanelContactFromSearchResultMultiSelectContextMenu : XPCommandToolbarId.TeamPanelContactMultiSelectContextMenu, "selected_contact_tuple", selectedContactsTuple);
                            }

                            #endregion // selectedItems handling
                        }

                        #endregion // commandToolbar

                        #region show menu

                        // The menu is shown only when the toolbar has at least one command; a null
                        // toolbar, a null collection or an empty collection all lead to the hide
                        // branch.
                        if ((null != commandToolbar) && (null != commandToolbar.Collection) && (0 < commandToolbar.Collection.Count))
                        {
                            // Removing before adding keeps exactly one subscription per handler
                            // even after repeated openings, because removing a handler that is not
                            // attached does nothing.
                            m_contactCommandsMenu.IsVisibleChanged -= ContactCommandsMenuOnIsVisibleChanged;
                            m_contactCommandsMenu.ContextMenuOpening -= ContactCommandsMenuOnContextMenuOpening;
                            m_contactCommandsMenu.ContextMenuClosing -= ContactCommandsMenuOnContextMenuClosing;
                            m_contactCommandsMenu.IsVisibleChanged += ContactCommandsMenuOnIsVisibleChanged;
                            m_contactCommandsMenu.ContextMenuOpening += ContactCommandsMenuOnContextMenuOpening;
                            m_contactCommandsMenu.ContextMenuClosing += ContactCommandsMenuOnContextMenuClosing;
                            // Initialize runs before the items are set. ItemsSource gets a new
                            // ObservableCollection filled from the toolbar's collection, so later
                            // adds or removes on the toolbar's own collection do not reach the
                            // menu.
                            m_contactCommandsMenu.Initialize();
                            m_contactCommandsMenu.ItemsSource = new ObservableCollection<XPCommand>(commandToolbar.Collection);
                            m_contactCommandsMenu.IsOpen = true;
                            // MousePoint placement puts the menu at the mouse pointer, relative to
                            // the border given as its target.
                            m_contactCommandsMenu.PlacementTarget = border;
                            m_contactCommandsMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
                            m_contactCommandsMenu.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            // The menu is emptied and hidden instead of being left with items from
                            // an earlier opening.
                            m_contactCommandsMenu.Initialize();
                            m_contactCommandsMenu.ItemsSource = null;
                            m_contactCommandsMenu.Visibility = Visibility.Hidden;
                        }

                        #endregion // show menu
                    }
                    else
                    {
                        Log.Team.TRACE(() => "OpenContactContextMenu. _contactCommandsMenu is null.");
                    }

                    #endregion // contextMenu
                }
                else
                {
                    Log.Team.TRACE(() => "OpenContactContextMenu: false == (selectedItems != null && border != null && teamGroup != null && highlightedItem != null)!");
                }
            }
            catch (Exception ex)
            {
                // GetDetailedMessage builds the message text using the team log and the method
                // name. The exception is not rethrown, so callers only see ErrorMessage.
                ErrorMessage = ex.GetDetailedMessage(Log.Team, "OpenContactContextMenu");
            }
        }

        /// <summary>
        /// Opens new context menu.
        /// </summary>
        /// <param name="a_param">Event param.</param>
        private void OpenLabelContextMenu(Tuple<object, object, object, object> a_param)
        {
            // Follows the same steps as the contact menu, but the highlighted item is a Label and
            // there is no search-mode variant.
            ErrorMessage = string.Empty;

            try
            {
                Log.Team.TRACE(() => "OpenLabelContextMenu: Param: " + a_param?.ToString());

                var selectedItems = a_param.Item1 as IList<object>;
                var border = a_param.Item2 as Border;
                var lstBoxTeam = a_param.Item3 as ListBox;
                // Item4 is expected to be a Label here, not a team item, so contact rows passed to
                // this method fail the null check below.
                var highlightedItem = a_param.Item4 as Label;

                if ((null != selectedItems) && (null != border) && (null != lstBoxTeam) && (null != highlightedItem))
                {
                    #region selectedGroupTuple

                    CLSGroup selectedTeamGroup = null;

                    var selectedGroupTuple = lstBoxTeam.SelectedItem as Tuple<CLSGroup, Atlas.Model.ATReadOnlyObservableCollection<XPTeamItem>>;

                    if (null != selectedGroupTuple)
                    {
                        selectedTeamGroup = selectedGroupTuple.Item1;
                    }

                    #endregion // selectedGroupTuple

                    #region contextMenu

                    // The label menu has its own field and flag, separate from the contact menu,
                    // so both can be tracked independently in IsContextMenuOpen.
                    m_LabelCommandsMenu = (border.ContextMenu as CommandsContextMenu);
                    m_isLabelContextMenuOpen = false;

                    if (null != m_LabelCommandsMenu)
                    {
                        #region commandToolbar

                        XPCommandToolbar commandToolbar = null;

                        if (null != selectedTeamGroup)
                        {
                            #region selectedItems handling

                            m_LabelCommandsMenu.IsVisibleChanged -= LabelCommandsMenuOnIsVisibleChanged;
                            m_LabelCommandsMenu.ContextMenuOpening -= LabelCommandsMenuOnContextMenuOpening;
                            m_LabelCommandsMenu.ContextMenuClosing -= LabelCommandsMenuOnContextMenuClosing;

                            // Only an empty or single selection produces label commands. When two
                            // or more items are selected, commandToolbar stays null and the menu
                            // is hidden.
                            if (selectedItems.Count <= 1)
                            {
                                // The label itself is the target of the toolbar, and no extra key
                                // or value is passed.
                                commandToolbar = GetCommandToolbar(highlightedItem, XPCommandToolbarId.TeamPanelLabelContextMenu);
                            }

                            #endregion // selectedItems handling
                        }

                        #endregion // commandToolbar

                        #region show menu

                        // Uses the same show-or-hide rule as the contact menu: at least one
                        // command is required before the handlers are attached and the menu opens.
                        if ((null != commandToolbar) && (null != commandToolbar.Collection) && (0 < commandToolbar.Collection.Count))
                        {
                            m_LabelCommandsMenu.IsVisibleChanged -= LabelCommandsMenuOnIsVisibleChanged;
                            m_LabelCommandsMenu.ContextMenuOpening -= LabelCommandsMenuOnContextMenuOpening;
                            m_LabelCommandsMenu.ContextMenuClosing -= LabelCommandsMenuOnContextMenuClosing;
                            m_LabelCommandsMenu.IsVisibleChanged += LabelCommandsMenuOnIsVisibleChanged;
                            m_LabelCommandsMenu.ContextMenuOpening += LabelCommandsMenuOnContextMenuOpening;
                            m_LabelCommandsMenu.ContextMenuClosing += LabelCommandsMenuOnContextMenuClosing;
                            m_LabelCommandsMenu.Initialize();
                            m_LabelCommandsMenu.ItemsSource = new ObservableCollection<XPCommand>(commandToolbar.Collection);
                            m_LabelCommandsMenu.IsOpen = true;
                            m_LabelCommandsMenu.PlacementTarget = border;
                            m_LabelCommandsMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
                            m_LabelCommandsMenu.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            // With no commands, the label menu is emptied and hidden so it cannot
                            // pop up showing stale commands.
                            m_LabelCommandsMenu.Initialize();
                            m_LabelCommandsMenu.ItemsSource = null;
                            m_LabelCommandsMenu.Visibility = Visibility.Hidden;
                        }

                        #endregion // show menu
                    }
                    else
                    {
                        Log.Team.TRACE(() => "OpenLabelContextMenu. m_LabelCommandsMenu is null.");
                    }

                    #endregion // contextMenu
                }
                else
                {
                    Log.Team.TRACE(() => "OpenLabelContextMenu: false == (selectedItems != null && border != null && teamGroup != null && highlightedItem != null)!");
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.GetDetailedMessage(Log.Team, "OpenLabelContextMenu");
            }
        }

        /// <summary>
        /// Opens new context menu for free positioning.
        /// </summary>
        /// <param name="a_param">Event param.</param>
        private void OpenFreePositioningContextMenu(Tuple<object, object, object> a_param)
        {
            // ErrorMessage is reset here as well, so only a failure in this call is reported.
            ErrorMessage = string.Empty;

            try
            {
                Log.Team.TRACE(() => "OpenFreePositioningContextMenu: Param: " + a_param?.ToString());

                #region lstBoxTeam

                // Expected tuple layout: Item1 is the team list box, Item2 the menu itself, Item3
                // the element the mouse position is measured against. If either of the first two
                // is missing, the method returns silently without a trace.
                var lstBoxTeam = a_param.Item1 as ListBox;

                if (null != lstBoxTeam)
                {
                    #region contextMenu

                    var contextMenu = a_param.Item2 as CommandsContextMenu;

                    if (null != contextMenu)
                    {
                        #region selectedGroupTuple

                        CLSGroup selectedTeamGroup = null;

                        // The group comes from the list box's selected entry, in the same way as
                        // in the other two menus.
                        var selectedGroupTuple = lstBoxTeam.SelectedItem as Tuple<CLSGroup, Atlas.Model.ATReadOnlyObservableCollection<XPTeamItem>>;

                        if (null != selectedGroupTuple)
                        {
                            selectedTeamGroup = selectedGroupTuple.Item1;
                        }

                        #endregion // selectedGroupTuple
                        
                        // The menu is stored in a field so the free-positioning handlers can
                        // detach from it later.
                        m_freePositioningCommandsMenu = contextMenu;
                        // The mouse position is taken now, relative to Item3, so the point where
                        // the menu was requested travels with the commands.
                        var mousePosition = System.Windows.Input.Mouse.GetPosition(a_param.Item3 as FrameworkElement);

                        #region commandToolbar

                        XPCommandToolbar commandToolbar = null;

                        if (null != selectedTeamGroup)
                        {
                            // Handlers from an earlier opening are removed before the toolbar is
                            // built; they are attached again only if the menu is actually shown.
                            m_freePositioningCommandsMenu.IsVisibleChanged -= FreePositioningCommandsMenuOnIsVisibleChanged;
                            m_freePositioningCommandsMenu.ContextMenuOpening -= FreePositioningCommandsMenuOnContextMenuOpening;
                            m_freePositioningCommandsMenu.ContextMenuClosing -= FreePositioningCommandsMenuOnContextMenuClosing;

                            // The group is the toolbar target, and the mouse position is passed
                            // under the key "FreePositioningContextMousePositionForLabel".
                            commandToolbar = GetCommandToolbar(selectedTeamGroup, XPCommandToolbarId.TeamPanelFreePositioningContextMenu, "FreePositioningContextMousePositionForLabel", mousePosition);
                        }

                        #endregion // commandToolbar

                        #region show menu

                        if ((null != commandToolbar) && (null != commandToolbar.Collection) && (0 < commandToolbar.Collection.Count))
                        {
                            // If every command is disabled, the method returns without showing or
                            // hiding the menu. For example, two commands that are both disabled
                            // lead to an early return, and the menu keeps its previous state with
                            // its handlers already removed above.
                            if (!commandToolbar.Collection.Any(a_x => a_x.IsEnabled))
                            {
                                return;
                            }

                            // Removing before adding keeps a single subscription per handler
                            // across repeated openings.
                            m_freePositioningCommandsMenu.IsVisibleChanged -= FreePositioningCommandsMenuOnIsVisibleChanged;
                            m_freePositioningCommandsMenu.ContextMenuOpening -= FreePositioningCommandsMenuOnContextMenuOpening;
                            m_freePositioningCommandsMenu.ContextMenuClosing -= FreePositioningCommandsMenuOnContextMenuClosing;
                            m_freePositioningCommandsMenu.IsVisibleChanged += FreePositioningCommandsMenuOnIsVisibleChanged;
                            m_freePositioningCommandsMenu.ContextMenuOpening += FreePositioningCommandsMenuOnContextMenuOpening;
                            m_freePositioningCommandsMenu.ContextMenuClosing += FreePositioningCommandsMenuOnContextMenuClosing;
                            m_freePositioningCommandsMenu.Initialize();
                            m_freePositioningCommandsMenu.ItemsSource = new ObservableCollection<XPCommand>(commandToolbar.Collection);
                            m_freePositioningCommandsMenu.IsOpen = true;
                            // Unlike the other two menus, no PlacementTarget is set here, so the
                            // menu keeps whatever target it already has and opens at the mouse
                            // point.
                            m_freePositioningCommandsMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
                            m_freePositioningCommandsMenu.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            // With no group or no commands, the menu is emptied and hidden.
                            m_freePositioningCommandsMenu.Initialize();
                            m_freePositioningCommandsMenu.ItemsSource = null;
                            m_freePositioningCommandsMenu.Visibility = Visibility.Hidden;
                        }

                        #endregion // show menu
                    }

                    #endregion // contextMenu
                }

                #endregion // lstBoxTeam
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.GetDetailedMessage(Log.Team, "OpenFreePositioningContextMenu");
            }
        }

	    /// <summary>
	    /// When the label menu closes, its flag is cleared and the combined IsContextMenuOpen is
	    /// recomputed. The handlers are then detached so only the next successful
	    /// OpenLabelContextMenu attaches them again.
	    /// </summary>
	    private void LabelCommandsMenuOnContextMenuClosing(object a_sender, ContextMenuEventArgs a_args)
	    {
            m_isLabelContextMenuOpen = false;
	        // Combined state example: if the label menu closes while the contact flag is still
	        // true, IsContextMenuOpen stays true.
	        IsContextMenuOpen = m_isLabelContextMenuOpen || m_freePositioningCommandsMenuOpen || m_isContactContextMenuOpen;

            m_LabelCommandsMenu.IsVisibleChanged -= LabelCommandsMenuOnIsVisibleChanged;
            m_LabelCommandsMenu.ContextMenuOpening -= LabelCommandsMenuOnContextMenuOpening;
            m_LabelCommandsMenu.ContextMenuClosing -= LabelCommandsMenuOnContextMenuClosing;
	    }

        /// <summary>
        /// Opening only raises the flag; the handlers stay attached until the menu closes or hides.
        /// </summary>
        private void LabelCommandsMenuOnContextMenuOpening(object a_sender, ContextMenuEventArgs a_args)
        {
            m_isLabelContextMenuOpen = true;
            IsContextMenuOpen = m_isLabelContextMenuOpen || m_freePositioningCommandsMenuOpen || m_isContactContextMenuOpen;
        }

        /// <summary>
        /// The label flag follows the menu's IsVisible value in both directions, and the combined
        /// state is recomputed on every change.
        /// </summary>
        private void LabelCommandsMenuOnIsVisibleChanged(object a_sender, DependencyPropertyChangedEventArgs a_args)
        {
            // NewValue of IsVisible is a boxed bool, so this unboxing cast matches the property
            // type.
            var newIsVisible = (bool)a_args.NewValue;
            m_isLabelContextMenuOpen = newIsVisible;

            IsContextMenuOpen = m_isLabelContextMenuOpen || m_freePositioningCommandsMenuOpen || m_isContactContextMenuOpen;

            // When the menu is hosted in a Popup, that popup's animation is switched off on every
            // visibility change, so the menu appears and disappears without animation.
            if (a_sender is ContextMenu contextMenu)
            {
                if (contextMenu.Parent is System.Windows.Controls.Primitives.Popup popup)
                {
                    popup.PopupAnimation = System.Windows.Controls.Primitives.PopupAnimation.None;
                }
            }

            // On hide, the three handlers are detached; unlike the contact menu, the label menu's
            // items are not cleared here.
            if (!newIsVisible)
            {
                m_LabelCommandsMenu.IsVisibleChanged -= LabelCommandsMenuOnIsVisibleChanged;
                m_LabelCommandsMenu.ContextMenuOpening -= LabelCommandsMenuOnContextMenuOpening;
                m_LabelCommandsMenu.ContextMenuClosing -= LabelCommandsMenuOnContextMenuClosing;
            }
        }

        /// <summary>
        /// Clears the free-positioning flag, recomputes the combined state, and detaches the
        /// handlers until the next successful open.
        /// </summary>
        private void FreePositioningCommandsMenuOnContextMenuClosing(object a_sender, ContextMenuEventArgs a_args)
        {
            m_freePositioningCommandsMenuOpen = false;
            IsContextMenuOpen = m_isLabelContextMenuOpen || m_freePositioningCommandsMenuOpen || m_isContactContextMenuOpen;

            m_freePositioningCommandsMenu.IsVisibleChanged -= FreePositioningCommandsMenuOnIsVisibleChanged;
            m_freePositioningCommandsMenu.ContextMenuOpening -= FreePositioningCommandsMenuOnContextMenuOpening;
            m_freePositioningCommandsMenu.ContextMenuClosing -= FreePositioningCommandsMenuOnContextMenuClosing;
        }

        /// <summary>
        /// Raises the free-positioning flag; IsContextMenuOpen becomes true regardless of the other
        /// two flags.
        /// </summary>
        private void FreePositioningCommandsMenuOnContextMenuOpening(object a_sender, ContextMenuEventArgs a_args)
        {
            m_freePositioningCommandsMenuOpen = true;
            IsContextMenuOpen = m_isLabelContextMenuOpen || m_freePositioningCommandsMenuOpen || m_isContactContextMenuOpen;
        }

        /// <summary>
        /// Mirrors the free-positioning menu's IsVisible value into its flag and recomputes the
        /// combined state.
        /// </summary>
        private void FreePositioningCommandsMenuOnIsVisibleChanged(object a_sender, DependencyPropertyChangedEventArgs a_args)
        {
            var newIsVisible = (bool)a_args.NewValue;
            m_freePositioningCommandsMenuOpen = newIsVisible;

            IsContextMenuOpen = m_isLabelContextMenuOpen || m_freePositioningCommandsMenuOpen || m_isContactContextMenuOpen;

            // Turns off the hosting popup's animation in the same way as for the label menu.
            if (a_sender is ContextMenu contextMenu)
            {
                if (contextMenu.Parent is System.Windows.Controls.Primitives.Popup popup)
                {
                    popup.PopupAnimation = System.Windows.Controls.Primitives.PopupAnimation.None;
                }
            }

            // When the menu is hidden, the handlers are removed, so visibility changes made
            // elsewhere no longer affect the flags.
            if (!newIsVisible)
            {
                m_freePositioningCommandsMenu.IsVisibleChanged -= FreePositioningCommandsMenuOnIsVisibleChanged;
                m_freePositioningCommandsMenu.ContextMenuOpening -= FreePositioningCommandsMenuOnContextMenuOpening;
                m_freePositioningCommandsMenu.ContextMenuClosing -= FreePositioningCommandsMenuOnContextMenuClosing;
            }
        }

        /// <summary>
        /// Clears the contact flag, recomputes the combined state, and detaches the contact
        /// handlers.
        /// </summary>
        private void ContactCommandsMenuOnContextMenuClosing(object a_sender, ContextMenuEventArgs a_args)
        {
            m_isContactContextMenuOpen = false;
            IsContextMenuOpen = m_isLabelContextMenuOpen || m_freePositioningCommandsMenuOpen || m_isContactContextMenuOpen;

            m_contactCommandsMenu.IsVisibleChanged -= ContactCommandsMenuOnIsVisibleChanged;
            m_contactCommandsMenu.ContextMenuOpening -= ContactCommandsMenuOnContextMenuOpening;
            m_contactCommandsMenu.ContextMenuClosing -= ContactCommandsMenuOnContextMenuClosing;
        }

        /// <summary>
        /// Raises the contact flag, which makes IsContextMenuOpen true.
        /// </summary>
        private void ContactCommandsMenuOnContextMenuOpening(object a_sender, ContextMenuEventArgs a_args)
        {
            m_isContactContextMenuOpen = true;
            IsContextMenuOpen = m_isLabelContextMenuOpen || m_freePositioningCommandsMenuOpen || m_isContactContextMenuOpen;
        }

        /// <summary>
        /// Mirrors the contact menu's IsVisible value into its flag and recomputes the combined
        /// state on each change.
        /// </summary>
        private void ContactCommandsMenuOnIsVisibleChanged(object a_sender, DependencyPropertyChangedEventArgs a_args)
        {
            var newIsVisible = (bool)a_args.NewValue;
            m_isContactContextMenuOpen = newIsVisible;

            IsContextMenuOpen = m_isLabelContextMenuOpen || m_freePositioningCommandsMenuOpen || m_isContactContextMenuOpen;

            // Turns off the hosting popup's animation so the contact menu opens and closes without
            // animation.
            if (a_sender is ContextMenu contextMenu)
            {
                if (contextMenu.Parent is System.Windows.Controls.Primitives.Popup popup)
                {
                    popup.PopupAnimation = System.Windows.Controls.Primitives.PopupAnimation.None;
                }
            }

            // On hide, the contact menu is detached from its handlers and also emptied, so no
            // commands stay bound to it between openings.
            if (!newIsVisible)
            {
                m_contactCommandsMenu.IsVisibleChanged -= ContactCommandsMenuOnIsVisibleChanged;
                m_contactCommandsMenu.ContextMenuOpening -= ContactCommandsMenuOnContextMenuOpening;
                m_contactCommandsMenu.ContextMenuClosing -= ContactCommandsMenuOnContextMenuClosing;
                m_contactCommandsMenu.Initialize();
                m_contactCommandsMenu.ItemsSource = null;
            }
        }
    }
}

/*
 * Adds keyboard navigation to a CommandsMenu by handling tunneling key-down, bubbling key-down and
 * key-up while keyboard focus is inside the menu. On a top-level item, Down focuses the first
 * entry of an open dropdown or tries to open a closed one; when neither happens, focus moves to
 * the XExpander returned by FindVisualAncestor. Up also moves focus there, and Return or Space
 * open the dropdowns of commands whose XPCommand reports IsDropDown. The only state is the
 * attached menu, so every handler starts again from Keyboard.FocusedElement and walks the visual
 * tree up to a MenuItem or down into its template. Entries inside dropdowns are left to the Menu's
 * own key handling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using Microsoft.Xaml.Behaviors;

namespace CALBEREL.XPhone.Controls.Behaviors
{
    public sealed class CommandsMenuExpanderNavigationBehavior : Behavior<CommandsMenu>
    {
        /// <summary>
        /// Subscribes the three key handlers. OnDetaching removes exactly these, so the two lists
        /// must be kept in step.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            CommandsMenu associatedObject = base.AssociatedObject;
            if (associatedObject != null)
            {
                associatedObject.PreviewKeyDown += OnPreviewKeyDown;
                associatedObject.KeyDown += OnKeyDown;
                associatedObject.KeyUp += OnKeyUp;
            }
        }

        /// <summary>
        /// Unsubscribes before base.OnDetaching runs, while AssociatedObject still refers to the
        /// menu the handlers were added to.
        /// </summary>
        protected override void OnDetaching()
        {
            CommandsMenu associatedObject = base.AssociatedObject;
            if (associatedObject != null)
            {
                associatedObject.PreviewKeyDown -= OnPreviewKeyDown;
                associatedObject.KeyDown -= OnKeyDown;
                associatedObject.KeyUp -= OnKeyUp;
            }
            base.OnDetaching();
        }

        /// <summary>
        /// Runs in the tunneling phase, before the Menu's own key handling, so setting Handled here
        /// stops the default navigation for that key. Keys other than Up, Down, Return and Space,
        /// and presses made while focus is outside the menu, pass through untouched.
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            CommandsMenu associatedObject = base.AssociatedObject;
            if (associatedObject == null)
                return;
            if (!associatedObject.IsKeyboardFocusWithin)
                return;
            if (e.Key != Key.Up && e.Key != Key.Down && e.Key != Key.Return && e.Key != Key.Space)
                return;
            // Down tries each step in order: focus into a dropdown whose popup is open, then into
            // an item that reports IsSubmenuOpen, then opening the dropdown, and finally leaving
            // the menu for the expander.
            if (e.Key == Key.Down)
            {
                if (Keyboard.FocusedElement is DependencyObject depObj)
                {
                    MenuItem menuItem = FindParentMenuItem(depObj);
                    if (menuItem != null)
                    {
                        // Focus already inside a dropdown (submenu header or item) is left alone,
                        // so Down moves between the dropdown's own entries.
                        if (menuItem.Role == MenuItemRole.SubmenuItem || menuItem.Role == MenuItemRole.SubmenuHeader)
                            return;
                        // The Popup is searched inside the item's template, so this finds the
                        // first Popup under the item, not one in another item.
                        Popup popup = FindVisualChild<Popup>(menuItem);
                        if (popup != null && popup.IsOpen)
                        {
                            TryFocusFirstSubmenuItem(menuItem);
                            e.Handled = true;
                            return;
                        }
                        if (menuItem.IsSubmenuOpen && menuItem.HasItems)
                        {
                            TryFocusFirstSubmenuItem(menuItem);
                            e.Handled = true;
                            return;
                        }
                        // This is reached with no open dropdown. TryOpenSubmenuOfFocusedItem
                        // reports true only for a top-level item whose ToggleButton was unchecked.
                        if (TryOpenSubmenuOfFocusedItem(associatedObject))
                        {
                            e.Handled = true;
                            return;
                        }
                    }
                }
                // Reached when focus is not in a MenuItem or no dropdown could be used. The key
                // counts as handled only if a focusable expander exists and takes focus.
                XExpander xExpander = associatedObject.FindVisualAncestor<XExpander>();
                if (xExpander != null && xExpander.Focusable)
                {
                    xExpander.Focus();
                    e.Handled = true;
                }
                return;
            }

            // Up is the only key that reaches this branch. Focus inside a dropdown is left to the
            // Menu; any other focus, including focus outside a MenuItem, moves to the expander.
            if (e.Key != Key.Return && e.Key != Key.Space)
            {
                if (e.Key != Key.Up || !(Keyboard.FocusedElement is DependencyObject depObj))
                    return;
                var menuItem = FindParentMenuItem(depObj);
                if (menuItem != null && (menuItem.Role == MenuItemRole.SubmenuItem || menuItem.Role == MenuItemRole.SubmenuHeader))
                    return;
                XExpander xExpander = associatedObject.FindVisualAncestor<XExpander>();
                if (xExpander != null && xExpander.Focusable)
                {
                    xExpander.Focus();
                    e.Handled = true;
                }
                return;
            }
            // Return or Space remain. They act only on a top-level MenuItem that holds focus.
            if (!(Keyboard.FocusedElement is DependencyObject depObj2))
                return;
            var menuItem2 = FindParentMenuItem(depObj2);
            if (menuItem2 == null)
                return;
            if (menuItem2.Role == MenuItemRole.SubmenuItem || menuItem2.Role == MenuItemRole.SubmenuHeader)
                return;
            // Only commands flagged IsDropDown are opened here, and Handled is set only when
            // opening succeeded. Every other case falls through to the default handling of the
            // key.
            if (menuItem2.Command is XPCommand command && ((command?.IsDropDown).GetValueOrDefault() && TryOpenSubmenuOfFocusedItem(associatedObject)))
                e.Handled = true;
        }

        /// <summary>
        /// Bubbling phase: it sees Down or Return only when the preview handler did not mark them
        /// handled, and acts only when IsAnySubmenuOpen finds nothing open. For Return the key is
        /// marked handled even when no dropdown could be opened.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            CommandsMenu associatedObject = base.AssociatedObject;
            if (associatedObject == null)
                return;
            if (!associatedObject.IsKeyboardFocusWithin)
                return;
            if ((e.Key == Key.Down || e.Key == Key.Return) && !e.Handled && !IsAnySubmenuOpen(associatedObject))
            {
                if (e.Key == Key.Down)
                {
                    XExpander xExpander = associatedObject.FindVisualAncestor<XExpander>();
                    if (xExpander != null && xExpander.Focusable)
                    {
                        xExpander.Focus();
                        e.Handled = true;
                    }
                }
                else if (e.Key == Key.Return)
                {
                    TryOpenSubmenuOfFocusedItem(associatedObject);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Finds the focused top-level MenuItem and the first ToggleButton in its template. If that
        /// toggle is unchecked, the method may run the DataContext's Execute by reflection, then
        /// checks the toggle. Any exception on this path yields false.
        /// </summary>
        private bool TryOpenSubmenuOfFocusedItem(Menu menu)
        {
            try
            {
                DependencyObject depObj = Keyboard.FocusedElement as DependencyObject;
                if (depObj == null)
                    return false;
                MenuItem menuItem = FindParentMenuItem(depObj);
                if (menuItem == null)
                    return false;
                // Only TopLevelHeader and TopLevelItem qualify, so focus inside a dropdown returns
                // false.
                if (menuItem.Role != MenuItemRole.TopLevelHeader && menuItem.Role != MenuItemRole.TopLevelItem)
                    return false;
                ToggleButton toggleButton = FindVisualChild<ToggleButton>(menuItem);
                // IsChecked == false excludes both true and null. A toggle that is already checked
                // returns false and is left as it is.
                if (toggleButton != null && toggleButton.IsChecked == false)
                {
                    // Returns true even when the DataContext has no CommandToolbar or Collection
                    // property, as long as the toggle was unchecked.
                    object dataContext = ((FrameworkElement)toggleButton).DataContext;
                    if (dataContext != null)
                    {
                        Type type = dataContext.GetType();
                        PropertyInfo prop = type.GetProperty("CommandToolbar");
                        if (prop != null)
                        {
                            object cToolbar = prop.GetValue(dataContext);
                            if (cToolbar != null)
                            {
                                PropertyInfo colProp = cToolbar.GetType().GetProperty("Collection");
                                if (colProp != null)
                                {
                                    // Execute runs when Collection yields null, a value that is
                                    // not an ICollection, or a collection with Count 0. For
                                    // example, an empty list gives Count 0, so the command
                                    // executes instead of only opening.
                                    if (!(colProp.GetValue(cToolbar) is ICollection collection) || collection.Count == 0)
                                    {
                                        MethodInfo execMethod = type.GetMethod("Execute");
                                        // new object[1] passes a single null argument. If Invoke
                                        // throws, control reaches the catch before the toggle is
                                        // scheduled, so false is returned.
                                        execMethod?.Invoke(dataContext, new object[1]);
                                    }
                                }
                            }
                        }
                    }

                    // Posted at ContextIdle on the current thread's dispatcher, so the toggle is
                    // checked only after the current key event and higher-priority work have run.
                    Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                    {
                        if (toggleButton != null)
                            toggleButton.IsChecked = true;
                    }));
                    return true;
                }

                return false;
            }
            catch { return false; }
        }

        /// <summary>
        /// Searches the open popup's content depth-first and focuses the first MenuItem that is
        /// enabled and visible, making it focusable if needed. It returns false when the popup is
        /// closed, has no child or holds no such item.
        /// </summary>
        private bool TryFocusFirstSubmenuItem(MenuItem parentMenuItem)
        {
            try
            {
                Popup popup = FindVisualChild<Popup>(parentMenuItem);
                if (popup != null && popup.IsOpen && popup.Child != null)
                {
                    List<MenuItem> allVisualChildren = FindAllVisualChildren<MenuItem>(popup.Child);
                    if (allVisualChildren.Count > 0)
                    {
                        foreach (MenuItem item in allVisualChildren)
                        {
                            if (item.IsEnabled && item.IsVisible)
                            {
                                if (!item.Focusable)
                                    item.Focusable = true;
                                item.Focus();
                                Keyboard.Focus(item);
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Collects matches in depth-first pre-order, with parents before their nested matches, and
        /// never includes parent itself. A null parent yields an empty list.
        /// </summary>
        private List<T> FindAllVisualChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            List<T> list = new List<T>();
            if (parent == null)
                return list;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T item)
                    list.Add(item);
                list.AddRange(FindAllVisualChildren<T>(child));
            }
            return list;
        }

        /// <summary>
        /// Returns the first match in depth-first pre-order below parent, excluding parent itself,
        /// or null when nothing matches.
        /// </summary>
        private T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
                return default(T);
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T result)
                    return result;
                T descendant = FindVisualChild<T>(child);
                if (descendant != null)
                    return descendant;
            }
            return default(T);
        }

        /// <summary>
        /// The start element counts: if obj is already a MenuItem, it is returned. The walk yields
        /// null once it passes the root.
        /// </summary>
        private MenuItem FindParentMenuItem(DependencyObject obj)
        {
            while (obj != null && !(obj is MenuItem))
                obj = VisualTreeHelper.GetParent(obj);
            return obj as MenuItem;
        }

        /// <summary>
        /// Checks two ways. First it asks whether the generated container of any item reports
        /// IsSubmenuOpen; items without a generated container give null and are skipped. Then it
        /// walks up from the focused element, looking for an open Popup whose PlacementTarget is a
        /// MenuItem. A menu without items returns false before either check.
        /// </summary>
        private bool IsAnySubmenuOpen(Menu menu)
        {
            if (menu == null)
                return false;
            if (!menu.HasItems)
                return false;
            foreach (object item in menu.Items)
            {
                MenuItem menuItem = menu.ItemContainerGenerator.ContainerFromItem(item) as MenuItem;
                if (menuItem != null && menuItem.IsSubmenuOpen)
                    return true;
            }
            DependencyObject dependencyObject = Keyboard.FocusedElement as DependencyObject;
            if (dependencyObject != null)
            {
                DependencyObject dependencyObject2 = dependencyObject;
                while (dependencyObject2 != null)
                {
                    // IsOpen is a bool, so "not false" means the popup is open.
                    if (dependencyObject2 is Popup { IsOpen: not false } popup && popup.PlacementTarget is MenuItem)
                        return true;
                    dependencyObject2 = VisualTreeHelper.GetParent(dependencyObject2);
                }
            }
            return false;
        }

        /// <summary>
        /// Marks the key-up of Return or Space as handled while focus is in the menu and no
        /// dropdown is open, so the event does not travel further along its route.
        /// </summary>
        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            CommandsMenu associatedObject = base.AssociatedObject;
            if (associatedObject == null)
                return;
            if (!associatedObject.IsKeyboardFocusWithin)
                return;
            if ((e.Key == Key.Return || e.Key == Key.Space) && !IsAnySubmenuOpen(associatedObject))
                e.Handled = true;
        }
    }
}

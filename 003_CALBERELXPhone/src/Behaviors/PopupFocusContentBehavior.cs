/*
 * Moves keyboard focus into a popup when it opens and gives focus back to the previously focused
 * element when it closes. On open it records the focused element, then waits until input priority
 * to search the popup's child for the first ListBox. It then focuses the selected item's
 * container, or else the ListBox, or else the child itself. While that ListBox is hooked, Enter
 * runs a SetContactCommand taken by reflection from the DataContext of a UserControl above the
 * placement target, and Escape or Left closes the popup. Closing unhooks the ListBox before focus
 * is restored.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Xaml.Behaviors;

namespace CALBEREL.XPhone.Behaviors
{
    /// <summary>
    /// Behavior that sets focus on the popup content when the popup opens.
    /// </summary>
    public sealed class PopupFocusContentBehavior : Behavior<Popup>
    {
        /// <summary>
        /// Element focused at the moment the popup opened. It is used once on close and then
        /// cleared.
        /// </summary>
        private FrameworkElement _previousFocusedElement;
        /// <summary>
        /// ListBox whose PreviewKeyDown is hooked. FocusPopupContent sets it, and
        /// UnsubscribeFromListBox clears it on close and on detach.
        /// </summary>
        private ListBox _listBox;

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Opened += OnPopupOpened;
            AssociatedObject.Closed += OnPopupClosed;
        }

        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
            {
                AssociatedObject.Opened -= OnPopupOpened;
                AssociatedObject.Closed -= OnPopupClosed;
            }
            UnsubscribeFromListBox();
            base.OnDetaching();
        }

        private void OnPopupOpened(object sender, EventArgs e)
        {
            _previousFocusedElement = Keyboard.FocusedElement as FrameworkElement;
            
            // Queued at Input priority so the work runs after this handler returns, once the popup
            // content is in the visual tree and can be searched.
            AssociatedObject.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
            {
                FocusPopupContent();
            }));
        }

        private void OnPopupClosed(object sender, EventArgs e)
        {
            UnsubscribeFromListBox();
            
            // The IsVisible check skips an element that was hidden or removed while the popup was
            // open.
            if (_previousFocusedElement != null && _previousFocusedElement.IsVisible)
            {
                // Focus sets logical focus and Keyboard.Focus sets keyboard focus, so both move
                // back together.
                _previousFocusedElement.Focus();
                Keyboard.Focus(_previousFocusedElement);
            }
            
            _previousFocusedElement = null;
        }

        private void UnsubscribeFromListBox()
        {
            if (_listBox != null)
            {
                _listBox.PreviewKeyDown -= OnListBoxPreviewKeyDown;
                _listBox = null;
            }
        }

        private void FocusPopupContent()
        {
            // Any exception while focusing is swallowed, so focus simply stays where it was.
            try
            {
                if (AssociatedObject?.Child == null)
                    return;

                _listBox = FindVisualChild<ListBox>(AssociatedObject.Child);
                
                if (_listBox != null)
                {
                    _listBox.PreviewKeyDown += OnListBoxPreviewKeyDown;
                    
                    // Selects the first item so that Enter has a target. An empty list keeps index
                    // -1 and falls through to focusing the ListBox itself.
                    if (_listBox.SelectedIndex < 0 && _listBox.Items.Count > 0)
                    {
                        _listBox.SelectedIndex = 0;
                    }
                    
                    if (_listBox.SelectedItem != null)
                    {
                        // Layout is forced first so the item container can exist. If
                        // ContainerFromItem still returns null, the ListBox is focused instead.
                        _listBox.UpdateLayout();
                        var listBoxItem = _listBox.ItemContainerGenerator.ContainerFromItem(_listBox.SelectedItem) as ListBoxItem;
                        if (listBoxItem != null)
                        {
                            listBoxItem.Focus();
                            Keyboard.Focus(listBoxItem);
                            return;
                        }
                    }
                    
                    _listBox.Focus();
                    Keyboard.Focus(_listBox);
                    return;
                }

                // Reached only when no ListBox was found under the child.
                var focusableChild = AssociatedObject.Child;
                if (focusableChild != null)
                {
                    focusableChild.Focus();
                    Keyboard.Focus(focusableChild);
                }
            }
            catch
            {
            }
        }

        private void OnListBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                // The window is passed to both CanExecute and Execute. It is null when the
                // placement target has no Window ancestor.
                var command = FindSetContactCommand();
                var window = FindParentWindow();
                
                if (command != null && command.CanExecute(window))
                {
                    command.Execute(window);
                    e.Handled = true;
                    return;
                }
                
                // Fallback when the command is missing or refuses. The first Enter KeyBinding
                // whose command can execute with its own parameter wins. If none does, the key is
                // left unhandled for the ListBox.
                if (_listBox != null)
                {
                    foreach (var binding in _listBox.InputBindings)
                    {
                        if (binding is KeyBinding kb)
                        {
                            if (kb.Key == Key.Enter || kb.Key == Key.Return)
                            {
                                if (kb.Command != null && kb.Command.CanExecute(kb.CommandParameter))
                                {
                                    kb.Command.Execute(kb.CommandParameter);
                                    e.Handled = true;
                                    return;
                                }
                            }
                        }
                    }
                }
            }
            else if (e.Key == Key.Escape || e.Key == Key.Left)
            {
                // Closing here raises Closed, which unhooks the ListBox and restores the earlier
                // focus.
                AssociatedObject.IsOpen = false;
                e.Handled = true;
            }
        }

        private ICommand FindSetContactCommand()
        {
            try
            {
                // The search starts from PlacementTarget because popup content is hosted in a
                // separate visual tree that does not reach the page's UserControl.
                var popupParent = AssociatedObject.PlacementTarget;
                if (popupParent != null)
                {
                    var userControl = FindVisualAncestor<UserControl>(popupParent);
                    if (userControl?.DataContext != null)
                    {
                        // Looks up a public instance property by this exact name. A missing
                        // property, or a value that is not an ICommand, yields null.
                        var prop = userControl.DataContext.GetType().GetProperty("SetContactCommand");
                        if (prop != null)
                        {
                            return prop.GetValue(userControl.DataContext) as ICommand;
                        }
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        private Window FindParentWindow()
        {
            try
            {
                var popupParent = AssociatedObject.PlacementTarget;
                if (popupParent != null)
                {
                    return FindVisualAncestor<Window>(popupParent);
                }
            }
            catch
            {
            }
            return null;
        }

        private static T FindVisualAncestor<T>(DependencyObject element) where T : DependencyObject
        {
            // The search starts at the parent, so the element itself is never returned. It follows
            // visual parents only.
            var parent = VisualTreeHelper.GetParent(element);
            while (parent != null)
            {
                if (parent is T result)
                    return result;
                parent = VisualTreeHelper.GetParent(parent);
            }
            return null;
        }

        /// <summary>
        /// Depth-first, pre-order search. A child is tested before its descendants, and an earlier
        /// sibling's whole subtree is searched before any later sibling, so the first match in that
        /// order is returned.
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
                return null;

            int childCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                
                if (child is T result)
                    return result;

                var foundChild = FindVisualChild<T>(child);
                if (foundChild != null)
                    return foundChild;
            }

            return null;
        }
    }
}

/*
 * Lets the Right arrow key open the "PhoneNumbersPopup" inside the selected ListBox item's visual
 * tree. It handles the key on the preview event so the ListBox does not act on it. The popup is
 * found with a recursive search by element name.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace CALBEREL.XPhone.Behaviors
{
    /// <summary>
    /// Behavior for contact list submenu items.
    /// </summary>
    public sealed class ContactListSubmenuBehavior : Behavior<ListBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewKeyDown += OnPreviewKeyDown;
        }

        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
            {
                AssociatedObject.PreviewKeyDown -= OnPreviewKeyDown;
            }

            base.OnDetaching();
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only the Right key is handled; all other keys pass through untouched.
            if (e.Key == Key.Right)
            {
                if (AssociatedObject.SelectedItem != null)
                {
                    // ContainerFromItem gives null when the item's container has not been
                    // generated, for example when it has been virtualized away, and then nothing
                    // opens.
                    var containerItem = AssociatedObject.ItemContainerGenerator.ContainerFromItem(AssociatedObject.SelectedItem) as ListBoxItem;
                    if (containerItem != null)
                    {
                        var phoneNumbersPopup = FindChildByName<Popup>(containerItem, "PhoneNumbersPopup");
                        // Only a closed popup is opened, and only then is the key marked handled,
                        // so pressing Right again on an open popup reaches the ListBox normally.
                        if (phoneNumbersPopup != null && !phoneNumbersPopup.IsOpen)
                        {
                            phoneNumbersPopup.IsOpen = true;
                            e.Handled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first search that returns the first element of type T with that Name, checking
        /// each child before its descendants; it returns null for a null parent or when there is no
        /// match.
        /// </summary>
        private static T FindChildByName<T>(DependencyObject parent, string name)
            where T : FrameworkElement
        {
            if (parent == null)
            {
                return null;
            }

            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T frameworkElement && frameworkElement.Name == name)
                {
                    return frameworkElement;
                }

                var descendant = FindChildByName<T>(child, name);
                if (descendant != null)
                {
                    return descendant;
                }
            }

            return null;
        }
    }
}

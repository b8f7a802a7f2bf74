/*
 * Moves keyboard focus to the attached element each time it becomes visible. For a ListBox it
 * focuses the selected item's container, selecting the first item if none is selected. If there is
 * no container, it falls back to the element itself.
 */
using Microsoft.Xaml.Behaviors;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace CALBEREL.XPhone.Behaviors
{
    public sealed class FocusOnVisibleBehavior : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.IsVisibleChanged += OnIsVisibleChanged;
        }

        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
            {
                AssociatedObject.IsVisibleChanged -= OnIsVisibleChanged;
            }

            base.OnDetaching();
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Reacts only to becoming visible; hiding the element does nothing.
            if ((bool)e.NewValue == true)
            {
                // Queued at Input priority so it runs after queued work of higher priority, such
                // as layout and rendering, when item containers are more likely to exist.
                AssociatedObject.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
                {
                    SetFocusToElement();
                }));
            }
        }

        private void SetFocusToElement()
        {
            try
            {
                // Checked again because the element may have been detached or hidden again before
                // the queued call runs.
                if (AssociatedObject is null || !AssociatedObject.IsVisible)
                {
                    return;
                }

                if (AssociatedObject is System.Windows.Controls.ListBox listBox)
                {
                    if (listBox.SelectedIndex < 0 && listBox.Items.Count > 0)
                    {
                        listBox.SelectedIndex = 0;
                    }

                    if (listBox.SelectedItem != null)
                    {
                        // The container can be null when it has not been generated yet; the code
                        // then falls through and focuses the ListBox itself.
                        var targetItem = listBox.ItemContainerGenerator.ContainerFromItem(listBox.SelectedItem) as System.Windows.Controls.ListBoxItem;
                        if (targetItem != null)
                        {
                            targetItem.Focus();
                            // Keyboard.Focus is called after Focus so that keyboard focus, not
                            // just logical focus, ends up on the item.
                            Keyboard.Focus(targetItem); 
                            return;
                        }
                    }
                }

                AssociatedObject.Focus();
                Keyboard.Focus(AssociatedObject);
            }
            catch (Exception)
            {
            }
        }
    }
}

/*
 * Forwards mouse wheel input from the attached element up the element tree and also scrolls a
 * scroll viewer found in or under the element. OnAttached subscribes to PreviewMouseWheel and
 * OnDetaching removes that handler before the base detach. On each wheel turn the handler marks
 * the preview event handled, raises a new MouseWheel event from the element with the same data,
 * then looks up a scroll viewer by the element's type and moves it by the sign of the delta.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CALBEREL.XPhone.Extensions;
using Microsoft.Xaml.Behaviors;


namespace CALBEREL.XPhone.Controls
{
    /// <summary>
    /// Allows the mouse wheel events of a beheavio are bubbled
    /// up the logical tree. This is useful to support scrolling
    /// in the parent container rather than only inside the 
    /// control that defines the behavior.
    /// </summary>
    public sealed class BubbleScrollBehavior : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            var element = AssociatedObject;
            if (element != null)
            {
                element.PreviewMouseWheel += AssociatedObjectPreviewMouseWheel;
            }
        }

        protected override void OnDetaching()
        {
            var element = AssociatedObject;
            if (element != null)
            {
                element.PreviewMouseWheel -= AssociatedObjectPreviewMouseWheel;
            }
            base.OnDetaching();
        }

        private void AssociatedObjectPreviewMouseWheel(object a_sender, MouseWheelEventArgs a_e)
        {
            var associatedObject = AssociatedObject;
            if (associatedObject == null)
            {
                return;
            }

            // Marking the preview event handled keeps the element's own wheel handling from
            // consuming the turn; the replacement MouseWheel event keeps the same device,
            // timestamp and delta.
            a_e.Handled = true;

            // Bubble up the event...
            associatedObject.RaiseEvent(new MouseWheelEventArgs(a_e.MouseDevice, a_e.Timestamp, a_e.Delta) { RoutedEvent = UIElement.MouseWheelEvent });

            // https://stackoverflow.com/questions/11619361/how-to-scroll-down-a-scrollviewer-that-is-defined-in-a-control-template
            var scrollViewerObject = FindScrollViewer();
            // A negative delta, such as -120 for one notch towards the user, scrolls down; zero or
            // a positive delta scrolls up.
            if (scrollViewerObject is XScrollViewer xScrollViewer)
            {
                if (a_e.Delta < 0)
                {
                    xScrollViewer.ScrollDown();
                }
                else
                {
                    xScrollViewer.ScrollUp();
                }
            }
            else if (scrollViewerObject is ScrollViewer scrollViewer)
            {
                if (a_e.Delta < 0)
                {
                    scrollViewer.LineDown();
                }
                else
                {
                    scrollViewer.LineUp();
                }
            }
        }

        /// <summary>
        /// The lookup is chosen by type in this order: ListBox, then Panel, then XComboBox; any
        /// other element yields null, so the handler only re-raises the event.
        /// </summary>
        private object FindScrollViewer()
        {
            if (AssociatedObject is ListBox listBox)
            {
                return FindScrollViewer(listBox);
            }

            if (AssociatedObject is Panel panel)
            {
                return FindScrollViewer(panel);
            }

            if (AssociatedObject is XComboBox comboBox)
            {
                // For XComboBox only the template part named "ScrollViewer" is tried, with no
                // search of the visual tree.
                return comboBox.Template.FindName("ScrollViewer", AssociatedObject) as ScrollViewer;
            }

            return null;
        }

        /// <summary>
        /// The template part named "ScrollViewer" is tried first; only when that is missing or not
        /// a ScrollViewer does the FindVisualChild extension search the visual tree.
        /// </summary>
        private static object FindScrollViewer(Control a_listBox)
        {
            if (a_listBox == null)
            {
                return null;
            }
            return a_listBox.Template.FindName("ScrollViewer", a_listBox) as ScrollViewer
                ?? a_listBox.FindVisualChild<ScrollViewer>();
        }

        /// <summary>
        /// Only the panel's direct children are checked, and the first ScrollViewer among them
        /// wins; a null panel or no match returns null.
        /// </summary>
        private static object FindScrollViewer(Panel a_panel)
        {
            var children = a_panel?.Children;
            if (children == null)
            {
                return null;
            }
            return children.OfType<ScrollViewer>().FirstOrDefault();
        }
    }
}

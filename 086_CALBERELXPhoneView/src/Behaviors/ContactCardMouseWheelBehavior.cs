/*
 * Redirects mouse-wheel scrolling over a contact card to whichever scrollable part of the card is
 * currently visible. The preview wheel event is swallowed, re-raised as a plain MouseWheel event
 * from the card, and then FindScrollViewer picks a target in a fixed order: a visible contact
 * editor, the voice-mail transcription viewer, the call-center transcription viewer, then the
 * details list box or dashboard control. List boxes and panels are reduced to their inner
 * ScrollViewer by the two static overloads. Each wheel event then scrolls the target one step up
 * or down, according to the sign of the delta.
 */
using Microsoft.Xaml.Behaviors;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using CALBEREL.Dashboard.Client;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.View.Views;

namespace CALBEREL.XPhone.View.Behaviors
{
    /// <summary>
    ///  The CALBEREL.XPhone.View.Behaviors.ContactCardMouseWheelBehavior class.
    /// </summary>
    public sealed class ContactCardMouseWheelBehavior : Behavior<ContactCard>
    {
        #region Methods

        /// <exclude />
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.PreviewMouseWheel += AssociatedObjectPreviewMouseWheel;
        }

        /// <exclude />
        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
            {
                AssociatedObject.PreviewMouseWheel -= AssociatedObjectPreviewMouseWheel;
            }

            base.OnDetaching();
        }

        private void AssociatedObjectPreviewMouseWheel(object a_sender, MouseWheelEventArgs a_args)
        {
            // Marking the preview event handled also stops the paired bubbling MouseWheel from
            // reaching controls inside the card, so they cannot scroll on their own. The event
            // raised next lets listeners on the card and its ancestors still see the wheel.
            a_args.Handled = true;

            AssociatedObject.RaiseEvent(new MouseWheelEventArgs(a_args.MouseDevice, a_args.Timestamp, a_args.Delta)
            {
                RoutedEvent = UIElement.MouseWheelEvent
            });

            var control = FindScrollViewer();
            var scrollViewer = control as ScrollViewer;
            var xScrollViewer = control as XScrollViewer;
            var dashboardExtendedCtrl = control as DashboardExtendedCtrl;
            // XScrollViewer is tested first, so its own ScrollDown/ScrollUp take precedence over
            // generic line scrolling. A negative delta, from the wheel turned toward the user,
            // scrolls down. If the target is neither type, or is null, nothing scrolls.
            if (xScrollViewer != null)
            {
                if (a_args.Delta < 0)
                {
                    xScrollViewer.ScrollDown();
                }
                else
                {
                    xScrollViewer.ScrollUp();
                }
            }
            else if (scrollViewer != null)
            {
                if (a_args.Delta < 0)
                {
                    scrollViewer.LineDown();
                }
                else
                {
                    scrollViewer.LineUp();
                }
            }
        }

        private FrameworkElement FindScrollViewer()
        {
            FrameworkElement result = null;

            var contactCard = AssociatedObject as ContactCard;
            if (contactCard != null)
            {
                var editor = contactCard.FindVisualChild<CtrlContactEditor>();
                if ((editor != null) && editor.IsVisible)
                {
                    result = editor;

                    // Returns the first ScrollViewer in the editor's visual tree, or null, and
                    // skips the list-box and panel steps below.
                    return result.FindVisualChild<ScrollViewer>();
                }

                if ((contactCard.VoiceMailTranscriptionScrollViewer != null) && contactCard.VoiceMailTranscriptionScrollViewer.IsVisible)
                {
                    return contactCard.VoiceMailTranscriptionScrollViewer;
                }

                if ((contactCard.CallCenterTranscriptionScrollViewer != null) && contactCard.CallCenterTranscriptionScrollViewer.IsVisible)
                {
                    return contactCard.CallCenterTranscriptionScrollViewer;
                }

                if ((contactCard.DashboardCtrl != null) && contactCard.DashboardCtrl.IsVisible)
                {
                    result = contactCard.DashboardCtrl;
                }

                // This is checked after the dashboard, so when both are visible the details list
                // box replaces the dashboard as the target.
                if ((contactCard.ContactDetails != null) && contactCard.ContactDetails.IsVisible)
                {
                    result = contactCard.ContactDetails.DetailsListBox;
                }
            }

            var listBox = result as ListBox;
            if (listBox != null)
            {
                return FindScrollViewer(listBox);
            }

            var panel = result as Panel;
            if (panel != null)
            {
                return FindScrollViewer(panel);
            }

            // Anything that is neither a ListBox nor a Panel is returned unchanged, including null
            // when the card shows none of these parts.
            return result;
        }

        private static FrameworkElement FindScrollViewer(Control a_listBox)
        {
            if (a_listBox == null)
            {
                return null;
            }

            // Prefers the template part named ScrollViewer. If the template has none, it falls
            // back to the first ScrollViewer in the visual tree.
            return a_listBox.Template.FindName("ScrollViewer", a_listBox) as ScrollViewer ?? a_listBox.FindVisualChild<ScrollViewer>();
        }

        private static FrameworkElement FindScrollViewer(Panel a_panel)
        {
            var children = a_panel?.Children;
            if (children == null)
            {
                return null;
            }

            // Only direct children are searched, not nested elements.
            return children.OfType<ScrollViewer>().FirstOrDefault();
        }
        #endregion
    }
}

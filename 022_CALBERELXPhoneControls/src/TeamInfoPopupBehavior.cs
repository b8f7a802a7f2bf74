using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using CALBEREL.XPhone.Extensions;
using Microsoft.Xaml.Behaviors;


namespace CALBEREL.XPhone.Controls
{
    // Note:    The changes to the Popup's child which occur in this class bring the UiAutomation children
    //          into conflict with the current state of the control. Be aware that a simple Compact Stick
    //          UI Test should always be run after changes are made here.
    //          Hence something like the following is useless: "child.FindVisualAncestor<Popup>().Child = null;"
    //          No children will be found in a UiTest after this.

    /// <summary>
    /// Controls how the team info popup is placed inside the parent container.
    /// </summary>
    /// <remarks>
    /// Only the direction down-to-up and up-to-down are supported.
    /// </remarks>
    public sealed class TeamInfoPopupBehavior : Behavior<Popup>
    {
        #region Fields

        /// <summary>
        /// Computed on the first open only and then kept for the life of the behavior.
        /// </summary>
        private double?     m_maxWidth;
        /// <summary>
        /// The offset from before the switch to Bottom. Once set it is never cleared, so every
        /// later restore forces Top.
        /// </summary>
        private double?     m_initialVerticalOffset;
        /// <summary>
        /// Set on detach so that work deferred at open leaves the popup alone afterwards.
        /// </summary>
        private bool        m_isDetached;
        #endregion


        protected override void OnAttached()
        {
            base.OnAttached();

            var popup = AssociatedObject;
            if (popup != null)
            {
                popup.Opened += OnTargetOpened;
                popup.Closed += OnTargetClosed;
            }
        }

        protected override void OnDetaching()
        {
            m_isDetached = true;

            var popup = AssociatedObject;
            if (popup != null)
            {
                popup.Opened -= OnTargetOpened;
                popup.Closed -= OnTargetClosed;
            }
            base.OnDetaching();
        }

        /// <summary>
        /// Ignores the maximum width of parent's list box item
        /// while opening in order to stretch the team info popup's
        /// width beyond it.
        /// </summary>
        /// <remarks>
        /// Created for vertical resizing changes in team tooltips.
        /// </remarks>
        public bool IgnoreMaxWidth { get; set; }

        /// <summary>
        /// Occurs when the target popup is about to open.
        /// </summary>
        /// <param name="a_sender">Unused event sender.</param>
        /// <param name="a_args">Unused event args.</param>
        private void OnTargetOpened(object a_sender, EventArgs a_args)
        {
            var target = AssociatedObject;
            if (target != null)
            {
                if (!m_maxWidth.HasValue && !IgnoreMaxWidth)
                {
                    var container = target.FindVisualAncestor<ListBoxItem>();
                    if (container != null)
                    {
                        // Example: an item 200 wide with padding 4 on each side gives a max width
                        // of 208.
                        m_maxWidth = container.ActualWidth + container.Padding.Left + container.Padding.Right;
                    }
                    else
                    {
                        // Without a ListBoxItem ancestor the limit is 10 less than the current
                        // MaxWidth. An infinite MaxWidth stays infinite.
                        m_maxWidth = target.MaxWidth - 10;
                    }
                    target.MaxWidth = m_maxWidth.Value;
                }
                // Any exception in this block is swallowed, including a failed cast when Child or
                // PlacementTarget is not a FrameworkElement.
                try
                {
                    var targetBounds = ((FrameworkElement)target.Child).GetAbsolutePlacement();
                    var ownerBounds = ((FrameworkElement)target.PlacementTarget).GetAbsolutePlacement();
                    // The child lies below its owner although Top was requested, so placement is
                    // switched to Bottom explicitly.
                    if (ownerBounds.Y < targetBounds.Y)
                    {
                        if (target.Placement == PlacementMode.Top)
                        {
                            SetBottomPlacement(target, target.Child);
                        }
                    }
                    else
                    {
                        // Otherwise any earlier switch is undone, or space above is checked again
                        // once layout has run.
                        RestoreInitialState(target, true);
                    }
                }
                catch(Exception)
                {
                    // Target's child might be null.
                }
            }
        }

        /// <summary>
        /// Occurs when the target popup closed.
        /// </summary>
        /// <param name="a_sender">Unused event sender.</param>
        /// <param name="a_args">Unused event args.</param>
        private void OnTargetClosed(object a_sender, EventArgs a_args)
        {
            // Closing undoes the switch without the deferred check.
            RestoreInitialState(AssociatedObject, false);
        }

        /// <summary>
        /// Restores the initial state by restoring the popup position.
        /// </summary>
        /// <param name="a_target">The target popup.</param>
        /// <param name="a_onOpened">True/false depending on where the method was called from.</param>
        private async void RestoreInitialState(Popup a_target, bool a_onOpened)
        {
            if (a_target == null)
            {
                return;
            }
            if (m_initialVerticalOffset.HasValue)
            {
                a_target.Placement = PlacementMode.Top;
                // Writes the offset only when it differs, so an unchanged value is not set again.
                if (Math.Abs(a_target.VerticalOffset - m_initialVerticalOffset.Value) > double.Epsilon)
                {
                    a_target.VerticalOffset = m_initialVerticalOffset.Value;
                }
                if (a_target.Child is TeamInfoContent teamInfoContent)
                {
                    // In case the popup does not have an allocate size after this method has been called
                    // (for instance, when the user drags a call from the pinboard to the users team control)
                    // this ensures that the content of the TeamInfoContent is still correctly placed.
                    teamInfoContent.Placement = a_target.Placement;
                }
            }
            else if (a_onOpened)
            {
                // Deferred to ContextIdle so the content's DesiredSize has been measured before it
                // is compared.
                await Dispatcher.BeginInvoke(
                    DispatcherPriority.ContextIdle,
                    new Action(() =>
                    {
                        if (m_isDetached)
                        {
                            return;
                        }
                        if (a_target.IsLoaded)
                        {
                            if (!(a_target.Child is TeamInfoContent teamInfoContent))
                            {
                                return;
                            }
                            var ownerBounds = ((FrameworkElement)a_target.PlacementTarget).GetAbsolutePlacement();

                            // Content taller than the space above the owner (its Y position) is
                            // moved below the owner.
                            if (teamInfoContent.DesiredSize.Height > ownerBounds.Y)
                            {
                                SetBottomPlacement(a_target, teamInfoContent);
                            }
                        }
                    }));
            }
        }

        /// <summary>
        /// Changes the placement of the target to bottom.
        /// </summary>
        /// <param name="a_target">The target popup.</param>
        /// <param name="a_child">The popups child.</param>
        /// <remarks>Left and right are not supported because the required layout is only needed for the vertical direction.</remarks>
        private void SetBottomPlacement(Popup a_target, UIElement a_child)
        {
            // The 'magic' number is a value which positions the popup without overlapping the control's list box item
            // (which happens at 8pixels and greater) but just inside the border (0). The -7 is what was required
            // after testing with various DPIs.
            m_initialVerticalOffset = a_target.VerticalOffset;
            a_target.Placement = PlacementMode.Bottom;
            a_target.VerticalOffset = -7;

            if (a_child is TeamInfoContent teamInfoContent)
            {
                // Keeps the content's own Placement matching the popup's, so it lays out for the
                // same direction.
                teamInfoContent.Placement = a_target.Placement;
            }
        }
    }
}

namespace CALBEREL.XPhone.Behaviors
{
    using System;
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Threading;

    /// <summary>
    /// Represents a behavior that can be attached to a <see cref="Popup"/> element.
    /// The closing of the popup is canceled once, and then it is closed after a time has passed. 
    /// </summary>
    public sealed class HoverPopupDelayedCloseBehavior : Microsoft.Xaml.Behaviors.Behavior<Popup>
    {
        #region [Public methods]

        #region Behavior implementation

        /// <summary>
        /// Called after the behavior is attached to the <see cref="Microsoft.Xaml.Behaviors.Behavior.AssociatedObject"/>.
        /// </summary>
        /// <remarks>
        /// Override this to hook up functionality to the <see cref="Microsoft.Xaml.Behaviors.Behavior.AssociatedObject"/>.
        /// </remarks>
        protected override void OnAttached()
        {
            base.OnAttached();

            Popup _popup = this.AssociatedObject;

            if (_popup != null)
            {
                // PlacementTarget is read only once, here; a target assigned after attaching is
                // never hooked, and the behavior then does nothing.
                m_placementTarget = _popup.PlacementTarget as UIElement;

                if (m_placementTarget != null)
                {
                    m_placementTarget.MouseEnter += this.PlacementTarget_MouseEnter;
                    m_placementTarget.MouseLeave += this.PlacementTarget_MouseLeave;

                    _popup.MouseLeave += this.Popup_MouseLeave;
                }
            }
        }

        /// <summary>
        /// Called when the behavior is being detached from its <see cref="Microsoft.Xaml.Behaviors.Behavior.AssociatedObject"/>, but before it has actually
        /// occurred.
        /// </summary>
        /// <remarks>
        /// Override this to unhook functionality from the <see cref="Microsoft.Xaml.Behaviors.Behavior.AssociatedObject"/>.
        /// </remarks>
        protected override void OnDetaching()
        {
            if (this.AssociatedObject != null)
            {
                if (m_placementTarget != null)
                {
                    m_placementTarget.MouseEnter -= this.PlacementTarget_MouseEnter;
                    m_placementTarget.MouseLeave -= this.PlacementTarget_MouseLeave;
                }

                this.AssociatedObject.MouseLeave -= this.Popup_MouseLeave;
            }

            base.OnDetaching();
        }

        #endregion

        #endregion

        #region [Private methods]

        #region Mouse event handling

        private void PlacementTarget_MouseEnter(object sender, MouseEventArgs e)
        {
            Popup popup = this.AssociatedObject;

            if (popup == null || m_placementTarget == null)
            {
                return;
            }

            // Opens only while the pointer is still over the target, so a stray enter event cannot
            // open the popup.
            popup.IsOpen = m_placementTarget.IsMouseOver;
        }

        private void PlacementTarget_MouseLeave(object sender, MouseEventArgs e)
        {
            this.StartPopupCloseTimer();
        }

        private void Popup_MouseLeave(object sender, MouseEventArgs e)
        {
            this.StartPopupCloseTimer();
        }

        #endregion

        #region Timer closing

        /// <summary>
        /// Restarts a single one-shot 500 ms countdown each time the pointer leaves the target or
        /// the popup, so moving from target to popup and back keeps it open.
        /// </summary>
        private void StartPopupCloseTimer()
        {
            Popup _popup = this.AssociatedObject;

            if (_popup == null || m_placementTarget == null)
            {
                return;
            }

            // No countdown starts while the pointer is over either element; moving across the gap
            // between them does not close the popup.
            if (!m_placementTarget.IsMouseOver && !_popup.IsMouseOver)
            {
                if (m_timer == null)
                {
                    // The -1 ms period disables repeats, so the callback fires once per start or
                    // Change.
                    m_timer = new System.Threading.Timer(this.ClosePopup, null, intervall, intervallDisabled);
                }
                else
                {
                    m_timer.Change(intervall, intervallDisabled);
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, so the popup is touched only through the UI dispatcher.
        /// </summary>
        private void ClosePopup(Object state)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                Popup _popup = this.AssociatedObject;

                if (_popup == null || m_placementTarget == null)
                {
                    return;
                }

                // Checked again on the UI thread because the pointer may have come back during the
                // 500 ms delay.
                if (!m_placementTarget.IsMouseOver && !_popup.IsMouseOver)
                {
                    _popup.IsOpen = false;
                }
            });
        }

        #endregion

        #endregion

        #region [Attributes]

        private static readonly TimeSpan intervall = TimeSpan.FromMilliseconds(500.0);
        private static readonly TimeSpan intervallDisabled = TimeSpan.FromMilliseconds(-1.0);

        private Timer m_timer;
        private UIElement m_placementTarget;

        #endregion
    }
}

/*
 * Ties a pop-out conversation window to its conversation view model. When the window is activated
 * or clicked with the left mouse button, the view model's blinking is stopped. When the window
 * closes, the bindings on its named child elements are cleared. Handlers are subscribed in
 * OnAttached and unsubscribed in OnDetaching, each guarded by a null check on the window.
 */
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.View.Views;
using CALBEREL.XPhone.ViewModel.ViewModels;
using Microsoft.Xaml.Behaviors;
using System;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.View.Behaviors
{
    internal sealed class PopOutConversationBehavior : Behavior<PopOutConversation>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            var window = AssociatedObject;
            if (window != null)
            {
                window.Activated += this.OnAssociatedObjectActivated;
                // This is the preview (tunneling) event, so the click reaches this handler even
                // when a child control handles the mouse-down.
                window.PreviewMouseLeftButtonDown += this.OnAssociatedObjectPreviewMouseLeftButtonDown;
                window.Closed += this.PopOutConversation_Closed;
            }
        }

        protected override void OnDetaching()
        {
            var window = AssociatedObject;
            if (window != null)
            {
                window.Activated -= this.OnAssociatedObjectActivated;
                window.PreviewMouseLeftButtonDown -= this.OnAssociatedObjectPreviewMouseLeftButtonDown;
                window.Closed -= this.PopOutConversation_Closed;
            }

            base.OnDetaching();
        }

        private void OnAssociatedObjectActivated(object a_sender, EventArgs a_args)
        {
            this.StopBlinking();
        }

        private void OnAssociatedObjectPreviewMouseLeftButtonDown(object a_sender, System.Windows.Input.MouseButtonEventArgs a_args)
        {
            this.StopBlinking();
        }

        private void StopBlinking()
        {
            try
            {
                // If the DataContext is null or is not a CtrlConversationViewModel, there is
                // nothing to stop and the method returns.
                if (!(this.AssociatedObject.DataContext is CtrlConversationViewModel viewModel))
                {
                    return;
                }

                viewModel.StopBlinking();
            }
            catch (Exception e)
            {
                // Any exception is logged and swallowed, so a failure here does not escape into
                // the activation or mouse event that triggered it.
                Log.Write.ERROR(e);
            }
        }

        private void PopOutConversation_Closed(object sender, EventArgs e)
        {
            // The bindings on each named element are removed so that the element no longer tracks
            // its binding sources after the window has closed.
            BindingOperations.ClearAllBindings(AssociatedObject.Caption);
            BindingOperations.ClearAllBindings(AssociatedObject.ScreenSharingCaption);
            BindingOperations.ClearAllBindings(AssociatedObject.CtrlConversation);
            BindingOperations.ClearAllBindings(AssociatedObject.ScreenSharingPanel);
            BindingOperations.ClearAllBindings(AssociatedObject.ScreenSharingHaveControlBorder);
            BindingOperations.ClearAllBindings(AssociatedObject.ScreenSharingConnectingBorder);
            BindingOperations.ClearAllBindings(AssociatedObject.ScreenSharingNotificationBorder);
            BindingOperations.ClearAllBindings(AssociatedObject.IconPresenter);
            BindingOperations.ClearAllBindings(AssociatedObject.Button);
            BindingOperations.ClearAllBindings(AssociatedObject.TextBlock);
            BindingOperations.ClearAllBindings(AssociatedObject.ScreenSharingToolbar);
        }
    }
}

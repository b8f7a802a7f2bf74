/*
 * Lets a button inside a menu item close the menu's popup on release and run its XPCommand, while
 * mouse movement hands keyboard focus to the enclosing menu item in a vertical stack. The popup is
 * taken from the Tag of the nearest MenuItem ancestor. Mouse down sets a pressed flag. The
 * mouse-up handler reads that flag to choose between clearing focus and running the command, then
 * resets it. The two handlers therefore act as a pair for one click.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using Microsoft.Xaml.Behaviors;

namespace CALBEREL.XPhone.Behaviors
{
    /// <summary>
    /// Behavior that handles mouse grips on a button within a <see cref="System.Windows.Controls.StackPanel"/>.
    /// </summary>
    public sealed class CommandsMenuButtonBehavior : Behavior<System.Windows.Controls.Button>
    {
        /// <summary>
        /// Set by a left-button press on this button and reset at the end of every release; while
        /// it is true, a release clears focus instead of running the command.
        /// </summary>
        private bool m_isPressed;

        //#########################################################################
        protected override void OnAttached()
        {
            base.OnAttached();

            System.Windows.Controls.Button button = AssociatedObject;
            if (button != null)
            {
                button.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
                button.PreviewMouseLeftButtonUp += OnPreviewMouseLeftButtonUp;
                button.PreviewMouseMove += OnPreviewMouseMove;
            }
        }

        //#########################################################################
        protected override void OnDetaching()
        {
            System.Windows.Controls.Button button = AssociatedObject;
            if (button != null)
            {
                button.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
                button.PreviewMouseLeftButtonUp -= OnPreviewMouseLeftButtonUp;
                button.PreviewMouseMove -= OnPreviewMouseMove;
            }

            base.OnDetaching();
        }

        /// <summary>
        /// Called when the button is pressed.
        /// </summary>
        private void OnPreviewMouseLeftButtonDown(object a_sender, MouseButtonEventArgs a_args)
        {
            m_isPressed = true;
        }

        /// <summary>
        /// Called when the mouse button is released.
        /// </summary>
        private void OnPreviewMouseLeftButtonUp(object a_sender, MouseButtonEventArgs a_args)
        {
            System.Windows.Controls.Button button = AssociatedObject;
            if (button != null)
            {
                System.Windows.Controls.MenuItem rootItem = button.FindVisualAncestor<System.Windows.Controls.MenuItem>();
                if (rootItem?.Tag is Popup popup)
                {
                    // Closing is queued at ContextIdle, so it runs after the current mouse input
                    // has been processed rather than inside this preview handler.
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, (Action) (() =>
                    {
                        popup.IsOpen = false;
                        if (popup.IsOpen)
                        {
                            Keyboard.ClearFocus();
                        }
                    }));
                }

                // Because the flag is reset only at the end of this method, the command branch
                // runs only when the release arrives without a press recorded on this button
                // before it.
                if (m_isPressed)
                {
                    // do not execute command directly, but cancel/clear any current focus
                    Keyboard.ClearFocus();
                }

                else if (button.DataContext is XPCommand command)
                {
                    // Root commands and commands whose drop-down is shown are not executed from
                    // here. CanExecute gates the rest, and both calls pass null as the parameter.
                    if ((!command.IsRoot) && (!command.IsDropDownVisible))
                    {
                        if (command.CanExecute(null))
                        {
                            command.Execute(null);
                        }
                    }
                }
            }

            m_isPressed = false;
        }

        /// <summary>
        /// Raised continuously when the mouse is moved.
        /// </summary>
        private void OnPreviewMouseMove(object a_sender, MouseEventArgs a_args)
        {
            System.Windows.Controls.Button button = AssociatedObject;
            // Buttons with any ClickMode other than Release are left untouched by mouse movement.
            if (button == null || button.ClickMode != System.Windows.Controls.ClickMode.Release)
            {
                return;
            }

            System.Windows.Controls.MenuItem menuItem = button.FindVisualAncestor<System.Windows.Controls.MenuItem>();
            // A menu item that already has keyboard focus within is not refocused, which keeps
            // repeated move events from queuing focus again.
            if (menuItem == null || menuItem.IsKeyboardFocusWithin)
            {
                return;
            }

            System.Windows.Controls.StackPanel stackPanel = menuItem.FindVisualAncestor<System.Windows.Controls.StackPanel>();
            // Focus moves only for menu items stacked vertically; a horizontal or missing
            // StackPanel leaves focus unchanged.
            if (stackPanel != null && stackPanel.Orientation == System.Windows.Controls.Orientation.Vertical)
            {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, (Action) (() =>
                {
                    // Focusing is deferred to ContextIdle, and any exception it throws is
                    // swallowed, so the focus attempt cannot interrupt mouse handling.
                    try
                    {
                        Keyboard.Focus(menuItem);
                    }
                    catch
                    {
                    }
                }));
            }
        }
    }
}

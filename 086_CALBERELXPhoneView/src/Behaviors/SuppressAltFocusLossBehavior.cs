/*
 * Swallows presses of the left Alt key on the attached element during the tunneling PreviewKeyDown
 * stage, so handlers later in the route do not receive them as unhandled. Right Alt and every
 * other key pass through unchanged.
 */
using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace CALBEREL.XPhone.View.Behaviors
{
    /// <summary>
    /// Suppress WPF's non-usability alt-focus loss
    /// </summary>
    public class SuppressAltFocusLossBehavior : Behavior<FrameworkElement>
    {
        #region Overrides

        protected override void OnAttached( )
        {
            base.OnAttached( );

            AssociatedObject.PreviewKeyDown += OnPreviewKeyDown;
        }

        protected override void OnDetaching( )
        {
            AssociatedObject.PreviewKeyDown -= OnPreviewKeyDown;

            base.OnDetaching( );
        }
        #endregion

        #region Private methods

        private void OnPreviewKeyDown( object sender,
                                       KeyEventArgs e )
        {
            //  Just handle left alt-key, leave right alt for other shortcuts, e.g. {Alt}+{Shift}+... hotkey
            if( e.Key == Key.LeftAlt || 
                e.SystemKey == Key.LeftAlt )
            { 
                e.Handled = true;
            }
        }
        #endregion
    }
}

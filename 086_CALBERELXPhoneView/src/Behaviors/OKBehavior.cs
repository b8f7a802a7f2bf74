/*
 * Gives a button a brief visual confirmation: when a mouse button is released over it, its style
 * switches to OkStyle for one second and then goes back to the style it had before.
 */
using Microsoft.Xaml.Behaviors;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CALBEREL.XPhone.View.Behaviors
{
    public class OKBehavior : Behavior<Button>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.PreviewMouseUp += this.AssociatedObject_PreviewMouseUp;
        }

        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
            {
                this.AssociatedObject.PreviewMouseUp -= this.AssociatedObject_PreviewMouseUp;
            }

            base.OnDetaching();
        }

        private async void AssociatedObject_PreviewMouseUp(object a_sender, MouseButtonEventArgs a_e)
        {
            var button = (Button)a_sender;

            // A second release while the flash is still running returns here, so OkStyle is never
            // saved as the style to restore.
            if (button.Style == this.OkStyle)
            {
                return;
            }

            var savedStyle = button.GetValue(FrameworkElement.StyleProperty);

            button.SetValue(FrameworkElement.StyleProperty, this.OkStyle);

            // The delay is awaited without blocking, so the UI keeps responding while the button
            // shows OkStyle.
            await Task.Delay(1000);

            button.SetValue(FrameworkElement.StyleProperty, savedStyle);
        }

        public Style OkStyle { get; set; }
    }
}

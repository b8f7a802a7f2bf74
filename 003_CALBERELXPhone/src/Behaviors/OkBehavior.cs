/*
 * Gives a button brief feedback: on each mouse release it switches the button to OkStyle for one
 * second, then restores the style it had before.
 */
using Microsoft.Xaml.Behaviors;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CALBEREL.XPhone.Behaviors
{
  public class OKBehavior : Behavior<Button>
  {
    protected override void OnAttached()
    {
      base.OnAttached();
      AssociatedObject.PreviewMouseUp += AssociatedObject_PreviewMouseUp;
    }

    protected override void OnDetaching()
    {
      if (AssociatedObject != null)
      {
        AssociatedObject.PreviewMouseUp -= AssociatedObject_PreviewMouseUp;
      }
      base.OnDetaching();
    }

    public Style OkStyle { get; set; }

    private async void AssociatedObject_PreviewMouseUp(object a_sender, MouseButtonEventArgs a_e)
    {
      var button = (Button) a_sender;
      // A release during the one-second window returns here. Without this, the OkStyle itself
      // would be saved and restored, and the button would keep it.
      if (button.Style == OkStyle)
      {
        return;
      }

      // Captured before the swap so the delayed restore puts back the earlier style.
      var style = button.GetValue(FrameworkElement.StyleProperty);
      button.SetValue(FrameworkElement.StyleProperty, OkStyle);
      await Task.Delay(1000);
      button.SetValue(FrameworkElement.StyleProperty, style);
    }
  }
}

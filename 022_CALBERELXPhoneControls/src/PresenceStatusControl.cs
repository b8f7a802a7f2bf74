using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;

namespace CALBEREL.XPhone.Controls
{
    /// <summary>
    /// Picker of the own presence status: shows the current status text and opens the status list
    /// (the toolbar commands) as a drop-down.
    /// </summary>
    public class PresenceStatusControl : Control
    {
        /// <summary>
        /// Null by default.
        /// </summary>
        public static readonly DependencyProperty DisplayTextProperty = DependencyProperty.Register(nameof(DisplayText), typeof(string), typeof(PresenceStatusControl), new PropertyMetadata(null));

        /// <summary>
        /// Binds two-way by default, so a binding on IsDropDownOpen receives changes made inside
        /// the control without Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register(nameof(IsDropDownOpen), typeof(bool), typeof(PresenceStatusControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Registered under the CLR property's name, which XAML bindings need to find the property.
        /// </summary>
        public static readonly DependencyProperty GetCommandToolbarCommandProperty = DependencyProperty.Register(nameof(GetCommandToolbarCommand), typeof(ICommand), typeof(PresenceStatusControl), new PropertyMetadata(null));

        public string DisplayText
        {
            get { return (string)GetValue(DisplayTextProperty); }
            set { SetValue(DisplayTextProperty, value); }
        }

        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        /// <summary>
        /// Fills the drop-down with the status commands.
        /// </summary>
        public ICommand GetCommandToolbarCommand
        {
            get { return (ICommand)GetValue(GetCommandToolbarCommandProperty); }
            set { SetValue(GetCommandToolbarCommandProperty, value); }
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // Gives UI Automation a peer of its own for this control.
            return new PresenceStatusControlAutomationPeer(this);
        }
    }
}

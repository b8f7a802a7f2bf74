/*
 * Automation peer that reports the ForwardingConfiguration window to screen readers as a Window
 * with a fixed class name, and takes its name and help text from resource strings.
 */
using System.Windows.Automation.Peers;

namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// AutomationPeer for ForwardingConfiguration to provide accessibility information to screen readers.
    /// </summary>
    public class ForwardingConfigurationAutomationPeer : WindowAutomationPeer
    {
        /// <summary>
        /// The owner parameter type limits this peer to ForwardingConfiguration windows.
        /// </summary>
        public ForwardingConfigurationAutomationPeer(ForwardingConfiguration owner)
            : base(owner)
        {
        }

        protected override string GetClassNameCore()
        {
            return nameof(ForwardingConfiguration);
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Window;
        }

        protected override string GetNameCore()
        {
            return Properties.Resource.ScreenReader_ForwardingConfiguration;
        }

        protected override string GetHelpTextCore()
        {
            return Properties.Resource.ScreenReader_ForwardingConfigurationHelpText;
        }
    }
}

/*
 * Describes the queue details window to UI Automation. It reports a fixed class name and the
 * Window control type. Its name and help text come from the window's AutomationProperties, with
 * localized resource strings used as fallbacks.
 */
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace CALBEREL.XPhone.View.Views
{
    public class CallCenterQueueDetailsAutomationPeer : WindowAutomationPeer
    {
        public CallCenterQueueDetailsAutomationPeer(CallCenterQueueDetails owner) : base(owner)
        {
        }

        protected override string GetClassNameCore()
        {
            return "CallCenterQueueDetails";
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Window;
        }

        /// <summary>
        /// The name is resolved in order: an explicit automation name, then the window Title, then
        /// the default resource string. An empty automation name counts as unset.
        /// </summary>
        protected override string GetNameCore()
        {
            var window = Owner as CallCenterQueueDetails;
            if (window == null)
            {
                return XPhone.Properties.Resource.ScreenReader_CallCenterQueueDetailsDefault;
            }
            var customName = AutomationProperties.GetName(window);
            return string.IsNullOrEmpty(customName) ? window?.Title ?? XPhone.Properties.Resource.ScreenReader_CallCenterQueueDetailsDefault : customName;
        }

        protected override string GetHelpTextCore()
        {
            // Unlike the name, help text never falls back to the Title. An empty or unset value
            // uses the resource string.
            var window = Owner as CallCenterQueueDetails;
            if (window == null)
            {
                return XPhone.Properties.Resource.ScreenReader_CallCenterQueueDetailsHelpText;
            }
            var helpText = AutomationProperties.GetHelpText(window);
            return string.IsNullOrEmpty(helpText) ? XPhone.Properties.Resource.ScreenReader_CallCenterQueueDetailsHelpText : helpText;
        }
    }
}

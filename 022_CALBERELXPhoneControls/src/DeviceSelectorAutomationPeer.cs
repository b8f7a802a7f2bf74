/*
 * Exposes a DeviceSelector combo box to UI Automation, reporting a fixed class name, combo-box
 * control type, help text, and a name that includes the selected device's display name when one is
 * chosen.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Properties;

namespace CALBEREL.XPhone.Controls
{
    /// <summary>
    /// Provides accessibility support for <see cref="DeviceSelector"/>.
    /// </summary>
    public class DeviceSelectorAutomationPeer : ComboBoxAutomationPeer
    {
        private readonly DeviceSelector _owner;

        public DeviceSelectorAutomationPeer(DeviceSelector owner)
            : base(owner)
        {
            _owner = owner;
        }

        protected override string GetClassNameCore() => nameof(DeviceSelector);

        protected override string GetNameCore()
        {
            // Only a ConsolidatedDevice selection adds its telephony device's display name; any
            // other or null selection falls back to the generic name.
            if (_owner.SelectedItem is ConsolidatedDevice device)
                return string.Format(Resource.ScreenReader_DeviceSelectorWithSelection, device.TelephonyDevice.DisplayName);

            return Resource.ScreenReader_DeviceSelector;
        }

        protected override string GetHelpTextCore() => Resource.ScreenReader_DeviceSelectorHelp;

        protected override AutomationControlType GetAutomationControlTypeCore() => AutomationControlType.ComboBox;

        public override object GetPattern(PatternInterface patternInterface)
        {
            // These three patterns resolve to this peer, which the combo-box base peer implements;
            // other patterns go to the base lookup.
            if (patternInterface == PatternInterface.Selection ||
                patternInterface == PatternInterface.Value ||
                patternInterface == PatternInterface.ExpandCollapse)
                return this;

            return base.GetPattern(patternInterface);
        }

        protected override bool IsControlElementCore() => true;
        protected override bool IsContentElementCore() => true;
    }
}

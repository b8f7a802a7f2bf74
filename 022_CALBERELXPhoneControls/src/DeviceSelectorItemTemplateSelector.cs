using System.Windows;
using System.Windows.Controls;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Model.Extensions;


namespace CALBEREL.XPhone.Controls
{
    /// <summary>
    /// Returns the correct item template from the associated
    /// ConsolidatedDevice object.
    /// </summary>
    public class DeviceSelectorItemTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// The default datatemplate to be used.
        /// </summary>
        public DataTemplate DefaultDataTemplate { get; set; }

        /// <summary>
        /// The softphone datatemplate to be used.
        /// </summary>
        public DataTemplate SoftphoneTemplate { get; set; }

        /// <summary>
        /// Returned for softphone rows that are hidden in the device selector.
        /// </summary>
        public DataTemplate EmptyDataTemplate { get; set; }


        /// <inheritdoc/>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var cDevice = item as ConsolidatedDevice;
            // Only non-header softphone rows with an audio device get special handling. Every
            // other item gets DefaultDataTemplate.
            if (cDevice != null && cDevice.AudioDevice != null &&
                 cDevice.TelephonyDevice.IsSoftphoneDevice() && !cDevice.IsHeaderRow)
            {
                if (!cDevice.IsVisibleInDeviceSelector)
                {
                    return EmptyDataTemplate;
                }
                // Among visible softphone rows, only ID 2004 gets SoftphoneTemplate. The others
                // fall through to the default.
                if (cDevice.TelephonyDevice.ID == 2004)
                {
                    return SoftphoneTemplate;
                }
            }
            return DefaultDataTemplate;
        }
    }
}

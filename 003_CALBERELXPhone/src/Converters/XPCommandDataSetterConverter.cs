using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using CALBEREL.XPhone.Model;
using GalaSoft.MvvmLight;

namespace CALBEREL.XPhone.Converters
{
    public sealed class XPCommandDataSetterConverter : IMultiValueConverter
    {
        /// <summary>
        /// Stores the owner element (values[1]) on the command as "Owner" data, then passes the
        /// values through unchanged.
        /// </summary>
        public object Convert(object[] a_values, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // check if we handle the sharing button
            // since this is specific code for a specific control type
            string developerName = a_parameter as string;
            if (developerName != null && developerName.Equals("Screensharing") && a_values != null)
            {
                // if our owner is a menu then we are working with the single button
                var parent = a_values[1] as Menu;
                if (parent != null)
                {
                    // Only a menu with exactly one item is treated as the single sharing button.
                    if (parent.Items.Count == 1)
                    {
                        var command = parent.Items[0] as XPCommand;
                        if (command != null)
                        {
                            command.SetCommandData("Owner", a_values[1]);
                        }
                    }
                }
            }

            // If design mode the status collection is null
            if (a_values != null && a_values.Length == 2 && !ViewModelBase.IsInDesignModeStatic)
            {
                var command = a_values[0] as XPCommand;
                if (command != null)
                {
                    command.SetCommandData("Owner", a_values[1]);
                }
            }
            return a_values;
        }

        public object[] ConvertBack(object a_value, Type[] a_targetTypes, object a_parameter, CultureInfo a_culture)
        {
            throw new NotSupportedException();
        }
    }
}

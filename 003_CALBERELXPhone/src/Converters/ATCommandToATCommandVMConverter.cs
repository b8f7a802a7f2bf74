/*
 * Wraps an ATCommand model object in an ATCommandVM view model for WPF bindings, in one direction
 * only.
 */
using CALBEREL.Atlas.Model;
using System;
using System.Windows.Data;
using CALBEREL.XPhone.Model;
using System.Threading;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Konvertiert Model in ViewModel
    /// </summary>
    public class ATCommandToATCommandVMConverter : IValueConverter
    {
        /// <summary>
        /// Konvertiert Werte
        /// </summary>
        /// <param name="a_value">Modelinstanz</param>
        /// <param name="a_targetType"></param>
        /// <param name="a_parameter">Benutzerdefinierter Parameter.</param>
        /// <param name="a_culture"></param>
        /// <returns>ViewModelinstanz</returns>
        public object Convert(object a_value, Type a_targetType, object a_parameter, System.Globalization.CultureInfo a_culture)
        {
            // The as-cast yields null for null or for any value that is not an ATCommand, and that
            // value then passes through unchanged.
            var command = a_value as ATCommand;
            if (command != null)
            {
                // Every conversion builds a new view model, bound to the SynchronizationContext
                // current on the converting thread, which is null when no context is installed.
                return new CALBEREL.Atlas.Model.ATCommandVM(command, SynchronizationContext.Current);
            }
            return a_value;
        }

        /// <summary>
        /// Nicht unterstützt
        /// </summary>
        /// <returns>UnsetValue</returns>
        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, System.Globalization.CultureInfo a_culture)
        {
            // UnsetValue tells WPF to leave the source untouched.
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}

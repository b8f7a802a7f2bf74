namespace CALBEREL.XPhone.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Controls;

    /// <summary>
    /// Represents ObjectTypeCheckerToBoolConverter
    /// </summary>
    public sealed class ObjectTypeCheckerToBoolConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="a_value">The value produced by the binding source.</param>
        /// <param name="a_targetType">The type of the binding target property.</param>
        /// <param name="a_parameter">The converter parameter to use.</param>
        /// <param name="a_culture">The culture to use in the converter.</param>
        /// <returns>  
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // A null value or parameter leaves the target unset rather than false.
            if (a_parameter == null || a_value == null)
            {
                return DependencyProperty.UnsetValue;
            }

            // The parameter is matched case-sensitively against C# keyword names; an unknown name
            // gives false.
            switch (a_parameter.ToString())
            {
                case "string":
                    return a_value is String;
                case "int":
                    return a_value is int;
                case "double":
                    return a_value is Double;
                case "float":
                    return a_value is float;
                case "bool":
                    return a_value is bool;
                case "enum":
                    // True for any boxed enum of any enum type.
                    return a_value is Enum;
                case "object":
                    // "object" is true for every non-null value.
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="a_value">The value that is produced by the binding target.</param>
        /// <param name="a_targetType">The type to convert to.</param>
        /// <param name="a_parameter">The converter parameter to use.</param>
        /// <param name="a_culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}

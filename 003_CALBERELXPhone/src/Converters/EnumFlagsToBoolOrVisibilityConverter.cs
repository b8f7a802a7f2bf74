/*
 * Tests whether the bound flags enum value contains every flag given as converter parameter, and
 * returns a bool or a Visibility depending on the binding's target type. Four enum types are
 * checked in turn. A match requires the value and the parameter to be of the same type, and the
 * answer is formatted by GetResult.
 */
using CALBEREL.Atlas.UserService;
using CALBEREL.XPhone.Model;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Converter to check for flags in an enum and returns a boolean or <see cref="Visibility"/> value.
    /// </summary>
    public sealed class EnumFlagsToBoolOrVisibilityConverter : IValueConverter
    {
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // Target types other than Visibility, bool or object get UnsetValue without any flag
            // test.
            if (a_targetType == typeof(Visibility) || a_targetType == typeof(bool) || a_targetType == typeof(object))
            {
                // HasFlag is true when all bits of the parameter are set in the value. For
                // example, value A|B with parameter A gives true, but parameter A|C gives false. A
                // parameter of zero is always true.
                if (a_value is XPCMediaFlags valueMediaFlags && a_parameter is XPCMediaFlags targetMediaFlags)
                {
                    if (valueMediaFlags.HasFlag(targetMediaFlags))
                    {
                        return GetResult(true, a_targetType);
                    }
                }
                if (a_value is XPCState valueStateFlags && a_parameter is XPCState targetStateFlags)
                {
                    if (valueStateFlags.HasFlag(targetStateFlags))
                    {
                        return GetResult(true, a_targetType);
                    }
                }
                if (a_value is XPCMediaState valueFlags && a_parameter is XPCMediaState targetFlags)
                {
                    if (valueFlags.HasFlag(targetFlags))
                    {
                        return GetResult(true, a_targetType);
                    }
                }
                // If the value and the parameter are of different enum types, or either is null or
                // a string, no pair matches.
                if (a_value is USMUserStatusFlags valueUsmStateFlags && a_parameter is USMUserStatusFlags targetUsmStateFlags)
                {
                    if (valueUsmStateFlags.HasFlag(targetUsmStateFlags))
                    {
                        return GetResult(true, a_targetType);
                    }
                }
                // A missing flag and an unmatched type pair both give false, which is Collapsed
                // for a Visibility target.
                return GetResult(false, a_targetType);
            }

            // Convert is not definied.
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // We can not convert back a boolean or Visibility to a XPMediaFlags.
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Visibility maps true and false to Visible and Collapsed. A bool or object target gets
        /// the boxed bool itself.
        /// </summary>
        private object GetResult(bool a_resultValue, Type a_targetType)
        {
            if (a_targetType == typeof(Visibility))
            {
                return a_resultValue ? Visibility.Visible : Visibility.Collapsed;
            }
            else if (a_targetType == typeof(bool) || a_targetType == typeof(object))
            {
                return a_resultValue;
            }
            return DependencyProperty.UnsetValue;
        }
    }
}

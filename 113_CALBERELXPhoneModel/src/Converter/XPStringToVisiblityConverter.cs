using System;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Model.Converter
{
    /// <summary>XP string to visibility converter.
    /// converts a string to Visible if it is not null or empty, otherwise to Collapsed or Hidden.
    /// </summary>
    public sealed class XPStringToVisiblityConverter : IValueConverter
    {
        [Flags]
        public enum Parameter
        {
            Default = 0,

            /// <summary>
            /// Has no effect in Convert; null and empty values are always treated the same way.
            /// </summary>
            NullOrEmpty = 1,

            /// <summary>null or empty will evaluate to <see cref="System.Windows.Visibility.Hidden"/></summary>
            Hidden = 2,

            /// <summary>inverses the evalutation, not null or not empty will evalute to collapsed or hidden.</summary>
            Inverse = 4,
        }

        public object Convert(object a_value, Type a_targetType, object a_parameter, System.Globalization.CultureInfo a_culture)
        {
            var parameter = XPConverterHelpers.ConvertParameter<Parameter>(a_parameter, Parameter.Default);

            Visibility hiddenResult = Visibility.Collapsed;
            if (parameter.HasFlag(Parameter.Hidden)) { hiddenResult = Visibility.Hidden; }

            // Non-string values are tested through ToString, so any object whose text is empty
            // counts as empty.
            bool isNullOrEmpty = a_value == null;
            if (!isNullOrEmpty) { isNullOrEmpty = string.IsNullOrEmpty(a_value.ToString()); }
            // Inverse flips the test before the mapping, so with Hidden a non-empty value becomes
            // Hidden.
            if (parameter.HasFlag(Parameter.Inverse)) { isNullOrEmpty = !isNullOrEmpty; }

            return isNullOrEmpty ? hiddenResult : Visibility.Visible;
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, System.Globalization.CultureInfo a_culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}

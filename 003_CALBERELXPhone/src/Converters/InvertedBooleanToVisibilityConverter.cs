/*
 * Maps a bool to Visibility in reverse: true hides the element and false shows it. A non-bool
 * value in Convert, or a non-Visibility value in ConvertBack, throws with a message naming the
 * actual and expected types.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    public sealed class InvertedBooleanToVisibilityConverter : IValueConverter
    {
        private const string InvalidArgument = "Invalid argument passed to InvertedBooleanToVisibilityConverter. Actual argument is of type {0}. Expected type is {1}";
        #region IValueConverter Members

        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            bool visitable;
            if (a_value is bool)
            {
                visitable = (bool)a_value;
            }
            else
            {
                throw new Exception(string.Format(InvalidArgument, a_value?.GetType(), typeof(bool)));
            }

            if (visitable)
            {
                var param = a_parameter as string;
                // A parameter of "hidden", in any letter case, returns Hidden and keeps the layout
                // space. Any other parameter, or none, collapses the element.
                return param != null && param.ToLower() == "hidden" ? Visibility.Hidden : Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            if (a_value is Visibility)
            {
                var visibility = (Visibility)a_value;
                // Only Collapsed maps back to true. Hidden and Visible both give false, so the
                // "hidden" parameter does not round-trip.
                return visibility == Visibility.Collapsed;
            }
            throw new Exception(string.Format(InvalidArgument, a_value?.GetType(), typeof(bool)));
        }

        #endregion // IValueConverter Members
    }
}

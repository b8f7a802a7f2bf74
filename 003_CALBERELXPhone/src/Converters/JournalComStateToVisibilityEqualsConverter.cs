/*
 * Shows an element only when the bound communication state belongs to the communication type
 * passed as the parameter. The state's type comes from the GetComType extension. A value that is
 * not an ATComStateEnum, or a parameter that is not an ATComType, leaves the element Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using CALBEREL.Atlas.Journal;

namespace CALBEREL.XPhone.Converters
{
    public class JournalComStateToVisibilityEqualsConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            Visibility visibility = Visibility.Collapsed;
            
            if (a_value is ATComStateEnum)
            {
                ATComStateEnum state = (ATComStateEnum)a_value;
                // The parameter must be a typed ATComType value, so a plain string from markup
                // does not match.
                if( a_parameter is ATComType)
                {
                    ATComType type = (ATComType)a_parameter;
                    if (state.GetComType() == type)
                        visibility = Visibility.Visible;
                }
            }
            return visibility;
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return DependencyProperty.UnsetValue;
        }

        #endregion // IValueConverter Members
    }
}

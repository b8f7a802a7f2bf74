using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// This Converter calculates the visibility of a amount of <see cref="XPFederationGroup">XPFederationGroups</see>
    /// </summary>
    public sealed class LoadingsToVisibilityConverter : IMultiValueConverter
    {
        /// <summary>
        /// Determines if a <see cref="XPFederationGroup"/> is contained in a amount of <see cref="XPFederationGroup">XPFederationGroups</see>.
        /// 
        /// Returns <see cref="Visibility.Visible"/> when the <see cref="XPFederationGroup"/> is contained for callback. 
        /// Returns <see cref="Visibility.Collapsed"/> when the <see cref="XPFederationGroup"/> is not contained.
        /// </summary>
        /// <param name="values"> 
        ///     <see cref="XPFederationGroup">XPFederationGroups</see> which must contain the <see cref="XPFederationGroup"/>,
        ///     and the <see cref="XPFederationGroup"/> to test for containment.
        /// </param>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Null is returned for a missing list or a missing group, which leaves visibility to
            // the binding fallback.
            var fedInfos = values[0] as IList<XPFederationGroup>; 
            if (fedInfos == null)  
                return null;

            XPFederationGroup fedInfo;
            object groupValue = values[1];
            if (groupValue is XPFederationGroup) 
                fedInfo = (XPFederationGroup)groupValue; 
            else 
                return null;

            // Contains uses the list's equality for XPFederationGroup. For example, a list holding
            // the group gives Visible, and an empty list gives Collapsed.
            return fedInfos.Contains(fedInfo) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Returns one UnsetValue per bound value, so neither source is written back.
            return new object[] { DependencyProperty.UnsetValue, DependencyProperty.UnsetValue };
        }
    }
}

/*
 * Returns Visible when the bound TeamPanelDockStates equals the one passed as converter parameter
 * and Collapsed otherwise. Writing back is not supported and yields UnsetValue.
 */
using CALBEREL.XPhone.Enums;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    public sealed class DockingPositionToVisibilityConverter : IValueConverter
    {
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // The parameter must be an actual TeamPanelDockStates instance. A parameter written as
            // plain text in markup arrives as a string, fails this test, and the bound value is
            // returned unchanged.
            if (a_value is TeamPanelDockStates position && a_parameter is TeamPanelDockStates target)
            {
                return ProcessDockingPosition(position, target);
            }

            return a_value;
        }

        public object ConvertBack(object a_value, Type a_argetType, object a_parameter, CultureInfo a_culture)
        {
            return DependencyProperty.UnsetValue;
        }

        private static object ProcessDockingPosition(TeamPanelDockStates a_value, TeamPanelDockStates a_target)
        {
            // Each case tests only its own member, so the result amounts to equality among the six
            // listed states. For example, position Top with target Top gives Visible, while Top
            // with target TopWithoutTransparency gives Collapsed.
            switch (a_value)
            {
                case TeamPanelDockStates.Left:
                    return a_target == TeamPanelDockStates.Left ? Visibility.Visible : Visibility.Collapsed;
                case TeamPanelDockStates.Top:
                    return a_target == TeamPanelDockStates.Top ? Visibility.Visible : Visibility.Collapsed;
                case TeamPanelDockStates.Right:
                    return a_target == TeamPanelDockStates.Right ? Visibility.Visible : Visibility.Collapsed;
                case TeamPanelDockStates.LeftWithoutTransparency:
                    return a_target == TeamPanelDockStates.LeftWithoutTransparency ? Visibility.Visible : Visibility.Collapsed;
                case TeamPanelDockStates.TopWithoutTransparency:
                    return a_target == TeamPanelDockStates.TopWithoutTransparency ? Visibility.Visible : Visibility.Collapsed;
                case TeamPanelDockStates.RightWithoutTransparency:
                    return a_target == TeamPanelDockStates.RightWithoutTransparency ? Visibility.Visible : Visibility.Collapsed;
            }

            // A member not listed above is always Collapsed, even when it equals the target.
            return Visibility.Collapsed;
        }
    }
}

/*
 * Turns a ConsolidatedTeamDeskState into its tooltip text through
 * ConsolidatedTeamDeskStateHelper.ProcessTeamDeskState. In the designer a fixed reachable text is
 * shown. Any value that is not that enum, such as the "-1" string from
 * ConsolidatedTeamDeskStateConverter, passes through unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using GalaSoft.MvvmLight;

using CALBEREL.XPhone.Classes;

namespace CALBEREL.XPhone.Converters
{
    public sealed class ConsolidatedTeamDeskStateToToolTipConverter : IValueConverter
    {
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            if (ViewModelBase.IsInDesignModeStatic)
            {
                return Properties.Resource.TeamDeskMemberReachable;
            }

            if (a_value is ConsolidatedTeamDeskState)
            {
                ConsolidatedTeamDeskState state = (ConsolidatedTeamDeskState)a_value;
                return ConsolidatedTeamDeskStateHelper.ProcessTeamDeskState(state);
            }
            else
            {
                return a_value;
            }
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}

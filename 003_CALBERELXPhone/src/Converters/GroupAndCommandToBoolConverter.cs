/*
 * Returns a bool for a value that may be a contact-list group, a command or a contact. Groups are
 * true unless they are server groups, commands follow IsEnabled, and contacts are always true.
 */
using System;
using System.Windows;
using System.Windows.Data;

using CALBEREL.Atlas.ContactList;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Converters
{
    public sealed class GroupAndCommandToBoolConverter : IValueConverter
    {
        public object Convert(object a_value, Type a_targetType, object a_parameter, System.Globalization.CultureInfo a_culture)
        {
            CLSGroup group = a_value as CLSGroup;
            if (group != null)
            {
                return !group.IsServerGroup();
            }
            else
            {
                XPCommand cmd = a_value as XPCommand;
                if (cmd != null)
                    return cmd.IsEnabled;
                else if (a_value is XPContact)
                    return true;

                // Any other type, and null, throws NotSupportedException rather than returning a
                // default.
                throw new NotSupportedException();
            }
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, System.Globalization.CultureInfo a_culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}

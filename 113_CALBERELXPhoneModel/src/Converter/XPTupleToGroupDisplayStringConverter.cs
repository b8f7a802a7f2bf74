/*
 * Picks the header text for grouped lists. Contact-list groups, given directly or as the first
 * item of a ListBoxItem's tuple content, are named through GetGroupName. Meeting, reminder and
 * appointment groups, relationship commands and federation request groups each supply their own
 * name. Whenever no non-empty name is found, the original value is returned, so the binding shows
 * whatever that object renders as.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Model;

namespace CALBEREL.XPhone.Model.Converter
{
    public sealed class XPTupleToGroupDisplayStringConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            var group = a_value as CLSGroup;

            // A group whose name comes out empty falls through, and the group object itself is
            // returned.
            if (group != null)
            {
                var name = GetGroupName(group);

                if (!string.IsNullOrEmpty(name))
                {
                    return (name);
                }
            }
            else
            {
                var item = a_value as ListBoxItem;

                if (item != null)
                {
                    // Only a ListBoxItem whose content is exactly this tuple type with a non-null
                    // group gets a name; other items are returned as they are.
                    if (item.Content is Tuple<CLSGroup , ATReadOnlyObservableCollection<XPContact>> tuple && tuple.Item1 != null)
                    {
                        var name = GetGroupName(tuple.Item1);

                        if (!string.IsNullOrEmpty(name))
                        {
                            return (name);
                        }
                    }
                }
                else
                {
                    if (a_value is XPMeetingGroup meetinGroup)
                    {
                        return meetinGroup.Name;
                    }

                    if (a_value is XPReminderGroup reminderGroup)
                    {
                        return reminderGroup.Name;
                    }

                    if (a_value is XPAppointmentGroup appointmentGroup)
                    {
                        return appointmentGroup.Name;
                    }

                    // A command counts only when its CommandText holds relationship data;
                    // otherwise the command itself is returned.
                    if (a_value is XPCommand command)
                    {
                        if (command.CommandText is XPRelationshipData relationDataGroup)
                        {
                            return relationDataGroup.Name;
                        }
                    }

                    else if(a_value is XPFederationGroup)
                    {
                        var federationGroup = (XPFederationGroup)a_value;

                        // Unprocessed maps to its own label, and every other value maps to the
                        // processed label.
                        var name = federationGroup == XPFederationGroup.Unprocessed
                            ? ResX.Ids_FContactRequestsGroup_UnProcessed
                            : ResX.Ids_FContactRequestsGroup_Processed;

                        if (!string.IsNullOrEmpty(name))
                        {
                            return (name);
                        }
                    }
                }
            }

            return a_value;
        }

        /// <summary>
        /// Features is compared for equality with the two special cases; any other value returns
        /// the group's own Name, which may be null or empty.
        /// </summary>
        public static string GetGroupName(CLSGroup a_group)
        {
            // get a localized title for specific groups
            switch (a_group.Features)
            {
                case CLSGroup.Feature.IsFavourites:
                    return ResX.Ids_Group_Favorites;

                case CLSGroup.Feature.IsDefault:
                    return ResX.Ids_Group_OtherContacts;

                default:
                    return a_group.Name;
            }
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return DependencyProperty.UnsetValue;
        }

        #endregion
    }
}

/*
 * Maps an XPCommand to the resource key of its header icon for three command ids: moderator
 * conferencing and the two screen-sharing commands. Any other value, including a command with a
 * different id, is returned unchanged.
 */
using System;
using System.Windows;
using System.Windows.Data;

using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Converters
{
    public sealed class HeaderTextToXpCommandIconConverter : IValueConverter
    {
        public object Convert(object a_value, Type a_targetType, object a_parameter,
            System.Globalization.CultureInfo a_culture)
        {
            XPCommand command = a_value as XPCommand;
            if (command != null)
            {
                if (command.CommandId == ATCommandId.MODERATOR_CONFERENCING)
                {
                    return "GroupCallDrawingBrush";
                }
                else if (command.CommandId == ATCommandId.INVITATION_SCREENSHARING)
                {
                    // Invitation and receiving screen sharing use the same brush key.
                    return "ScreensharingInvitationGreenDrawingBrush";
                }
                else if (command.CommandId == ATCommandId.RECEIVE_SCREENSHARING)
                {
                    return "ScreensharingInvitationGreenDrawingBrush";
                }
            }
            // For a command without a matching id, this is the XPCommand object itself, not a key.
            return a_value;
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter,
            System.Globalization.CultureInfo a_culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}

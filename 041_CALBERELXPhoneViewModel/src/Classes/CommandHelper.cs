/*
 * Decides whether a conversation-terminate command may go ahead, asking the user when closing
 * needs confirmation. Anything that is not a terminate on an open conversation returns true at
 * once. Otherwise the conversation is asked to close with the command's force value. A meeting or
 * chat result swaps in its own caption, message and second button before a yes/no dialog is sent
 * through the MvvmLight messenger.
 */
using CALBEREL.Atlas.Model;
using System.Threading.Tasks;
using System.Windows;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewControllerMessages;
using GalaSoft.MvvmLight.Messaging;

namespace CALBEREL.XPhone.ViewModel.Classes
{
    public static class CommandHelper
	{
        public static async Task<bool> ConversationTerminate_NewContext(XPConversation a_conversation, XPCommandToolbar a_commandToolbar, XPCommand a_command, Window a_owner)
        {
            // Null conversations, other commands and conversations already closed or scheduled
            // need no prompt and return true.
            if (a_conversation == null) return true;
            if (a_command.CommandId != ATCommandId.ConversationTerminate) return true;
            if (a_conversation.Flags.IsClosedOrScheduled()) return true;

            string captionPart = a_command.CommandText.ToString();
            string message = Resource.Principal_ConversationTerminateConfirm;
            string secondButtonText = null;
            // The "force" entry from the command data is passed to QueryCloseAsync, with false as
            // the fallback given to GetCommandData.
            bool force = a_command.GetCommandData("force", false);
            // Closed and Collapsed need no confirmation; any other result
            // falls through to the dialog, using the generic text unless it is a meeting or chat.
            XPCQueryClose close = await a_conversation.QueryCloseAsync(force);
            switch (close)
            {
                case XPCQueryClose.Closed:
                case XPCQueryClose.Collapsed:
                    return true;
                case XPCQueryClose.MeetingClosed:
                    captionPart = Resource.Principal_ConversationTerminateMeetingCaption;
                    message = Resource.Principal_ConversationTerminateMeeting;
                    secondButtonText = Resource.Principal_ConversationTerminateMeetingConfirm;
                    break;
                case XPCQueryClose.ChatClosed:
                    captionPart = Resource.Principal_ConversationTerminateChatCaption;
                    message = Resource.Principal_ConversationTerminateChat;
                    secondButtonText = Resource.Principal_ConversationTerminateChatConfirm;
                    break;
            }
            // result starts at None and is read straight after Send, so only a value the callback
            // sets during that send counts; None or Yes give true, and only No gives false.
            MessageBoxResult result = MessageBoxResult.None;
            Messenger.Default.Send(new MessageDialogMessage(message, captionPart, MessageBoxButton.YesNo, a_owner, Resource.MessageDialog_Cancel, secondButtonText, null, p_result => result = p_result));
            return result != MessageBoxResult.No;
        }
    }
}

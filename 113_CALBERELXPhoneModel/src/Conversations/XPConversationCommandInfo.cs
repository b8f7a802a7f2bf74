/*
 * Attaches the command data of a command to a conversation as an extension, so it can be found
 * later among the conversation's extensions. The info is itself extensible through its own
 * extension collection; attaching and detaching do nothing.
 */
namespace CALBEREL.XPhone.Model.Conversations
{
    using System.ServiceModel;

    using CALBEREL.Atlas;
    using CALBEREL.Atlas.Log;
    using CALBEREL.Atlas.Model;
    
    using CALBEREL.XPhone.Model.Extensions;

    using CALBEREL;

    public class XPConversationCommandInfo : IExtension<XPConversation>, IExtensibleObject<XPConversationCommandInfo>
    {
        public IExtensionCollection<XPConversationCommandInfo> Extensions { get; }
        public IATCommandData CommandData { get; }

        /// <summary>
        /// With null command data nothing is added, so a conversation gets an info only for real
        /// command data.
        /// </summary>
        public static void Create(XPConversation a_conversation, IATCommandData a_commandData)
        {
            if(a_commandData is null)
            {
                return;
            }

            a_conversation.Extensions.Add(new XPConversationCommandInfo(a_commandData));
        }

        private XPConversationCommandInfo(IATCommandData a_commandData)
        {
            this.Extensions = new ExtensionCollection<XPConversationCommandInfo>(this);
            this.CommandData = a_commandData;
        }

        public void Attach(XPConversation a_owner)
        {
        }

        public void Detach(XPConversation a_owner)
        {
        }
    }
}

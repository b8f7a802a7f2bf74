/*
 * Four member classes, one for each chat channel, each with a collection of WCF-style extensions
 * bound to that instance. The constructors are internal, so instances come from
 * IMChatMemberBase.Create. Create picks the class from the session's channel and adds the caller's
 * tag as an extension when its type matches.
 */
using System.ServiceModel;

namespace CALBEREL.Atlas.IM
{
    public class IMChatMember : IMChatMemberBase, IExtensibleObject<IMChatMember>
    {
        internal IMChatMember()
        {
            // The collection is built with this instance as its owner, so extensions added later
            // are attached to this member.
            Extensions = new ExtensionCollection<IMChatMember>(this);
        }

        /// <summary>
        /// The private setter leaves the constructor as the only place that assigns the collection.
        /// Callers add to or remove from the collection rather than replace it.
        /// </summary>
        public IExtensionCollection<IMChatMember> Extensions { get; private set; }
    }

    public class IMConversationMember : IMChatMemberBase, IExtensibleObject<IMConversationMember>
    {
        internal IMConversationMember()
        {
            Extensions = new ExtensionCollection<IMConversationMember>(this);
        }

        public IExtensionCollection<IMConversationMember> Extensions { get; private set; }
    }

    public class IMVideoMember : IMChatMemberBase, IExtensibleObject<IMVideoMember>
    {
        internal IMVideoMember()
        {
            Extensions = new ExtensionCollection<IMVideoMember>(this);
        }

        public IExtensionCollection<IMVideoMember> Extensions { get; private set; }
    }

    public class IMDesktopSharingMember : IMChatMemberBase, IExtensibleObject<IMDesktopSharingMember>
    {
        internal IMDesktopSharingMember()
        {
            Extensions = new ExtensionCollection<IMDesktopSharingMember>(this);
        }

        public IExtensionCollection<IMDesktopSharingMember> Extensions { get; private set; }
    }
}

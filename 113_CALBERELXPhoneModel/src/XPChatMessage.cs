/*
 * Wraps an IM message together with its conversation and its sending member, which may be absent
 * for system messages. Attachment messages ask the chat component to create attachment models at
 * construction, and Attachments maps the message's raw attachments to those models on each read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas.IM;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.XPhone.Model.Extensions;

namespace CALBEREL.XPhone.Model {
    public class XPChatMessage {
        #region Ctor

        internal XPChatMessage(XPConversation a_conversation, XPCMember a_member, IMMessage a_message)
        {
            // Conversation and message are required; a null member marks a system message.
            Conversation = a_conversation ?? throw new ArgumentNullException(nameof(a_conversation));
            Member = a_member;
            if (a_message == null)
                throw new ArgumentNullException(nameof(a_message));

            BaseMessage = a_message;

            // Starts attachment creation at once when the root has a chat component; without one
            // nothing happens.
            if (BaseMessage.IsAttachmentMessage) {
                var chat = Conversation.Manager.Root.GetComponent<XPComponentChat>();
                if (chat != null) {
                    chat.StartAutoCreateAttachments(this);
                }
            }
        }

        #endregion

        #region Properties

        public IMMessage BaseMessage {
            get;
            private set;
        }

        public XPConversation Conversation {
            get;
            private set;
        }

        public XPCMember Member {
            get;
            private set;
        }

        public DateTime LocalTimeStamp {
            get { return BaseMessage.TimeStamp; }
        }

        public bool IsSystemMessage {
            get { return BaseMessage.IsSystemMessage; }
        }

        public bool IsAttachmentMessage {
            get { return BaseMessage.IsAttachmentMessage; }
        }

        public IReadOnlyList<XPChatAttachment> Attachments {
            get {
                if (BaseMessage.IsAttachmentMessage) {
                    var chat = Conversation.Manager.Root.GetComponent<XPComponentChat>();
                    if (chat != null) {
                        try {
                            // Builds a new list on every read, through GetOrCreateAttachment. Any
                            // exception yields the shared empty list instead.
                            return BaseMessage.Attachments.Select(a => chat.GetOrCreateAttachment(BaseMessage, a)).ToList();
                        }
                        catch {
                        }
                    }
                }
                return m_emptyAttachments;
            }
        }

        private static readonly IReadOnlyList<XPChatAttachment> m_emptyAttachments = new List<XPChatAttachment>().AsReadOnly();
        #endregion

        #region Description
        public override string ToString()
        {
            // Uses the privacy trace text of the message, with the member's description added when
            // there is a member.
            if (Member == null) {
                return String.Format("SYSTEM: {0}", BaseMessage.PrivacyTraceMessage);
            }
            else {
                return String.Format("{0}, {1}", BaseMessage.PrivacyTraceMessage, Member.Description);
            }
        }
        #endregion
    }
}

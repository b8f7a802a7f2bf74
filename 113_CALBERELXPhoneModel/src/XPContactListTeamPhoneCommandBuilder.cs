/*
 * Builds a contact's team phone commands by asking the toolbar to create them for each
 * conversation held by the parent client's main component. One entry point runs the builders in a
 * fixed order: call contact, forward and replaced transfer, consultation, attended merge, then
 * team call pickup. Commands created for calling, consultation and merge then get a
 * "second_context" entry built from the contact's default CTI number. Conversations are fetched
 * again from the conversation manager on every pass.
 */
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using System;
using System.Collections.Generic;

namespace CALBEREL.XPhone.Model
{
    internal class XPContactListTeamPhoneCommandBuilder
    {
        /// <summary>
        /// Owning client, used only to reach the main component's conversation manager.
        /// </summary>
        private readonly XPhoneClient m_parent;

        internal XPContactListTeamPhoneCommandBuilder(XPhoneClient a_parent)
        {
            m_parent = a_parent;
        }

        internal void AddPhoneCommands(XPContact a_contact, IXPCommandToolbar a_toolbar)
        {
            AddCommands(a_contact, a_toolbar);
        }

        private void AddCommands(XPContact a_contact, IXPCommandToolbar a_toolbar)
        {
            TryAddConversationCommand(a_contact, a_toolbar, ATCommandId.CallContact);
            TryAddConversationMemberCommand(a_contact, a_toolbar, ATCommandId.TransferCommandForward);
            TryAddConversationMemberCommand(a_contact, a_toolbar, ATCommandId.TransferCommandReplaced);
            TryAddConversationCommandCheckForOwnNumber(a_contact, a_toolbar, ATCommandId.Consultation);
            TryAddConversationCommandCheckForOwnNumber(a_contact, a_toolbar, ATCommandId.MergeCommandAttended);
            TryAddCallPickup(a_contact, a_toolbar);
        }

        private void TryAddConversationCommand(XPContact a_contact, IXPCommandToolbar a_toolbar, ATCommandId a_commandId)
        {
            foreach (XPConversation conversation in ConversationManager.Conversations)
            {
                // The toolbar can return several commands for one conversation, and every one of
                // them gets the contact context attached.
                IList<XPCommand> commands = a_toolbar.ForwardAddCommand(a_commandId, conversation);

                AddXPCallNumberContextToCommands(a_contact, commands);
            }
        }

        private void TryAddConversationCommandCheckForOwnNumber(XPContact a_contact, IXPCommandToolbar a_toolbar, ATCommandId a_commandId)
        {
            // Read once before the loop; a contact with no default CTI number gets no consultation
            // or merge command.
            XPCallNumber callNumber = a_contact.DefaultCTINumber;
            foreach (XPConversation conversation in ConversationManager.Conversations)
            {
                XPCall call = conversation.PrimaryMember.FindMediaSource<XPCall>(null);
                // Skips a conversation whose primary member has no call or base call, or whose
                // line address number equals the contact's number, so no consultation or merge is
                // offered towards the line the call is already on.
                if(call != null 
                    && call.BaseCall != null 
                    && callNumber != null
                    && !((IATTLineBase)call.BaseCall.Line).AddressNumber.Equals(callNumber.CallNumber))
                {
                    // The command context pairs the conversation with the contact's number rather
                    // than using the conversation alone.
                    IList<XPCommand> commands = a_toolbar.ForwardAddCommand<Tuple<XPConversation, XPCallNumber>>
                        (a_commandId, Tuple.Create(conversation,callNumber));

                    AddXPCallNumberContextToCommands(a_contact, commands);
                }
            }
        }

        private void TryAddConversationMemberCommand(XPContact a_contact, IXPCommandToolbar a_toolbar, ATCommandId a_commandId)
        {
            foreach (XPConversation conversation in ConversationManager.Conversations)
            {
                foreach(XPCMember member in conversation.Members)
                {
                    if(IsMemberEqualToContact(member, a_contact))
                    {
                        // Transfer commands get no second context, and a conversation with several
                        // members matching the contact calls this once per matching member.
                        a_toolbar.ForwardAddCommand(a_commandId, conversation);
                    }
                }
            }
        }

        private bool IsMemberEqualToContact(XPCMember a_member, XPContact a_contact)
        {
            if(a_member == null || a_contact == null)
            {
                return false;
            }
            // Reference identity is checked first; otherwise the contact's own Equals overload
            // decides, with the flag passed as false.
            return a_member.Contact == a_contact
                || a_contact.Equals(a_member.Contact, false);
        }

        private void TryAddCallPickup(XPContact a_contact, IXPCommandToolbar a_toolbar)
        {
            // Pickup depends on no conversation; the contact itself is the command context.
            a_toolbar.ForwardAddCommand(ATCommandId.TeamCallPickup, a_contact);
        }

        private void AddXPCallNumberContextToCommands(XPContact a_contact, IList<XPCommand> a_commands)
        {
            if(a_contact != null)
            {
                foreach(XPCommand command in a_commands)
                {
                    object context;
                    // Commands expecting a call number get the number alone; all others get a
                    // tuple of number and contact. The number can be null here, because callers
                    // such as the call-contact path do not check it.
                    if(command.ContextType == typeof(XPCallNumber))
                    {
                        context = a_contact.DefaultCTINumber;
                    }
                    else
                    {
                        context = Tuple.Create(a_contact.DefaultCTINumber, a_contact);
                    }
                    // Stored under "second_context", separate from the command's primary context.
                    command.SetCommandData<object>("second_context", context);
                }
            }
        }

        private XPConversationManager ConversationManager
        {
            // Resolved on every access rather than cached.
            get { return m_parent.GetComponentThrow<XPComponentMain>().ConversationManager; }
        }
    }
}

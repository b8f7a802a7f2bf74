/*
 * Stores a conversation member's meeting role, taken either from a conference setup member or from
 * journal roles. An instance is created by one of the factories, and each factory sets only one of
 * the two sources. It is carried as an extension on a contact or a member. The TryAttachMember
 * overloads install an instance on an XPCMember by replacing any extension of the same type, then
 * call UpdateRoleFlags so the member recomputes its role. RoleFlags reads the conversation of the
 * owning member to re-resolve setup data.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Journal;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.XPhone.Model.Extensions;
using System;
using System.Linq;
using System.ServiceModel;

namespace CALBEREL.XPhone.Model
{
    internal class XPMemberMeetingInfo : IExtension<XPContact>, IExtension<XPCMember>
    {
        /// <summary>
        /// Checks the setup member first and journal roles second. It returns exactly one of
        /// Organizer, Moderator or Member, in that order of precedence. For example, journal roles
        /// Organizer|Moderator yield Organizer only.
        /// </summary>
        public XPCMemberFlags? RoleFlags
        {
            get
            {
                try
                {
                    XPCMemberFlags roleFlags = XPCMemberFlags.Empty;
                    ATTSetupConferenceMember setupMember = m_setupMember;
                    if (setupMember != null)
                    {
                        // The member is looked up again by DBGuid in the conversation's current
                        // setup. If the current setup no longer lists it, setupMember becomes
                        // null. For a setup-created instance m_journalRoles is also null, so the
                        // getter returns null.
                        ATTSetupConference setup = Conversation?.MeetingInfo?.Setup;
                        if (setup != null)
                            setupMember = setup.Members.FirstOrDefault(m => m.DBGuid == setupMember.DBGuid);
                        if (setupMember != null)
                        {
                            switch (setupMember.User)
                            {
                                case ATTSetupConferenceUser.XPhoneOwner: roleFlags |= XPCMemberFlags.Organizer; break;
                                case ATTSetupConferenceUser.XPhoneModerator: roleFlags |= XPCMemberFlags.Moderator; break;
                                default: roleFlags |= XPCMemberFlags.Member; break;
                            }
                            return roleFlags;
                        }
                    }

                    if (m_journalRoles != null)
                    {
                        if (m_journalRoles.Value.HasFlag(JournalMemberRoles.Organizer))
                            roleFlags |= XPCMemberFlags.Organizer;
                        else if (m_journalRoles.Value.HasFlag(JournalMemberRoles.Moderator))
                            roleFlags |= XPCMemberFlags.Moderator;
                        else
                            roleFlags |= XPCMemberFlags.Member;
                        return roleFlags;
                    }
                }
                catch { }
                // Null means no role is known, or an exception occurred while reading it.
                return null;
            }
        }

        public ATGuid? MemberMeetingGuid
        {
            get
            {
                try
                {
                    // Only setup-backed instances have a guid; journal-backed instances return
                    // null.
                    ATTSetupConferenceMember setupMember = m_setupMember;
                    if (setupMember != null)
                        return setupMember.DBGuid;
                }
                catch { }

                return null;
            }
        }


        private ATTSetupConferenceMember m_setupMember;
        private JournalMemberRoles? m_journalRoles;

        public static XPMemberMeetingInfo Create(ATTSetupConferenceMember a_member)
        {
            if (a_member == null)
                throw new ArgumentNullException(nameof(a_member));

            return new XPMemberMeetingInfo() { m_setupMember = a_member };
        }

        public static XPMemberMeetingInfo Create(JournalMemberRoles a_journalRoles)
        {
            return new XPMemberMeetingInfo() { m_journalRoles = a_journalRoles };
        }

        public static bool TryAttachMember(XPCMember a_member, XPContact a_contact)
        {
            if (a_member == null || a_contact == null)
                return false;

            if (!a_contact.HasExtensions)
                return false;

            // The instance found on the contact is moved onto the member as the same reference.
            XPMemberMeetingInfo info = a_contact.Extensions.Find<XPMemberMeetingInfo>();
            if (info == null)
                return false;

            a_member.Extensions.ReplaceExtensionByType<XPCMember>(info);
            a_member.UpdateRoleFlags(true);

            return true;
        }

        public static bool TryAttachMember(XPCMember a_member, ATTSetupConference a_conference)
        {
            if (a_member == null || a_conference == null)
                return false;

            // Picks the first XPhone user whose XMPP address matches the member's URI.
            ATTSetupConferenceMember match = a_conference.Members.FirstOrDefault(m => m.User.IsXPhoneUser() && a_member.UriEquals(new ATUri(m.XpXmppAddress, ATUri.UriKind.XMPP)));
            if (match == null)
                return false;
            a_member.Extensions.ReplaceExtensionByType<XPCMember>(Create(match));
            a_member.UpdateRoleFlags(true);

            return true;
        }

        public static bool TryAttachMember(XPCMember a_member, JournalMemberRoles a_journalRoles)
        {
            if (a_member == null)
                return false;

            // Plain member roles attach nothing and return false; only Organizer or Moderator bits
            // qualify.
            if ((a_journalRoles & (JournalMemberRoles.Organizer | JournalMemberRoles.Moderator)) == 0)
                return false;

            a_member.Extensions.ReplaceExtensionByType<XPCMember>(Create(a_journalRoles));
            a_member.UpdateRoleFlags(true);

            return true;
        }

        private XPMemberMeetingInfo()
        {
        }

        public XPCMember Owner { get; private set; }
        public XPConversation Conversation => Owner?.Conversation;

        /// <summary>
        /// Contacts only hold the instance until it is moved to a member, so no owner is tracked.
        /// </summary>
        public void Attach(XPContact a_owner) { }
        public void Detach(XPContact a_owner) { }

        public void Attach(XPCMember a_owner)
        {
            // The first member to attach stays the owner; later attaches leave it unchanged.
            if (Owner != null)
                return;

            Owner = a_owner;
        }

        public void Detach(XPCMember a_owner)
        {
            // Only the current owner can clear ownership; a detach from any other member is
            // ignored.
            if (Owner != a_owner)
                return;

            Owner = null;
        }
    }
}

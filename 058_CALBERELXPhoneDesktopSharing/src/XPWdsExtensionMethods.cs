/*
 * Extension helpers that let conversation code check for blocked members, query screen-sharing
 * availability, retrieve the viewer and sharer objects, and resolve member display names. The
 * feature check reads the configuration component reached through the conversation's manager root
 * and reports three flags through out parameters. If that component is missing or any step throws,
 * it falls back to sharing off with limited resolution. Viewer and sharer retrieval delegate to
 * each type's Lookup method.
 */
using System;

using CALBEREL.Atlas;
using CALBEREL.Atlas.License;
using CALBEREL.Atlas.Log;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.DesktopSharing
{
    public static class XPWdsExtensionMethods
    {
        #region "Methods"

        /// <summary>
        /// True when a member of the conversation is a contact that the user has blocked.
        /// </summary>
        public static bool IsConversationWithBlockedPerson(this XPConversation a_conversation)
        {
            foreach (XPCMember member in a_conversation.Members)
            {
                // The null-conditional chain compared with true counts a member with no contact or
                // no presence rights as not blocked, and the first blocked member ends the loop.
                if (member.Contact?.PresenceRoleAndRights?.IsBlockedContact == true)
                    return true;
            }
            // Reached when no member is blocked, including a conversation with no members.
            return false;
        }

        /// <summary>
        /// Is Desktop Sharing features activated?
        /// </summary>
        /// <param name="a_conversation"></param>
        /// <param name="a_bWorkplace"></param>
        /// <param name="a_bLicense"></param>
        /// <param name="a_bLimitScreenSharingResolution"></param>
        public static void HasDesktopSharingFeature(this XPConversation a_conversation, out bool a_bWorkplace, out bool a_bLicense, out bool a_bLimitScreenSharingResolution)
        {
            // Defaults are assigned first because out parameters must be set on every path,
            // including the early return below.
            a_bWorkplace = false;
            a_bLicense = false;
            a_bLimitScreenSharingResolution = true;

            try
            {
                XPComponentConfiguration componentConfiguration = a_conversation.Manager.Root.GetComponent<XPComponentConfiguration>() as XPComponentConfiguration;
                // The as cast also yields null for a component of another type, leaving the
                // defaults in place.
                if (null == componentConfiguration) return;

                a_bWorkplace = componentConfiguration.Workplace.HasFeature(ATFeature.Screensharing);
                // Both must hold: a workplace feature of true with EnableScreenSharing false gives
                // false. The license flag is checked separately.
                if (a_bWorkplace) { a_bWorkplace = componentConfiguration.CollaborationTemplate.EnableScreenSharing; }
                a_bLicense = componentConfiguration.License.HasFeature(ATFeature.Screensharing);
                a_bLimitScreenSharingResolution = componentConfiguration.CollaborationTemplate.LimitScreenSharingResolution;
            }
            catch (Exception ex)
            {
                // All three are reset because the exception may come after some flags were already
                // set, for example after a_bWorkplace became true.
                a_bWorkplace = false;
                a_bLicense = false;
                a_bLimitScreenSharingResolution = true;

                WdsLog.DesktopSharing.ERROR(ex);
            }
        }

        /// <summary>
        /// Get conversation's WdsViewer object
        /// </summary>
        /// <param name="a_conversation"></param>
        public static XPWdsViewer GetWdsViewer(this XPConversation a_conversation)
        {
            return XPWdsViewer.Lookup(a_conversation);
        }

        /// <summary>
        /// Get conversation manager's WdsSharer object
        /// </summary>
        /// <param name="a_manager"></param>
        public static XPWdsSharer GetWdsSharer(this XPConversationManager a_manager)
        {
            return XPWdsSharer.Lookup(a_manager);
        }

        internal static string GetMemberDisplayName(XPDesktopSharingSession a_session, ATUri a_memeberUri)
        {
            try
            {
                string memberDisplayName = a_session.FindMemberName(a_memeberUri);
                // A null or whitespace-only name falls through to the empty string, as does any
                // exception swallowed below.
                if (!String.IsNullOrWhiteSpace(memberDisplayName)) return memberDisplayName;
            }
            catch { /* don't care */ }

            return String.Empty;
        }

        #endregion      // Methods
    }
}

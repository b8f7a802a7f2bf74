/*
 * Maps presence icons to status command ids and call number types to number templates, and reads a
 * user's main line number from telephone details.
 */
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.Atlas.UserService;

namespace CALBEREL.XPhone.Model.Extensions
{
    internal static class XPPresenceExtensions
    {
        /// <summary>
        /// Offline, in-call, busy and web-conference icons get their own commands. None maps to the
        /// home command, and every other icon maps to the Outlook command.
        /// </summary>
        public static ATCommandId CommandId(this AUPStatusIcon a_icon)
        {
            switch (a_icon)
            {
                case AUPStatusIcon.Offline: return ATCommandId.UserStatus_Cm;
                case AUPStatusIcon.InCall: return ATCommandId.UserStatus_CmTalk;
                case AUPStatusIcon.Busy: return ATCommandId.UserStatus_CmBusy;
                case AUPStatusIcon.InWebConf: return ATCommandId.UserStatus_CmWeb;
                case AUPStatusIcon.None: return ATCommandId.UserStatus_CmHome;
                default:
                    return ATCommandId.UserStatus_CmOutlook;
            }
        }

        /// <summary>
        /// Mobile, private, home-office and voicemail types map to their templates, voicemail to
        /// the company voicemail one. Any other type gets Override.
        /// </summary>
        public static AUPNumberTemplate ToAUPNumberTemplate(this XPCallNumberType a_numberType)
        {
            switch (a_numberType)
            {
                case XPCallNumberType.Mobile:
                    return AUPNumberTemplate.Mobile;
                case XPCallNumberType.Private:
                    return AUPNumberTemplate.Private;
                case XPCallNumberType.HomeOffice:
                    return AUPNumberTemplate.HomeOffice;
                case XPCallNumberType.Voicemail:
                    return AUPNumberTemplate.Voicemail_Company;
                default:
                    return AUPNumberTemplate.Override;
            }
        }

        /// <summary>
        /// Returns null for missing details, a missing main line or a blank address. With
        /// a_dynamicLine set, a line without the InService flag also returns null, because
        /// &amp;&amp; binds before ||.
        /// </summary>
        public static string FindUserMainLineNumber(this USMDataTelephoneDetail a_telData, bool a_dynamicLine = false)
        {
            if (a_telData == null)
            {
                return null;
            }

            var userMainLine = a_telData.UserMainLine;
            if (userMainLine == null || a_dynamicLine && (userMainLine.Flags & USMDataTelephoneDetail.LineFlags.InService) == 0 ||
                string.IsNullOrWhiteSpace(userMainLine.Address))
            {
                return null;
            }

            return userMainLine.Address;
        }
    }
}

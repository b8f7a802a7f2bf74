/*
 * Gathers the MAPI property tags the sync code reads under short names. Most are aliases of
 * MAPITags members, and two recipient tags also appear as raw uint values.
 */
using Redemption64CALBEREL;

namespace XpClientSyncOutlook.Redemption
{
    public static class PropTags
    {
        public const MAPITags SUBJECT = MAPITags.PR_SUBJECT;
        /// <summary>
        /// CAL_ENTRYID and LONGTERM_ENTRYID name the same tag, so either constant reads the same
        /// property.
        /// </summary>
        public const MAPITags CAL_ENTRYID = MAPITags.PR_LONGTERM_ENTRYID_FROM_TABLE;
        public const MAPITags ENTRYID = MAPITags.PR_ENTRYID;
        public const MAPITags LONGTERM_ENTRYID = MAPITags.PR_LONGTERM_ENTRYID_FROM_TABLE;
        public const MAPITags INSTANCE_KEY = MAPITags.PR_INSTANCE_KEY;
        public const MAPITags MESSAGE_CLASS = MAPITags.PR_MESSAGE_CLASS;
        public const MAPITags SENSITIVITY = MAPITags.PR_Sensitivity;
        public const MAPITags HASATTACH = MAPITags.PR_HASATTACH;
        public const MAPITags MODIFICATION_TIME = MAPITags.PR_FtCn;
        public const MAPITags SENT_REPRESENTING_NAME = MAPITags.PR_SENT_REPRESENTING_NAME;
        public const MAPITags SENT_REPRESENTING_EMAIL = MAPITags.PR_SENT_REPRESENTING_EMAIL_ADDRESS;
        public const MAPITags STORE_ENTRYID = MAPITags.PR_STORE_ENTRYID;
        public const MAPITags STORE_RECORD_KEY = MAPITags.PR_STORE_RECORD_KEY;
        public const MAPITags CREATOR_ENTRYID = MAPITags.PR_CREATOR_ENTRYID;
        public const MAPITags CREATOR_NAME = MAPITags.PR_CREATOR_NAME;
        /// <summary>
        /// Typed as uint rather than MAPITags, so a cast is needed wherever a MAPITags is expected.
        /// In MAPI tag layout the high 16 bits hold the ID and the low 16 bits the type.
        /// </summary>
        public const uint PR_RECIPIENT_DISPLAY_NAME_W = 0x5ff6001f;
        public const uint PR_RECIPIENT_TRACKSTATUS = 0x5fff0003;
        public const MAPITags RECIPIENT_DISPLAY_NAME = MAPITags.PR_RECIPIENT_DISPLAY_NAME;
        public const MAPITags RECIPIENT_TRACKSTATUS = MAPITags.PR_RECIPIENT_TRACKSTATUS;
    }
}

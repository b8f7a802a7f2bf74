/*
 * String keys that name the custom conference properties: the conference flag, the conference and
 * owner GUIDs, the original entry ID and the text language.
 */
namespace CALBEREL.XpSyncOutlookOM
{
    internal static class Consts
    {
        public const string IsConferenceProperty = "x-c4bisconference";
        public const string ConferenceGuidProperty = "x-c4bconferenceguid";
        public const string ConferenceOwnerGuidProperty = "x-c4bconferenceownerguid";
        public const string ConferenceOriginalEntryIdProperty = "x-c4boriginalentryid";
        public const string ConferenceTextLanguageProperty = "x-c4bconferencetextlanguage";
    }
}

/*
 * Groups the names of workplace functions as string constants, each equal to its own member name.
 */
namespace CALBEREL.Atlas.User
{
    #region ATUserWorkplaceDefines
    
    public abstract class ATUserWorkplaceDefines
    {
        /// <summary>
        /// Abstract and holding only const members, so it is read as
        /// ATUserWorkplaceDefines.Functions.Sms and never instantiated; const values are compiled
        /// into calling code, so changing one needs those callers rebuilt.
        /// </summary>
        public abstract class Functions
        {
            public const string Sms = "Sms";
            public const string Fax = "Fax";
            public const string Voicemail = "Voicemail";
            public const string Announcement = "Announcement";
            public const string Collaboration = "Collaboration";
            public const string PasswordComplexity = "PasswordComplexity";
            public const string Language = "Language";
            public const string MobileControl = "MobileControl";
            public const string Presence = "Presence";
            public const string Federation = "Federation";
            public const string ContactList = "ContactList";
            public const string Telephony = "Telephony";
            public const string Client = "Client";
            public const string InstantMessaging = "InstantMessaging";
        }
    }
    
    #endregion
}

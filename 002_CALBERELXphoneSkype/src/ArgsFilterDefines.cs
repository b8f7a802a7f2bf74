/*
 * Argument prefixes, and the regex that captures each angle-bracketed contact parameter.
 */
namespace CALBEREL.Xphone.Skype
{
    class ArgsFilterDefines
    {
        internal const string UserId = "/userId=";
        internal const string ContactIds = "/contactId=";
        internal const string GetContactParameters = "<(.*?)>";
    }
}

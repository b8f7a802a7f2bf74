/*
 * Holds the XML namespace shared by the Meeting service contract attributes.
 */
namespace CALBEREL.Atlas.Meeting.Network
{
    public static class NetworkConstants
    {
        public const string Namespace = @"http://CALBEREL.XPhone.MeetingServiceContract";
    }
}

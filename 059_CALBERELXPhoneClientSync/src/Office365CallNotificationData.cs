/*
 * Carries the recipient, subject and body of a call notification mail request.
 */
using CALBEREL.Atlas;

namespace CALBEREL.XPhone.ClientSync
{
    public class Office365CallNotificationData
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
    }
}

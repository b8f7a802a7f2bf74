/*
 * Pairs a Graph Subscription with the GraphUser it belongs to. Both properties are set once by the
 * constructor and can only be changed from inside the class.
 */
using CALBEREL.XPGraphAPILibrary.Graph;
using Microsoft.Graph;

namespace CALBEREL.Office365.CalendarSync.Webhook
{
    /// <summary>
    /// Helper structure for creating <see cref="Subscription"/>s.
    /// </summary>
    internal class SubscriptionResult
    {
        public SubscriptionResult(Subscription subscription, GraphUser a_userData)
        {
            Subscription = subscription;
            UserData = a_userData;
        }

        public Subscription Subscription { get; private set; }

        internal GraphUser UserData { get; private set; }
    }
}

using System;
using CALBEREL.Atlas;

namespace CALBEREL.Office365.CalendarSync.Webhook
{
    /// <summary>
    /// Contains filter settings for a subscription like monitored resource (calendar events),
    /// duration etc.
    /// </summary>
    internal class SubscriptionDefines
    {
        /// <summary>
        /// Created anew with each process start, so its value differs after every restart.
        /// </summary>
        public static readonly ATGuid SubscriptionIdentifier = ATGuid.NewGuid();

        /// <summary>
        /// All types of changes to a resource that should result in the subscriber getting notified.
        /// <para>Available values are: created, updated, deleted</para>
        /// </summary>
        public const string SubscriptionChangeType = "created,updated,deleted";

        /// <summary>
        /// The path to the resource that the target monitors from the base URI.
        /// <see cref="https://docs.microsoft.com/en-us/graph/api/resources/event?view=graph-rest-1.0"/>
        /// </summary>
        public const string SubscriptionResource = "/users/{0}/events";

        /// <summary>
        /// You can specify a maximum length for the subscription with the expirationDateTimeUTC property.
        /// The maximum length for any change notification is 4230 minutes (70.5 hours)
        /// </summary>
        public const int SubscriptionDuration = 4230;

        /// <summary>
        /// Unused. When a user is deleted from CALBEREL, the worker that waits for delta changes will
        /// shutdown and no new deltas will be processed.
        /// Alternatively we could implement a litle script that gets all subscriptions from Graph
        /// and deletes those that are no longer necessary (those that are no longer in CALBEREL) but
        /// then we need user credentials for every sinle user otherwise we won't get all subscriptions
        /// from Graph.
        /// Usually we have at most four subscriptions at one time when we tested it with multiple users.
        /// This should keep us under Microsoft's subscription limit of 1000 for each mailbox.
        ///
        /// A better solution: In the subscription event handler we could check this explicitly.
        /// If we get an event notification but the associated user is no longer added, we remove
        /// the the corresponding subscription.
        /// </summary>
        public static readonly TimeSpan SubscriptionUpdateIntervall = TimeSpan.FromDays(1);

        /// <summary>
        /// The public webhook URL that sends notifications to this application. Must use HTTPS.
        /// </summary>
        public static volatile string NotificationUrl = "";
    }
}

/*
 * Checks one mailbox's Graph subscription on a schedule and renews or creates it only when it is
 * due. Execute finds the mailbox in the subscription collection by user guid and asks whether its
 * subscription needs an update within the check interval. If so, it hands client, collection and
 * mailbox to the subscription helper.
 */
using System;
using System.Threading;
using Microsoft.Graph;

using CALBEREL.XPGraphAPILibrary.Delta;
using CALBEREL.XPGraphAPILibrary.Graph;
using CALBEREL.Office365.CalendarSync.Graph;
using CALBEREL.XPGraphAPILibrary.Subscriptions;
using CALBEREL.XPGraphAPILibrary.Tasks;

using CALBEREL.Atlas;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Office365.CalendarSync.Tasks
{
  internal class CalendarTaskUpdateSubscriptionsDue : CalendarTaskBaseSubscription
  {
    /// <summary>
    /// Five minutes; static and writable, so changing it affects only tasks constructed afterwards.
    /// </summary>
    public static TimeSpan DefaultIntervalCheckSubscriptions = new TimeSpan(0, 5, 0);
    // --------------------------------------------------------------------------------
    public TimeSpan IntervalCheckSubscriptions { get; set; }

    // --------------------------------------------------------------------------------
    public CalendarTaskUpdateSubscriptionsDue(IGraphServiceClientFactory a_serviceClientFactory
      , ATGuid a_userGuid
      , IATLog a_log = null)
      : base(a_serviceClientFactory, a_userGuid, null, a_log)
    {
      IntervalCheckSubscriptions = DefaultIntervalCheckSubscriptions;
    }

    public override GraphTaskType TaskType
    {
      get
      {
        return GraphTaskType.UpdateSubscriptionsDue;
      }
    }

    public override bool Execute(IGraphServiceClientFactory a_serviceClientFactory
      , CalendarSubscriptionCollection a_subscriptionCollection
      , ICalendarSynchronizerCallback a_calndarSyncCallback)
    {

      SetServiceClientFactory(a_serviceClientFactory);
      // A null token is passed, so no cancellation is supplied to the update.
      return checkIfDueAndUpdateSubscriptionIfNecessary(null, UserGuid, a_subscriptionCollection);
    }

    // --------------------------------------------------------------------------------
    private bool checkIfDueAndUpdateSubscriptionIfNecessary(CancellationToken? a_cancelToken, ATGuid a_userGuid, CalendarSubscriptionCollection subscriptionCollection)
    {

      // An empty guid, an unknown mailbox or a subscription not yet due all give false before the
      // subscription helper runs; with the default five-minute interval, a subscription that does
      // not need an update within the next five minutes is left alone.
      if (ATGuid.EmptyGuid() == a_userGuid)
        return false;

      try
      {
        GraphMailbox graphMailbox = subscriptionCollection.FindMailbox(a_userGuid);
        if (graphMailbox == null)
          return false;

        if (!graphMailbox.NeedsSubscriptionUpdateWithin(IntervalCheckSubscriptions))
          return false;

        return Subscriptions.UpdateOrCreateSubscription(GetServiceClient(), a_cancelToken, subscriptionCollection, graphMailbox, Logger);
      }
      catch (Exception excp)
      {
        Logger.ERROR(excp);
      }

      return false;
    }
  }
}

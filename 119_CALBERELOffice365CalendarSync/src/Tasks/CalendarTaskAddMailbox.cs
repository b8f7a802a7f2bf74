/*
 * Registers one Graph user as a mailbox in the subscription collection: Execute sets the client
 * factory, then builds a GraphMailbox from the user's guid, me flag, mail address and sync days
 * and adds it.
 */
using System;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using CALBEREL.XPGraphAPILibrary.Graph;
using CALBEREL.XPGraphAPILibrary.Tasks;

namespace CALBEREL.Office365.CalendarSync.Tasks
{
  internal class CalendarTaskAddMailbox : CalendarTaskBase
  {
    public CalendarTaskAddMailbox(IGraphServiceClientFactory a_serviceClientFactory
      , GraphUser a_user
      , IATLog a_log = null)
      : base(a_serviceClientFactory, a_user, a_log)
    {
      // Kept so Execute, which receives no user, can reach the user given at construction.
      User = a_user;
    }
    // --------------------------------------------------------------------------------
    public GraphUser User { get; protected set; }

    // --------------------------------------------------------------------------------
    public override bool Execute(IGraphServiceClientFactory a_serviceClientFactory
        , CalendarSubscriptionCollection a_calendarService
        , ICalendarSynchronizerCallback a_calendarSyncCallback)
    {

      SetServiceClientFactory(a_serviceClientFactory);
      return addMailbox(a_calendarService, User);
    }

    // --------------------------------------------------------------------------------
    private bool addMailbox(CalendarSubscriptionCollection a_subscriptionCollection, GraphUser a_user)
    {
      if (a_user == null)
        return false;

      // Invalid users are rejected before any mailbox object is built, so the collection gets no
      // entry for them.
      if (!(a_user.IsUserValid()))
        return false;

      try
      {
        ATGuid userGuid = a_user.UserGuid;
        bool isMeUser = a_user.IsMeUser;
        string email = a_user.Mail;

        GraphMailbox graphMailbox = new GraphMailbox(userGuid, isMeUser);
        graphMailbox.Mail = email;
        graphMailbox.GroupWareSyncDays = a_user.GroupWareSyncDays;
        // A false result is logged as a warning and returned; exceptions are logged and also give
        // false, so callers only see a bool.
        bool result = a_subscriptionCollection.AddMailbox(graphMailbox);
        if (!result)
          Logger.WARNING(()=> { return "subscriptionCollection.AddMailbox() failed. Unable to add " + email + " to mailbox list."; });

        return result;
      }
      catch (Exception excp)
      {
        Logger.ERROR(excp);
      }
      return false;
    }
  }
}

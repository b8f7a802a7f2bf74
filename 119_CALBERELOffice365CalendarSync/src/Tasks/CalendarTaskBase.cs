/*
 * Serves as the common base for the calendar tasks that run against Microsoft Graph. Its
 * constructors bind a task to a mailbox, to a user record, or to a user GUID with an optional
 * subscription id, and it declares the Execute contract that each concrete task implements.
 * Execute receives a client factory, the shared subscription collection and a sync callback.
 * Subclasses report their kind through TaskType, which ToDisplayString pairs with the user name.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Office365.CalendarSync.Graph;
using CALBEREL.XPGraphAPILibrary.Graph;
using CALBEREL.XPGraphAPILibrary.Tasks;
using Microsoft.Graph;

namespace CALBEREL.Office365.CalendarSync.Tasks
{
    public abstract class CalendarTaskBase : GraphTaskBase
    {
        public const int MaxRetries = 5;

        public class Loader : GraphCalendarLoaderFunctions
        {
            public Loader()
            { }
        }

        #region Construction
        protected CalendarTaskBase(IGraphServiceClientFactory a_serviceClientFactory, IATLog a_log = null) : base(a_serviceClientFactory, a_log)
        { }

        /// <summary>
        /// Chains to the base-only constructor first, so the factory and log are in place before
        /// setUser stores the mailbox.
        /// </summary>
        protected CalendarTaskBase(IGraphServiceClientFactory a_serviceClientFactory, GraphMailbox a_user, IATLog a_log = null) : this(a_serviceClientFactory, a_log)
        {
            setUser(a_user);
        }
        
        protected CalendarTaskBase(IGraphServiceClientFactory a_serviceClientFactory, GraphUser a_data, IATLog a_log = null) : this(a_serviceClientFactory, a_log)
        {
            setUser(a_data);
        }

        /// <summary>
        /// Stores the GUID and the optional subscription id directly without calling setUser.
        /// </summary>
        protected CalendarTaskBase(IGraphServiceClientFactory a_serviceClientFactory, ATGuid a_userGuid, string a_subscriptionId = null, IATLog a_log = null) : this(a_serviceClientFactory, a_log)
        {
            m_userGuid = a_userGuid;
            m_subscriptionId = a_subscriptionId;
        }

        public abstract bool Execute(IGraphServiceClientFactory a_serviceClientFactory, CalendarSubscriptionCollection a_calendarService, ICalendarSynchronizerCallback a_calndarSyncCallback);
        #endregion Construction


        /// <summary>
        /// Returns Base here; each concrete task overrides it, so ToDisplayString shows the real
        /// kind of task.
        /// </summary>
        public override GraphTaskType TaskType
        {
            get
            {
                return GraphTaskType.Base;
            }
        }

        public override string ToDisplayString()
        {
            return string.Format("{0}  {1}", TaskType, getUsername());
        }


        #region Helper methods

        /// <summary>
        /// Builds a GraphUser snapshot of a task's user fields: the isMe flag goes to the
        /// constructor, then GUID, mail, sync-day window and subscription id are copied.
        /// </summary>
        protected static GraphUser toUserData(CalendarTaskBase a_base)
        {
            GraphUser data = new GraphUser(a_base.m_isMeAccount);
            if (a_base == null)
            {
                return data;
            }

            data.UserGuid = a_base.UserGuid;
            data.Mail = a_base.Mailbox;
            data.GroupWareSyncDays = a_base.GroupWareSyncDays;
            data.SubscriptionId = a_base.SubscriptionId;
            return data;
        }
        #endregion Helper methods

    }
}

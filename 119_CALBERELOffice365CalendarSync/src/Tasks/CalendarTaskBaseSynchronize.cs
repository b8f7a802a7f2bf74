/*
 * Extends the calendar task base with an Account string that the synchronizing tasks query under,
 * and with a FinishWork step that hands results to a synchronizer callback after Execute. Each
 * constructor fills Account from the mailbox, from the user record or from an explicit argument.
 * DeltaQuery exposes the library's delta calendar-view query as a public static call for a start
 * and end date.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using CALBEREL.XPGraphAPILibrary.Delta;
using CALBEREL.XPGraphAPILibrary.Graph;
using CALBEREL.XPGraphAPILibrary.Tasks;
using Microsoft.Graph;

namespace CALBEREL.Office365.CalendarSync.Tasks
{
    public abstract class CalendarTaskBaseSynchronize : CalendarTaskBase, ISyncTaskFinished
    {
        public class DeltaQuery : XPGraphAPILibrary.Delta.GraphDeltaFunctions
        {
            /// <summary>
            /// Forwards every argument unchanged to GetDeltaCalendarView and returns its tuple of
            /// delta state and flag as is.
            /// </summary>
            public static System.ValueTuple<GraphDeltaState, bool> GetCalendarView(GraphServiceClient a_graphClient, System.Threading.CancellationToken? a_cancelToken, string a_account, GraphDeltaState a_deltaState, System.DateTime qryStartDate, System.DateTime qryEndDate, IATLog a_log = null)
            {
                return GetDeltaCalendarView(a_graphClient, a_cancelToken, a_account, a_deltaState, qryStartDate, qryEndDate, a_log);
            }
        }

        /// <summary>
        /// Part of ISyncTaskFinished; CalendarTaskTransaction calls it on each task it collected
        /// after that task's Execute.
        /// </summary>
        public abstract void FinishWork(ICalendarSynchronizerCallback a_synchronizerCallback);


        #region Construction
        protected CalendarTaskBaseSynchronize(IGraphServiceClientFactory a_serviceClientFactory, IATLog a_log = null) : base(a_serviceClientFactory, a_log)
        { }

        protected CalendarTaskBaseSynchronize(IGraphServiceClientFactory a_serviceClientFactory, GraphMailbox a_user, IATLog a_log = null) : base(a_serviceClientFactory, a_user, a_log)
        {
            Account = a_user.Account;
        }
        
        protected CalendarTaskBaseSynchronize(IGraphServiceClientFactory a_serviceClientFactory, GraphUser a_data, IATLog a_log = null) : base(a_serviceClientFactory, a_data, a_log)
        {
            Account = a_data.Account;
        }

        /// <summary>
        /// Sets m_userGuid itself instead of using the base GUID constructor, so the second
        /// argument is the Account, not a subscription id.
        /// </summary>
        protected CalendarTaskBaseSynchronize(IGraphServiceClientFactory a_serviceClientFactory, ATGuid a_userGuid, string a_account = null, IATLog a_log = null) : base(a_serviceClientFactory, a_log)
        {
            m_userGuid = a_userGuid;
            Account = a_account;
        }
        #endregion Construction

        public string Account
        {
            get;
            set;
        }


        public override string ToDisplayString()
        {
            return string.Format("{0}  Account({1})", TaskType, Account);
        }

    }
}

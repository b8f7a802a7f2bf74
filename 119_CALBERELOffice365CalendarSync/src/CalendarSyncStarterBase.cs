/*
 * Contract for a sync starter: each concrete starter reports through UseSyncStarter whether it
 * serves a given StartSyncMethod, and builds the task that adds or updates a user from the old and
 * new GraphUser data using the supplied client factory.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Office365.CalendarSync.Tasks;
using CALBEREL.Office365.CalendarSync.Threading;
using CALBEREL.XPGraphAPILibrary.Graph;

namespace CALBEREL.Office365.CalendarSync
{
    public abstract class CalendarSyncStarterBase : CalendarStartSyncHelper
    {
        #region public interface
        public abstract bool UseSyncStarter(StartSyncMethod a_method);

        public abstract CalendarTaskBase CreateAddOrUpdateUserTasks(IGraphServiceClientFactory serviceClientFactory,
                                                                                   GraphUser oldUserData,
                                                                                   GraphUser a_userData);
        #endregion public interface
    } // CalendarSyncStarterBase
} // CALBEREL.Office365.CalendarSync Namespace

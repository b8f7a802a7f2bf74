/*
 * Maps each message key of the XPOffice365CalendarSync resource component to a pair of static
 * accessors: one returns a finished string and the other returns an ATResourceString built from
 * the same inputs. Keys that take values are exposed as methods, which pack their parameters in
 * order into an object array before the lookup. Keys without values are read-only properties that
 * call GetString instead of Format. Every lookup passes the same component literal that
 * XPOffice365CalendarSyncDefines.ResourceIdentifier holds. No state is kept, so each call or
 * property read does a fresh lookup or builds a fresh object.
 */
namespace CALBEREL.Office365.CalendarSync
{
    /// <summary>
    /// Holds only static members, each hard-coding both the component name and the key. In every
    /// pair the key is the member name with the first letter lowered and the Obj suffix dropped. A
    /// new message therefore needs a string member and an Obj twin that follow this same spelling.
    /// </summary>
    internal sealed class ResX
    {
        /// <summary>
        /// Two values go into a new two-element array, arg0 at index 0 and arg1 at index 1, so
        /// callers must pass them in that order. For example, this method name maps to the key
        /// ids_err_Office365CalendarSynchronizationRoutine_SyncRoutineStopped.
        /// </summary>
        public static string Ids_Err_Office365CalendarSynchronizationRoutine_SyncRoutineStopped(object arg0, object arg1)
        {
            // Format receives the component name, the key and the array together, and its result
            // is returned unchanged, so the caller gets exactly the text Format yields for this
            // key.
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPOffice365CalendarSync", "ids_err_Office365CalendarSynchronizationRoutine_SyncRoutineStopped", new object[]{arg0, arg1});
        }
        /// <summary>
        /// Uses the same key and the same two values as the method above, but returns an
        /// ATResourceString object instead of a string. A caller can keep that object and pass the
        /// message and its values on together.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Err_Office365CalendarSynchronizationRoutine_SyncRoutineStoppedObj(object arg0, object arg1)
        {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_err_Office365CalendarSynchronizationRoutine_SyncRoutineStopped", new object[]{arg0, arg1});
        }
        /// <summary>
        /// Takes three values, placed at indices 0, 1 and 2 of the array. Like every method here it
        /// accepts plain objects, so value types such as an int are boxed when passed.
        /// </summary>
        public static string Ids_Err_Office365CalendarWorker_ThreadError(object arg0, object arg1, object arg2)
        {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPOffice365CalendarSync", "ids_err_Office365CalendarWorker_ThreadError", new object[]{arg0, arg1, arg2});
        }
        /// <summary>
        /// Object form of the thread error message. Each call constructs a new ATResourceString, so
        /// two calls with equal arguments still give two distinct instances.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Err_Office365CalendarWorker_ThreadErrorObj(object arg0, object arg1, object arg2)
        {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_err_Office365CalendarWorker_ThreadError", new object[]{arg0, arg1, arg2});
        }
        /// <summary>
        /// This is the widest accessor in this class: five values become a five-element array with
        /// arg0 through arg4 at indices 0 to 4. A call with (a, b, c, d, e) reaches Format in
        /// exactly that order.
        /// </summary>
        public static string Ids_Err_Office365CalendarWorker_UserTaskError(object arg0, object arg1, object arg2, object arg3, object arg4)
        {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPOffice365CalendarSync", "ids_err_Office365CalendarWorker_UserTaskError", new object[]{arg0, arg1, arg2, arg3, arg4});
        }
        /// <summary>
        /// Mirrors the five-argument method, but returns the key and the five values wrapped in an
        /// ATResourceString rather than a formatted string.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Err_Office365CalendarWorker_UserTaskErrorObj(object arg0, object arg1, object arg2, object arg3, object arg4)
        {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_err_Office365CalendarWorker_UserTaskError", new object[]{arg0, arg1, arg2, arg3, arg4});
        }
        /// <summary>
        /// Takes three values under a key with the ids_err_ prefix and Office365TaskRetryHandler as
        /// its middle segment. The text is produced by Format when this method is called, not
        /// later.
        /// </summary>
        public static string Ids_Err_Office365TaskRetryHandler_OperationCanceled(object arg0, object arg1, object arg2)
        {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPOffice365CalendarSync", "ids_err_Office365TaskRetryHandler_OperationCanceled", new object[]{arg0, arg1, arg2});
        }
        /// <summary>
        /// Object counterpart for the same key and the same three values, in the same order.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Err_Office365TaskRetryHandler_OperationCanceledObj(object arg0, object arg1, object arg2)
        {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_err_Office365TaskRetryHandler_OperationCanceled", new object[]{arg0, arg1, arg2});
        }
        /// <summary>
        /// Even a single value is wrapped in a one-element array, because every argument-taking
        /// accessor here calls Format with an object array.
        /// </summary>
        public static string Ids_Err_WebhookNotificationListener_ClientStateInvalid(object arg0)
        {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPOffice365CalendarSync", "ids_err_WebhookNotificationListener_ClientStateInvalid", new object[]{arg0});
        }
        /// <summary>
        /// Object counterpart taking the same single value. A new array is built on each call, so
        /// separate calls never share one.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Err_WebhookNotificationListener_ClientStateInvalidObj(object arg0)
        {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_err_WebhookNotificationListener_ClientStateInvalid", new object[]{arg0});
        }
        /// <summary>
        /// Keys without values are exposed as read-only properties that call GetString, so no array
        /// is built. The getter runs on every read and its result is not cached in this class.
        /// </summary>
        public static string Ids_Err_WebhookNotificationListener_ClientStateMissing
        {
            get
            {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPOffice365CalendarSync", "ids_err_WebhookNotificationListener_ClientStateMissing");
            }
        }
        /// <summary>
        /// Each read of this property creates a new ATResourceString for the key, so comparing two
        /// reads by reference yields false.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Err_WebhookNotificationListener_ClientStateMissingObj
        {
            get
            {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_err_WebhookNotificationListener_ClientStateMissing");
            }
        }
        /// <summary>
        /// Another key without values: callers read it as a property and have no way to pass any.
        /// </summary>
        public static string Ids_Err_WebhookNotificationListener_NecessaryVersion
        {
            get
            {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPOffice365CalendarSync", "ids_err_WebhookNotificationListener_NecessaryVersion");
            }
        }
        /// <summary>
        /// Object form of the same key, again built anew on each read.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Err_WebhookNotificationListener_NecessaryVersionObj
        {
            get
            {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_err_WebhookNotificationListener_NecessaryVersion");
            }
        }
        /// <summary>
        /// Takes two values under the key ending in StopRequested, passed in the order arg0 then
        /// arg1, like the other two-argument accessors.
        /// </summary>
        public static string Ids_Err_WebhookNotificationListener_StopRequested(object arg0, object arg1)
        {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPOffice365CalendarSync", "ids_err_WebhookNotificationListener_StopRequested", new object[]{arg0, arg1});
        }
        /// <summary>
        /// Object form with the same key and the same two-element argument array.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Err_WebhookNotificationListener_StopRequestedObj(object arg0, object arg1)
        {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_err_WebhookNotificationListener_StopRequested", new object[]{arg0, arg1});
        }
        /// <summary>
        /// First of the ids_log_ keys, which follow the same method and property pattern as the
        /// ids_err_ keys above. This one takes two values.
        /// </summary>
        public static string Ids_Log_DeltaSynchronizationRoutine_DeltaTaskRestartNecessary(object arg0, object arg1)
        {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPOffice365CalendarSync", "ids_log_DeltaSynchronizationRoutine_DeltaTaskRestartNecessary", new object[]{arg0, arg1});
        }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Log_DeltaSynchronizationRoutine_DeltaTaskRestartNecessaryObj(object arg0, object arg1)
        {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_log_DeltaSynchronizationRoutine_DeltaTaskRestartNecessary", new object[]{arg0, arg1});
        }
        /// <summary>
        /// Name text for the delta routine, with no values. It is fetched through GetString on each
        /// read of the property.
        /// </summary>
        public static string Ids_Log_DeltaSynchronizationRoutine_Name
        {
            get
            {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPOffice365CalendarSync", "ids_log_DeltaSynchronizationRoutine_Name");
            }
        }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Log_DeltaSynchronizationRoutine_NameObj
        {
            get
            {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_log_DeltaSynchronizationRoutine_Name");
            }
        }
        /// <summary>
        /// Argument-free text for the key ending in DomainMissing, with GetString called on each
        /// read.
        /// </summary>
        public static string Ids_Log_GraphClientManager_DomainMissing
        {
            get
            {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPOffice365CalendarSync", "ids_log_GraphClientManager_DomainMissing");
            }
        }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Log_GraphClientManager_DomainMissingObj
        {
            get
            {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_log_GraphClientManager_DomainMissing");
            }
        }
        /// <summary>
        /// Takes two values for the CannotAddUser key. Calling with (x, y) sends an array of length
        /// 2 holding x then y.
        /// </summary>
        public static string Ids_Log_Office365CalendarSynchronizationManager_CannotAddUser(object arg0, object arg1)
        {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationManager_CannotAddUser", new object[]{arg0, arg1});
        }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Log_Office365CalendarSynchronizationManager_CannotAddUserObj(object arg0, object arg1)
        {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationManager_CannotAddUser", new object[]{arg0, arg1});
        }
        /// <summary>
        /// Takes one value for the ChangedTo key, passed as a one-element array.
        /// </summary>
        public static string Ids_Log_Office365CalendarSynchronizationManager_ChangedTo(object arg0)
        {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationManager_ChangedTo", new object[]{arg0});
        }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Log_Office365CalendarSynchronizationManager_ChangedToObj(object arg0)
        {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationManager_ChangedTo", new object[]{arg0});
        }
        /// <summary>
        /// Takes two values for the UserLimitReached key, in the order arg0 then arg1.
        /// </summary>
        public static string Ids_Log_Office365CalendarSynchronizationManager_UserLimitReached(object arg0, object arg1)
        {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationManager_UserLimitReached", new object[]{arg0, arg1});
        }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Log_Office365CalendarSynchronizationManager_UserLimitReachedObj(object arg0, object arg1)
        {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationManager_UserLimitReached", new object[]{arg0, arg1});
        }
        /// <summary>
        /// CalendarSyncFinished and the CalendarSyncStarted method below each take one value. They
        /// are separate keys, not one key with a flag.
        /// </summary>
        public static string Ids_Log_Office365CalendarSynchronizationRoutine_CalendarSyncFinished(object arg0)
        {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationRoutine_CalendarSyncFinished", new object[]{arg0});
        }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Log_Office365CalendarSynchronizationRoutine_CalendarSyncFinishedObj(object arg0)
        {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationRoutine_CalendarSyncFinished", new object[]{arg0});
        }
        /// <summary>
        /// Started counterpart of the method above, with the same single-value shape.
        /// </summary>
        public static string Ids_Log_Office365CalendarSynchronizationRoutine_CalendarSyncStarted(object arg0)
        {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationRoutine_CalendarSyncStarted", new object[]{arg0});
        }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Log_Office365CalendarSynchronizationRoutine_CalendarSyncStartedObj(object arg0)
        {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationRoutine_CalendarSyncStarted", new object[]{arg0});
        }
        /// <summary>
        /// Takes three values for the PresenceProfilesChanged key, at array indices 0 to 2.
        /// </summary>
        public static string Ids_Log_Office365CalendarSynchronizationRoutine_PresenceProfilesChanged(object arg0, object arg1, object arg2)
        {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationRoutine_PresenceProfilesChanged", new object[]{arg0, arg1, arg2});
        }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Log_Office365CalendarSynchronizationRoutine_PresenceProfilesChangedObj(object arg0, object arg1, object arg2)
        {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationRoutine_PresenceProfilesChanged", new object[]{arg0, arg1, arg2});
        }
        /// <summary>
        /// UserAdded, UserRemoved and UserUpdated below each take one value. UserAddedForSync and
        /// UserNotAddedForSync each take two, so these keys cannot be swapped at a call site
        /// without changing the argument count.
        /// </summary>
        public static string Ids_Log_Office365CalendarSynchronizationRoutine_UserAdded(object arg0)
        {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationRoutine_UserAdded", new object[]{arg0});
        }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Log_Office365CalendarSynchronizationRoutine_UserAddedObj(object arg0)
        {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationRoutine_UserAdded", new object[]{arg0});
        }
        /// <summary>
        /// One of the two-value user keys; its arguments arrive in Format as a two-element array.
        /// </summary>
        public static string Ids_Log_Office365CalendarSynchronizationRoutine_UserAddedForSync(object arg0, object arg1)
        {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationRoutine_UserAddedForSync", new object[]{arg0, arg1});
        }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Log_Office365CalendarSynchronizationRoutine_UserAddedForSyncObj(object arg0, object arg1)
        {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationRoutine_UserAddedForSync", new object[]{arg0, arg1});
        }
        /// <summary>
        /// Takes one value for the key ending in UserCouldNotBeRemoved.
        /// </summary>
        public static string Ids_Log_Office365CalendarSynchronizationRoutine_UserCouldNotBeRemoved(object arg0)
        {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationRoutine_UserCouldNotBeRemoved", new object[]{arg0});
        }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Log_Office365CalendarSynchronizationRoutine_UserCouldNotBeRemovedObj(object arg0)
        {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationRoutine_UserCouldNotBeRemoved", new object[]{arg0});
        }
        /// <summary>
        /// Takes two values, matching UserAddedForSync in shape but using its own key.
        /// </summary>
        public static string Ids_Log_Office365CalendarSynchronizationRoutine_UserNotAddedForSync(object arg0, object arg1)
        {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationRoutine_UserNotAddedForSync", new object[]{arg0, arg1});
        }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Log_Office365CalendarSynchronizationRoutine_UserNotAddedForSyncObj(object arg0, object arg1)
        {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationRoutine_UserNotAddedForSync", new object[]{arg0, arg1});
        }
        /// <summary>
        /// Takes one value, the same shape as UserAdded above.
        /// </summary>
        public static string Ids_Log_Office365CalendarSynchronizationRoutine_UserRemoved(object arg0)
        {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationRoutine_UserRemoved", new object[]{arg0});
        }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Log_Office365CalendarSynchronizationRoutine_UserRemovedObj(object arg0)
        {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationRoutine_UserRemoved", new object[]{arg0});
        }
        /// <summary>
        /// Takes one value for the UserUpdated key, passed in a one-element array.
        /// </summary>
        public static string Ids_Log_Office365CalendarSynchronizationRoutine_UserUpdated(object arg0)
        {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationRoutine_UserUpdated", new object[]{arg0});
        }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Log_Office365CalendarSynchronizationRoutine_UserUpdatedObj(object arg0)
        {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationRoutine_UserUpdated", new object[]{arg0});
        }
        /// <summary>
        /// Argument-free text for the key ending in WaitForUsers, read as a property.
        /// </summary>
        public static string Ids_Log_Office365CalendarSynchronizationRoutine_WaitForUsers
        {
            get
            {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationRoutine_WaitForUsers");
            }
        }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Log_Office365CalendarSynchronizationRoutine_WaitForUsersObj
        {
            get
            {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationRoutine_WaitForUsers");
            }
        }
        /// <summary>
        /// The Deinitializing, Disposing and EmptyUserData keys that follow take no values, so all
        /// three are exposed as properties that call GetString.
        /// </summary>
        public static string Ids_Log_Office365CalendarSynchronizationService_Deinitializing
        {
            get
            {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationService_Deinitializing");
            }
        }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Log_Office365CalendarSynchronizationService_DeinitializingObj
        {
            get
            {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationService_Deinitializing");
            }
        }
        /// <summary>
        /// Argument-free property for the Disposing key.
        /// </summary>
        public static string Ids_Log_Office365CalendarSynchronizationService_Disposing
        {
            get
            {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationService_Disposing");
            }
        }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Log_Office365CalendarSynchronizationService_DisposingObj
        {
            get
            {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationService_Disposing");
            }
        }
        /// <summary>
        /// Argument-free property for the EmptyUserData key.
        /// </summary>
        public static string Ids_Log_Office365CalendarSynchronizationService_EmptyUserData
        {
            get
            {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationService_EmptyUserData");
            }
        }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Log_Office365CalendarSynchronizationService_EmptyUserDataObj
        {
            get
            {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationService_EmptyUserData");
            }
        }
        /// <summary>
        /// Takes three values for the InvalidForOffice365Sync key, packed in the order arg0, arg1,
        /// arg2.
        /// </summary>
        public static string Ids_Log_Office365CalendarSynchronizationService_InvalidForOffice365Sync(object arg0, object arg1, object arg2)
        {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationService_InvalidForOffice365Sync", new object[]{arg0, arg1, arg2});
        }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Log_Office365CalendarSynchronizationService_InvalidForOffice365SyncObj(object arg0, object arg1, object arg2)
        {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationService_InvalidForOffice365Sync", new object[]{arg0, arg1, arg2});
        }
        /// <summary>
        /// Takes two values for the InvalidUserMail key.
        /// </summary>
        public static string Ids_Log_Office365CalendarSynchronizationService_InvalidUserMail(object arg0, object arg1)
        {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationService_InvalidUserMail", new object[]{arg0, arg1});
        }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Log_Office365CalendarSynchronizationService_InvalidUserMailObj(object arg0, object arg1)
        {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationService_InvalidUserMail", new object[]{arg0, arg1});
        }
        /// <summary>
        /// NewAppointments, NoDaysToSync, NoUserGuid and NoUserMail each take one value and share
        /// the Office365CalendarSynchronizationService middle segment in their keys.
        /// </summary>
        public static string Ids_Log_Office365CalendarSynchronizationService_NewAppointments(object arg0)
        {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationService_NewAppointments", new object[]{arg0});
        }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Log_Office365CalendarSynchronizationService_NewAppointmentsObj(object arg0)
        {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationService_NewAppointments", new object[]{arg0});
        }
        /// <summary>
        /// Takes one value for the NoDaysToSync key.
        /// </summary>
        public static string Ids_Log_Office365CalendarSynchronizationService_NoDaysToSync(object arg0)
        {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationService_NoDaysToSync", new object[]{arg0});
        }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Log_Office365CalendarSynchronizationService_NoDaysToSyncObj(object arg0)
        {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationService_NoDaysToSync", new object[]{arg0});
        }
        /// <summary>
        /// Takes one value for the NoUserGuid key.
        /// </summary>
        public static string Ids_Log_Office365CalendarSynchronizationService_NoUserGuid(object arg0)
        {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationService_NoUserGuid", new object[]{arg0});
        }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Log_Office365CalendarSynchronizationService_NoUserGuidObj(object arg0)
        {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationService_NoUserGuid", new object[]{arg0});
        }
        /// <summary>
        /// Takes one value for the NoUserMail key.
        /// </summary>
        public static string Ids_Log_Office365CalendarSynchronizationService_NoUserMail(object arg0)
        {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationService_NoUserMail", new object[]{arg0});
        }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Log_Office365CalendarSynchronizationService_NoUserMailObj(object arg0)
        {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_log_Office365CalendarSynchronizationService_NoUserMail", new object[]{arg0});
        }
        /// <summary>
        /// Takes one value for the ThreadFinished key. It pairs by name with the three-value
        /// ThreadError key above.
        /// </summary>
        public static string Ids_Log_Office365CalendarWorker_ThreadFinished(object arg0)
        {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPOffice365CalendarSync", "ids_log_Office365CalendarWorker_ThreadFinished", new object[]{arg0});
        }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Log_Office365CalendarWorker_ThreadFinishedObj(object arg0)
        {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_log_Office365CalendarWorker_ThreadFinished", new object[]{arg0});
        }
        /// <summary>
        /// Takes one value for the MaxRetriesReached key.
        /// </summary>
        public static string Ids_Log_Office365TaskRetryHandler_MaxRetriesReached(object arg0)
        {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPOffice365CalendarSync", "ids_log_Office365TaskRetryHandler_MaxRetriesReached", new object[]{arg0});
        }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Log_Office365TaskRetryHandler_MaxRetriesReachedObj(object arg0)
        {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_log_Office365TaskRetryHandler_MaxRetriesReached", new object[]{arg0});
        }
        /// <summary>
        /// RetryNotPossible takes two values, while RetryPossible below takes one, so the two are
        /// not interchangeable at call sites.
        /// </summary>
        public static string Ids_Log_Office365TaskRetryHandler_RetryNotPossible(object arg0, object arg1)
        {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPOffice365CalendarSync", "ids_log_Office365TaskRetryHandler_RetryNotPossible", new object[]{arg0, arg1});
        }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Log_Office365TaskRetryHandler_RetryNotPossibleObj(object arg0, object arg1)
        {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_log_Office365TaskRetryHandler_RetryNotPossible", new object[]{arg0, arg1});
        }
        /// <summary>
        /// Takes one value for the RetryPossible key, passed as a one-element array.
        /// </summary>
        public static string Ids_Log_Office365TaskRetryHandler_RetryPossible(object arg0)
        {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPOffice365CalendarSync", "ids_log_Office365TaskRetryHandler_RetryPossible", new object[]{arg0});
        }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Log_Office365TaskRetryHandler_RetryPossibleObj(object arg0)
        {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_log_Office365TaskRetryHandler_RetryPossible", new object[]{arg0});
        }
        /// <summary>
        /// Takes one value for the EnqueueCalendarSyncTask key.
        /// </summary>
        public static string Ids_Log_WebhookNotificationListener_EnqueueCalendarSyncTask(object arg0)
        {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPOffice365CalendarSync", "ids_log_WebhookNotificationListener_EnqueueCalendarSyncTask", new object[]{arg0});
        }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Log_WebhookNotificationListener_EnqueueCalendarSyncTaskObj(object arg0)
        {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_log_WebhookNotificationListener_EnqueueCalendarSyncTask", new object[]{arg0});
        }
        /// <summary>
        /// Takes one value for the ReceivedNotification key.
        /// </summary>
        public static string Ids_Log_WebhookNotificationListener_ReceivedNotification(object arg0)
        {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPOffice365CalendarSync", "ids_log_WebhookNotificationListener_ReceivedNotification", new object[]{arg0});
        }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Log_WebhookNotificationListener_ReceivedNotificationObj(object arg0)
        {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_log_WebhookNotificationListener_ReceivedNotification", new object[]{arg0});
        }
        /// <summary>
        /// Argument-free name text for the webhook routine, read through GetString on each access.
        /// </summary>
        public static string Ids_Log_WebhookSynchronizationRoutine_Name
        {
            get
            {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPOffice365CalendarSync", "ids_log_WebhookSynchronizationRoutine_Name");
            }
        }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Log_WebhookSynchronizationRoutine_NameObj
        {
            get
            {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_log_WebhookSynchronizationRoutine_Name");
            }
        }
        /// <summary>
        /// Takes two values for the ResubscribingNecessary key, packed as arg0 then arg1.
        /// </summary>
        public static string Ids_Log_WebhookSynchronizationRoutine_ResubscribingNecessary(object arg0, object arg1)
        {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPOffice365CalendarSync", "ids_log_WebhookSynchronizationRoutine_ResubscribingNecessary", new object[]{arg0, arg1});
        }
        /// <summary>
        /// Object form of the last key, with the same two values in the same order.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Log_WebhookSynchronizationRoutine_ResubscribingNecessaryObj(object arg0, object arg1)
        {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPOffice365CalendarSync", "ids_log_WebhookSynchronizationRoutine_ResubscribingNecessary", new object[]{arg0, arg1});
        }

    }
}

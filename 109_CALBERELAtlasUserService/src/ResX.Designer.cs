namespace CALBEREL.Atlas.UserService {
    using CALBEREL.Atlas.Resource;
    
    
    /// <summary>
    ///   Defines an entry point to the resource file containing all ressistring values.
    /// </summary>
    internal sealed class ResX {
        
        /// <summary>
        /// Zugriff auf die Übersetzung für die Protokollkategorie Default.
        /// </summary>
        public static string Ids_DescrLogCategory {
            get {
                return ATResourceServices.GetString("UserServiceModule", "ids_descrLogCategory");
            }
        }
       
        /// <summary>
        /// Zugriff auf die Übersetzung für die Protokollkategorie Default.
        /// </summary>
        public static ATResourceString Ids_DescrLogCategoryObj {
            get {
                return new ATResourceString("UserServiceModule", "ids_descrLogCategory");
            }
        }
        
        /// <summary>
        /// erg1
        /// </summary>
        public static string Ids_ModuleDisplayName {
            get {
                return ATResourceServices.GetString("UserServiceModule", "ids_ModuleDisplayName");
            }
        }
       
        /// <summary>
        /// erg1
        /// </summary>
        public static ATResourceString Ids_ModuleDisplayNameObj {
            get {
                return new ATResourceString("UserServiceModule", "ids_ModuleDisplayName");
            }
        }
        
        /// <summary>
        /// Too much subscriptions.
        /// </summary>
        public static string Ids_ExcTooMuchSubscriptions {
            get {
                return ATResourceServices.GetString("UserServiceModule", "ids_excTooMuchSubscriptions");
            }
        }
       
        /// <summary>
        /// Too much subscriptions.
        /// </summary>
        public static ATResourceString Ids_ExcTooMuchSubscriptionsObj {
            get {
                return new ATResourceString("UserServiceModule", "ids_excTooMuchSubscriptions");
            }
        }
        
        /// <summary>
        /// Subscription ID {0:S} not registered for that service.
        /// </summary>
        public static string Ids_ExcWrongSubscriptionID(object arg0) {
            return ATResourceServices.Format("UserServiceModule", "ids_excWrongSubscriptionID", new object[] {
                        arg0});
        }
       
        /// <summary>
        /// Subscription ID {0:S} not registered for that service.
        /// </summary>
        public static ATResourceString Ids_ExcWrongSubscriptionIDObj(object arg0) {
            return new ATResourceString("UserServiceModule", "ids_excWrongSubscriptionID", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Could not register connector {0:S}.
        /// </summary>
        public static string Ids_ExcCouldNotRegisterConnector(object arg0) {
            return ATResourceServices.Format("UserServiceModule", "ids_excCouldNotRegisterConnector", new object[] {
                        arg0});
        }
       
        /// <summary>
        /// Could not register connector {0:S}.
        /// </summary>
        public static ATResourceString Ids_ExcCouldNotRegisterConnectorObj(object arg0) {
            return new ATResourceString("UserServiceModule", "ids_excCouldNotRegisterConnector", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Availablity / Moods configuration read (present? {0}). Availablity status: {1}
        /// </summary>
        public static string Ids_UsmConfigRead(object arg0, object arg1) {
            return ATResourceServices.Format("UserServiceModule", "ids_UsmConfigRead", new object[] {
                        arg0,
                        arg1});
        }
       
        /// <summary>
        /// Availablity / Moods configuration read (present? {0}). Availablity status: {1}
        /// </summary>
        public static ATResourceString Ids_UsmConfigReadObj(object arg0, object arg1) {
            return new ATResourceString("UserServiceModule", "ids_UsmConfigRead", new object[] {
                        arg0,
                        arg1});
        }
        
        /// <summary>
        /// Availablity / Moods configuration read [Default] (present? {0}). {1}
        /// </summary>
        public static string Ids_UsmConfigSetDefault(object arg0, object arg1) {
            return ATResourceServices.Format("UserServiceModule", "ids_UsmConfigSetDefault", new object[] {
                        arg0,
                        arg1});
        }
       
        /// <summary>
        /// Availablity / Moods configuration read [Default] (present? {0}). {1}
        /// </summary>
        public static ATResourceString Ids_UsmConfigSetDefaultObj(object arg0, object arg1) {
            return new ATResourceString("UserServiceModule", "ids_UsmConfigSetDefault", new object[] {
                        arg0,
                        arg1});
        }
        
        /// <summary>
        /// Module does not run.
        /// </summary>
        public static string Ids_ExcModuleNotRunning {
            get {
                return ATResourceServices.GetString("UserServiceModule", "ids_excModuleNotRunning");
            }
        }
       
        /// <summary>
        /// Module does not run.
        /// </summary>
        public static ATResourceString Ids_ExcModuleNotRunningObj {
            get {
                return new ATResourceString("UserServiceModule", "ids_excModuleNotRunning");
            }
        }
        
        /// <summary>
        /// User {0} does not exist
        /// </summary>
        public static string Ids_ExcUserNotExists(object arg0) {
            return ATResourceServices.Format("UserServiceModule", "ids_excUserNotExists", new object[] {
                        arg0});
        }
       
        /// <summary>
        /// User {0} does not exist
        /// </summary>
        public static ATResourceString Ids_ExcUserNotExistsObj(object arg0) {
            return new ATResourceString("UserServiceModule", "ids_excUserNotExists", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Could not save reminder data in XPP.
        /// </summary>
        public static string Ids_ReminderNotSaved {
            get {
                return ATResourceServices.GetString("UserServiceModule", "ids_ReminderNotSaved");
            }
        }
       
        /// <summary>
        /// Could not save reminder data in XPP.
        /// </summary>
        public static ATResourceString Ids_ReminderNotSavedObj {
            get {
                return new ATResourceString("UserServiceModule", "ids_ReminderNotSaved");
            }
        }
        
        /// <summary>
        /// Error reading reminders from XPP: {0}.
        /// </summary>
        public static string Ids_ReminderReadError(object arg0) {
            return ATResourceServices.Format("UserServiceModule", "ids_ReminderReadError", new object[] {
                        arg0});
        }
       
        /// <summary>
        /// Error reading reminders from XPP: {0}.
        /// </summary>
        public static ATResourceString Ids_ReminderReadErrorObj(object arg0) {
            return new ATResourceString("UserServiceModule", "ids_ReminderReadError", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Error syncing reminders with XPP: {0}.
        /// </summary>
        public static string Ids_ReminderSyncError(object arg0) {
            return ATResourceServices.Format("UserServiceModule", "ids_ReminderSyncError", new object[] {
                        arg0});
        }
       
        /// <summary>
        /// Error syncing reminders with XPP: {0}.
        /// </summary>
        public static ATResourceString Ids_ReminderSyncErrorObj(object arg0) {
            return new ATResourceString("UserServiceModule", "ids_ReminderSyncError", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// User {0} not found.
        /// </summary>
        public static string Ids_UserNotFound(object arg0) {
            return ATResourceServices.Format("UserServiceModule", "ids_UserNotFound", new object[] {
                        arg0});
        }
       
        /// <summary>
        /// User {0} not found.
        /// </summary>
        public static ATResourceString Ids_UserNotFoundObj(object arg0) {
            return new ATResourceString("UserServiceModule", "ids_UserNotFound", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Verbindung nicht möglich. Der Server ist zu alt..
        /// </summary>
        public static string Ids_ServerVersionCheck_ServerIsTooOld {
            get {
                return ATResourceServices.GetString("UserServiceModule", "ids_ServerVersionCheck_ServerIsTooOld");
            }
        }
       
        /// <summary>
        /// Verbindung nicht möglich. Der Server ist zu alt..
        /// </summary>
        public static ATResourceString Ids_ServerVersionCheck_ServerIsTooOldObj {
            get {
                return new ATResourceString("UserServiceModule", "ids_ServerVersionCheck_ServerIsTooOld");
            }
        }
        
        /// <summary>
        /// Not allowed to call {0} with parameter {1}.
        /// </summary>
        public static string Ids_NoAccessRights {
            get {
                return ATResourceServices.GetString("UserServiceModule", "ids_NoAccessRights");
            }
        }
       
        /// <summary>
        /// Not allowed to call {0} with parameter {1}.
        /// </summary>
        public static ATResourceString Ids_NoAccessRightsObj {
            get {
                return new ATResourceString("UserServiceModule", "ids_NoAccessRights");
            }
        }
        
        /// <summary>
        /// No subscription.
        /// </summary>
        public static string Ids_NoSubscription {
            get {
                return ATResourceServices.GetString("UserServiceModule", "ids_NoSubscription");
            }
        }
       
        /// <summary>
        /// No subscription.
        /// </summary>
        public static ATResourceString Ids_NoSubscriptionObj {
            get {
                return new ATResourceString("UserServiceModule", "ids_NoSubscription");
            }
        }
        
        /// <summary>
        /// Sie haben {0} anstehende Erinnerungen (in den letzten 60 Minuten)
        /// </summary>
        public static string Ids_ReminderPushNotificationText(object arg0) {
            return ATResourceServices.Format("UserServiceModule", "ids_ReminderPushNotificationText", new object[] {
                        arg0});
        }
       
        /// <summary>
        /// Sie haben {0} anstehende Erinnerungen (in den letzten 60 Minuten)
        /// </summary>
        public static ATResourceString Ids_ReminderPushNotificationTextObj(object arg0) {
            return new ATResourceString("UserServiceModule", "ids_ReminderPushNotificationText", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Die Expert.Appointments konnten nicht geladen werden: {0}.
        /// </summary>
        public static string Ids_AppointmentReadError(object arg0) {
            return ATResourceServices.Format("UserServiceModule", "ids_AppointmentReadError", new object[] {
                        arg0});
        }
       
        /// <summary>
        /// Die Expert.Appointments konnten nicht geladen werden: {0}.
        /// </summary>
        public static ATResourceString Ids_AppointmentReadErrorObj(object arg0) {
            return new ATResourceString("UserServiceModule", "ids_AppointmentReadError", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Die Expert.Appointments konnten nicht synchronisiert werden: {0}.
        /// </summary>
        public static string Ids_AppointmentSyncError(object arg0) {
            return ATResourceServices.Format("UserServiceModule", "ids_AppointmentSyncError", new object[] {
                        arg0});
        }
       
        /// <summary>
        /// Die Expert.Appointments konnten nicht synchronisiert werden: {0}.
        /// </summary>
        public static ATResourceString Ids_AppointmentSyncErrorObj(object arg0) {
            return new ATResourceString("UserServiceModule", "ids_AppointmentSyncError", new object[] {
                        arg0});
        }
    }
}

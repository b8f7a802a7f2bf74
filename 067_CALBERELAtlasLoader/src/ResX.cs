/*
 * Exposes the AtlasLoader resource texts as static members of ResX, each a thin wrapper that
 * passes the fixed table name "AtlasLoader" and a fixed key to the resource layer. Every text
 * comes in two forms. The string member calls ATResourceServices.GetString for texts without
 * arguments, or ATResourceServices.Format for texts with arguments. Its twin, ending in Obj,
 * instead builds an ATResourceString from the same table, key and arguments. No member holds
 * state, so calls may come in any order and each one does its work afresh; adding a text means
 * adding both twins with an identical key literal.
 */
namespace CALBEREL.Atlas.Loader
{
    using CALBEREL.Atlas.Resource;

#pragma warning disable format
    /// <summary>
    /// All members are static, so callers inside this assembly reach the texts through the class
    /// name. The key literal in each body, not the member name, decides which resource entry is
    /// read.
    /// </summary>
    internal sealed class ResX
    {
        /// <summary>
        /// Passes arg0 straight to ATResourceServices.Format together with the table and key, so
        /// the formatted text is produced at the moment of the call; no check is made on the
        /// argument before the hand-off.
        /// </summary>
        public static string Ids_ExceptionFileNoValidServerModule(object arg0)
        {
            return ATResourceServices.Format("AtlasLoader", "ids_exceptionFileNoValidServerModule", arg0);
        }

        /// <summary>
        /// Uses the same key as Ids_ExceptionFileNoValidServerModule, so the two must be edited
        /// together or the string form and the object form would name different entries. It returns
        /// an ATResourceString rather than text, for callers that want the table, key and argument
        /// carried as an object.
        /// </summary>
        public static ATResourceString Ids_ExceptionFileNoValidServerModuleObj(object arg0)
        {
            return new ATResourceString("AtlasLoader", "ids_exceptionFileNoValidServerModule", arg0);
        }

        /// <summary>
        /// Same shape as the pair above: one argument passed on unchanged, under the key
        /// ids_exceptionCantLoadFile.
        /// </summary>
        public static string Ids_ExceptionCantLoadFile(object arg0)
        {
            return ATResourceServices.Format("AtlasLoader", "ids_exceptionCantLoadFile", arg0);
        }

        public static ATResourceString Ids_ExceptionCantLoadFileObj(object arg0)
        {
            return new ATResourceString("AtlasLoader", "ids_exceptionCantLoadFile", arg0);
        }

        /// <summary>
        /// A property rather than a method because the text takes no arguments. The getter runs on
        /// every read, so each access calls GetString again and nothing is cached in this class.
        /// </summary>
        public static string Ids_ExceptionStartInProcess
        {
            get
            {
                return ATResourceServices.GetString("AtlasLoader", "ids_exceptionStartInProcess");
            }
        }

        /// <summary>
        /// Each read runs the getter and creates a new ATResourceString with new, so two reads
        /// never return the same reference.
        /// </summary>
        public static ATResourceString Ids_ExceptionStartInProcessObj
        {
            get
            {
                return new ATResourceString("AtlasLoader", "ids_exceptionStartInProcess");
            }
        }

        public static string Ids_ExceptionServerRestart
        {
            get
            {
                return ATResourceServices.GetString("AtlasLoader", "ids_exceptionServerRestart");
            }
        }

        public static ATResourceString Ids_ExceptionServerRestartObj
        {
            get
            {
                return new ATResourceString("AtlasLoader", "ids_exceptionServerRestart");
            }
        }

        public static string Ids_ExceptionAtlasLoaderCantStart
        {
            get
            {
                // This key begins ids_Exception with a capital E, while the keys above begin
                // ids_exception. Each literal is passed on exactly as written, so it must match
                // the spelling of its stored entry.
                return ATResourceServices.GetString("AtlasLoader", "ids_ExceptionAtlasLoaderCantStart");
            }
        }

        public static ATResourceString Ids_ExceptionAtlasLoaderCantStartObj
        {
            get
            {
                return new ATResourceString("AtlasLoader", "ids_ExceptionAtlasLoaderCantStart");
            }
        }

        public static string Ids_ExceptionOnyOneInstanceOfModuleIndentifier
        {
            get
            {
                // After the ids_ prefix, the key copies the member name letter for letter.
                // Renaming the property would leave this literal, and therefore the lookup,
                // unchanged.
                return ATResourceServices.GetString("AtlasLoader", "ids_ExceptionOnyOneInstanceOfModuleIndentifier");
            }
        }

        public static ATResourceString Ids_ExceptionOnyOneInstanceOfModuleIndentifierObj
        {
            get
            {
                return new ATResourceString("AtlasLoader", "ids_ExceptionOnyOneInstanceOfModuleIndentifier");
            }
        }

        public static string Ids_ExceptionModuleNotFound
        {
            get
            {
                return ATResourceServices.GetString("AtlasLoader", "ids_ExceptionModuleNotFound");
            }
        }

        public static ATResourceString Ids_ExceptionModuleNotFoundObj
        {
            get
            {
                return new ATResourceString("AtlasLoader", "ids_ExceptionModuleNotFound");
            }
        }

        /// <summary>
        /// Unlike the argument-free module text above, this one takes an argument, so it is a
        /// method calling Format rather than a property calling GetString.
        /// </summary>
        public static string Ids_ExceptionUnitNotFound(object arg0)
        {
            return ATResourceServices.Format("AtlasLoader", "ids_ExceptionUnitNotFound", arg0);
        }

        public static ATResourceString Ids_ExceptionUnitNotFoundObj(object arg0)
        {
            return new ATResourceString("AtlasLoader", "ids_ExceptionUnitNotFound", arg0);
        }

        /// <summary>
        /// Start of the ModeState texts, one pair per state: Started, Starting, Stopped,
        /// StoppedError, Stopping, StoppingError and Unloaded. None of them takes arguments, so all
        /// are properties backed by GetString or a new ATResourceString.
        /// </summary>
        public static string Ids_ModeStateStarted
        {
            get
            {
                return ATResourceServices.GetString("AtlasLoader", "ids_ModeStateStarted");
            }
        }

        public static ATResourceString Ids_ModeStateStartedObj
        {
            get
            {
                return new ATResourceString("AtlasLoader", "ids_ModeStateStarted");
            }
        }

        public static string Ids_ModeStateStarting
        {
            get
            {
                return ATResourceServices.GetString("AtlasLoader", "ids_ModeStateStarting");
            }
        }

        public static ATResourceString Ids_ModeStateStartingObj
        {
            get
            {
                return new ATResourceString("AtlasLoader", "ids_ModeStateStarting");
            }
        }

        public static string Ids_ModeStateStopped
        {
            get
            {
                return ATResourceServices.GetString("AtlasLoader", "ids_ModeStateStopped");
            }
        }

        public static ATResourceString Ids_ModeStateStoppedObj
        {
            get
            {
                return new ATResourceString("AtlasLoader", "ids_ModeStateStopped");
            }
        }

        public static string Ids_ModeStateStoppedError
        {
            get
            {
                return ATResourceServices.GetString("AtlasLoader", "ids_ModeStateStoppedError");
            }
        }

        public static ATResourceString Ids_ModeStateStoppedErrorObj
        {
            get
            {
                return new ATResourceString("AtlasLoader", "ids_ModeStateStoppedError");
            }
        }

        public static string Ids_ModeStateStopping
        {
            get
            {
                return ATResourceServices.GetString("AtlasLoader", "ids_ModeStateStopping");
            }
        }

        public static ATResourceString Ids_ModeStateStoppingObj
        {
            get
            {
                return new ATResourceString("AtlasLoader", "ids_ModeStateStopping");
            }
        }

        public static string Ids_ModeStateStoppingError
        {
            get
            {
                return ATResourceServices.GetString("AtlasLoader", "ids_ModeStateStoppingError");
            }
        }

        public static ATResourceString Ids_ModeStateStoppingErrorObj
        {
            get
            {
                return new ATResourceString("AtlasLoader", "ids_ModeStateStoppingError");
            }
        }

        public static string Ids_ModeStateUnloaded
        {
            get
            {
                return ATResourceServices.GetString("AtlasLoader", "ids_ModeStateUnloaded");
            }
        }

        public static ATResourceString Ids_ModeStateUnloadedObj
        {
            get
            {
                return new ATResourceString("AtlasLoader", "ids_ModeStateUnloaded");
            }
        }

        /// <summary>
        /// The migration, schema-version and database texts that follow are likewise argument-free
        /// pairs. In each, the key repeats the member name after the ids_ prefix.
        /// </summary>
        public static string Ids_MigrationRequired
        {
            get
            {
                return ATResourceServices.GetString("AtlasLoader", "ids_MigrationRequired");
            }
        }

        public static ATResourceString Ids_MigrationRequiredObj
        {
            get
            {
                return new ATResourceString("AtlasLoader", "ids_MigrationRequired");
            }
        }

        public static string Ids_MigrationCanceled
        {
            get
            {
                return ATResourceServices.GetString("AtlasLoader", "ids_MigrationCanceled");
            }
        }

        public static ATResourceString Ids_MigrationCanceledObj
        {
            get
            {
                return new ATResourceString("AtlasLoader", "ids_MigrationCanceled");
            }
        }

        public static string Ids_CannotReadDBSchemaVersion
        {
            get
            {
                return ATResourceServices.GetString("AtlasLoader", "ids_CannotReadDBSchemaVersion");
            }
        }

        public static ATResourceString Ids_CannotReadDBSchemaVersionObj
        {
            get
            {
                return new ATResourceString("AtlasLoader", "ids_CannotReadDBSchemaVersion");
            }
        }

        public static string Ids_DatabaseError
        {
            get
            {
                return ATResourceServices.GetString("AtlasLoader", "ids_DatabaseError");
            }
        }

        public static ATResourceString Ids_DatabaseErrorObj
        {
            get
            {
                return new ATResourceString("AtlasLoader", "ids_DatabaseError");
            }
        }

        /// <summary>
        /// The only text here with three arguments. They go to Format as arg0, arg1 and arg2 in
        /// that order; nothing here reorders or names them, so callers must supply them in the
        /// order the stored text expects.
        /// </summary>
        public static string Ids_SrvSrv_ExceptionWrongVersion(object arg0, object arg1, object arg2)
        {
            return ATResourceServices.Format("AtlasLoader", "ids_SrvSrv_ExceptionWrongVersion", arg0, arg1, arg2);
        }

        /// <summary>
        /// Passes the same three arguments, in the same order, to the ATResourceString constructor,
        /// so the object form and the string form of a call carry identical inputs.
        /// </summary>
        public static ATResourceString Ids_SrvSrv_ExceptionWrongVersionObj(object arg0, object arg1, object arg2)
        {
            return new ATResourceString("AtlasLoader", "ids_SrvSrv_ExceptionWrongVersion", arg0, arg1, arg2);
        }

        public static string Ids_SrvSrv_Connected(object arg0)
        {
            return ATResourceServices.Format("AtlasLoader", "ids_SrvSrv_Connected", arg0);
        }

        public static ATResourceString Ids_SrvSrv_ConnectedObj(object arg0)
        {
            return new ATResourceString("AtlasLoader", "ids_SrvSrv_Connected", arg0);
        }

        /// <summary>
        /// Takes two arguments, forwarded in order; the ConnectionBroken pair below has the same
        /// two-argument shape under a different key.
        /// </summary>
        public static string Ids_SrvSrv_ExceptionNoConnection(object arg0, object arg1)
        {
            return ATResourceServices.Format("AtlasLoader", "ids_SrvSrv_ExceptionNoConnection", arg0, arg1);
        }

        public static ATResourceString Ids_SrvSrv_ExceptionNoConnectionObj(object arg0, object arg1)
        {
            return new ATResourceString("AtlasLoader", "ids_SrvSrv_ExceptionNoConnection", arg0, arg1);
        }

        public static string Ids_SrvSrv_ExceptionConnectionBroken(object arg0, object arg1)
        {
            return ATResourceServices.Format("AtlasLoader", "ids_SrvSrv_ExceptionConnectionBroken", arg0, arg1);
        }

        public static ATResourceString Ids_SrvSrv_ExceptionConnectionBrokenObj(object arg0, object arg1)
        {
            return new ATResourceString("AtlasLoader", "ids_SrvSrv_ExceptionConnectionBroken", arg0, arg1);
        }

        public static string Ids_SrvSrv_Connecting(object arg0)
        {
            return ATResourceServices.Format("AtlasLoader", "ids_SrvSrv_Connecting", arg0);
        }

        public static ATResourceString Ids_SrvSrv_ConnectingObj(object arg0)
        {
            return new ATResourceString("AtlasLoader", "ids_SrvSrv_Connecting", arg0);
        }

        /// <summary>
        /// This PublishServerState pair, and the Msvc and UnhandledException pairs after it, each
        /// take one argument and follow the Format and constructor pattern unchanged.
        /// </summary>
        public static string Ids_PublishServerState_PublishFailed(object arg0)
        {
            return ATResourceServices.Format("AtlasLoader", "ids_PublishServerState_PublishFailed", arg0);
        }

        public static ATResourceString Ids_PublishServerState_PublishFailedObj(object arg0)
        {
            return new ATResourceString("AtlasLoader", "ids_PublishServerState_PublishFailed", arg0);
        }

        public static string Ids_PublishServerState_TimerFailed(object arg0)
        {
            return ATResourceServices.Format("AtlasLoader", "ids_PublishServerState_TimerFailed", arg0);
        }

        public static ATResourceString Ids_PublishServerState_TimerFailedObj(object arg0)
        {
            return new ATResourceString("AtlasLoader", "ids_PublishServerState_TimerFailed", arg0);
        }

        public static string Ids_Msvc_HandlerNotInstalled(object arg0)
        {
            return ATResourceServices.Format("AtlasLoader", "ids_Msvc_HandlerNotInstalled", arg0);
        }

        public static ATResourceString Ids_Msvc_HandlerNotInstalledObj(object arg0)
        {
            return new ATResourceString("AtlasLoader", "ids_Msvc_HandlerNotInstalled", arg0);
        }

        public static string Ids_UnhandledException(object arg0)
        {
            return ATResourceServices.Format("AtlasLoader", "ids_UnhandledException", arg0);
        }

        public static ATResourceString Ids_UnhandledExceptionObj(object arg0)
        {
            return new ATResourceString("AtlasLoader", "ids_UnhandledException", arg0);
        }

        public static string Ids_Log_ServerShutDown
        {
            get
            {
                // The key begins ids_log in lower case while the member says Log. As everywhere in
                // this class, the resource layer receives the literal, not the member name.
                return ATResourceServices.GetString("AtlasLoader", "ids_log_ServerShutDown");
            }
        }

        public static ATResourceString Ids_Log_ServerShutDownObj
        {
            get
            {
                return new ATResourceString("AtlasLoader", "ids_log_ServerShutDown");
            }
        }

        public static string Ids_Log_ServerStart
        {
            get
            {
                return ATResourceServices.GetString("AtlasLoader", "ids_log_ServerStart");
            }
        }

        public static ATResourceString Ids_Log_ServerStartObj
        {
            get
            {
                return new ATResourceString("AtlasLoader", "ids_log_ServerStart");
            }
        }

        public static string Ids_Log_Container
        {
            get
            {
                return ATResourceServices.GetString("AtlasLoader", "ids_log_Container");
            }
        }

        public static ATResourceString Ids_Log_ContainerObj
        {
            get
            {
                return new ATResourceString("AtlasLoader", "ids_log_Container");
            }
        }

        /// <summary>
        /// The closing version texts take arguments: one for the check failure here, and two for
        /// the change message below.
        /// </summary>
        public static string Ids_CheckProductVersion_Failed(object arg0)
        {
            return ATResourceServices.Format("AtlasLoader", "ids_CheckProductVersion_Failed", arg0);
        }

        public static ATResourceString Ids_CheckProductVersion_FailedObj(object arg0)
        {
            return new ATResourceString("AtlasLoader", "ids_CheckProductVersion_Failed", arg0);
        }

        public static string Ids_Log_ServerProductVersionChanged(object arg0, object arg1)
        {
            // Here the key keeps a capital L in ids_Log, unlike the earlier ids_log keys, so a new
            // twin must copy the literal exactly. The two arguments are forwarded in the order
            // given.
            return ATResourceServices.Format("AtlasLoader", "ids_Log_ServerProductVersionChanged", arg0, arg1);
        }

        public static ATResourceString Ids_Log_ServerProductVersionChangedObj(object arg0, object arg1)
        {
            return new ATResourceString("AtlasLoader", "ids_Log_ServerProductVersionChanged", arg0, arg1);
        }
    }
#pragma warning restore format

}

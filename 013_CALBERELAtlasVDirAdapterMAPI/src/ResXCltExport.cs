/*
 * Serves localized text from the resource base named by KResourceBaseName through static members,
 * each tied to one fixed resource key. Members come in pairs that share a key. The plain member
 * returns text straight away, through ATResourceServices.GetString for keys without arguments or
 * ATResourceServices.Format for keys with one argument. The Obj twin builds an ATResourceString
 * from the same base name, key and argument, and makes no lookup call itself. Renaming a key
 * string in only one member of a pair makes the two return different entries.
 */
namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    public sealed class ResXCltExport
    {

        // Base name of the embedded resource that contains all objects
        private static readonly string KResourceBaseName = "VDirAdapterMAPICltExport";


        /// <summary>
        /// Argument-free lookup: it calls GetString with the base name and key, with no formatting
        /// argument.
        /// </summary>
        public static string Ids_DescrLogCategory
        {
            get { return Resource.ATResourceServices.GetString(KResourceBaseName, "ids_descrLogCategory"); }
        }

        /// <summary>
        /// Returns a new ATResourceString on every read rather than a cached instance. It carries
        /// the same base name and key as the string property above, so both always refer to the
        /// same entry.
        /// </summary>
        public static Resource.ATResourceString Ids_DescrLogCategoryObj
        {
            get { return new Resource.ATResourceString(KResourceBaseName, "ids_descrLogCategory"); }
        }


        /// <summary>
        /// Passes arg0 to Format with the log_Activate key and returns the resulting string. The
        /// Log_* methods that follow use this same one-argument pattern, each with its own key.
        /// </summary>
        public static string Log_Activate(object  arg0)
        {
            return Resource.ATResourceServices.Format(KResourceBaseName, "log_Activate", arg0);
        }

        /// <summary>
        /// Builds an ATResourceString from the base name, key and arg0 instead of calling Format
        /// here. It suits callers, such as exception constructors that take an ATResourceString,
        /// that want the message object rather than finished text.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Log_ActivateObj (object  arg0)
        {
            return new Resource.ATResourceString(KResourceBaseName, "log_Activate", arg0);
        }

        public static string Log_CleanUp(object  arg0)
        {
            return Resource.ATResourceServices.Format(KResourceBaseName, "log_CleanUp", arg0);
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Log_CleanUpObj (object  arg0)
        {
            return new Resource.ATResourceString(KResourceBaseName, "log_CleanUp", arg0);
        }

        public static string Log_Deactivate(object  arg0)
        {
            return Resource.ATResourceServices.Format(KResourceBaseName, "log_Deactivate", arg0);
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Log_DeactivateObj (object  arg0)
        {
            return new Resource.ATResourceString(KResourceBaseName, "log_Deactivate", arg0);
        }

        public static string Log_DeinitializingDone(object  arg0)
        {
            return Resource.ATResourceServices.Format(KResourceBaseName, "log_DeinitializingDone", arg0);
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Log_DeinitializingDoneObj (object  arg0)
        {
            return new Resource.ATResourceString(KResourceBaseName, "log_DeinitializingDone", arg0);
        }

        public static string Log_DeinitializingStarted(object  arg0)
        {
            return Resource.ATResourceServices.Format(KResourceBaseName, "log_DeinitializingStarted", arg0);
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Log_DeinitializingStartedObj (object  arg0)
        {
            return new Resource.ATResourceString(KResourceBaseName, "log_DeinitializingStarted", arg0);
        }

        /// <summary>
        /// The generic debug, error, exception and warning keys each take one argument. The caller
        /// supplies the whole detail text or object as arg0.
        /// </summary>
        public static string Log_GenericDebug(object  arg0)
        {
            return Resource.ATResourceServices.Format(KResourceBaseName, "log_GenericDebug", arg0);
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Log_GenericDebugObj (object  arg0)
        {
            return new Resource.ATResourceString(KResourceBaseName, "log_GenericDebug", arg0);
        }

        public static string Log_GenericError(object  arg0)
        {
            return Resource.ATResourceServices.Format(KResourceBaseName, "log_GenericError", arg0);
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Log_GenericErrorObj (object  arg0)
        {
            return new Resource.ATResourceString(KResourceBaseName, "log_GenericError", arg0);
        }

        public static string Log_GenericException(object  arg0)
        {
            return Resource.ATResourceServices.Format(KResourceBaseName, "log_GenericException", arg0);
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Log_GenericExceptionObj (object  arg0)
        {
            return new Resource.ATResourceString(KResourceBaseName, "log_GenericException", arg0);
        }

        public static string Log_GenericWarning(object  arg0)
        {
            return Resource.ATResourceServices.Format(KResourceBaseName, "log_GenericWarning", arg0);
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Log_GenericWarningObj (object  arg0)
        {
            return new Resource.ATResourceString(KResourceBaseName, "log_GenericWarning", arg0);
        }

        public static string Log_InitializingDone(object  arg0)
        {
            return Resource.ATResourceServices.Format(KResourceBaseName, "log_InitializingDone", arg0);
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Log_InitializingDoneObj (object  arg0)
        {
            return new Resource.ATResourceString(KResourceBaseName, "log_InitializingDone", arg0);
        }

        public static string Log_InitializingStarted(object  arg0)
        {
            return Resource.ATResourceServices.Format(KResourceBaseName, "log_InitializingStarted", arg0);
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Log_InitializingStartedObj (object  arg0)
        {
            // Uses the same key as Log_InitializingStarted above. Any change to that key must be
            // made in both members.
            return new Resource.ATResourceString(KResourceBaseName,  "log_InitializingStarted", arg0);
        }
        
        /// <summary>
        /// Its Obj twin below returns an ATResourceString, which fits the message parameter of
        /// VDMapiInvalidConfigException.
        /// </summary>
        public static string Log_InvalidConfigParam(object  arg0)
        {
            return Resource.ATResourceServices.Format(KResourceBaseName, "log_InvalidConfigParam", arg0);
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Log_InvalidConfigParamObj (object  arg0)
        {
            return new Resource.ATResourceString(KResourceBaseName, "log_InvalidConfigParam", arg0);
        }

        /// <summary>
        /// An argument-free key read as a property, like Ids_DescrLogCategory, so GetString is used
        /// rather than Format.
        /// </summary>
        public static string Log_ofConfiguration
        {
            get { return Resource.ATResourceServices.GetString(KResourceBaseName, "log_ofConfiguration"); }
        }

        public static Resource.ATResourceString Log_ofConfigurationObj
        {
            get { return new Resource.ATResourceString(KResourceBaseName, "log_ofConfiguration"); }
        }

        /// <summary>
        /// An argument-free key with a property pair like the others; its key begins with inf_
        /// rather than log_.
        /// </summary>
        public static string Inf_FailOneProvider
        {
            get { return Resource.ATResourceServices.GetString(KResourceBaseName, "inf_FailOneProvider"); }
        }

        public static Resource.ATResourceString Inf_FailOneProviderObj
        {
            get { return new Resource.ATResourceString(KResourceBaseName, "inf_FailOneProvider"); }
        }


    }


}

/*
 * Exposes each localized message of the library as a static member that looks up its text by a
 * fixed key in the resource set named by XPGraphAPILibraryDefines.ResourceIdentifier. Every key
 * has two members. The string member asks ATResourceServices for the text at once, through
 * GetString when the message takes no arguments and through Format when it does. The Obj member
 * instead passes the same identifier, key and arguments to a new ATResourceString. The members
 * share no state, so each call does a fresh lookup or builds a fresh object. The key literal, not
 * the member name, decides which entry is read: renaming a member leaves its text unchanged, while
 * editing a literal points it at another entry.
 */
using System.Text;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.Settings;

namespace CALBEREL.XPGraphAPILibrary
{
#pragma warning disable 1591

    /// <summary>
    /// A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal sealed class ResX
    {
        #region Static properties

        /// <summary>
        /// Builds the message from two values. arg0 and arg1 are packed into an object array in
        /// that order and passed with the key to ATResourceServices.Format, so swapping the
        /// arguments at a call site swaps their places in the text.
        /// </summary>
        public static string Ids_Ex_GraphAdminTokenManager_GeneralError(object arg0, object arg1)
        {
            return ATResourceServices.Format(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_ex_GraphAdminTokenManager_GeneralError", new object[] { arg0, arg1 });
        }
        /// <summary>
        /// Uses the same key and arguments as the string form above but formats nothing here. The
        /// caller gets a new ATResourceString built from the identifier, key and argument array,
        /// for code that takes that type rather than plain text.
        /// </summary>
        public static ATResourceString Ids_Ex_GraphAdminTokenManager_GeneralErrorObj(object arg0, object arg1) { return new ATResourceString(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_ex_GraphAdminTokenManager_GeneralError", new object[] { arg0, arg1 }); }

        /// <summary>
        /// The key literal differs from the member name only in its lowercase leading ids, and it
        /// is the literal that must match the resource entry exactly.
        /// </summary>
        public static string Ids_Ex_GraphAdminTokenManager_MissingAppCredentials(object arg0, object arg1)
        {
            return ATResourceServices.Format(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_ex_GraphAdminTokenManager_MissingAppCredentials", new object[] { arg0, arg1 });
        }
        public static ATResourceString Ids_Ex_GraphAdminTokenManager_MissingAppCredentialsObj(object arg0, object arg1) { return new ATResourceString(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_ex_GraphAdminTokenManager_MissingAppCredentials", new object[] { arg0, arg1 }); }


        /// <summary>
        /// Takes a single argument, so the array passed to Format always has exactly one element
        /// and no extra values can reach the text through this member.
        /// </summary>
        public static string Ids_Ex_GraphAdminTokenManager_not_initialized(object arg0)
        {
            return ATResourceServices.Format(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_ex_GraphAdminTokenManager_not_initialized", new object[] { arg0 });
        }
        /// <summary>
        /// Like the other Obj members, this builds a new ATResourceString on every call, so two
        /// calls with equal arguments still give two separate instances.
        /// </summary>
        public static ATResourceString Ids_Ex_GraphAdminTokenManager_not_initializedObj(object arg0) { return new ATResourceString(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_ex_GraphAdminTokenManager_not_initialized", new object[] { arg0 }); }



        /// <summary>
        /// One of the three-argument messages: arg0, arg1 and arg2 fill the array in that order
        /// before Format is called.
        /// </summary>
        public static string Ids_Log_GraphAdminTokenManager_acquiring_AdminToken_silent(object arg0, object arg1, object arg2)
        {
            return ATResourceServices.Format(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_log_GraphAdminTokenManager_acquiring_AdminToken_silent", new object[] { arg0, arg1, arg2 });
        }
        public static ATResourceString Ids_Log_GraphAdminTokenManager_acquiring_AdminToken_silentObj(object arg0, object arg1, object arg2) { return new ATResourceString(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_log_GraphAdminTokenManager_acquiring_AdminToken_silent", new object[] { arg0, arg1, arg2 }); }

        /// <summary>
        /// The failed and success variants below use separate keys with the same two-argument
        /// shape, so each must be kept in step with its own resource entry.
        /// </summary>
        public static string Ids_Log_GraphAdminTokenManager_acquiring_AppCredentials_failed(object arg0, object arg1)
        {
            return ATResourceServices.Format(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_log_GraphAdminTokenManager_acquiring_AppCredentials_failed", new object[] { arg0, arg1 });
        }
        public static ATResourceString Ids_Log_GraphAdminTokenManager_acquiring_AppCredentials_failedObj(object arg0, object arg1) { return new ATResourceString(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_log_GraphAdminTokenManager_acquiring_AppCredentials_failed", new object[] { arg0, arg1 }); }

        public static string Ids_Log_GraphAdminTokenManager_acquiring_AppCredentials_success(object arg0, object arg1)
        {
            return ATResourceServices.Format(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_log_GraphAdminTokenManager_acquiring_AppCredentials_success", new object[] { arg0, arg1 });
        }
        public static ATResourceString Ids_Log_GraphAdminTokenManager_acquiring_AppCredentials_successObj(object arg0, object arg1) { return new ATResourceString(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_log_GraphAdminTokenManager_acquiring_AppCredentials_success", new object[] { arg0, arg1 }); }

        /// <summary>
        /// The already_deinitialized, already_initialized, deinitialized and initialized members
        /// each take one argument and differ only in key, so choosing the wrong member yields
        /// another entry's text, with nothing in this class to catch it.
        /// </summary>
        public static string Ids_Log_GraphAdminTokenManager_already_deinitialized(object arg0)
        {
            return ATResourceServices.Format(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_log_GraphAdminTokenManager_already_deinitialized", new object[] { arg0 });
        }
        public static ATResourceString Ids_Log_GraphAdminTokenManager_already_deinitializedObj(object arg0) { return new ATResourceString(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_log_GraphAdminTokenManager_already_deinitialized", new object[] { arg0 }); }

        public static string Ids_Log_GraphAdminTokenManager_already_initialized(object arg0)
        {
            return ATResourceServices.Format(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_log_GraphAdminTokenManager_already_initialized", new object[] { arg0 });
        }
        public static ATResourceString Ids_Log_GraphAdminTokenManager_already_initializedObj(object arg0) { return new ATResourceString(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_log_GraphAdminTokenManager_already_initialized", new object[] { arg0 }); }

        public static string Ids_Log_GraphAdminTokenManager_deinitialized(object arg0)
        {
            return ATResourceServices.Format(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_log_GraphAdminTokenManager_deinitialized", new object[] { arg0 });
        }
        public static ATResourceString Ids_Log_GraphAdminTokenManager_deinitializedObj(object arg0) { return new ATResourceString(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_log_GraphAdminTokenManager_deinitialized", new object[] { arg0 }); }




        /// <summary>
        /// A two-argument message under its own key, built the same way as the GeneralError pair at
        /// the top.
        /// </summary>
        public static string Ids_Log_GraphAdminTokenManager_ForceChangeAppCredential(object arg0, object arg1)
        {
            return ATResourceServices.Format(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_log_GraphAdminTokenManager_ForceChangeAppCredential", new object[] { arg0, arg1 });
        }
        public static ATResourceString Ids_Log_GraphAdminTokenManager_ForceChangeAppCredentialObj(object arg0, object arg1) { return new ATResourceString(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_log_GraphAdminTokenManager_ForceChangeAppCredential", new object[] { arg0, arg1 }); }



        public static string Ids_Log_GraphAdminTokenManager_initialized(object arg0)
        {
            return ATResourceServices.Format(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_log_GraphAdminTokenManager_initialized", new object[] { arg0 });
        }
        public static ATResourceString Ids_Log_GraphAdminTokenManager_initializedObj(object arg0) { return new ATResourceString(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_log_GraphAdminTokenManager_initialized", new object[] { arg0 }); }




        /// <summary>
        /// ReleaseAppCredential takes three values while the throttled variant below takes four, so
        /// the two cannot be swapped at a call site without changing the argument list.
        /// </summary>
        public static string Ids_Log_GraphAdminTokenManager_ReleaseAppCredential(object arg0, object arg1, object arg2)
        {
            return ATResourceServices.Format(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_log_GraphAdminTokenManager_ReleaseAppCredential", new object[] { arg0, arg1, arg2 });
        }
        public static ATResourceString Ids_Log_GraphAdminTokenManager_ReleaseAppCredentialObj(object arg0, object arg1, object arg2) { return new ATResourceString(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_log_GraphAdminTokenManager_ReleaseAppCredential", new object[] { arg0, arg1, arg2 }); }

        /// <summary>
        /// Has the largest argument list in the class: four values become a four-element array for
        /// Format, in parameter order.
        /// </summary>
        public static string Ids_Log_GraphAdminTokenManager_ReleaseThrottledAppCredential(object arg0, object arg1, object arg2, object arg3)
        {
            return ATResourceServices.Format(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_log_GraphAdminTokenManager_ReleaseThrottledAppCredential", new object[] { arg0, arg1, arg2, arg3 });
        }
        public static ATResourceString Ids_Log_GraphAdminTokenManager_ReleaseThrottledAppCredentialObj(object arg0, object arg1, object arg2, object arg3) { return new ATResourceString(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_log_GraphAdminTokenManager_ReleaseThrottledAppCredential", new object[] { arg0, arg1, arg2, arg3 }); }


        /// <summary>
        /// The AppDeleted and AppUpdated messages share a three-argument shape but read different
        /// keys.
        /// </summary>
        public static string Ids_Log_GraphAdminTokenManager_AppChanged_AppDeleted(object arg0, object arg1, object arg2)
        {
            return ATResourceServices.Format(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_log_GraphAdminTokenManager_AppChanged_AppDeleted", new object[] { arg0, arg1, arg2 });
        }
        public static ATResourceString Ids_Log_GraphAdminTokenManager_AppChanged_AppDeletedObj(object arg0, object arg1, object arg2) { return new ATResourceString(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_log_GraphAdminTokenManager_AppChanged_AppDeleted", new object[] { arg0, arg1, arg2 }); }

        public static string Ids_Log_GraphAdminTokenManager_AppChanged_AppUpdated(object arg0, object arg1, object arg2)
        {
            return ATResourceServices.Format(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_log_GraphAdminTokenManager_AppChanged_AppUpdated", new object[] { arg0, arg1, arg2 });
        }
        public static ATResourceString Ids_Log_GraphAdminTokenManager_AppChanged_AppUpdatedObj(object arg0, object arg1, object arg2) { return new ATResourceString(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_log_GraphAdminTokenManager_AppChanged_AppUpdated", new object[] { arg0, arg1, arg2 }); }






        /// <summary>
        /// A property rather than a method because the text needs no arguments. Each read calls
        /// GetString again, so the value is looked up anew on every access instead of being cached.
        /// </summary>
        public static string Ids_Ex_GetGraphAppPermissionsFailed { get { return ATResourceServices.GetString(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_ex_GetGraphAppPermissionsFailed"); } }
        /// <summary>
        /// The Obj counterpart is a property too, and returns a new ATResourceString on each get.
        /// </summary>
        public static ATResourceString Ids_Ex_GetGraphAppPermissionsFailedObj { get { return new ATResourceString(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_ex_GetGraphAppPermissionsFailed"); } }

        /// <summary>
        /// This variant of the permissions message takes one argument and goes through Format,
        /// unlike the argument-free GetGraphAppPermissionsFailed property above, which uses
        /// GetString.
        /// </summary>
        public static string Ids_Ex_TryGetGraphAppPermissionsFailed(object arg0)
        {
            return ATResourceServices.Format(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_ex_TryGetGraphAppPermissionsFailed", new object[] { arg0 });
        }
        public static ATResourceString Ids_Ex_TryGetGraphAppPermissionsFailedObj(object arg0) { return new ATResourceString(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_ex_TryGetGraphAppPermissionsFailed", new object[] { arg0 }); }

        /// <summary>
        /// The six Invalid members from here on are argument-free properties, each with a matching
        /// Obj property. They cover the keys for app id, client secret, display name, domain,
        /// redirect URL and tenant.
        /// </summary>
        public static string Ids_Log_InvalidAppId { get { return ATResourceServices.GetString(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_log_InvalidAppId"); } }
        public static ATResourceString Ids_Log_InvalidAppIdObj { get { return new ATResourceString(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_log_InvalidAppId"); } }

        public static string Ids_Log_InvalidClientSecret { get { return ATResourceServices.GetString(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_log_InvalidClientSecret"); } }
        public static ATResourceString Ids_Log_InvalidClientSecretObj { get { return new ATResourceString(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_log_InvalidClientSecret"); } }

        public static string Ids_Log_InvalidDisplayName { get { return ATResourceServices.GetString(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_log_InvalidDisplayName"); } }
        public static ATResourceString Ids_Log_InvalidDisplayNameObj { get { return new ATResourceString(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_log_InvalidDisplayName"); } }

        public static string Ids_Log_InvalidDomain { get { return ATResourceServices.GetString(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_log_InvalidDomain"); } }
        public static ATResourceString Ids_Log_InvalidDomainObj { get { return new ATResourceString(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_log_InvalidDomain"); } }

        public static string Ids_Log_InvalidRedirectUrl { get { return ATResourceServices.GetString(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_log_InvalidRedirectUrl"); } }
        public static ATResourceString Ids_Log_InvalidRedirectUrlObj { get { return new ATResourceString(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_log_InvalidRedirectUrl"); } }

        public static string Ids_Log_InvalidTenant { get { return ATResourceServices.GetString(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_log_InvalidTenant"); } }
        public static ATResourceString Ids_Log_InvalidTenantObj { get { return new ATResourceString(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_log_InvalidTenant"); } }


        /// <summary>
        /// The single argument is passed through as an object, so a value type is boxed and how it
        /// is turned into text is left to ATResourceServices.Format.
        /// </summary>
        public static string Ids_Ex_BatchRequestItemLimitExceeded(object arg0)
        {
            return ATResourceServices.Format(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_ex_BatchRequestItemLimitExceeded", new object[] { arg0 });
        }
        public static ATResourceString Ids_Ex_BatchRequestItemLimitExceededObj(object arg0) { return new ATResourceString(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_ex_BatchRequestItemLimitExceeded", new object[] { arg0 }); }







        /// <summary>
        /// Argument-free text read through GetString, in the same way as the Invalid properties.
        /// </summary>
        public static string Ids_Office365SignOnTitle { get { return ATResourceServices.GetString(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_Office365SignOnTitle"); } }
        /// <summary>
        /// Unlike the other argument-free Obj members, this one is a method, so callers must write
        /// Ids_Office365SignOnTitleObj() with parentheses.
        /// </summary>
        public static ATResourceString Ids_Office365SignOnTitleObj() { return new ATResourceString(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_Office365SignOnTitle"); }

        public static string Ids_Office365SignOnDescription { get { return ATResourceServices.GetString(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_Office365SignOnDescription"); } }
        /// <summary>
        /// Also a method rather than a property, matching the title member above, so it too is
        /// called with parentheses.
        /// </summary>
        public static ATResourceString Ids_Office365SignOnDescriptionObj() { return new ATResourceString(XPGraphAPILibraryDefines.ResourceIdentifier, "ids_Office365SignOnDescription"); }

        #endregion
    }
#pragma warning restore 1591
}

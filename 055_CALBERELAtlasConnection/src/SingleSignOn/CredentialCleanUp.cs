/*
 * Deletes the stored sign-on password when the process exits or an unhandled exception occurs,
 * unless the user chose to save it or DenyCredentialCleanUp is set. A completed cleanup also sets
 * the config manager's temporary override to false, so the connection mode reads as denied.
 */
using System;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Connection.UcSingleSignOn;


namespace CALBEREL.Atlas.Connection.SingleSignOn
{
    internal static class CredentialCleanUp
    {
        /// <summary>
        /// Set only on the delete path, so a later event checks again if an earlier one found the
        /// password being saved.
        /// </summary>
        private static bool s_isCleanedUp;
        public static bool DenyCredentialCleanUp { get; set; }

        internal static void RegisterRemoveCredentials()
        {
            AppDomain.CurrentDomain.ProcessExit += ClearCredentials;
            AppDomain.CurrentDomain.UnhandledException += ClearCredentials;
        }

        private static void ClearCredentials(object a_sender, EventArgs a_args)
        {
            if (s_isCleanedUp)
            {
                return;
            }

            try
            {
                if (!ATClientConnectorUcSsoConfigManager.Instance.ShouldSavePassword && !DenyCredentialCleanUp)
                {
                    CredentialStoreApi.Delete(ATUcSingleSignOnHelper.CredentialStoreKey);
                    ATClientConnectorUcSsoConfigManager.Instance.IsConnectionAllowedByUserTemp = false;
                    s_isCleanedUp = true;
                }
            }
            catch (Exception e)
            {
                AtlasCltLog.Connection.TRACE(e);            
            }
        }
    }
}

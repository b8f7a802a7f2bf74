/*
 * Starts a MAPIMailboxClient with a class context chosen from the bitness of the executable
 * registered for Outlook.Application, so COM activates the 32- or 64-bit local server that matches
 * it. Startup routes to startupWithContext. A null client yields ErrorInvalidParameter and nothing
 * is started.
 */
namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Protocol
{
    internal class MAPIMailboxClientStarter
    {
        public const string OutlookProgId = "Outlook.Application";

        public static uint Startup(MAPIMailboxClient client, MAPIMailboxStartupMode startupMode, MAPIMessageAdminConfig msgConfig)
        {
            return startupWithContext(client, startupMode, msgConfig);
        }

        private static uint startupDefault(MAPIMailboxClient client, MAPIMailboxStartupMode startupMode, MAPIMessageAdminConfig msgConfig)
        {
            uint nError = MAPIMailboxClient.ErrorInvalidParameter;
            if (client == null)
            {
                return nError;
            }

            nError = client.Startup(startupMode, msgConfig);

            return nError;
        }

        private static uint startupWithContext(MAPIMailboxClient client, MAPIMailboxStartupMode startupMode, MAPIMessageAdminConfig msgConfig)
        {
            uint nError = MAPIMailboxClient.ErrorInvalidParameter;
            if (client == null)
            {
                return nError;
            }

            CLSCTX context = MAPIMailboxClient.GetContextForImageFileType(OutlookProgId);

            nError = client.Startup(context, startupMode, msgConfig);

            return nError;
        }
    }
}

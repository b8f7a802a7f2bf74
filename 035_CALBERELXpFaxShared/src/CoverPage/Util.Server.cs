using System;
using System.Linq;
using System.Threading;

using CALBEREL.Component.contracts.GetUMSettings;
using CALBEREL.GetUMSettings.Atlas;

namespace CALBEREL.XpFaxShared.CoverPage
{
    public static partial class Util
    {
        /// <summary>
        /// How long UpdateCoverPagesFromServer waits for the user's settings.
        /// </summary>
        private static readonly TimeSpan ServerTimeout = TimeSpan.FromSeconds(20);

        /// <summary>
        /// Loads the user's fax settings from the server: whether the cover page may be changed and the guid of the
        /// default cover page. Without an answer the server supports no cover pages: the local ones may be
        /// chosen freely, with no default.
        /// </summary>
        public static void UpdateCoverPagesFromServer(out bool allowChangeCoverpage, out string defaultCoverpage, out bool serverSupported)
        {
            UMSettings umSettings = null;
            ManualResetEvent received = new ManualResetEvent(false);
            UMSettingsAtlas getUMSettings = new UMSettingsAtlas();
            getUMSettings.Out_Log_Debug += logging.LogDebug;
            getUMSettings.Out_Log_Error += logging.LogError;
            getUMSettings.Out_UMSettings += (settings, success) =>
            {
                if (success)
                {
                    umSettings = settings;
                    received.Set();
                }
            };
            getUMSettings.In_LoadFromServer();
            received.WaitOne(ServerTimeout);

            serverSupported = umSettings != null && umSettings.FaxSettings != null && umSettings.FaxCoverPages != null;
            allowChangeCoverpage = !serverSupported || umSettings.FaxSettings.IsEditCoverPage;
            defaultCoverpage = serverSupported ? umSettings.FaxCoverPages.Where(c => c.IsDefaultCoverPage).Select(c => c.Guid.ToString()).FirstOrDefault() : null;
        }
    }
}

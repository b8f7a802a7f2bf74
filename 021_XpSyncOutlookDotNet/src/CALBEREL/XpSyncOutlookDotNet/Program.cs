using System;
using System.Linq;
using System.Windows.Forms;
using CALBEREL.Atlas.XPhoneConnector;

namespace CALBEREL.XpSyncOutlookDotNet
{
    internal static class Program
    {
        /// <summary>
        /// Started by COM (-Embedding) the exe serves XpSyncOutlook.CAppSync; started otherwise it shows the sync window.
        /// </summary>
        [STAThread]
        private static void Main(string[] a_args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            if (a_args.Contains("-Embedding"))
                ExeCOMServer.Instance.Run();
            else
                ModSync.StartSync(EnCALBERELGroupWareSyncFlags.Empty, "StartModeApplication", false);
        }
    }
}

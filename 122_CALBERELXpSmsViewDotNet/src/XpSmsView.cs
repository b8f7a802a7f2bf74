/*
 * Holds the state that the other parts of the user control share. This covers flags backing its
 * public properties, the settings and logging components, sender data taken from the loaded
 * settings, and the two SyncContext relays that carry the language and settings results to their
 * handlers.
 */
namespace CALBEREL.XpSmsViewDotNet
{
    using CALBEREL.Component.contracts.GetClientSettings;
    using CALBEREL.Component.contracts.GetUMSettings;
    using CALBEREL.EBCPatterns;
    using CALBEREL.XpUmsShared.Log;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Globalization;
    using System.Windows.Forms;

    [Designer(typeof(XpSmsViewDesigner))]
    [ToolboxBitmap(typeof(XpSmsView), "Gfx.ToolboxBitmap.bmp"), ToolboxItem(true)]
    public partial class XpSmsView : UserControl
    {
        #region Attributes

        private object changeProgressBarSyncRoot;
        private bool displayRadioButtonTransTimeManual;
        private bool enableEdit;
        private bool enableEditSmsNote;
        private IGetClientSettings getClientSettings;
        private IGetUMSettings getUMSettings;
        /// <summary>
        /// Set to false after the first time FlushLog is registered with the sign-on service, so
        /// later settings results do not register it again.
        /// </summary>
        private bool initUcSingleSignOnService;
        private bool isEditSMSSenderNumber;
        private Logging logging;
        private int maxNumberOfCharacters;
        /// <summary>
        /// The sender number from the settings, put back into the mobile box when the user clears
        /// it.
        /// </summary>
        private string mobileNumber;
        private bool onHandleCreated;
        private string senderCustom1;
        private string senderCustom2;
        private string senderCustom3;
        private string senderCustom4;
        private string senderDepartment;
        private SyncContext<CultureInfo> syncContext;
        private SyncContext<CALBERELTuple<UMSettings, bool>> syncContextUMSettings;

        #endregion
    }
}

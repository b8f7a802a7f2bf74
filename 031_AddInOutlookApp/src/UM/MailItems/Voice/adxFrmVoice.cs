/*
 * Hosts the voice mail player in an Outlook form region built on ADXOlForm. Before each show the
 * form either hides itself, based on the UM module settings and the preview context, or replaces
 * the player with a new instance whose ActiveX state is built by reflection. After show it sets
 * the voice MWI state and measures the body height, which comes back through SetHeight. A 50 ms
 * timer re-applies the player's WS_VISIBLE style while the form is visible, and a static counter
 * marks the first live instance as Normal and later ones as Duplicate.
 */
namespace AddInOutlookApp.UM.MailItems.Voice {
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Security.Permissions;
    using System.Windows.Forms;

    using AddinExpress.OL;

    using CALBEREL.Atlas.Log;

    using AddinOutlookApp;
    using AddInOutlookApp.UM.Extensions;

    using Office = Microsoft.Office.Core;
    using Outlook = Microsoft.Office.Interop.Outlook;
    using AddInOutlookApp.Common.Extensions;

    public class adxFrmVoice : ADXOlForm {

        #region Consts
        private const string LogPrefix = "adxFrmVoice - ";
        #endregion

        #region Fields
        private VoiceMailPlayer m_player;
        private readonly Panel m_panel;
        /// <summary>
        /// Height in pixels the form is kept at when shrunk, used by SetHeight, the splitter
        /// handler and the Set_Min_Height_If_Required calls.
        /// </summary>
        private const int Min_Height_Player = 100; 
        /// <summary>
        /// Set by the player's Out_Ocx_Interface_Attached event; ADXAfterFormShow hands the form to
        /// the inspector's mail wrapper only once this is true.
        /// </summary>
        private bool m_isVMPlayerAttached;
        private bool m_isCounterReleased;
        private readonly GetBodyHeight m_getBodyHeight;
        private Timer m_check_VMPlayer_Visibility_Timer;
        private System.ComponentModel.IContainer components;
        #endregion

        #region Windows API
        [DllImport("user32.dll", EntryPoint = "IsWindowVisible", CharSet = CharSet.Auto)]
        public static extern bool IsWindowVisible(IntPtr hWnd);
        #endregion
        #region Win API for Guarantee_VMPlayer_Is_Visible
        /// <summary>
        /// Index values for GetWindowLong; only GWL_STYLE is read and written here.
        /// </summary>
        private enum WindowLongFlags : int {
            GWL_EXSTYLE = -20,
            GWLP_HINSTANCE = -6,
            GWLP_HWNDPARENT = -8,
            GWL_ID = -12,
            GWL_STYLE = -16,
            GWL_USERDATA = -21,
            GWL_WNDPROC = -4,
            DWLP_USER = 0x8,
            DWLP_MSGRESULT = 0x0,
            DWLP_DLGPROC = 0x4,
        }

        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        private static extern IntPtr GetWindowLongPtr32(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "GetWindowLongPtr")]
        private static extern IntPtr GetWindowLongPtr64(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        #endregion

        private void OnGetBodyHeightLogError(string a_msg) {
            AddinModule.CurrentInstance.DI.GetLogger().ERROR(a_msg);
        }

        /// <summary>
        /// Picks the GetWindowLongPtr export when pointers are 8 bytes wide and the plain
        /// GetWindowLong export otherwise, since 32-bit user32 exposes only the latter.
        /// </summary>
        private static IntPtr GetWindowLongPtr(IntPtr hWnd, int nIndex) {
            if (IntPtr.Size == 8) {
                return GetWindowLongPtr64(hWnd, nIndex);
            }
            return GetWindowLongPtr32(hWnd, nIndex);
        }

        internal adxFrmInstanceTypes InstanceType { get; private set; }

        public adxFrmVoice() {
            InitializeComponent();

            m_isVMPlayerAttached = false;
            m_panel = new Panel();
            Init_Controls();
            // Each repaint resizes the white panel to the whole form, replacing the player-sized
            // panel set before show.
            Paint += (x ,y) => m_panel.Size = this.Size;
            ADXSplitterMove += (x, moveEventArgs) => {
                this.Guarantee_That_Form_Is_Visible(moveEventArgs, Min_Height_Player);
            };

            // An instance created while the counter is 0 is Normal; any other is Duplicate, e.g. a
            // counter of 1 gives Duplicate and raises it to 2.
            InstanceType = (AdxFrmInstanceCounter.Voice_Counter == 0) ? adxFrmInstanceTypes.Normal : adxFrmInstanceTypes.Duplicate;
            AdxFrmInstanceCounter.Voice_Counter++;

            Init_Timer();
            m_getBodyHeight = new GetBodyHeight();
            m_getBodyHeight.Out_Log_Error += OnGetBodyHeightLogError;
            m_getBodyHeight.Out_Height += SetHeight;
        }

        private void Init_Controls() {
            // ctl_panel
            m_panel.Location = new System.Drawing.Point(0, 0);
            m_panel.Name = "panel1";
            m_panel.BackColor = System.Drawing.Color.White;
            Controls.Add(m_panel);
        }

        private void Init_Timer() {
            m_check_VMPlayer_Visibility_Timer = new Timer();
            m_check_VMPlayer_Visibility_Timer.Tick += OnVisibilityTimerTick;
            // Every 50 ms the tick re-checks the player window, so a hidden player is restored
            // within about one interval.
            m_check_VMPlayer_Visibility_Timer.Interval = 50;
            m_check_VMPlayer_Visibility_Timer.Start();
        }

        private void OnVisibilityTimerTick(object sender, EventArgs e) {
            Guarantee_VMPlayer_Is_Visible();
        }

        private void SetHeight(int a_previewHeight) {
            // Preview heights of 160 or more leave the form untouched; below that the form is set
            // to Min_Height_Player, e.g. 120 gives Height 100.
            if (a_previewHeight >= 160) {
                return;
            }
            Height = Min_Height_Player;
        }

        private void adxOlFrmVoice_ADXBeforeFormShow() {
            // The form stays hidden when the UM module is absent, when UseOutlookUM is off, or
            // when the explorer check and the options-dialog check with the Is_Voice predicate
            // both hold.
            if (AddinModule.CurrentInstance.UmModule == null) {
                Visible = false;
                return;
            }
            if (!AddinModule.CurrentInstance.UmModule.UseOutlookUM) {
                AddinModule.CurrentInstance.DI.GetLogger().INFO(string.Format("{0} Hide FaxForm. UseOutlookUM is: '{1}'", LogPrefix, AddinModule.CurrentInstance.UmModule.UseOutlookUM));
                Visible = false;
                return;
            }
            if (this.Is_AdxFrmFax_Shown_In_Explorer()) {
                if(this.Is_ADXForm_ADXBeforeFormShow_Called_Because_Of_OptionsDlg(olMailItem => olMailItem.Is_Voice())) {
                    Visible = false;
                    return;
                }
            }

            try {
                // Any previous player is taken off the panel and disposed before a new one is
                // built, so each show starts with a fresh player.
                if (m_player != null) {
                    if (m_panel.Controls.Contains(m_player)) {
                        m_panel.Controls.Remove(m_player);
                    }

                    m_player.Dispose();
                }

                m_player = new VoiceMailPlayer();
                // The ActiveX state is assigned right after construction and before the player
                // joins the panel.
                SetPropertyBagSettings();
                m_panel.Size = m_player.Size;
                m_player.Location = new System.Drawing.Point(8, 8);
                // The attach flag is only ever set, never cleared, so it stays true for later
                // shows once any player has attached.
                m_player.Out_Ocx_Interface_Attached += () => m_isVMPlayerAttached = true;

                m_panel.Controls.Add(m_player);
            }
            catch (System.Exception ex) {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR(string.Format("{0}ADXBeforeFormShow Exception: {1}", LogPrefix, ex));
            }

            // Runs even when building the player failed, so the minimum height is applied in both
            // cases.
            this.Set_Min_Height_If_Required(Min_Height_Player);
        }

        #region SetPropertyBagSettings
        private void SetPropertyBagSettings() {
            try {
                ReflectionPermission f = new ReflectionPermission(ReflectionPermissionFlag.MemberAccess);
                f.Assert();
                // Reflection reaches AxHost's non-public PropertyBagStream type, its explicit
                // IPropertyBag.Write implementation and the non-public AxHost.State constructor
                // taking that stream; the member-access assert covers these calls and is reverted
                // before OcxState is set.
                Type t = typeof(System.Windows.Forms.AxHost).GetNestedType("PropertyBagStream", BindingFlags.NonPublic);
                var bag = t
                    .GetConstructor(BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null)
                    .Invoke(null);
                var write = t
                    .GetMethod("System.Windows.Forms.UnsafeNativeMethods.IPropertyBag.Write", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
                write.Invoke(bag, new object[] { "Version", "V5" });
                Type[] targ = new Type[1];
                targ[0] = t;
                AxHost.State state = (AxHost.State)typeof(AxHost.State).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, targ, null).Invoke(new object[] { bag });
                CodeAccessPermission.RevertAssert();
                m_player.OcxState = state;
            } catch (Exception ex) {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR(string.Format("{0}SetPropertyBagSettings Exception: {1}", LogPrefix, ex));
            }
        }
        #endregion

        private void adxFrmVoice_ADXAfterFormShow() {
            // Only in an inspector, and only after the player has attached, is this form passed to
            // that inspector's voice mail wrapper to load its recording.
            if (m_isVMPlayerAttached) {
                if (this.Is_AdxFrmFax_Shown_In_Inspector()) {
                    AddinModule.CurrentInstance.UmModule.Try_GetMailItemWrapper<MailItemWrapperVoice>(this.InspectorObj as Outlook.Inspector, x => x.Init_VoiceMailPlayer(this));
                }
            }

            try {
                IntPtr hwnd = IntPtr.Zero;
                if (this.InspectorObj != null) {
                    ((Outlook.Inspector)this.InspectorObj).Get_WindowHandle(x => hwnd = x);
                }
                else {
                    ((Outlook.Explorer)this.ExplorerObj).Get_WindowHandle(x => hwnd = x);
                }

                // The voice MWI state is set before the handle check, so it is applied even when
                // no window handle is found.
                AddinModule.CurrentInstance.DI.GetControlMWI().In_SetMWI(CALBEREL.Component.contracts.GetUMSettings.MWIStates.Voice);

                if (hwnd == IntPtr.Zero) {
                    return;
                }

                // The measured body height comes back through Out_Height to SetHeight, subscribed
                // in the constructor unless DeInit_VoiceMailPlayer has since detached it.
                m_getBodyHeight.In_Execute(hwnd);
            }
            catch (System.Exception ex) {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR(string.Format("{0}ADXAfterFormShow Exception: {1}", LogPrefix, ex));
            }
        }

        /// <summary>
        /// Loads a recording into the current player, which must already have been created by
        /// ADXBeforeFormShow. DeInit_VoiceMailPlayer runs first, stopping the timer, detaching the
        /// body-height handlers and releasing the counter, and a new visibility timer is started
        /// after the load.
        /// </summary>
        public void Init_VoiceMailPlayer(string a_fileName) {
            this.Set_Min_Height_If_Required(Min_Height_Player);
            DeInit_VoiceMailPlayer();
            m_player.Init(a_fileName, "");
            Kill_Timer();
            Init_Timer();
        }

        /// <summary>
        /// Voice_Counter is decremented only on the first call for this instance.
        /// </summary>
        public void DeInit_VoiceMailPlayer() {
            // The timer and both body-height handlers are removed on every call; only the counter
            // decrement below is one-time.
            Kill_Timer();
            m_getBodyHeight.Out_Log_Error -= OnGetBodyHeightLogError;
            m_getBodyHeight.Out_Height -= SetHeight;
            if (!m_isCounterReleased) {
                m_isCounterReleased = true;
                AdxFrmInstanceCounter.Voice_Counter--;
            }
        }

        private void Kill_Timer() {
            if (m_check_VMPlayer_Visibility_Timer == null) {
                return;
            }

            // Stopping, unhooking and disposing before nulling lets Init_Timer create a clean
            // replacement and makes repeated calls return early.
            m_check_VMPlayer_Visibility_Timer.Stop();
            m_check_VMPlayer_Visibility_Timer.Tick -= OnVisibilityTimerTick;
            m_check_VMPlayer_Visibility_Timer.Dispose();
            m_check_VMPlayer_Visibility_Timer = null;
        }

        private void Guarantee_VMPlayer_Is_Visible() {
            try {
                // A hidden form stops the timer until Init_VoiceMailPlayer starts a new one.
                if (!Visible) {
                    Kill_Timer();
                    return;
                }
                if (m_player == null) {
                    return;
                }
                if (IsWindowVisible(m_player.Handle)) {
                    return;
                }
                // The current style is read and the WS_VISIBLE bit ORed in, keeping every other
                // style bit; Invalidate then asks the player to repaint.
                var pfc = GetWindowLongPtr(m_player.Handle, (int)WindowLongFlags.GWL_STYLE);


                var p = pfc.ToInt32();
                const int WS_VISIBLE = 0x10000000;

                p = (p | WS_VISIBLE);

                SetWindowLong(m_player.Handle, (int)WindowLongFlags.GWL_STYLE, p);
                m_player.Invalidate();
            }
            catch (Exception e) {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR(string.Format("{0}Guarantee_VMPlayer_Is_Visible Exception: {1}", LogPrefix, e));
            }
        }

        private void adxFrmVoice_ADXKeyFilter(object sender, ADXOlKeyFilterEventArgs e) {
            e.Action = ADXOlKeyFilterAction.Send;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets a 1x1 client size and wires the before-show, after-show and key-filter handlers.
        /// </summary>
        private void InitializeComponent() {
            this.SuspendLayout();
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(1, 1);
            this.Name = "adxFrmVoice";
            this.Text = "adxOlFrmVoiceExplorer";
            this.ADXBeforeFormShow += new ADXOlForm.BeforeFormShow_EventHandler(this.adxOlFrmVoice_ADXBeforeFormShow);
            this.ADXAfterFormShow += new ADXOlForm.AfterFormShow_EventHandler(this.adxFrmVoice_ADXAfterFormShow);
            this.ADXKeyFilter += new ADXOlKeyFilterEventHandler(this.adxFrmVoice_ADXKeyFilter);
            this.ResumeLayout(false);
        }
    }
}

using System;
using System.Runtime.InteropServices;
using System.Windows.Automation.Peers;
using System.Windows.Interop;

namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// Main window of the client (started by the application's StartupUri); its logic is in
    /// PrincipalBehavior and PrincipalViewModel.
    /// </summary>
    public partial class Principal
    {
        private const uint FLASHW_STOP = 0;
        private const uint FLASHW_ALL = 3;
        private const uint FLASHW_TIMERNOFG = 12;

        public Principal()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lets the taskbar button blink until the window comes to the foreground.
        /// </summary>
        public void StartTaskBarIconBlinking() => FlashTaskBarIcon(FLASHW_ALL | FLASHW_TIMERNOFG);

        public void StopTaskBarIconBlinking() => FlashTaskBarIcon(FLASHW_STOP);

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new PrincipalWindowAutomationPeer(this);
        }

        private void FlashTaskBarIcon(uint a_flags)
        {
            var info = new FLASHWINFO { hwnd = new WindowInteropHelper(this).Handle, dwFlags = a_flags, uCount = uint.MaxValue };
            info.cbSize = (uint)Marshal.SizeOf(info);
            FlashWindowEx(ref info);
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct FLASHWINFO
        {
            public uint cbSize;
            public IntPtr hwnd;
            public uint dwFlags;
            public uint uCount;
            public uint dwTimeout;
        }

        [DllImport("user32.dll")]
        private static extern bool FlashWindowEx(ref FLASHWINFO a_info);
    }
}

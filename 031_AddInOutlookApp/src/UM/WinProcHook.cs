using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace AddInOutlookApp.UM
{
    /// <summary>
    /// Subclasses a foreign window (e.g. an inspector) and reports the chosen window messages through Out_Msg.
    /// </summary>
    internal class WinProcHook : NativeWindow
    {
        public enum Messages
        {
            WM_SIZE = 0x0005,
            WM_KILLFOCUS = 0x0008,
        }

        private readonly List<Messages> m_messages;

        public event Action<Messages> Out_Msg;

        private WinProcHook(List<Messages> a_messages)
        {
            m_messages = a_messages;
        }

        /// <summary>
        /// Attaches to a_handle; on failure out_Exception is called and false returned.
        /// </summary>
        public static bool Try_Create(IntPtr a_handle, List<Messages> a_messages, string a_name, Action<WinProcHook> out_Hook, Action<Exception> out_Exception)
        {
            try
            {
                var hook = new WinProcHook(a_messages);
                hook.AssignHandle(a_handle);
                out_Hook(hook);
                return true;
            }
            catch (Exception ex)
            {
                out_Exception(new Exception(a_name + ": " + ex.Message, ex));
                return false;
            }
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m_messages.Contains((Messages)m.Msg))
                Out_Msg?.Invoke((Messages)m.Msg);
        }
    }
}

/*
 * Keeps at most one window-procedure hook on the To field of an inspector window and turns each
 * focus loss of that field into an Out_Update event. GetControlHwnd locates the field and its
 * result event installs the hook, so In_Execute finds and hooks in one pass.
 */
using System;
using System.Collections.Generic;

namespace AddInOutlookApp.UM.MailItems.Fax.UpdateCoverPage
{
    /// <summary>
    /// Watches the To field of a fax inspector: when it loses the focus (recipients edited), Out_Update asks the
    /// form to render the cover page again.
    /// </summary>
    internal class UpdateCoverPage
    {
        private const string ToFieldClassName = "RichEdit20WPT";
        private const int ToFieldControlID = 0x100A;
        private readonly GetControlHwnd m_getControlHwnd;
        private WinProcHook m_toFieldHook;

        public event Action<string> Out_Log_Error;
        public event Action Out_Update;

        public UpdateCoverPage()
        {
            m_getControlHwnd = new GetControlHwnd();
            m_getControlHwnd.Out_Log_Error += x => Out_Log_Error?.Invoke(x);
            m_getControlHwnd.Out_Hwnd_2_WndClassName += x => Hook(x.Component1);
        }

        public void In_Execute(IntPtr a_inspectorHwnd)
        {
            // Releases a hook left from an earlier call first, so calling In_Execute again never
            // leaves two hooks.
            Close();
            m_getControlHwnd.In_Execute(a_inspectorHwnd, ToFieldClassName, ToFieldControlID, "");
        }

        private void Hook(IntPtr a_toFieldHwnd)
        {
            WinProcHook.Try_Create(a_toFieldHwnd, new List<WinProcHook.Messages>() { WinProcHook.Messages.WM_KILLFOCUS }, "WM_KILLFOCUS",
                x => m_toFieldHook = x, x => Out_Log_Error?.Invoke("UpdateCoverPage - " + x));
            // If Try_Create does not call its success callback, m_toFieldHook stays null after
            // Close, and no handler is attached.
            if (m_toFieldHook != null)
                m_toFieldHook.Out_Msg += a_msg => Out_Update?.Invoke();
        }

        public void Close()
        {
            m_toFieldHook?.ReleaseHandle();
            m_toFieldHook = null;
        }
    }
}

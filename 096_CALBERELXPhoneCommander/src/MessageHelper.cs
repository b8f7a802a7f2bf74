/*
 * Lets a second start of the program hand its command line to the instance already running under
 * the same name, user and console session. Each instance registers the same window message.
 * SendCommandLineArgs enumerates the top-level windows and asks each one with that message, and
 * the first window to answer with the message id itself is taken, which MessageHook does for the
 * running instance. The arguments then go to that window as WM_COPYDATA and reach the running
 * instance through ArgsRecieved, split at spaces.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace CALBEREL.XPhone.Commander
{
    /// <summary>
    /// Nachricht zur Mehrfachstart-Unterbindung
    /// </summary>
    internal sealed class MessageHelper
    {
        /// <summary>
        /// Mirrors the Win32 COPYDATASTRUCT; lpData is marshalled as a pointer to an ANSI string.
        /// </summary>
        public struct COPYDATASTRUCTFORSTRING
        {
            public IntPtr dwData;

            public int cbData;

            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }

        public delegate void ArgsHandler(string[] a_args);

        public event ArgsHandler ArgsRecieved;

        public const int SMTO_BLOCK = 0x1;
        public const int SMTO_ABORTIFHUNG = 0x2;

        private const int WM_COPYDATA = 0x004A;

        private readonly uint m_registeredWindowMessage;
        private IntPtr m_hWndOther = IntPtr.Zero;

        internal MessageHelper()
        {
            AssemblyName executingAssemblyName = Assembly.GetExecutingAssembly().GetName();
            // RegisterWindowMessage returns the same id for the same string, so only instances
            // with the same assembly name, user name and active console session id share the
            // message.
            string messageIdentifier = $@"{executingAssemblyName.Name}_{Environment.UserName}_{NativeMethods.WTSGetActiveConsoleSessionId()}";

            m_registeredWindowMessage = NativeMethods.RegisterWindowMessage(messageIdentifier);
        }

        /// <summary>
        /// Returns 1 after delivering arguments and the registered id when probed; any other
        /// message returns zero and a_handled is left unchanged.
        /// </summary>
        internal IntPtr MessageHook( IntPtr a_hwnd, int a_msg, IntPtr a_wParam, IntPtr a_lParam, ref bool a_handled )
        {
            var result = IntPtr.Zero;

            // Message Command-Line-Arguments
            if (a_msg == WM_COPYDATA)
            {
                var messageData = (COPYDATASTRUCTFORSTRING)Marshal
                    .PtrToStructure(a_lParam, typeof(COPYDATASTRUCTFORSTRING));

                try
                {
                    a_handled = true;
                    // The sender joined its arguments with spaces, so an argument that held spaces
                    // arrives as several; an exception from a handler is swallowed, and the result
                    // stays zero although a_handled is already true.
                    string[] args = messageData.lpData.Split(' ');
                    ArgsRecieved?.Invoke(args);
                    result = new IntPtr(1);
                }
                catch
                {
                }
            }

            // Message des letzten Mehrfachstarts, für den Fall, dass der Replace-Prozess es nicht erledigt hat
            else if (a_msg == (int)m_registeredWindowMessage)
            {
                // Answering with the message's own id is how SearchCallback recognises this
                // window; windows that do not know the message do not answer with it.
                result = (IntPtr)m_registeredWindowMessage;
                a_handled = true;
            }

            return result;
        }

        /// <summary>
        /// Eine Nachricht an die Processinstanz mit gegebenen Namen schicken
        /// Mit diese Methode kommunizieren das gestartete Addin mit der alten originalen Prozessinstanz.
        /// </summary>
        /// <param name="a_args">Command line arguments</param>
        internal void SendCommandLineArgs(string[] a_args)
        {
            FindInstanceWindow();
            // No running instance answered, so nothing is sent.
            if (m_hWndOther == IntPtr.Zero)
            {
                return;
            }
            try
            {
                string cmdLineArgsAsOne = string.Join(" ", a_args);

                // cbData counts the bytes in the system default ANSI code page plus one for the
                // terminating zero, matching the LPStr marshalling of lpData.
                byte[] sarr = Encoding.Default.GetBytes(cmdLineArgsAsOne);
                var len = sarr.Length + 1;
                var cds = new COPYDATASTRUCTFORSTRING
                {
                    dwData = (IntPtr)100,// hier steht die Nummer des Datensatzes – Hier frei wählbar.
                    lpData = cmdLineArgsAsOne,
                    cbData = len
                };
                IntPtr ptrCds = Marshal.AllocCoTaskMem(Marshal.SizeOf(cds));
                Marshal.StructureToPtr(cds, ptrCds, false);

                // SendMessage blocks until the other instance's MessageHook has handled the data.
                NativeMethods.SendMessage(m_hWndOther, WM_COPYDATA, IntPtr.Zero, ptrCds);
            }
            catch
            {
            }
        }

        private void FindInstanceWindow()
        {
            // Einzelinstanzencheck
            NativeMethods.EnumWindows(SearchCallback, IntPtr.Zero);
        }

        private int SearchCallback( IntPtr a_hWnd, IntPtr a_lParam )
        {
            // Each window gets up to 100 ms, and SMTO_ABORTIFHUNG returns at once for a hung
            // window; a zero return, meaning failure or timeout, skips the window.
            var res = NativeMethods.SendMessageTimeout(a_hWnd, (int)m_registeredWindowMessage, IntPtr.Zero, IntPtr.Zero, SMTO_BLOCK | SMTO_ABORTIFHUNG, 100, out var result);
            if (res == 0)
            {
                return 1;
            }
            if (result == (int)m_registeredWindowMessage)
            {
                m_hWndOther = a_hWnd;
                // Returning zero stops EnumWindows, so the first window that answers is used.
                return 0;
            }

            return 1;
        }
    }
}

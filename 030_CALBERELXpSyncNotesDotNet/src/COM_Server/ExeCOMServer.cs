using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace CALBEREL.XpSyncNotesDotNet.COM_Server
{
    /// <summary>
    /// Out-of-process COM server (started by COM with -Embedding): registers the CAppSync class factory and runs the
    /// message loop of the main thread until the last CAppSync instance gives up its lock.
    /// </summary>
    internal sealed class ExeCOMServer
    {
        private const uint CLSCTX_LOCAL_SERVER = 0x4;
        private const uint WM_QUIT = 0x0012;

        private static readonly ExeCOMServer s_instance = new ExeCOMServer();

        private readonly object m_syncRoot = new object();
        private bool m_running;
        private int m_lockCount;
        private uint m_mainThreadId;

        internal static ExeCOMServer Instance => s_instance;

        internal void Run()
        {
            lock (m_syncRoot)
            {
                // A second call while the loop is running returns at once.
                if (m_running) return;
                m_running = true;
            }

            try
            {
                Guid clsid = typeof(CAppSync).GUID;
                // SUSPENDED keeps the factory inactive until CoResumeClassObjects. MULTIPLEUSE
                // lets one process serve all clients.
                Marshal.ThrowExceptionForHR(CoRegisterClassObject(ref clsid, new CAppSyncClassFactory(), CLSCTX_LOCAL_SERVER,
                    REGCLS.MULTIPLEUSE | REGCLS.SUSPENDED, out uint cookie));
                try
                {
                    CoResumeClassObjects();
                    // No WM_QUIT is posted by Unlock before this id is set.
                    m_mainThreadId = GetCurrentThreadId();
                    // GetMessage returns 0 for WM_QUIT and -1 on error; either one ends the loop.
                    while (GetMessage(out MSG msg, IntPtr.Zero, 0, 0) > 0)
                    {
                        TranslateMessage(ref msg);
                        DispatchMessage(ref msg);
                    }
                }
                finally
                {
                    // Revoked even if the loop throws, so no further instances are created in this
                    // process.
                    CoRevokeClassObject(cookie);
                }
            }
            finally
            {
                m_running = false;
            }
        }

        internal int Lock()
        {
            return Interlocked.Increment(ref m_lockCount);
        }

        /// <summary>
        /// The last unlock ends the message loop of Run.
        /// </summary>
        internal int Unlock()
        {
            // Interlocked because COM calls Lock and Unlock on its own threads. For example, three
            // locks then three unlocks reach 0 and end the loop.
            int count = Interlocked.Decrement(ref m_lockCount);
            if (count == 0 && m_mainThreadId != 0)
                PostThreadMessage(m_mainThreadId, WM_QUIT, UIntPtr.Zero, IntPtr.Zero);
            return count;
        }

        internal int GetLockCount()
        {
            return m_lockCount;
        }

        [DllImport("ole32.dll")]
        private static extern int CoRegisterClassObject(ref Guid rclsid, [MarshalAs(UnmanagedType.Interface)] IClassFactory pUnk, uint dwClsContext, REGCLS flags, out uint lpdwRegister);

        [DllImport("ole32.dll")]
        private static extern int CoResumeClassObjects();

        [DllImport("ole32.dll")]
        private static extern int CoRevokeClassObject(uint dwRegister);

        [DllImport("kernel32.dll")]
        private static extern uint GetCurrentThreadId();

        [DllImport("user32.dll")]
        private static extern int GetMessage(out MSG lpMsg, IntPtr hWnd, uint wMsgFilterMin, uint wMsgFilterMax);

        [DllImport("user32.dll")]
        private static extern bool TranslateMessage([In] ref MSG lpMsg);

        [DllImport("user32.dll")]
        private static extern IntPtr DispatchMessage([In] ref MSG lpMsg);

        [DllImport("user32.dll")]
        private static extern bool PostThreadMessage(uint idThread, uint Msg, UIntPtr wParam, IntPtr lParam);
    }
}

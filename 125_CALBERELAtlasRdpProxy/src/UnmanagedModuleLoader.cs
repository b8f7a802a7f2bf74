/*
 * Loads a native library from a given folder into the process and hands back its module handle. It
 * throws with the path when the file is missing, and with the path and Win32 error code when
 * loading fails.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using CALBEREL.Atlas.Log;
using System.ComponentModel;

namespace CALBEREL.Atlas.RdpProxy
{
    public static class UnmanagedModuleLoader
    {
        [DllImport("Kernel32.dll", SetLastError = true)]
        private static extern IntPtr LoadLibraryEx([MarshalAs(UnmanagedType.LPStr)] string fileName, IntPtr hFile, int dwFlags);
            
        public static void LoadLibrary(string a_basePath, string a_dllName, out IntPtr a_handler)
        {
            a_handler = System.IntPtr.Zero;
            var fullPath = Path.Combine(a_basePath, a_dllName);

            // Checking that the file exists first gives a clear not-found message instead of a
            // bare Win32 code.
            if (!File.Exists(fullPath))
            {
                throw new Exception(String.Format("Cannot load JpegTurbo Library '{0}'. File not found.", fullPath));
            }

            // Flags 0 makes LoadLibraryEx behave like LoadLibrary. SetLastError on the import lets
            // GetLastWin32Error below read the failure code.
            a_handler = LoadLibraryEx(fullPath, System.IntPtr.Zero, 0);
            if (a_handler == IntPtr.Zero)
            {
                int errorCode = Marshal.GetLastWin32Error();
                Win32Exception exc = new Win32Exception(errorCode);
                throw new Exception(String.Format("Cannot load JpegTurbo Library '{0}'. Win32-Error: {1}, Exception: {2}", fullPath, errorCode, exc));
            }
            Log.Common.INFO(() => String.Format("JpegTurbo Library '{0}' successfully loaded", fullPath));
        }
    }
}

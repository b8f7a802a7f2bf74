/*
 * Opens a printer driver's own document-properties dialog for a named printer and stores the
 * edited settings as that printer's level-9 (per-user) DEVMODE. ChangePrinterSetting calls
 * GetPrinterSettings, which opens the printer and fills the instance fields with a printer handle,
 * an unmanaged PRINTER_INFO_9 buffer and, when the driver reports none, a driver-built DEVMODE.
 * The dialog then edits that DEVMODE in place. SetPrinter writes it back only when the user
 * confirms. The finally block frees everything and resets the fields. PrinterSettingsExist runs
 * the same level-9 query with locals only, and it reports failure as false rather than throwing.
 */
#region Using Directives

using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

#endregion

namespace CALBEREL.XpFaxShared.Print
{
    /// <summary>
    /// Helper class for opening native printer setting dialog and exchange this properties
    /// with framework printer setting class.
    /// Use framework printing namespace and its classes for printing if possible!
    /// </summary>
    public class PrinterSettingsHelper
    {
        #region Nested Types
        /// <summary>
        /// Passed by reference to OpenPrinter; only DesiredAccess is set, which requests use
        /// access.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct PRINTER_DEFAULTS
        {
            public IntPtr pDatatype;
            public IntPtr pDevMode;
            public int DesiredAccess;
        }

        /// <summary>
        /// The struct's only field sits at offset 0, which is why GetPrinterSettings can patch the
        /// pointer with WriteIntPtr on the buffer start.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct PRINTER_INFO_9
        {
            public IntPtr pDevMode;
        }
        #endregion

        #region Fields
        /// <summary>
        /// These three unmanaged resources are allocated by GetPrinterSettings and are released and
        /// zeroed by ChangePrinterSetting's finally block, so each call starts from zero.
        /// </summary>
        IntPtr pDevMode = IntPtr.Zero;
        IntPtr pPrinter = IntPtr.Zero;
        IntPtr pPrinterInfo = IntPtr.Zero;
        /// <summary>
        /// Managed copy of the struct in pPrinterInfo; a change to it does not reach the unmanaged
        /// buffer by itself.
        /// </summary>
        PRINTER_INFO_9 printerInfo = new PRINTER_INFO_9();
        #endregion

        #region Constants
        const Int16 CCDEVICENAME = 32;
        const Int16 CCFORMNAME = 32;
        /// <summary>
        /// Combined as prompt, in and out, these flags make DocumentProperties show the dialog,
        /// start from the given DEVMODE and write the result back into it.
        /// </summary>
        const Int32 DM_PROMPT = 4;
        const Int32 DM_IN_BUFFER = 8;
        const Int32 DM_OUT_BUFFER = 2;
        const Int32 IDOK = 1;
        const int PRINTER_ACCESS_USE = 0x00000008;
        #endregion

        /// <summary>
        /// open the native Windows printer setting and change all properties.
        /// </summary>
        /// <param name="windowHandle">handle of the owner form</param>
        /// <param name="printerName">printername of the printer which setting should be opened.</param>
        public void ChangePrinterSetting(IntPtr windowHandle, String printerName)
        {
            try
            {
                this.GetPrinterSettings(printerName);

                // The same DEVMODE pointer is passed as output and input, so the driver edits the
                // buffer that pPrinterInfo already points to; if the user cancels, the result is
                // not IDOK and nothing is stored.
                if (DocumentProperties(windowHandle, pPrinter, printerName, printerInfo.pDevMode, printerInfo.pDevMode, DM_PROMPT |
                                                                        DM_IN_BUFFER |
                                                                        DM_OUT_BUFFER) == IDOK)
                {
                    // Level 9 with command 0 stores the buffer whose pDevMode was just edited, and
                    // a failure surfaces as a Win32Exception after the finally block runs.
                    if (!SetPrinter(pPrinter, 9, pPrinterInfo, 0))
                        throw new Win32Exception(Marshal.GetLastWin32Error());
                }
            }
            finally
            {
                // This runs on success, cancel and exception alike, and it also frees whatever a
                // failed GetPrinterSettings had already allocated.
                if (pDevMode != IntPtr.Zero)
                    Marshal.FreeHGlobal(pDevMode);
                if (pPrinterInfo != IntPtr.Zero)
                    Marshal.FreeHGlobal(pPrinterInfo);
                if (pPrinter != IntPtr.Zero)
                    ClosePrinter(pPrinter);
                pDevMode = IntPtr.Zero;
                pPrinterInfo = IntPtr.Zero;
                pPrinter = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Throws on every failure and leaves any partial allocations in the fields for the
        /// caller's finally block to release.
        /// </summary>
        private void GetPrinterSettings(string printerName)
        {
            PRINTER_DEFAULTS pd = new PRINTER_DEFAULTS
            {
                pDatatype = IntPtr.Zero,
                pDevMode = IntPtr.Zero,
                DesiredAccess = PRINTER_ACCESS_USE

            };
            if (OpenPrinter(printerName, out pPrinter, ref pd))
            {
                Int32 cbNeeded = 0;
                // This first call only asks for the buffer size; its boolean result is ignored and
                // cbNeeded carries the answer.
                GetPrinter(pPrinter, 9, IntPtr.Zero, 0, out cbNeeded);

                // A size of zero or less means there is nothing to allocate, and the
                // OutOfMemoryException stops ChangePrinterSetting before any dialog is shown.
                if (cbNeeded <= 0)
                    throw new OutOfMemoryException();

                pPrinterInfo = Marshal.AllocHGlobal(cbNeeded);

                if (GetPrinter(pPrinter, 9, pPrinterInfo, cbNeeded, out cbNeeded))
                {
                    // Copies the level-9 struct out of the unmanaged buffer to read its DEVMODE
                    // pointer.
                    printerInfo = (PRINTER_INFO_9)Marshal.PtrToStructure(pPrinterInfo, typeof(PRINTER_INFO_9));
                    if (printerInfo.pDevMode == IntPtr.Zero) // Driver doesn't report private devmode; Get it from driver
                    {
                        IntPtr ptrZero = IntPtr.Zero;
                        // fMode 0 makes DocumentProperties return the number of bytes needed for
                        // the driver's full DEVMODE.
                        Int32 cbNeeded2 = DocumentProperties(IntPtr.Zero, pPrinter, printerName, ptrZero, ref ptrZero, 0);
                        if (cbNeeded2 <= 0)
                            throw new OutOfMemoryException();

                        pDevMode = Marshal.AllocHGlobal(cbNeeded2);
                        // Mode 2 is the out-buffer flag, so the driver writes its current DEVMODE
                        // into pDevMode without showing a dialog.
                        if (DocumentProperties(IntPtr.Zero, pPrinter, printerName, pDevMode, ref ptrZero, 2) < 0)
                            throw new Win32Exception(Marshal.GetLastWin32Error());
                        // Both copies are updated: printerInfo feeds the dialog call, and the
                        // unmanaged buffer is what SetPrinter later reads.
                        printerInfo.pDevMode = pDevMode;
                        Marshal.WriteIntPtr(pPrinterInfo, pDevMode);
                    }
                }
                else
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
            }
            else
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
        }

        /// <summary>
        /// Does the printer settings exist.
        /// </summary>
        /// <param name="printerName">Name of the printer.</param>
        /// <returns></returns>
        public bool PrinterSettingsExist(string printerName)
        {
            // Returns true only if the printer opens, the level-9 size is positive, the second
            // GetPrinter succeeds and its DEVMODE pointer is non-zero; every other outcome is
            // false.
            bool result = false;
            IntPtr pDevMode = IntPtr.Zero;
            IntPtr pPrinterInfo = IntPtr.Zero;

            try
            {
                PRINTER_DEFAULTS pd = new PRINTER_DEFAULTS
                {
                    pDatatype = IntPtr.Zero,
                    pDevMode = IntPtr.Zero,
                    DesiredAccess = PRINTER_ACCESS_USE
                };
                // Here the local pDevMode holds the printer handle; the locals shadow the fields,
                // so instance state is left untouched.
                if (OpenPrinter(printerName, out pDevMode, ref pd))
                {
                    Int32 cbNeeded = 0;
                    GetPrinter(pDevMode, 9, IntPtr.Zero, 0, out cbNeeded);
                    if (cbNeeded > 0)
                    {
                        pPrinterInfo = Marshal.AllocHGlobal(cbNeeded);

                        if (GetPrinter(pDevMode, 9, pPrinterInfo, cbNeeded, out cbNeeded))
                        {
                            PRINTER_INFO_9 printerInfo = (PRINTER_INFO_9)Marshal.PtrToStructure(pPrinterInfo, typeof(PRINTER_INFO_9));
                            result = printerInfo.pDevMode != IntPtr.Zero;
                        }
                    }
                }
            }
            finally
            {
                // The buffer is freed and the handle closed whether or not the query succeeded.
                if (pPrinterInfo != IntPtr.Zero)
                    Marshal.FreeHGlobal(pPrinterInfo);
                if (pDevMode != IntPtr.Zero)
                    ClosePrinter(pDevMode);
            }

            return result;
        }

        #region Unmanaged Code
        /// <summary>
        /// The ANSI entry points are used, so printer names are marshalled as single-byte strings.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "GetPrinterA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true,
        CallingConvention = CallingConvention.StdCall)]
        static extern Boolean GetPrinter(IntPtr hPrinter,
                         Int32 dwLevel,
                         IntPtr pPrinter,
                         Int32 dwBuf,
                         out Int32 dwNeeded);

        [DllImport("winspool.drv", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern Boolean SetPrinter(IntPtr hPrinter,
                         Int32 Level,
                         IntPtr pPrinter,
                         Int32 Command);

        [DllImport("winspool.drv", EntryPoint = "OpenPrinterA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true,
        CallingConvention = CallingConvention.StdCall)]
        static extern Boolean OpenPrinter([MarshalAs(UnmanagedType.LPStr)] String szPrinter,
                          out IntPtr hPrinter,
                          ref PRINTER_DEFAULTS pd);

        /// <summary>
        /// This overload passes the input DEVMODE pointer by reference; in GetPrinterSettings it
        /// receives a zero pointer alongside modes that do not set the in-buffer flag.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "DocumentPropertiesA", ExactSpelling = true, SetLastError = true,
        CallingConvention = CallingConvention.StdCall)]
        static extern int DocumentProperties(IntPtr hwnd,
                                             IntPtr hPrinter,
                                             [MarshalAs(UnmanagedType.LPStr)]string pDeviceNameg,
                                             IntPtr pDevModeOutput,
                                             ref IntPtr pDevModeInput,
                                             int fMode);

        /// <summary>
        /// This overload passes the input pointer by value and lets ChangePrinterSetting hand the
        /// same buffer in as both input and output.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "DocumentPropertiesA", ExactSpelling = true, SetLastError = true,
        CallingConvention = CallingConvention.StdCall)]
        static extern int DocumentProperties(IntPtr hwnd,
                                             IntPtr hPrinter,
                                             [MarshalAs(UnmanagedType.LPStr)]string pDeviceNameg,
                                             IntPtr pDevModeOutput,
                                             IntPtr pDevModeInput,
                                             int fMode);

        [DllImport("Winspool.drv", EntryPoint = "ClosePrinter", SetLastError = true,
        ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool ClosePrinter(IntPtr hPrinter);
        #endregion
    }
}

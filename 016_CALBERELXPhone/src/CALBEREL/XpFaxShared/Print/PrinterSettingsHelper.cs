/*
 * Opens a Windows printer through the spooler API and reads its level 9 settings, which hold the
 * per-user default DEVMODE. It then lets the user edit them in the driver's document properties
 * dialog and writes them back. ChangePrinterSetting drives the flow: GetPrinterSettings fills the
 * shared handle and buffer fields, the dialog edits the DEVMODE in place, SetPrinter stores it,
 * and a finally block releases what was allocated. PrinterSettingsExist repeats the read with
 * local variables and only reports whether a DEVMODE is present. Calls on one instance must not
 * overlap, because they share the instance fields.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace CALBEREL.XpFaxShared.Print
{
    public class PrinterSettingsHelper
    {
        /// <summary>
        /// Zero marks each pointer as not held; the cleanup in ChangePrinterSetting frees or closes
        /// only non-zero values.
        /// </summary>
        public PrinterSettingsHelper()
        {
            this.pDevMode = IntPtr.Zero;
            this.pPrinter = IntPtr.Zero;
            this.pPrinterInfo = IntPtr.Zero;
            this.printerInfo = new PRINTER_INFO_9();
        }


        /// <summary>
        /// windowHandle becomes the owner of the driver dialog. A Win32Exception or
        /// OutOfMemoryException from GetPrinterSettings passes through to the caller after cleanup.
        /// </summary>
        public void ChangePrinterSetting(IntPtr windowHandle, string printerName)
        {
            try
            {
                GetPrinterSettings(printerName);

                // Passing the same DEVMODE as input and output with DM_IN_BUFFER | DM_OUT_BUFFER |
                // DM_PROMPT shows the dialog preloaded with the current settings and writes the
                // user's choices back into that memory. Only an IDOK (1) result leads to saving,
                // so Cancel leaves the printer unchanged.
                if (DocumentProperties(windowHandle, this.pPrinter, printerName, this.printerInfo.pDevMode, this.printerInfo.pDevMode, DM_IN_BUFFER | DM_OUT_BUFFER | DM_PROMPT) == IDOK)
                {
                    // pPrinterInfo still holds the PRINTER_INFO_9 whose pointer refers to the
                    // edited DEVMODE, so level 9 with command 0 stores it as the user's defaults.
                    // A false return becomes a Win32Exception carrying the last error.
                    if (SetPrinter(this.pPrinter, 9, this.pPrinterInfo, 0) == false)
                        throw new Win32Exception(Marshal.GetLastWin32Error());
                }
            }
            finally
            {
                // Cleanup runs on save, cancel and exception alike. pDevMode is non-zero only when
                // the fallback in GetPrinterSettings allocated it, and each field is reset to zero
                // so a later call starts clean.
                if (this.pDevMode != IntPtr.Zero)
                    Marshal.FreeHGlobal(this.pDevMode);
                this.pDevMode = IntPtr.Zero;

                if (this.pPrinterInfo != IntPtr.Zero)
                    Marshal.FreeHGlobal(this.pPrinterInfo);
                this.pPrinterInfo = IntPtr.Zero;

                if (this.pPrinter != IntPtr.Zero)
                    ClosePrinter(this.pPrinter);
                this.pPrinter = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Leaves pPrinter, pPrinterInfo and printerInfo set for the caller, who must free them.
        /// Every failure is thrown rather than returned, so on a normal return printerInfo.pDevMode
        /// is non-zero.
        /// </summary>
        private void GetPrinterSettings(string printerName)
        {
            PRINTER_DEFAULTS printerDefaults;
            // The chained assignment sets both pDatatype and pDevMode to zero, so the printer
            // opens with its own data type and settings.
            printerDefaults.pDatatype =
            printerDefaults.pDevMode = IntPtr.Zero;
            printerDefaults.DesiredAccess = PRINTER_ACCESS_USE;	// Change for more access

            if (OpenPrinter(printerName, out this.pPrinter, ref printerDefaults))
            {
                int needed = 0;

                // This first call passes no buffer only to learn the size in needed; its false
                // return is expected and ignored. A needed of 0 is reported as
                // OutOfMemoryException.
                GetPrinter(this.pPrinter, 9, IntPtr.Zero, 0, out needed);
                if (needed > 0)
                {
                    this.pPrinterInfo = Marshal.AllocHGlobal(needed);

                    if (GetPrinter(this.pPrinter, 9, this.pPrinterInfo, needed, out needed))
                    {
                        // PRINTER_INFO_9 has a single pointer field. GetPrinter writes the DEVMODE
                        // it points to into the same buffer, so that pointer stays valid until
                        // pPrinterInfo is freed.
                        this.printerInfo = (PRINTER_INFO_9)Marshal.PtrToStructure(this.pPrinterInfo, typeof(PRINTER_INFO_9));

                        if (this.printerInfo.pDevMode == IntPtr.Zero)
                        {
                            // If GetPrinter didn't fill in the DEVMODE, try to get it by calling
                            // DocumentProperties...

                            IntPtr ptrZero = IntPtr.Zero;
                            // With no output buffer and mode 0, DocumentProperties returns the
                            // DEVMODE size the driver needs. A result of 0 or less is thrown as
                            // OutOfMemoryException.
                            int iNeeded = DocumentProperties(IntPtr.Zero, this.pPrinter, printerName, ptrZero, ref ptrZero, 0);

                            if (iNeeded > 0)
                            {
                                this.pDevMode = Marshal.AllocHGlobal(iNeeded);
                                // DM_OUT_BUFFER makes the driver write its current settings into
                                // the new buffer; a negative result is treated as failure.
                                if (DocumentProperties(IntPtr.Zero, this.pPrinter, printerName, this.pDevMode, ref ptrZero, DM_OUT_BUFFER) >= 0)
                                {
                                    printerInfo.pDevMode = this.pDevMode;
                                    // The struct's only field lies at offset 0, so this writes the
                                    // new pointer into the unmanaged PRINTER_INFO_9 that
                                    // SetPrinter reads later. Updating the managed copy alone
                                    // would leave the buffer's pointer at zero.
                                    Marshal.WriteIntPtr(this.pPrinterInfo, this.pDevMode);
                                }
                                else
                                    throw new Win32Exception(Marshal.GetLastWin32Error());
                            }
                            else
                                throw new OutOfMemoryException();
                        }
                    }
                    else
                        throw new Win32Exception(Marshal.GetLastWin32Error());
                }
                else
                    throw new OutOfMemoryException();
            }
            else
                throw new Win32Exception(Marshal.GetLastWin32Error());
        }


        /// <summary>
        /// Uses its own handle and buffer, not the instance fields. Returns true only when level 9
        /// reports a DEVMODE. A failed OpenPrinter or GetPrinter, or a needed size of 0, gives
        /// false instead of an exception, and the finally block frees whatever was opened.
        /// </summary>
        public bool PrinterSettingsExist(string printerName)
        {
            bool exist = false;

            IntPtr phPrinter = IntPtr.Zero;
            IntPtr pPrinterInfo = IntPtr.Zero;

            try
            {
                PRINTER_DEFAULTS printerDefaults;
                printerDefaults.pDatatype =
                printerDefaults.pDevMode = IntPtr.Zero;
                printerDefaults.DesiredAccess = PRINTER_ACCESS_USE;	// Change for more access

                if (OpenPrinter(printerName, out phPrinter, ref printerDefaults))
                {
                    int needed = 0;

                    GetPrinter(phPrinter, 9, IntPtr.Zero, 0, out needed);
                    if (needed > 0)
                    {
                        pPrinterInfo = Marshal.AllocHGlobal(needed);

                        if (GetPrinter(phPrinter, 9, pPrinterInfo, needed, out needed))
                        {
                            PRINTER_INFO_9 printerInfo = (PRINTER_INFO_9)Marshal.PtrToStructure(pPrinterInfo, typeof(PRINTER_INFO_9));

                            exist = (printerInfo.pDevMode != IntPtr.Zero);
                        }
                    }
                }
            }
            finally
            {
                if (pPrinterInfo != IntPtr.Zero)
                    Marshal.FreeHGlobal(pPrinterInfo);

                if (phPrinter != IntPtr.Zero)
                    ClosePrinter(phPrinter);
            }

            return exist;
        }

        /// <summary>
        /// Sequential layout matches the spooler's PRINTER_DEFAULTS: two pointers, then the access
        /// mask.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct PRINTER_DEFAULTS
        {
            public IntPtr pDatatype;
            public IntPtr pDevMode;
            public int DesiredAccess;
        }


        [DllImport("WINSPOOL.drv", EntryPoint = "SetPrinter", SetLastError = true, CharSet = CharSet.Ansi)]
        private static extern bool SetPrinter(IntPtr hPrinter, int Level, IntPtr pPrinter, int Command);

        /// <summary>
        /// The A entry points take ANSI strings, hence the LPStr marshalling of the printer name.
        /// </summary>
        [DllImport("WINSPOOL.drv", EntryPoint = "OpenPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool OpenPrinter([MarshalAs(UnmanagedType.LPStr)] string szPrinter, out IntPtr hPrinter, ref PRINTER_DEFAULTS pd);

        [DllImport("WINSPOOL.drv", EntryPoint = "GetPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool GetPrinter(IntPtr hPrinter, int dwLevel, IntPtr pPrinter, int dwBuf, out int dwNeeded);

        /// <summary>
        /// This overload takes the input DEVMODE by reference, so a zero pointer can be passed for
        /// size queries and output-only calls. The next one takes it by value, so one buffer can
        /// serve as both input and output.
        /// </summary>
        [DllImport("WINSPOOL.drv", EntryPoint = "DocumentPropertiesA", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern int DocumentProperties(IntPtr hwnd, IntPtr hPrinter, [MarshalAs(UnmanagedType.LPStr)] string pDeviceNameg, IntPtr pDevModeOutput, ref IntPtr pDevModeInput, int fMode);

        [DllImport("WINSPOOL.drv", EntryPoint = "DocumentPropertiesA", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern int DocumentProperties(IntPtr hwnd, IntPtr hPrinter, [MarshalAs(UnmanagedType.LPStr)] string pDeviceNameg, IntPtr pDevModeOutput, IntPtr pDevModeInput, int fMode);

        [DllImport("WINSPOOL.drv", EntryPoint = "ClosePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool ClosePrinter(IntPtr hPrinter);



        private const short CCDEVICENAME = 32;
        private const short CCFORMNAME = 32;
        private const int DM_PROMPT = 4;
        private const int DM_IN_BUFFER = 8;
        private const int DM_OUT_BUFFER = 2;
        private const int IDOK = 1;
        private const int PRINTER_ACCESS_USE = 0x00000008;

        /// <summary>
        /// Set only by the DocumentProperties fallback; owned by this class and freed in
        /// ChangePrinterSetting.
        /// </summary>
        private IntPtr pDevMode;
        private IntPtr pPrinter;
        /// <summary>
        /// HGlobal buffer holding the level 9 data from GetPrinter; SetPrinter reads from it.
        /// </summary>
        private IntPtr pPrinterInfo;

        /// <summary>
        /// Managed copy of the buffer's struct, used to hand the DEVMODE pointer to the dialog.
        /// </summary>
        private PRINTER_INFO_9 printerInfo;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct PRINTER_INFO_9
        {
            public IntPtr pDevMode;
        }
    }
}

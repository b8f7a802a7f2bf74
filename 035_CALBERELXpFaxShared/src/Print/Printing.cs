/*
 * Prints a fax or email archive file to a named printer on a background thread, either by
 * rendering images and PDF in process or by handing the file to the shell's associated
 * application. PrintFile reads three registry switches, trying the current user's UM key before
 * the local machine's, and dispatches to PrintFileInternal or PrintFileDefaultApp. The shell path
 * temporarily makes the target printer the system default through WMI, under a static lock shared
 * with the static SetDefaultPrinter, and restores the earlier default afterwards. Results come
 * back through EndPrint, PrintFailed and DefaultPrinterChanged. Message boxes are marshalled to
 * the owner window's thread and suppressed by silent or Cancelled.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Management;
using System.Threading;
using System.Windows.Forms;
using Vintasoft.Imaging;
using Vintasoft.Imaging.Print;

using Microsoft.Win32;

using CALBEREL.XpUmsShared.Log;

namespace CALBEREL.XpFaxShared.Print
{
    /// <summary>
    ///   prints Fax/Email document 
    /// </summary>
    public class Printing : IDisposable
    {

        #region Fields

        /// <summary>
        /// Shared by all instances and the static methods; every caught exception in this class is
        /// reported here by message only.
        /// </summary>
        static CALBEREL.XpUmsShared.Log.Logging logging = new CALBEREL.XpUmsShared.Log.Logging();
        /// <summary>
        /// Serializes reading and changing the system default printer across instances and the
        /// static SetDefaultPrinter, because that default is machine-wide state.
        /// </summary>
        static object setDefaultPrinterLock = new object();

        /// <summary>
        /// Set by AbortPrintJobs and checked for each image in imagePrintDocument_PrintImage.
        /// Nothing resets it to false after construction, so an instance stays aborted once set.
        /// </summary>
        bool abortPrintJobs;

        /// <summary>
        /// Index of the next image to hand to the print document; reset to 0 at the start of each
        /// internal print.
        /// </summary>
        int currentPage;
        
        /// <summary>
        /// Filled by the instance SetDefaultPrinter with the default found before switching, and
        /// read by RevertDefaultPrinter to switch back. It stays empty until a default printer is
        /// found.
        /// </summary>
        string defaultPrinterName;

        /// <summary>
        /// Guards Dispose(bool) so that handler removal runs only until it has once completed.
        /// </summary>
        bool disposed;
        /// <summary>
        /// Created per internal print and disposed in that thread's finally block; PrintImage reads
        /// it by index while printing.
        /// </summary>
        ImageCollection imageCollection;
        string messageBoxCaption;
        /// <summary>
        /// Serves both as the message box parent and as the control whose thread receives
        /// marshalled calls.
        /// </summary>
        IWin32Window owner;
        /// <summary>
        /// Compared case-insensitively with installed printer names, the current default, and the
        /// printer part of WMI print job names.
        /// </summary>
        string printerName;

        /// <summary>
        /// When true, the print threads never call DisplayMessage.
        /// </summary>
        bool silent;

        #endregion



        #region Construction

        /// <summary>
        ///   Hide base contructor.
        /// </summary>
        Printing()
        {
            // Each public overload runs these defaults before assigning its own arguments.
            this.abortPrintJobs = false;
            this.currentPage = 0;
            this.defaultPrinterName = string.Empty;
            this.disposed = false;
            this.imageCollection = null;
            this.owner = null;
            this.printerName = null;
            this.silent = false;

            this.Cancelled = false;
            this.FileName = null;
            // Assigning null makes the caption fall back to the application's product name.
            this.MessageBoxCaption = null;
        }

        #endregion

        /// <summary>
        ///   Initializes a new instance of the class. 
        /// </summary>
        /// <param name="printerName">Name of the printer to use.</param>
        public Printing(string printerName)
            : this()
        {
            this.printerName = printerName;
        }

        /// <summary>
        ///   Initializes a new instance of the class. 
        /// </summary>
        /// <param name="owner">Parent window for displaying message boxes.</param>
        /// <param name="printerName">Name of the printer to use.</param>
        public Printing(IWin32Window owner, string printerName)
            : this()
        {
            this.owner = owner;
            this.printerName = printerName;
        }

        /// <summary>
        ///   Initializes a new instance of the class. 
        /// </summary>
        /// <param name="printerName">Name of the printer to use.</param>
        /// <param name="silent">No message boxes.</param>
        public Printing(string printerName, bool silent)
            : this(printerName)
        {
            this.silent = silent;
            
        }

        /// <param name="owner">Parent window for displaying message boxes.</param>
        /// <param name="printerName">Name of the printer to use.</param>
        /// <param name="silent">No message boxes.</param>
        public Printing(IWin32Window owner, string printerName, bool silent)
            : this(owner, printerName)
        {
            this.silent = silent;
            
        }

        /// <summary>
        ///   Releases unmanaged resources and performs other cleanup operations before the  instance is reclaimed by garbage collection.
        /// </summary> 
        ~Printing()
        {
            // clean out unmanaged resources
            Dispose(false);
        }


        #region  Events

        /// <summary>
        /// Raised with the previous default printer name just before the target printer is made the
        /// default.
        /// </summary>
        public event DefaultPrinterChangedHandler DefaultPrinterChanged;
        /// <summary>
        /// Raised on a worker thread, either when the internal print document ends or from the
        /// shell thread's finally block after the default printer is restored.
        /// </summary>
        public event EndPrintHandler EndPrint;
        /// <summary>
        /// Raised through SignalPrintFailed, so handlers run on the owner control's thread when it
        /// requires invoking.
        /// </summary>
        public event EventHandler PrintFailed;

        #endregion


        #region  Fields

        /// <summary>
        /// Checked only before the exception-path failure signal and before message boxes; setting
        /// it does not stop a running print.
        /// </summary>
        public bool Cancelled
        {
            get;
            set;
        }

        /// <summary>
        ///   Holds the file name of the Fax/Email archive file.
        /// </summary>
        public string FileName
        {
            // Set by PrintFile before any registry check, so it holds the last requested file even
            // when printing is skipped.
            get;
            private set;
        }

        /// <summary>
        ///   Caption of the displayed message boxes.
        /// </summary>
        public string MessageBoxCaption
        {
            get { return messageBoxCaption; }
            set
            {
                // Example: "  Fax  " is stored as "Fax", while null or whitespace falls back to
                // the application's product name.
                if (value != null && !value.Trim().Equals(string.Empty))
                    messageBoxCaption = value.Trim();
                else
                    messageBoxCaption = System.Windows.Forms.Application.ProductName;

            }
        }


        /// <summary>
        ///   TRUE = no printing! Gets the key "DoNotPrintFile" from "HKCU\Software\CALBEREL\XPhone50\UM". 
        ///   If the key does not exist, it is loaded from "HKLM\Software\CALBEREL\XPhone50\UM". 
        /// </summary>
        bool DoNotPrintFile
        {
            // A non-null string value under the current user's key wins even if it is not "1". A
            // value of another type makes the cast throw, which is logged and falls through. Only
            // then is the local machine key read, where a missing value reads as empty and so as
            // false.
            get
            {
                // First try HKCU.
                try
                {
                    using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\CALBEREL\XPhone50\UM"))
                    {
                        if (regKey != null)
                        {
                            try
                            {
                                // Example: "1" gives true, while "0" or "yes" gives false; only
                                // the exact text "1" counts.
                                string val = (string)regKey.GetValue("DoNotPrintFile");
                                if (val != null)
                                    return ((string)regKey.GetValue("DoNotPrintFile")).ToLower().Equals("1");
                            }
                            catch (Exception ex)
                            {
                                logging.LogError(ex.Message);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    logging.LogError(ex.Message);
                }

                // Secondly try HKLM.
                try
                {
                    using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\CALBEREL\XPhone50\UM"))
                    {
                        if (regKey != null)
                        {
                            try
                            {
                                return ((string)regKey.GetValue("DoNotPrintFile", string.Empty)).ToLower().Equals("1");
                            }
                            catch (Exception ex)
                            {
                                logging.LogError(ex.Message);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    logging.LogError(ex.Message);
                }

                // Also reached when neither key exists or both reads fail.
                return false;
            }
        }


        /// <summary>
        ///   TRUE = print images using the default application. Gets the key "FaxRendererGfx" from "HKCU\Software\CALBEREL\XPhone50\UM". 
        ///   If the key does not exist, it is loaded from "HKLM\Software\CALBEREL\XPhone50\UM". 
        /// </summary>
        bool PrintGfxUsingDefaultApp
        {
            // Same lookup order as DoNotPrintFile. Only "defaultapp" in any letter case turns it
            // on, so "DefaultApp" gives true and "internal" gives false.
            get
            {
                // First try HKCU.
                try
                {
                    using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\CALBEREL\XPhone50\UM"))
                    {
                        if (regKey != null)
                        {
                            try
                            {
                                string val = (string)regKey.GetValue("FaxRendererGfx");
                                if (val != null)
                                    return ((string)regKey.GetValue("FaxRendererGfx")).ToLower().Equals("defaultapp");
                            }
                            catch (Exception ex)
                            {
                                logging.LogError(ex.Message);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    logging.LogError(ex.Message);
                }

                // Secondly try HKLM.
                try
                {
                    using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\CALBEREL\XPhone50\UM"))
                    {
                        if (regKey != null)
                        {
                            try
                            {
                                return ((string)regKey.GetValue("FaxRendererGfx", string.Empty)).ToLower().Equals("defaultapp");
                            }
                            catch (Exception ex)
                            {
                                logging.LogError(ex.Message);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    logging.LogError(ex.Message);
                }

                return false;
            }
        }


        /// <summary>
        ///   TRUE = print PDF files using the default application. Gets the key "FaxRendererPDF" from "HKCU\Software\CALBEREL\XPhone50\UM". 
        ///   If the key does not exist, it is loaded from "HKLM\Software\CALBEREL\XPhone50\UM". 
        /// </summary>
        bool PrintPDFUsingDefaultApp
        {
            // Same lookup pattern and same "defaultapp" test, applied to the FaxRendererPDF value.
            get
            {
                // First try HKCU.
                try
                {
                    using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\CALBEREL\XPhone50\UM"))
                    {
                        if (regKey != null)
                        {
                            try
                            {
                                string val = (string)regKey.GetValue("FaxRendererPDF");
                                if (val != null)
                                    return ((string)regKey.GetValue("FaxRendererPDF")).ToLower().Equals("defaultapp");
                            }
                            catch (Exception ex)
                            {
                                logging.LogError(ex.Message);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    logging.LogError(ex.Message);
                }

                // Secondly try HKLM.
                try
                {
                    using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\CALBEREL\XPhone50\UM"))
                    {
                        if (regKey != null)
                        {
                            try
                            {
                                return ((string)regKey.GetValue("FaxRendererPDF", string.Empty)).ToLower().Equals("defaultapp");
                            }
                            catch (Exception ex)
                            {
                                logging.LogError(ex.Message);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    logging.LogError(ex.Message);
                }

                return false;
            }
        }

        #endregion



        //
        // Public methods (Static!)
        //

        /// <summary>
        /// Sets the default printer.
        /// </summary>
        /// <param name="printerName">The name of the printer.</param>
        public static void SetDefaultPrinter(string printerName)
        {
            // Makes printerName the system default unless it already is. Null does nothing, and
            // any failure is only logged. Unlike the instance SetDefaultPrinter, it neither
            // records the previous default nor raises DefaultPrinterChanged, so
            // RevertDefaultPrinter has nothing to restore from it.
            try
            {
                if (printerName != null)
                {
                    lock (setDefaultPrinterLock)
                    {
                        string pn = string.Empty;

                        // The current default is found by assigning each installed name to one
                        // PrintDocument and asking whether that name is the default.
                        PrintDocument pd = new PrintDocument();
                        foreach (string iprinter in PrinterSettings.InstalledPrinters)
                        {
                            pd.PrinterSettings.PrinterName = iprinter;
                            if (pd.PrinterSettings.IsDefaultPrinter)
                            {
                                // update default printer.
                                pn = iprinter;
                                break;
                            }
                        }
                        // If no default was found, pn stays empty and differs from any non-empty
                        // name, so the switch is attempted.
                        if (!pn.Equals(printerName, StringComparison.CurrentCultureIgnoreCase))
                        {
                            // set default printer.
                            ManagementObject sdpo = new ManagementObject("win32_printer.DeviceId='" + EscapeWmiValue(printerName) + @"'");
                            // Win32_Printer's SetDefaultPrinter method changes the machine
                            // default; the key is a quoted WMI object path, hence the escaping
                            // above.
                            sdpo.InvokeMethod("SetDefaultPrinter", null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logging.LogError(ex.Message);
            }
        }


        /// <summary>
        ///   Escapes a value for use inside a quoted WMI object path key.
        /// </summary>
        static string EscapeWmiValue(string value)
        {
            // Backslashes are doubled and single quotes get a backslash before them, so the value
            // cannot close the quoted key early. Backslashes are replaced first so that the
            // backslash added before a quote is not doubled again.
            if (value == null)
                return value;

            return value.Replace(@"\", @"\\").Replace("'", @"\'");
        }


        /// <summary>
        ///   Aborts all print jobs of this printer.
        /// </summary>
        public void AbortPrintJobs()
        {
            try
            {
                logging.LogDebug("aborting print jobs...");

                // Set before the queue scan, so the internal print path stops taking new images
                // even if the WMI query fails.
                abortPrintJobs = true;

                using (ManagementObjectSearcher s = new ManagementObjectSearcher(@"SELECT * FROM Win32_PrintJob"))
                {
                    // The code expects each job Name to be the printer name, a comma, then a job
                    // number. Example: "Fax, 12" matches printer "fax", " 12" parses as 12, and
                    // the job is deleted. Names without a comma or with a non-numeric second part
                    // are left alone.
                    foreach (ManagementObject printJob in s.Get())
                    {
                        string pjn = null;
                        string val = (string)printJob.Properties["Name"].Value;
                        pjn = val;
                        if (val != null && pjn.IndexOf(",") != -1 &&
                            pjn.Split(new char[] { ',' })[0].Trim().Equals(this.printerName, StringComparison.CurrentCultureIgnoreCase))
                        {
                            int result = -1;
                            if(int.TryParse(pjn.Split(new char[] { ',' })[1], out result))
                            {
                                // remove print job
                                try
                                {
                                    // A failed delete is logged and the scan continues with the
                                    // next job.
                                    printJob.Delete();
                                }
                                catch (Exception ex)
                                {
                                    logging.LogError(ex.Message);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logging.LogError(ex.Message);
            }
            finally
            {
                logging.LogDebug("aborted print jobs.");
            }
        }


        /// <summary>
        ///   Displays a message box with the specifies text.
        /// </summary>
        /// <param name="message">The text to be displayed.</param>
        void DisplayMessage(string message)
        {
            // From a worker thread with a control as owner, the call re-enters itself through the
            // synchronous Invoke, so the box appears on the owner's UI thread and the worker waits
            // until it is closed. With no owner, or an owner that is not a control, the box is
            // shown on the calling thread.
            if (owner != null && owner is Control && ((Control)owner).InvokeRequired)
            {
                ((Control)owner).Invoke(new DisplayMessageHandler(DisplayMessage), message);
                return;
            }

            MessageBox.Show(owner, message, MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        #region IDisposable Members

        /// <summary>
        ///   Dispose() calls Dispose(true)
        /// </summary>
        public void Dispose()
        {
            // dispose managed and unmanaged resources
            Dispose(true);

            // tell the GC that the Finalize process no longer needs to be run for this object.
            GC.SuppressFinalize(this);
        }


        /// <summary> 
        ///   NOT public
        /// </summary>
        /// <param name="disposing"></param> 
        void Dispose(bool disposing)
        {
            // ignore if we disposed already!
            try
            {
                // Removes every subscriber from the three events so this instance stops holding
                // the handlers' targets. Any exception is swallowed, and disposed is set only
                // after all removals succeed.
                if (!this.disposed)
                {
                    // clear events
                    Delegate[] delegates = null;
                    if (this.DefaultPrinterChanged != null)
                    {
                        if ((delegates = this.DefaultPrinterChanged.GetInvocationList()) != null)
                            foreach (DefaultPrinterChangedHandler handler in delegates)
                                this.DefaultPrinterChanged -= handler;
                    }
                    if (this.EndPrint != null)
                    {
                        if ((delegates = this.EndPrint.GetInvocationList()) != null)
                            foreach (EndPrintHandler handler in this.EndPrint.GetInvocationList())
                                this.EndPrint -= handler;
                    }
                    if (this.PrintFailed != null)
                    {
                        if ((delegates = this.PrintFailed.GetInvocationList()) != null)
                            foreach (EventHandler handler in this.PrintFailed.GetInvocationList())
                                this.PrintFailed -= handler;
                    }

                    // Tell yourself you've been disposed, in case it is called multiple times.
                    this.disposed = true;
                }
            }
            catch
            {
            }
        }

        #endregion


        #region  Methods


        /// <summary>
        ///   Prints a Fax TIFF archive file.
        /// </summary>
        public void PrintFile(string fileName)
        {
            FileName = fileName;

            // Path.GetExtension gives an empty extension for names without one, which sends the
            // file to the shell path. A null fileName makes ToLower throw here, on the caller's
            // thread.
            string extension = Path.GetExtension(fileName).ToLower();
            // The registry is read on every call, so changed switches apply to the next file.
            // Skipping returns without raising EndPrint or PrintFailed. Example: a .tif with
            // FaxRendererGfx unset prints internally, while a .pdf with FaxRendererPDF set to
            // defaultapp, or any .docx, goes to the associated application.
            if (DoNotPrintFile)
            {
                logging.LogDebug("Printing.PrintFile(): DoNotPrintFile = 1 ==> Skip printing file!");
                return;
            }
            else if (!PrintGfxUsingDefaultApp &&
                (extension.Equals(".bmp") || extension.Equals(".emf") || extension.Equals(".gif") ||
                extension.Equals(".ico") ||
                extension.Equals(".jpg") || extension.Equals(".jpeg") ||
                extension.Equals(".png") || extension.Equals(".tif") || extension.Equals(".tiff") ||
                extension.Equals(".wmf"))
                || 
                !PrintPDFUsingDefaultApp && extension.Equals(".pdf") 
                )
            {
                PrintFileInternal(fileName);
            }
            else
            {
                PrintFileDefaultApp(fileName);
            }
        }


        /// <summary>
        ///   Prints a file using the windows default application for files of that type.
        /// </summary>
        void PrintFileDefaultApp(string fileName)
        {
            // Runs on a background thread, so PrintFile returns at once and the thread ends if the
            // process exits. Results come back only through events and message boxes.
            new Thread(() => {
                try
                {
                    logging.LogDebug("printing file using default application...");

                    // Check if printer is installed.
                    bool bInstalledPrinter = false;
                    // A case-insensitive whole-name match. A missing printer skips printing but
                    // still reaches the finally block, which reverts the default and raises
                    // EndPrint.
                    foreach (string installedPrinter in PrinterSettings.InstalledPrinters)
                    {
                        if (installedPrinter.Equals(printerName, StringComparison.CurrentCultureIgnoreCase))
                        {
                            bInstalledPrinter = true;
                            break;
                        }
                    }
                    if (bInstalledPrinter)
                    {
                        // file printer information
                        ProcessStartInfo spi = new ProcessStartInfo();
                        spi.FileName = fileName;
                        spi.UseShellExecute = true;

                        // find out what to do with the file using windows file association "Verbs"
                        string verbPrint = string.Empty;
                        string verbPrintTo = string.Empty;

                        // Verbs lists the shell verbs registered for the file's type. Matching
                        // ignores case, but the registered spelling is kept for use.
                        foreach (string verb in spi.Verbs)
                        {
                            if (verb.ToLower().Equals("print"))
                                verbPrint = verb;

                            // required for fax .tif archive files in TX (TIFF Editor)
                            if (verb.ToLower().Equals("printto"))
                                verbPrintTo = verb;
                        }

                        // For a .pdf with neither verb registered, "print" is tried anyway.
                        if (verbPrint.Equals(string.Empty) && verbPrintTo.Equals(string.Empty) && Path.GetExtension(fileName).ToLower().Equals(@".pdf")) // Adobe doesn't have verb "print"?!?
                            verbPrint = "print";



                        if (!verbPrint.Equals(string.Empty) || !verbPrintTo.Equals(string.Empty))
                        {
                            // printto is preferred when both verbs exist because it takes the
                            // printer name as its argument; embedded quotes are stripped so the
                            // name stays one quoted argument. With only print, output goes to the
                            // system default, which is why the target is made default below.
                            if (verbPrintTo.Equals(string.Empty))
                                spi.Verb = verbPrint;
                            else
                            {
                                spi.Arguments = @"""" + printerName.Replace("\"", string.Empty) + @"""";
                                spi.Verb = verbPrintTo;
                            }
                            // CreateNoWindow also marks the choice for the code after
                            // Process.Start: true means an automatic print verb is used.
                            spi.CreateNoWindow = true;
                            spi.ErrorDialog = false;
                            spi.WindowStyle = ProcessWindowStyle.Hidden;
                        }
                        else
                        {
                            // alert user
                            //      Windows Vista doesn't have verb "print"
                            if (!this.silent && !this.Cancelled)
                                DisplayMessage((string.Format(Resource.Printing_NoAutomaticPrint, Path.GetFileName(fileName))));


                            // open in default app to print!
                            spi.CreateNoWindow = false;
                            // The file is opened for the user to print by hand; ErrorDialog lets
                            // the shell report a missing association.
                            spi.ErrorDialog = true;
                            spi.Verb = "open";
                            spi.WindowStyle = ProcessWindowStyle.Normal;
                        }


                        // The default is switched before the process starts because the print verb
                        // prints to the default printer; the revert happens in finally.
                        SetDefaultPrinter();


                        // Process.Start can return null when no new process is started, for
                        // example when the file is handed to a running instance; then nothing is
                        // awaited.
                        Process p = Process.Start(spi);
                        if (p != null)
                        {
                            // Automatic printing waits at most one second before going on to the
                            // finally block. The manual open path counts as a failed automatic
                            // print: PrintFailed is raised, then the thread blocks until the user
                            // closes the application.
                            if (spi.CreateNoWindow)
                            {
                                // printing started, don't wait for it (Timeout = 1000 milliseconds)
                                p.WaitForExit(1000);
                            }
                            else
                            {
                                // signal PrintFailed
                                SignalPrintFailed();

                                // wait until default application is closed
                                p.WaitForExit();
                            }
                        }
                    }
                    else if (!silent && !this.Cancelled)
                    {
                        // A printer that is not installed produces only a message, not
                        // PrintFailed.
                        DisplayMessage((string.Format(Resource.Printing_PrinterNotFound, printerName)));
                    }
                }
                catch (Exception ex)
                {
                    // Cancelled suppresses both PrintFailed and the message here, while silent
                    // suppresses only the message.
                    logging.LogError(ex.Message);
                    if (!this.Cancelled)
                        SignalPrintFailed();
                    if (!silent && !this.Cancelled)
                        DisplayMessage((string.Format(Resource.Printing_Exception, fileName, ex.Message)));
                }
                finally
                {
                    logging.LogDebug("printed file using default application.");

                    // Runs on every outcome, comparing whatever defaultPrinterName holds with the
                    // target printer.
                    RevertDefaultPrinter();

                    try
                    {
                        // Raised on this worker thread after the default printer is restored; a
                        // handler exception is logged.
                        if (EndPrint != null)
                            EndPrint(this);
                    }
                    catch (Exception ex)
                    {
                        logging.LogError(ex.Message);
                    }
                }
            }) { IsBackground = true }.Start();

        }


        /// <summary>
        ///   Prints a file using services of the XP application.
        /// </summary>
        void PrintFileInternal(string fileName)
        {
            // Prints on a background thread through the imaging library's print document, which
            // pulls pages one at a time from imageCollection through the PrintImage handler.
            new Thread(() => {
                try
                {
                    logging.LogDebug("printing file internally...");

                    // Reset so that a second print on the same instance starts from the first
                    // image.
                    currentPage = 0;

                    imageCollection = new ImageCollection();
                    imageCollection.Add(fileName);

                    using (ImagePrintDocument imagePrintDocument = new ImagePrintDocument())
                    {
                        imagePrintDocument.Center = true;
                        imagePrintDocument.DocumentName = fileName;
                        // StandardPrintController spools without the progress dialog that
                        // PrintDocument shows by default.
                        imagePrintDocument.PrintController = new StandardPrintController();
                        imagePrintDocument.PrintScaleMode = PrintScaleMode.BestFit;
                        // The target printer is set on the document itself, so this path leaves
                        // the system default untouched.
                        imagePrintDocument.PrinterSettings.PrinterName = printerName;
                        imagePrintDocument.EndPrint += new PrintEventHandler(imagePrintDocument_EndPrint);
                        imagePrintDocument.PrintImage += new EventHandler<PrintImageEventArgs>(imagePrintDocument_PrintImage);
                        imagePrintDocument.QueryPageSettings += new QueryPageSettingsEventHandler(imagePrintDocument_QueryPageSettings);
                        // Print blocks this thread until spooling ends, and the PrintImage,
                        // QueryPageSettings and EndPrint handlers run during the call.
                        imagePrintDocument.Print();
                    }
                }
                catch (Exception ex)
                {
                    logging.LogError(ex.Message);
                    if (!this.Cancelled)
                        SignalPrintFailed();
                    if (!silent && !this.Cancelled)
                        DisplayMessage((string.Format(Resource.Printing_Exception, fileName, ex.Message)));
                }
                finally
                {
                    logging.LogDebug("printed file internally.");

                    // Frees the loaded images whether printing finished or failed.
                    if (imageCollection != null)
                    {
                        imageCollection.ClearAndDisposeItems();
                        imageCollection.Dispose();
                    }
                }
            }) { IsBackground = true }.Start();

        }

        /// <summary>
        /// Sets the default printer back to the original one if it was switched.
        /// </summary>
        void RevertDefaultPrinter()
        {
            try
            {
                logging.LogDebug("reverting default printer...");

                // Skipped when the recorded default already equals the target. Example: with
                // default "Office" and target "Fax", SetDefaultPrinter stored "Office", so this
                // restores "Office"; if both were "Fax", nothing changes.
                lock (setDefaultPrinterLock)
                {
                    // set default printer back to original if necessary
                    if (!defaultPrinterName.Equals(printerName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        ManagementObject sdpo = new ManagementObject("win32_printer.DeviceId='" + EscapeWmiValue(defaultPrinterName) + @"'");
                        sdpo.InvokeMethod("SetDefaultPrinter", null);
                    }
                }
            }
            catch (Exception ex)
            {
                logging.LogError(ex.Message);
            }
            finally
            {
                logging.LogDebug("reverted default printer.");
            }
        }


        /// <summary>
        /// Sets the default printer. If necessary, the default printer is switched temporarily.
        /// </summary>
        void SetDefaultPrinter()
        {
            try
            {
                logging.LogDebug("setting default printer...");

                lock (setDefaultPrinterLock)
                {
                    // Same detection loop as the static overload, but the found name is kept in
                    // defaultPrinterName for RevertDefaultPrinter.
                    PrintDocument pd = new PrintDocument();
                    foreach (string printer in PrinterSettings.InstalledPrinters)
                    {
                        pd.PrinterSettings.PrinterName = printer;
                        if (pd.PrinterSettings.IsDefaultPrinter)
                        {
                            defaultPrinterName = printer;
                            break;
                        }
                    }
                    // DefaultPrinterChanged fires with the old default before the switch. A
                    // handler exception is logged, and the switch still happens.
                    if (!defaultPrinterName.Equals(printerName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        try
                        {
                            if (DefaultPrinterChanged != null)
                                this.DefaultPrinterChanged(defaultPrinterName);
                        }
                        catch (Exception ex)
                        {
                            logging.LogError(ex.Message);
                        }

                        ManagementObject sdpo = new ManagementObject("win32_printer.DeviceId='" + EscapeWmiValue(printerName) + @"'");
                        sdpo.InvokeMethod("SetDefaultPrinter", null);
                    }
                }
            }
            catch (Exception ex)
            {
                logging.LogError(ex.Message);
            }
            finally
            {
                logging.LogDebug("set default printer.");
            }
        }



        /// <summary>
        /// Signal that printing failed.
        /// </summary>
        void SignalPrintFailed()
        {
            // Re-invokes itself on the owner control's thread when needed so handlers can update
            // the UI; otherwise they run on the calling worker thread.
            if (owner != null && owner is System.Windows.Forms.Control && ((System.Windows.Forms.Control)owner).InvokeRequired)
            {
                ((System.Windows.Forms.Control)owner).Invoke(new MethodInvoker(SignalPrintFailed));
                return;
            }

            if (PrintFailed != null)
            {
                try
                {
                    // A handler exception is logged and does not reach the print thread.
                    PrintFailed(this, new EventArgs());
                }
                catch (Exception ex)
                {
                    logging.LogError(ex.Message);
                }
            }
        }



        /// <summary>
        ///   Waits for all print jobs to finish.
        /// </summary>
        public void WaitForEmptyPrintQueue()
        {
            // Polls the WMI job list and sleeps a second at a time while a job for this printer is
            // seen. Failures are only logged.
            try
            {
                logging.LogDebug("waiting for empty print queue...");

                using (ManagementObjectSearcher s = new ManagementObjectSearcher(@"SELECT * FROM Win32_PrintJob"))
                {
                    bool printJobFound;
                    // Bounds the wait: the counter drops once per job examined rather than once
                    // per pass, so there are at most nine one-second sleeps before the loop ends
                    // even if jobs remain.
                    int maximumWaiting = 10;
                    do
                    {
                        printJobFound = false;
                        foreach (ManagementObject printJob in s.Get())
                        {
                            string pjn = null;
                            string val = (string)printJob.Properties["Name"].Value;
                            pjn = val;
                            // Unlike AbortPrintJobs, a name without a comma is compared as a
                            // whole.
                            if (val != null && pjn.Split(new char[] { ',' })[0].Trim().Equals(printerName, StringComparison.CurrentCultureIgnoreCase))
                            {
                                printJobFound = true;
                            }

                            // The non-short-circuit & always performs the decrement. Example: at
                            // 10 with a matching job first, the counter drops to 9 and the thread
                            // sleeps; a full pass with no matching job ends the loop.
                            if (--maximumWaiting > 0 & printJobFound)
                                Thread.Sleep(1000);
                        }
                    }
                    while (maximumWaiting > 0 & printJobFound);
                }
            }
            catch (Exception ex)
            {
                logging.LogError(ex.Message);
            }
            finally
            {
                logging.LogDebug("waited for empty print queue.");
            }
        }

        #endregion



        #region  System.Drawing.Printing.PrintDocument

        #region Events

        /// <summary>
        /// Called by the print document on the worker thread when spooling ends; a handler
        /// exception is logged.
        /// </summary>
        private void imagePrintDocument_EndPrint(object sender, System.Drawing.Printing.PrintEventArgs e)
        {
            try
            {
                if (EndPrint != null)
                    EndPrint(this);
            }
            catch (Exception ex)
            {
                logging.LogError(ex.Message);
            }
        }

        private void imagePrintDocument_PrintImage(object sender, PrintImageEventArgs e)
        {
            // After AbortPrintJobs, the next page request cancels the print document.
            if (abortPrintJobs)
            {
                e.Cancel = true;
                return;
            }
            else if (currentPage >= this.imageCollection.Count)
            {
                return;
            }

            // Example: with 3 images, successive calls hand out indexes 0, 1 and 2. HasMoreImages
            // is true after the first two and false after the third.
            e.Image = this.imageCollection[currentPage];
            currentPage++;

            if (currentPage < this.imageCollection.Count)
            {
                e.HasMoreImages = true;
            }
            else
            {
                e.HasMoreImages = false;
            }
        }

        private void imagePrintDocument_QueryPageSettings(object sender, System.Drawing.Printing.QueryPageSettingsEventArgs e)
        {
            // Zero margins together with BestFit scaling and centering let each image fill the
            // page as far as the printer allows.
            e.PageSettings.Margins = new System.Drawing.Printing.Margins(0, 0, 0, 0);
        }

        #endregion



        #region Delegates

        /// <summary>
        /// Receives the default printer name that was in effect before the switch.
        /// </summary>
        public delegate void DefaultPrinterChangedHandler(string printerName);
        /// <summary>
        /// Lets DisplayMessage pass itself to Control.Invoke.
        /// </summary>
        delegate void DisplayMessageHandler(string message);
        public delegate void EndPrintHandler(Printing printing);

        #endregion

        #endregion
    }
}

using System;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;

using CALBEREL.XpUmsShared.Log;

namespace CALBEREL.XpFaxShared.Print {
    /// <summary>
    /// receives the callbacks of the Black Ice printer driver and
    /// forwards them as events.
    /// </summary>
    public class BiPrnDrvEvents : IBiPrnDrvEventsCallback, IDisposable
    {
        /// <summary>
        /// Encapsulates a handler for the "OnBiPrnDrvAbort" event.
        /// </summary>
        public delegate void OnBiPrnDrvAbortHandler();

        /// <summary>
        /// Encapsulates a handler for the "OnBiPrnDrvEndDoc" event.
        /// </summary>
        /// <param name="GroupFileName">
        /// the fully qualified file name of the multi-page TIFF document.
        /// </param>
        public delegate void OnBiPrnDrvEndDocHandler(string GroupFileName);

        /// <summary>
        /// Encapsulates a handler for the "OnBiPrnDrvEndPage" event.
        /// </summary>
        /// <param name="ImageFileName">
        /// the file name of the current page.
        /// </param>
        public delegate void OnBiPrnDrvEndPageHandler(string ImageFileName);

        /// <summary>
        /// Encapsulates a handler for the "OnBiPrnDrvStarDoc" event.
        /// </summary>
        /// <param name="GroupFileName">
        /// the fully qualified file name of the multi-page TIFF document.
        /// </param>
        public delegate void OnBiPrnDrvStarDocHandler(string GroupFileName);

        /// <summary>
        /// Encapsulates a handler for the "OnBiPrnDrvStartPage" event.
        /// </summary>
        /// <param name="PageNumber">
        /// the number of the current page.
        /// </param>
        public delegate void OnBiPrnDrvStartPageHandler(int PageNumber);

        /// <summary>
        /// Occurs when the abort button to the print dialog has been pressed during print.
        /// </summary>
        public event OnBiPrnDrvAbortHandler OnBiPrnDrvAbort;

        /// <summary>
        /// Occurs when the print job has been ended.
        /// </summary>
        public event OnBiPrnDrvEndDocHandler OnBiPrnDrvEndDoc;

        /// <summary>
        /// Occurs when a print page has been ended.
        /// </summary>
        public event OnBiPrnDrvEndPageHandler OnBiPrnDrvEndPage;

        /// <summary>
        /// Occurs when the print job has been started.
        /// </summary>
        public event OnBiPrnDrvStarDocHandler OnBiPrnDrvStarDoc;

        /// <summary>
        /// Occurs when a print page has been started.
        /// </summary>
        public event OnBiPrnDrvStartPageHandler OnBiPrnDrvStartPage;

        /// <summary>
        /// flag which determines whether the instance of this class has been disposed already.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// constructor.
        /// </summary>
        public BiPrnDrvEvents()
        {
            disposed = false;
        }

        /// <summary>
        /// finalizer.
        /// </summary>
        ~BiPrnDrvEvents()
        {
            // The finalizer also clears the handler lists; Dispose(bool) does the same work
            // whatever the disposing flag says.
            Dispose(false);
        }

        /// <summary>
        /// called by black ice library when the abort button has been pressed.
        /// </summary>
        public void BiPrnDrvAbort()
        {
            // Handlers run synchronously on the thread that delivers the driver callback. With no
            // subscribers the call does nothing.
            if (OnBiPrnDrvAbort != null)
                OnBiPrnDrvAbort();
        }

        /// <summary>
        /// called by black ice library when the print job has been finished.
        /// </summary>
        /// <param name="GroupFileName">
        /// the fully qualified file name of the multi-page TIFF document.
        /// </param>
        public void BiPrnDrvEndDoc(string GroupFileName)
        {
            if (OnBiPrnDrvEndDoc != null)
                OnBiPrnDrvEndDoc(GroupFileName);
        }

        /// <summary>
        /// called by black ice library when a print page has been finished.
        /// </summary>
        /// <param name="ImageFileName">
        /// the file name of the current page.
        /// </param>
        public void BiPrnDrvEndPage(string ImageFileName)
        {
            if (OnBiPrnDrvEndPage != null)
                OnBiPrnDrvEndPage(ImageFileName);
        }

        /// <summary>
        /// called by black ice library when the print job has been started.
        /// </summary>
        /// <param name="GroupFileName">
        /// the fully qualified file name of the multi-page TIFF document.
        /// </param>
        public void BiPrnDrvStarDoc(string GroupFileName)
        {
            if (OnBiPrnDrvStarDoc != null)
                OnBiPrnDrvStarDoc(GroupFileName);
        }

        /// <summary>
        /// called by black ice library when a print page has been started.
        /// </summary>
        /// <param name="PageNumber">
        /// the number of the current page.
        /// </param>
        public void BiPrnDrvStartPage(int PageNumber)
        {
            if (OnBiPrnDrvStartPage != null)
                OnBiPrnDrvStartPage(PageNumber);
        }

        #region IDisposable implementation

        /// <summary>
        /// Disposes this instance and all resources used.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);

            // Stops the finalizer from repeating the cleanup that has just run.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Called on Dispose, explicit and through GC.
        /// </summary>
        /// <param name="disposing">
        /// True if the method was invoked on the managed part,
        /// false if by the GC.
        /// </param>
        private void Dispose(bool disposing)
        {
            try {
                // The flag makes repeated Dispose calls do nothing.
                if (!disposed) {
                    //
                    // Dispose of all managed resources here.
                    //
                    Delegate[] delegates = null;

                    // Unsubscribes every handler so that subscribers are no longer reachable
                    // through this object. The loop walks the array returned by GetInvocationList,
                    // so removing handlers inside it does not disturb the iteration.
                    if (OnBiPrnDrvAbort != null) {
                        if ((delegates = OnBiPrnDrvAbort.GetInvocationList()) != null) {
                            foreach (OnBiPrnDrvAbortHandler handler in delegates) {
                                OnBiPrnDrvAbort -= handler;
                            }
                        }
                    }

                    if (OnBiPrnDrvEndDoc != null) {
                        if ((delegates = OnBiPrnDrvEndDoc.GetInvocationList()) != null) {
                            foreach (OnBiPrnDrvEndDocHandler handler in delegates) {
                                OnBiPrnDrvEndDoc -= handler;
                            }
                        }
                    }

                    if (OnBiPrnDrvEndPage != null) {
                        if ((delegates = OnBiPrnDrvEndPage.GetInvocationList()) != null) {
                            foreach (OnBiPrnDrvEndPageHandler handler in delegates) {
                                OnBiPrnDrvEndPage -= handler;
                            }
                        }
                    }

                    if (OnBiPrnDrvStarDoc != null) {
                        if ((delegates = OnBiPrnDrvStarDoc.GetInvocationList()) != null) {
                            foreach (OnBiPrnDrvStarDocHandler handler in delegates) {
                                OnBiPrnDrvStarDoc -= handler;
                            }
                        }
                    }

                    if (OnBiPrnDrvStartPage != null) {
                        if ((delegates = OnBiPrnDrvStartPage.GetInvocationList()) != null) {
                            foreach (OnBiPrnDrvStartPageHandler handler in delegates) {
                                OnBiPrnDrvStartPage -= handler;
                            }
                        }
                    }
                }

                // Set only after all five lists are cleared. An exception before this line is
                // swallowed and leaves the flag false, so a later Dispose tries again. Disposal
                // does not prevent new subscriptions, and handlers added afterwards still receive
                // callbacks.
                disposed = true;
            }
            catch {
            }
        }
        #endregion
    }
}

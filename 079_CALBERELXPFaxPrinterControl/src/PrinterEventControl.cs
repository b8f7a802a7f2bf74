/*
 * Receives the fax printer driver's document and page callbacks and re-raises each one as a public
 * event. It creates the driver wrapper lazily, with itself as the callback target. StartCapture
 * must run before StopCapture can reach a driver, and Dispose stops capture. Exceptions from event
 * subscribers are discarded so they do not reach the driver, while failures to stop are reported
 * through LogDebug.
 */
using System;
using CALBEREL.AddIn.Common;
using CALBEREL.XpFaxShared.Print;

namespace CALBEREL.XPFaxPrinterControl
{
    public class PrinterEventControl : IBiPrnDrvEventsCallback, IUseLogger, IDisposable
    {
        #region Delegates

        public delegate void BiPrnDrvAbortDel();
        public delegate void BiPrnDrvEndDocDel(String GroupFileName);
        public delegate void BiPrnDrvEndPageDel(String ImageFileName);
        public delegate void BiPrnDrvStartDocDel(String GroupFileName);
        public delegate void BiPrnDrvStartPageDel(Int32 PageNumber);

        #endregion

        private BiPrnDrv m_printerDriver;
        /// <summary>
        /// Serialises StartCapture so that concurrent calls create only one driver wrapper and do
        /// not interleave starts.
        /// </summary>
        private object m_sync = new Object();

        public PrinterEventControl()
        {
        }

        public void StartCapture()
        {
            lock (m_sync)
            {
                // The wrapper is created once and reused, so a repeated StartCapture restarts
                // capture on the same driver.
                if (m_printerDriver == null)
                {
                    m_printerDriver = new BiPrnDrv(this);
                }

                m_printerDriver.StartCapture();
            }
        }

        public void StopCapture()
        {
            // Not locked. If StartCapture never ran, the null driver makes this call throw, and
            // the message is sent to LogDebug instead of being thrown.
            try
            {
                m_printerDriver.StopCapture();
            }
            catch (Exception ex)
            {
                RaiseLogDebug(ex.Message);
            }
        }


        #region EventHandlers

        public event BiPrnDrvEndDocDel OnBiPrnDrvEndDoc;
        /// <summary>
        /// Callback at the end of a document that forwards the group file name to subscribers; a
        /// subscriber exception is discarded.
        /// </summary>
        public void BiPrnDrvEndDoc(String GroupFileName)
        {
            try
            {
                if (OnBiPrnDrvEndDoc != null)
                    OnBiPrnDrvEndDoc(GroupFileName);
            }
            catch { }
        }

        public event BiPrnDrvEndPageDel OnBiPrnDrvEndPage;
        /// <summary>
        /// Per-page callback that passes on the image file name produced for the finished page.
        /// </summary>
        public void BiPrnDrvEndPage(String ImageFileName)
        {
            try
            {
                if (OnBiPrnDrvEndPage != null)
                    OnBiPrnDrvEndPage(ImageFileName);
            }
            catch { }
        }

        public event BiPrnDrvStartDocDel OnBiPrnDrvStartDoc;
        public void BiPrnDrvStarDoc(String GroupFileName)
        {
            try
            {
                if (OnBiPrnDrvStartDoc != null)
                    OnBiPrnDrvStartDoc(GroupFileName);
            }
            catch { }
        }

        public event BiPrnDrvStartPageDel OnBiPrnDrvStartPage;
        /// <summary>
        /// The page number is passed through unchanged, and subscriber exceptions are discarded as
        /// in the other callbacks.
        /// </summary>
        public void BiPrnDrvStartPage(Int32 PageNumber)
        {
            try
            {
                if (OnBiPrnDrvStartPage != null)
                    OnBiPrnDrvStartPage(PageNumber);
            }
            catch { }
        }

        public event BiPrnDrvAbortDel OnBiPrnDrvAbort;
        public void BiPrnDrvAbort()
        {
            try
            {
                if (OnBiPrnDrvAbort != null)
                    OnBiPrnDrvAbort();
            }
            catch { }
        }

        private void PrinterDriverOnLogError(object a_sender, UseLoggerArgs a_useLoggerArgs)
        {
            RaiseLogError(a_useLoggerArgs.Message);
        }

        private void PrinterDriverOnLogDebug(object a_sender, UseLoggerArgs a_useLoggerArgs)
        {
            RaiseLogDebug(a_useLoggerArgs.Message);
        }

        #endregion

        #region IUserLogger Member

        public event EventHandler<UseLoggerArgs> LogDebug;
        public event EventHandler<UseLoggerArgs> LogError;

        private void RaiseLogDebug(String a_message)
        {
            try
            {
                if (LogDebug != null) LogDebug(this, new UseLoggerArgs(a_message));
            }
            catch (Exception)
            { }
        }

        private void RaiseLogError(String a_message)
        {
            try
            {
                if (LogError != null) LogError(this, new UseLoggerArgs(a_message));
            }
            catch (Exception)
            { }
        }

        #endregion

        #region IDisposable Member

        public void Dispose()
        {
            try
            {
                // Disposal only stops capture; the driver wrapper stays referenced, and a later
                // StartCapture would reuse it.
                StopCapture();
            }
            catch { }
        }

        #endregion
    }
}

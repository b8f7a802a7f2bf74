/*
 * Switches a fax printer driver between application-start mode and a mode without it, and toggles
 * text and mail-merge options in the printer's DEVMODE through a late-bound COM control. The
 * constructor wires a driver wrapper to a new event object, reads the printer name and creates the
 * COM object. StartApplicationOff records, then disables, each option the registry does not allow.
 * StartApplicationOn re-enables the options recorded as enabled. Dispose calls StartApplicationOn
 * if Off was the last switch, and then releases the COM object. Each switch loads the DEVMODE,
 * changes it, saves it to the printer and releases it, in that order.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using CALBEREL.AddIn.Common;
using CALBEREL.XpFaxShared.Print;

namespace CALBEREL.XPFaxPrinterControl
{
    public class PrinterDevControl : IDisposable, IUseLogger
    {
        private BiPrnDrv m_printerDriver;
        private string m_faxPrinterName = String.Empty;
        private Object biPrnDev;
        private Type biPrnDevType;
        /// <summary>
        /// Null until either StartApplication method runs. Dispose uses false to detect that the
        /// driver was left with application start disabled.
        /// </summary>
        private bool? m_isApplicationStart;
        /// <summary>
        /// These two fields hold the option states seen before StartApplicationOff disabled the
        /// options. Null means the option was not touched, so StartApplicationOn leaves it alone.
        /// </summary>
        private bool? m_bPrinterWriteText;
        private bool? m_bPrinterMailMerge;

		public PrinterDevControl()
        {
			m_printerDriver	= new BiPrnDrv(new PrinterEventControl());
			m_faxPrinterName = BiPrnDrv.FaxPrinterName;

            Init();
        }
		
		private void PrinterDriverOnLogError(object a_sender, UseLoggerArgs a_useLoggerArgs)
        {
            RaiseLogError(a_useLoggerArgs.Message);
        }

        private void PrinterDriverOnLogDebug(object a_sender, UseLoggerArgs a_useLoggerArgs)
        {
            RaiseLogDebug(a_useLoggerArgs.Message);
        }

        #region BIDEV

        private void Init()
        {
            // With an empty printer name, neither the type nor the object is created, and every
            // later Execute call throws.
            if (biPrnDev == null && biPrnDevType == null)
            {
                if (!m_faxPrinterName.Equals(String.Empty))
                {
                    // The COM class is looked up by ProgID and created late-bound. Its methods are
                    // reached only by name through Execute.
                    biPrnDevType = Type.GetTypeFromProgID("BLACKICEDEVMODE.BlackIceDEVMODECtrl.1");
                    biPrnDev = Activator.CreateInstance(biPrnDevType);
                }
            }
        }

        private void DeInit()
        {
            try
            {
                // If no object was created, this call throws and the exception is ignored; the
                // field is cleared either way.
                Marshal.ReleaseComObject(biPrnDev);
            }
            catch
            { }
            biPrnDev = null;
        }

        private Object Execute(String a_methodName, Object[] a_args)
        {
            try
            {
                // Calls a public instance method by name on the COM object through reflection. The
                // result comes back as object for callers to cast, and exceptions are rethrown
                // unchanged.
                return biPrnDevType.InvokeMember(a_methodName,
                        BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod,
                        null,
                        biPrnDev,
                        a_args);
            }
            catch (Exception)
            {
                throw;
            }
        }

        private Object LoadBlackIceDEVMODE()
        {
            // Returns an opaque DEVMODE object for the configured printer. It must be passed to
            // the other calls, saved to apply changes and finally released.
            return Execute("LoadBlackIceDEVMODE", new Object[] { m_faxPrinterName });
        }

        private bool SetSessionID(Object a_pDevMode, int a_sessionID)
        {
            return (bool)Execute("SetSessionID", new Object[] { a_pDevMode, a_sessionID });
        }

        private bool SetInterfaceName(String a_interfaceName, Object a_pDevMode)
        {
            return (bool)Execute("SetInterfaceName", new Object[] { a_interfaceName, a_pDevMode });
        }

        private bool SaveBlackIceDEVMODE(String a_faxPrinterName, Object a_pDevMode)
        {
            return (bool)Execute("SaveBlackIceDEVMODE", new Object[] { a_faxPrinterName, a_pDevMode });
        }

        private void ReleaseBlackIceDEVMODE(Object a_pDevMode)
        {
            Execute("ReleaseBlackIceDEVMODE", new Object[] { a_pDevMode });
        }

        //EnableWriteText
        //DisableWriteText 
        //EnableMailMerge 
        //DisableMailMerge

        private void EnableWriteText(Object a_pDevMode)
        {
            Execute("EnableWriteText", new Object[] { a_pDevMode });
        }
        private void DisableWriteText(Object a_pDevMode)
        {
            Execute("DisableWriteText", new Object[] { a_pDevMode });
        }

        private void EnableMailMerge(Object a_pDevMode)
        {
            Execute("EnableMailMerge", new Object[] { a_pDevMode });
        }
        private void DisableMailMerge(Object a_pDevMode)
        {
            Execute("DisableMailMerge", new Object[] { a_pDevMode });
        }

        private bool IsWriteTextEnabled(Object a_pDevMode)
        {
            return (bool)Execute("IsWriteTextEnabled", new Object[] { a_pDevMode });
        }
        private bool IsMailMergeEnabled(Object a_pDevMode)
        {
            return (bool)Execute("IsMailMergeEnabled", new Object[] { a_pDevMode });
        }

        #endregion

        public void StartApplicationOff()
        {
            // The state and the driver switch come before the DEVMODE work, so Dispose still
            // restores application start if the DEVMODE update fails.
            m_isApplicationStart = false;
            m_printerDriver.EnableStartApplication(false);
  
            try
            {
                Object obDEVMODE = LoadBlackIceDEVMODE();

                // Only when UseWriteText under PrinterDriverControl is not "1" is the current
                // state remembered and the option disabled. When it is "1", the option stays as it
                // is and the stored state stays null.
                if (FaxRegistryHelper.GetXPFaxRegString("PrinterDriverControl", "UseWriteText") != "1")
                {
                    m_bPrinterWriteText = IsWriteTextEnabled(obDEVMODE);
                    DisableWriteText(obDEVMODE);
                }
                if (FaxRegistryHelper.GetXPFaxRegString("PrinterDriverControl", "UseMailMerge") != "1")
                {
                    m_bPrinterMailMerge = IsMailMergeEnabled(obDEVMODE);
                    DisableMailMerge(obDEVMODE);
                }

                // Changes reach the printer only once the DEVMODE is saved. Any failure in this
                // block is swallowed.
                SaveBlackIceDEVMODE(m_faxPrinterName, obDEVMODE);
                ReleaseBlackIceDEVMODE(obDEVMODE);
            }
            catch { }
        }

        public void StartApplicationOn()
        {
            m_isApplicationStart = true;
            m_printerDriver.EnableStartApplication(true);

            // Unlike StartApplicationOff, failures here propagate to the caller; Dispose catches
            // them.
            Object obDEVMODE = LoadBlackIceDEVMODE();

            // An option is re-enabled only if StartApplicationOff recorded it as enabled. Example:
            // write-text was on, so Off stored true and disabled it, and On enables it again. Had
            // it been off, Off stores false and On enables nothing.
            if (FaxRegistryHelper.GetXPFaxRegString("PrinterDriverControl", "UseWriteText") != "1")
            {
                if (m_bPrinterWriteText.HasValue && m_bPrinterWriteText.Value)
                    EnableWriteText(obDEVMODE);
            }
            if (FaxRegistryHelper.GetXPFaxRegString("PrinterDriverControl", "UseMailMerge") != "1")
            {
                if (m_bPrinterMailMerge.HasValue && m_bPrinterMailMerge.Value)
                    EnableMailMerge(obDEVMODE);
            }

            SaveBlackIceDEVMODE(m_faxPrinterName, obDEVMODE);
            ReleaseBlackIceDEVMODE(obDEVMODE);
        }

        #region IUserLogger Member

        public event EventHandler<UseLoggerArgs> LogDebug;
        public event EventHandler<UseLoggerArgs> LogError;

        /// <summary>
        /// Both raise methods swallow subscriber exceptions, so logging never breaks the calling
        /// operation.
        /// </summary>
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
                // This is true only after StartApplicationOff with no later StartApplicationOn. A
                // null state (neither was called) or a true state skips the restore.
                if (m_isApplicationStart == false)
                {
                    // enable status, no print job expected
                    StartApplicationOn();
                }
            }
            catch
            { }

            try
            {
                // The COM object is released even when the restore above failed.
                DeInit();
            }
            catch { }
        }

        #endregion
    }
}

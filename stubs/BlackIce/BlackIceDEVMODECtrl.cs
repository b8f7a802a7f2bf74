// Stand-in for the Black Ice printer driver's DEVMODE control (COM, a host, not served; ProgID
// BLACKICEDEVMODE.BlackIceDEVMODECtrl.1). No driver is touched: each printer's settings are kept in this
// process; Load/CreateDefaultSettings hand out a numbered copy, the Enable/Disable calls change the copy and
// Save stores it back under the printer name.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace BLACKICEDEVMODE
{
    /// <summary>The settings of one printer as the callers set them.</summary>
    public class BlackIceDevMode
    {
        public bool StartApplication = true;
        public bool WriteText;
        public bool MailMerge;
        public object SessionId;
        public string InterfaceName;

        internal BlackIceDevMode Copy() => (BlackIceDevMode)MemberwiseClone();
    }

    [ComVisible(true)]
    [ProgId("BLACKICEDEVMODE.BlackIceDEVMODECtrl.1")]
    public class BlackIceDEVMODECtrl
    {
        private static readonly Dictionary<string, BlackIceDevMode> s_saved = new Dictionary<string, BlackIceDevMode>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<int, BlackIceDevMode> s_loaded = new Dictionary<int, BlackIceDevMode>();
        private static int s_nextHandle;

        /// <summary>The settings stored for a printer (defaults when none were saved).</summary>
        public static BlackIceDevMode GetSaved(string a_printerName)
        {
            lock (s_saved)
                return s_saved.TryGetValue(a_printerName, out BlackIceDevMode devMode) ? devMode.Copy() : new BlackIceDevMode();
        }

        public int CreateDefaultSettings(string a_printerName) => Hand(new BlackIceDevMode());

        public int LoadBlackIceDEVMODE(string a_printerName) => Hand(GetSaved(a_printerName));

        public bool SaveBlackIceDEVMODE(string a_printerName, object a_pDevMode)
        {
            lock (s_saved)
                s_saved[a_printerName] = Get(a_pDevMode).Copy();
            return true;
        }

        public void ReleaseBlackIceDEVMODE(object a_pDevMode)
        {
            lock (s_loaded)
                s_loaded.Remove(Convert.ToInt32(a_pDevMode));
        }

        public bool SetSessionID(object a_pDevMode, object a_sessionId)
        {
            Get(a_pDevMode).SessionId = a_sessionId;
            return true;
        }

        public bool SetInterfaceName(string a_interfaceName, object a_pDevMode)
        {
            Get(a_pDevMode).InterfaceName = a_interfaceName;
            return true;
        }

        public bool EnableStartApplication(object a_pDevMode) => Get(a_pDevMode).StartApplication = true;

        public bool DisableStartApplication(object a_pDevMode) => !(Get(a_pDevMode).StartApplication = false);

        public void EnableWriteText(object a_pDevMode) => Get(a_pDevMode).WriteText = true;

        public void DisableWriteText(object a_pDevMode) => Get(a_pDevMode).WriteText = false;

        public void EnableMailMerge(object a_pDevMode) => Get(a_pDevMode).MailMerge = true;

        public void DisableMailMerge(object a_pDevMode) => Get(a_pDevMode).MailMerge = false;

        public bool IsWriteTextEnabled(object a_pDevMode) => Get(a_pDevMode).WriteText;

        public bool IsMailMergeEnabled(object a_pDevMode) => Get(a_pDevMode).MailMerge;

        private static int Hand(BlackIceDevMode a_devMode)
        {
            lock (s_loaded)
            {
                s_loaded[++s_nextHandle] = a_devMode;
                return s_nextHandle;
            }
        }

        private static BlackIceDevMode Get(object a_pDevMode)
        {
            lock (s_loaded)
                return s_loaded.TryGetValue(Convert.ToInt32(a_pDevMode), out BlackIceDevMode devMode)
                    ? devMode
                    : throw new ArgumentException("Unknown DEVMODE handle " + a_pDevMode);
        }
    }
}

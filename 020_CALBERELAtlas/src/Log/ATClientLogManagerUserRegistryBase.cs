/*
 * An abstract log manager that keeps its category settings in the registry, under a key that each
 * subclass supplies. Saving writes the categories and the file-log enable flag under that key, and
 * reloading fills the given dictionary from it. The listener list holds a single rolling XML file
 * listener. Its base file name comes from the per-user log path, and its auto-flush setting is
 * read from the subclass key.
 */
using System.Collections.Generic;

using System.Diagnostics;

using CALBEREL.Atlas.Log.TraceListenerExtensions;

using Microsoft.Win32;

namespace CALBEREL.Atlas.Log
{
    public abstract class ATClientLogManagerUserRegistryBase : ATLogManagerBase
    {
        protected ATClientLogManagerUserRegistryBase()
        {
        }

        /// <summary>
        /// With a_autoInit false the derived class calls Init once its registry key is known.
        /// </summary>
        protected ATClientLogManagerUserRegistryBase(bool a_autoInit)
            : base(a_autoInit)
        {
        }

        #region Save, Reload Categories

        /// <summary>
        ///   Save log configuration into Registry.
        /// </summary>
        protected override void SaveConfigurationToStore(Dictionary<ATLogLevelCategory, ATClientLogCategoryInfo> a_categoryInfos)
        {
            ATClientLogManagerConfigurationHelper.SaveCategoriesInRegistry(a_categoryInfos, GetRegistryBaseKey());
            ATClientLogManagerConfigurationHelper.SaveEnableFileLogInRegistry(a_categoryInfos, GetRegistryBaseKey());
        }

        public override bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        protected override void ReloadCategories(Dictionary<ATLogLevelCategory, ATClientLogCategoryInfo> a_categoryInfos)
        {
            // Fills the caller's dictionary in place, so entries missing from the registry keep
            // whatever values they already had.
            ATClientLogManagerConfigurationHelper.LoadCategoriesFromRegistry(a_categoryInfos, GetRegistryBaseKey());
        }

        /// <summary>
        /// Used by save, reload and the auto-flush lookup, so it must return a usable key by the
        /// time any of these runs.
        /// </summary>
        protected abstract string GetRegistryBaseKey();
        #endregion


        
        #region Trace Listener
        protected override List<TraceListener> CreateTraceListener()
        {
            List<TraceListener> listener = new List<TraceListener>();

            string logfilename = GetLogFilename();

            // use the same Listener type to prevent dead lock
            var config = new ATRollingFileTraceListenerConfig() { BaseFilename = logfilename, ActivityType = ATLogActivityType.Custom, IsAutoFlush = ATClientLogManagerConfigurationHelper.IsAutoFlush(GetRegistryBaseKey()), InitialLogAction = LogDefaultInfos };
            // LogDefaultInfos is passed as the initial log action, which the listener runs as it
            // starts logging.
            var traceListenerTimeRolling = new ATRollingXmlWriterTraceListener(config);

            listener.Add(traceListenerTimeRolling);

            return listener;
        }

        public override string GetLogFilename()
        {
            // If the LogPath value is absent, an empty string is passed on to the file-name
            // helper.
            string logPath = ATRegistryHelper.ReadCurrentUser("Software\\CALBEREL\\Log", "LogPath", "", RegistryView.Default);
            string logfilename = ATClientLogFileHelper.GetFullProcessLogFilename(null, null, logPath, true);
            return logfilename;
        }

        #endregion
    }
}

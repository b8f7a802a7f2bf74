/*
 * Temporarily points the current AppDomain's configuration file at another path and puts the old
 * path back on Dispose. Change returns a disposable whose constructor saves and overwrites the
 * APP_CONFIG_FILE domain setting and then clears ConfigurationManager's cached state, so later
 * reads load the new file. Dispose restores the saved path and clears the cache again, so a using
 * block limits the swap to the code inside it.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;

namespace CALBEREL.Atlas.Settings
{
    public abstract class ATCustomAppConfig : IDisposable
    {
        public abstract void Dispose();

        public static ATCustomAppConfig Change(string path)
        {
            return new ChangeAppConfig(path);
        }

        private sealed class ChangeAppConfig : ATCustomAppConfig
        {
            private readonly string m_oldConfig;
            private bool m_disposed;

            public ChangeAppConfig(string path)
            {
                string configText;
                try
                {
                    // The file text is read only when debug logging is on, and only for the trace
                    // line. A read failure puts the exception message into the trace instead.
                    configText = null;
                    try
                    {
                        if (AtlasCltLog.Common.IsLogEnabled(Log.ATLogLevel.Debug))
                        {
                            configText = File.ReadAllText(path);
                        }
                    }
                    catch (Exception ex2) { configText = ex2.Message; }

                    AtlasCltLog.Common.TRACE(() => $"Changing app.config to file '{path}', valid={File.Exists(path)}: {configText}");

                    // A missing file leaves the configuration untouched and m_oldConfig null,
                    // which turns Dispose into a no-op.
                    if (File.Exists(path))
                    {
                        // The current path is saved before it is overwritten so Dispose can
                        // restore it.
                        m_oldConfig = AppDomain.CurrentDomain.GetData("APP_CONFIG_FILE").ToString();
                        AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", path);
                        ResetConfigMechanism();
                    }
                }
                catch (Exception ex)
                {
                    // Failures are logged, not thrown, so Change always returns an object even
                    // when no swap happened.
                    AtlasCltLog.Common.ERROR(ex);
                }
            }

            public override void Dispose()
            {
                if (!m_disposed)
                {
                    // The flag makes repeated Dispose calls harmless: only the first one restores.
                    m_disposed = true;
                    AtlasCltLog.Common.TRACE(() => $"Reset app.config to file '{m_oldConfig}'");
                    try
                    {
                        if (m_oldConfig != null)
                        {
                            AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", m_oldConfig);
                            ResetConfigMechanism();
                        }
                    }
                    catch (Exception ex)
                    {
                        AtlasCltLog.Common.ERROR(ex);
                    }
                }
            }

            /// <summary>
            /// Reflection clears three private statics, the init state, the config system and the
            /// ClientConfigPaths cache. The next configuration access then rebuilds them from the
            /// current APP_CONFIG_FILE. If a member is not found by name, the call throws, and the
            /// callers' catch blocks log the exception.
            /// </summary>
            private static void ResetConfigMechanism()
            {
                typeof(ConfigurationManager).GetField("s_initState", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
                typeof(ConfigurationManager).GetField("s_configSystem", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                typeof(ConfigurationManager).Assembly.GetTypes()
                    .Where(x => x.FullName == "System.Configuration.ClientConfigPaths").First()
                    .GetField("s_current", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
        }
    }
}

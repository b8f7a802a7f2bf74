using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.MessageStore.MailTemplates;
using CALBEREL.XpUmsShared.Log;
using Xunit;

namespace Ums.Tests
{
    /// <summary>
    /// The mail template loader and the UMS tools' log write under their own log level categories: switching on only
    /// that category in the log configuration turns their log on.
    /// </summary>
    public class LogCategoryTests
    {
        [Fact]
        public void Template_loader_logs_under_the_unqualified_category()
        {
            new MailTemplateLoader("MissedCallMailConfig");
            Assert.True(EnabledByOnly(ATLogLevelCategory.Unqualified, ATLogFactory.GetOrCreateClientLog("MessageStoreCltExport.MailTemplateLoader")));
        }

        [Fact]
        public void Ums_tools_log_under_the_ums_category()
        {
            new Logging();
            // the log is named after the program, as Logging names it
            string program = Assembly.GetEntryAssembly()?.GetName().Name ?? Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);
            Assert.True(EnabledByOnly(ATLogLevelCategory.XPUms, ATLogFactory.GetOrCreateClientLog(program)));
        }

        private static bool EnabledByOnly(ATLogLevelCategory a_category, IATLog a_log)
        {
            var manager = ATLogManagerBase.Instance;
            var saved = manager.GetConfiguration();
            try
            {
                var levels = ATClientLogCategoryInfoList.CreateList();
                levels[a_category].LogLevel = TraceLevel.Verbose;
                manager.SaveConfiguration(levels);
                return a_log.IsLogEnabled(ATLogLevel.Warning);
            }
            finally
            {
                manager.SaveConfiguration(saved);
            }
        }
    }
}

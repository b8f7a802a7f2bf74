using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using CALBEREL.Atlas.Log;
using Xunit;

namespace VDir.Tests
{
    /// <summary>
    /// The contacts write their log under their own log level category: switching on only that category turns the log
    /// on. (The directory search log is shared under one name by 082, 115 and 137, whichever comes first.)
    /// </summary>
    public class LogCategoryTests
    {
        [Theory]
        [InlineData("CALBEREL.Atlas.VDir.Contacts.ContactLog, VDirClt", "Contacts", ATLogLevelCategory.Info)]
        public void ModuleLogIsOnWithItsCategory(string a_logClass, string a_logName, ATLogLevelCategory a_category)
        {
            RuntimeHelpers.RunClassConstructor(Type.GetType(a_logClass, true).TypeHandle);
            var manager = ATLogManagerBase.Instance;
            var saved = manager.GetConfiguration();
            try
            {
                var levels = ATClientLogCategoryInfoList.CreateList();
                levels[a_category].LogLevel = TraceLevel.Verbose;
                manager.SaveConfiguration(levels);
                Assert.True(ATLogFactory.GetOrCreateClientLog(a_logName).IsLogEnabled(ATLogLevel.Warning));
            }
            finally
            {
                manager.SaveConfiguration(saved);
            }
        }
    }
}

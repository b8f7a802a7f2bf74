using CALBEREL.Atlas.Log;
using Xunit;

namespace M365Sync.Tests
{
    public class GraphLogTests
    {
        // The Graph library's log is switched on by a category of its own.
        [Fact]
        public void Graph_library_logs_under_the_trace_category()
        {
            var log = typeof(CALBEREL.XPGraphAPILibrary.Access.GraphAccessController2).Assembly.GetType("CALBEREL.XPGraphAPILibrary.Log").GetProperty("GraphAPI").GetValue(null);
            Assert.Equal(ATLogLevelCategory.Trace.ToString(), TestSupport.LogCategory.Of(log));
        }

        // A token manager used before Initialize refuses with the text of the "CALBEREL.XPGraphAPILibrary" table, its id filled in.
        [Fact]
        public void Uninitialized_token_manager_refuses_with_the_tables_text()
        {
            var manager = new CALBEREL.XPGraphAPILibrary.GraphAdminTokenManager(null, null);
            var ex = Assert.Throws<CALBEREL.XPGraphAPILibrary.AppPoolNotInitializedException>(() => manager.ForceChangeApp("contoso.example"));
            Assert.Equal("ids_ex_GraphAdminTokenManager_not_initialized " + manager.Guid, ex.Message);
        }

        // A forced change of app keeps the credentials the manager was given, so a token can be fetched again.
        [Fact]
        public void Forced_app_change_keeps_the_given_credentials()
        {
            var app = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(CALBEREL.XPGraphAPILibrary.Access.GraphCredentials));
            var manager = new CALBEREL.XPGraphAPILibrary.GraphAdminTokenManager((CALBEREL.XPGraphAPILibrary.Access.GraphCredentials)app, null);
            manager.Initialize();
            Assert.True(manager.ForceChangeApp("contoso.example"));
        }
    }
}

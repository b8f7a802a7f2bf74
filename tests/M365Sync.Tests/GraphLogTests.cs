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
    }
}

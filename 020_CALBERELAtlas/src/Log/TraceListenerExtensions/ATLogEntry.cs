/*
 * A LogEntry that also carries an activity name.
 */
namespace CALBEREL.Atlas.Log.TraceListenerExtensions
{
    using Microsoft.Practices.EnterpriseLibrary.Logging;

    public class ATLogEntry : LogEntry
    {
        public string ActivityName { get; set; }
    }
}

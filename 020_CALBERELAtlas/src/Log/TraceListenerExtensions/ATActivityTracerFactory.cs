/*
 * Builds tracers that never log and never change the call context. Both methods pass no parent, so
 * disposing the result does nothing, and StartEmptyTrace falls back to Guid.Empty when no id is
 * given.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace CALBEREL.Atlas.Log.TraceListenerExtensions
{
    public static class ATActivityTracerFactory
    {
        public static IATActivityTracer StartEmptyTrace(string a_activityName, Guid? a_activityGuid = null)
        {
            a_activityGuid = a_activityGuid == null ? Guid.Empty : a_activityGuid;
            return new ATActivityTracer.ATTracerInternalCustomWriter(a_activityName, a_activityGuid.Value, null, false);
        }

        public static IATActivityTracer UseEmptyTrace(Guid a_activityGuid)
        {
            return new ATActivityTracer.ATTracerInternalCustomWriter(String.Empty, a_activityGuid, null, false);
        }
    }
}

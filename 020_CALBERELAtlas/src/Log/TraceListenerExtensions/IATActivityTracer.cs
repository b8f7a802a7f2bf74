/*
 * Disposable handle returned by IATLog's StartTraceActivity and UseTraceActivity, exposing its
 * activity's GUID.
 */
using System;
using System.Security;
using System.ServiceModel;
using System.Security.Principal;

using CallerMemberName = System.Runtime.CompilerServices.CallerMemberNameAttribute;
using CallerFilePath = System.Runtime.CompilerServices.CallerFilePathAttribute;
using CallerLineNumber = System.Runtime.CompilerServices.CallerLineNumberAttribute;


namespace CALBEREL.Atlas.Log.TraceListenerExtensions
{
    public interface IATActivityTracer : IDisposable
    {
        /// <summary>
        /// Passing this to UseTraceActivity yields a tracer for the same activity.
        /// </summary>
        Guid ActivityGuid { get; }
    }
}

/*
 * Starts and stops a sync through In_ calls, with a_showUI passed at start; Out_SyncStarted and
 * Out_SyncStopped report each change.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace CALBEREL.Component.contracts.SyncOLAppointments
{
    public interface ISyncOLAppointments
    {
        void In_StartSync(bool a_showUI);
        void In_StopSync();

        event Action Out_SyncStarted;
        event Action Out_SyncStopped;

        event Action<string> Out_Log_Error;
        event Action<string> Out_Log_Debug;
    }
}

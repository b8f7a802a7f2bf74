/*
 * Defines the sync mode, the interactive token acquisition choices and the output target selection
 * for the calendar client.
 */
using CALBEREL.Office365.ClientSync.Calendar.Output;
using NDesk.Options;
using System;

namespace CALBEREL.Office365.ClientSync.Calendar
{
    public enum O365CalendarSyncMode
    {
        Default,
        CmdLine,
		CalSync
    }

    public enum AquireTokenInteractiveOptions
    {
        None,
        Default,
        DefaultBrowser,
        EmbeddedUi
    }

    /// <summary>
    /// These are bit flags, so Both means server send and file write together, and Default sets
    /// neither.
    /// </summary>
    [Flags]
    public enum O365OutputOptions
    {
        Default = 0,

        ServerSend = 1 << 0, // To PUC.
        WriteFile = 1 << 1, // Additional Filesystem output.

        Both = ServerSend | WriteFile
    }
}

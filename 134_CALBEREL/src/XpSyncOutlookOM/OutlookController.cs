/*
 * Declares where calendar data comes from and, as bit flags, where the output goes.
 */
using System;
using System.Windows;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using CALBEREL.XpSync.Logging;
using Outlook = Microsoft.Office.Interop.Outlook; 
using App = Microsoft.Office.Interop.Outlook.Application;
using System.Security.Cryptography;

namespace CALBEREL.XpSyncOutlookOM
{
    public enum EnOriginName
    {
        Outlook,
        Notes
    }

    [Flags]
    public enum XpSyncOutputOptions
    {
        Default = 0, 
        ServerSend = 1,
        WriteFile = 2,
        /// <summary>
        /// Both equals ServerSend | WriteFile, that is 1 | 2. Test for single bits with HasFlag
        /// rather than equality.
        /// </summary>
        Both = 3
    }    
}

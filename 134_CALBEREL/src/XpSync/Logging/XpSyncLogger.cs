/*
 * Declares the kinds of logging destination and an extended logger contract that adds cloning,
 * closing and a WaitForFinish call taking a message.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.XpSync.Logging; 
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Activation;
using System.Runtime.Remoting.Contexts;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Services;

namespace CALBEREL.XpSync.Logging
{
    /// <summary>
    /// These are plain sequential values, not flags: Console is 1, Text 2 and File 3.
    /// </summary>
    public enum XpSyncLogType { None = 0, Console, Text, File }

    public interface IXpSyncLogEx : IATLog
    {
        IXpSyncLogEx Clone();
        void Close();
        void WaitForFinish(string a_msg);
    }
}

/*
 * Starts helper processes, reuses them, and connects to them over WCF named pipes. GetConnector
 * builds a key and stores it in ConnectionStartInfo.Key. GetOrCreateProcess looks up or starts the
 * process under that key, and CreateConnection opens a connector on the address built from that
 * process's connection id. Processes live in m_processDict, guarded by m_lockProcessDict. An entry
 * is removed when its process has exited, when the starter raises ProcessAborted, or when a first
 * connect attempt throws. Key has to be set before GetOrCreateProcess runs, which is why
 * GetProcessConnector calls GetConnector first.
 */
using System;
using System.Collections.Generic;
using CALBEREL.Atlas.ExternalProcess.Server;
using CALBEREL.Atlas.ExternalProcess.Shared;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.VDir.ExternalProcess.Server
{
    //-----------------------------------------------------------------------
    internal class VDProcessConnectionFactory
    {
        //-----------------------------------------------------------------------
        //  Constructor
        //-----------------------------------------------------------------------
        private IATLoggingEx m_logging;

        //-----------------------------------------------------------------------
        public VDProcessConnectionFactory(IATLoggingEx a_Logging)
        //-----------------------------------------------------------------------
        {
            // Used for each process starter and as the fallback logger when a ConnectionStartInfo
            // brings none.
            m_logging = a_Logging;
        }

        //-----------------------------------------------------------------------
        public ATProcessConnector<TContract> GetProcessConnector<TContract>(ConnectionStartInfo a_connectorInfo) where TContract : class
        //-----------------------------------------------------------------------
        {
            // This call assigns a_connectorInfo.Key. The GetOrCreateProcess call below depends on
            // that key and normally finds the entry just used; only if that process has exited
            // meanwhile does it start a new one.
            ATWcfNamedPipeConnector<TContract> connector = GetConnector<TContract>(a_connectorInfo);
            ProcessInfo procInfo = GetOrCreateProcess(a_connectorInfo);
            // The process connector gets a Clone of the stored starter, not the instance that
            // m_processDict and the abort handler keep track of.
            ATProcessStarter processStarter = procInfo.ProcessStarter.Clone();
            return new ATProcessConnector<TContract>(a_connectorInfo.Logging ?? m_logging, processStarter, connector, a_connectorInfo.Argument);
        }

        //-----------------------------------------------------------------------
        public ATWcfNamedPipeConnector<TContract> GetConnector<TContract>(ConnectionStartInfo a_connectorInfo)
        //-----------------------------------------------------------------------
        {
            // With an empty SharedProcessId the key holds a new GUID, so each such call gets a
            // process of its own. Calls that share a SharedProcessId, process name and argument
            // reuse one process.
            string key = CreateHashKey(a_connectorInfo);
            a_connectorInfo.Key = key;

            ATWcfNamedPipeConnector<TContract> wcf = null;
            // First attempt: reuse a process that is still running under this key, or start one,
            // then connect.
            try
            {
                Log.Common.LOG_DEBUG("VDAdminConfigProcessManager.StartProcessAndConnect", "Start");
                wcf = StartProcessAndConnect<TContract>(a_connectorInfo);
                Log.Common.LOG_DEBUG("VDAdminConfigProcessManager.StartProcessAndConnect", "End");
            }
            catch (Exception ex)
            {
                Log.Common.LOG_DEBUG("VDAdminConfigProcessManager.GetConnector", ex);
                Log.Common.LOG_DEBUG("VDAdminConfigProcessManager.GetConnector",
                                "Exception was caught. Retry again and start new Process...");
                // The failed entry is disposed and removed, so the retry below finds nothing under
                // the key and starts a fresh process. This second attempt sits outside the try, so
                // its exception reaches the caller.
                RemoveProcessInfo(key);
                wcf = StartProcessAndConnect<TContract>(a_connectorInfo);
            }
            return wcf;
        }

        //-----------------------------------------------------------------------
        private ATWcfNamedPipeConnector<TContract> StartProcessAndConnect<TContract>(ConnectionStartInfo a_connectorInfo)
        //-----------------------------------------------------------------------
        {
            ProcessInfo procInfo = GetOrCreateProcess(a_connectorInfo);
            return CreateConnection<TContract>(procInfo, a_connectorInfo);
        }

        //-----------------------------------------------------------------------
        private string CreateHashKey(ConnectionStartInfo a_connectorInfo)
        //-----------------------------------------------------------------------
        {
            // Example: ProcessName "Worker.exe", Argument "cfg" and SharedProcessId "A" give the
            // key "Worker.exe__cfg__A". Because of the "__" separators a key is never the empty
            // string.
            var processId = String.IsNullOrEmpty(a_connectorInfo.SharedProcessId)
                                ? ATGuid.NewGuid().ToString()
                                : a_connectorInfo.SharedProcessId;
            return String.Join("__", a_connectorInfo.ProcessName, a_connectorInfo.Argument, processId);
        }

        //-----------------------------------------------------------------------
        private ProcessInfo GetOrCreateProcess(ConnectionStartInfo a_connectorInfo)
        //-----------------------------------------------------------------------
        {
            Log.Common.TRACE("VDAdminConfigProcessManager.GetOrCreateProcess.Start : " + a_connectorInfo.ProcessName);
            ProcessInfo procInfo = null;
            // The lookup, the exit check and the insert run under one lock, so two concurrent
            // callers with the same key can't both start a process or both Add it.
            // RemoveProcessInfo takes the same lock again, which works because C# locks are
            // re-entrant.
            lock (m_lockProcessDict)
            {
                Log.Common.TRACE("VDAdminConfigProcessManager.GetOrCreateProcess. got lock.. : " + a_connectorInfo.ProcessName);
                if (m_processDict.ContainsKey(a_connectorInfo.Key))
                {
                    procInfo = m_processDict[a_connectorInfo.Key];
                    // Refresh comes before HasExited so the exit check uses current process
                    // information, not cached state.
                    procInfo.ProcessStarter.OwnProcess.Refresh();
                    if (procInfo.ProcessStarter.OwnProcess.HasExited)
                    {
                        // A process that has exited is disposed and dropped, so the code below
                        // starts a replacement under the same key.
                        RemoveProcessInfo(a_connectorInfo.Key);
                        procInfo = null;
                    }
                }

                if (procInfo == null)
                {
                    procInfo = CreateAndStartProcess(a_connectorInfo.ProcessName, a_connectorInfo.Argument);
                    // Add is reached only when the key is absent: either it was never there or it
                    // was just removed.
                    m_processDict.Add(a_connectorInfo.Key, procInfo);
                }
            }
            Log.Common.TRACE("VDAdminConfigProcessManager.GetOrCreateProcess. End : " + a_connectorInfo.ProcessName);
            return procInfo;
        }
        //-----------------------------------------------------------------------
        private ProcessInfo CreateAndStartProcess(string a_processName, string a_argument)
        //-----------------------------------------------------------------------
        {
            Log.Common.TRACE("VDAdminConfigProcessManager.CreateAndStartProcess Start: " + a_processName);
            var processStarter = new ATProcessStarter(m_logging, a_processName);

            // The connection id goes to the child as the first command-line token, then a space
            // and the argument. The same id is stored in ProcessInfo, and CreateConnection later
            // builds the pipe address from it, so both ends derive the address from one value.
            string connectionId = ATExternalProcessHelper.CreateConnectionNameId();
            processStarter.Start(connectionId + " " + a_argument);

            // Subscribing right after Start makes the entry removable as soon as the starter
            // reports an abort.
            RegisterForExitEvent(processStarter);
            Log.Common.TRACE("VDAdminConfigProcessManager.CreateAndStartProcess End: " + a_processName);
            return new ProcessInfo { ConnectionId = connectionId, ProcessStarter = processStarter };
        }

        //-----------------------------------------------------------------------
        private void RegisterForExitEvent(ATProcessStarter a_processStarter)
        //-----------------------------------------------------------------------
        {
            // Removing before adding keeps exactly one subscription, even if this runs twice for
            // the same starter.
            a_processStarter.ProcessAborted -= a_processStarter_ProcessAborted;
            a_processStarter.ProcessAborted += a_processStarter_ProcessAborted;
        }

        //-----------------------------------------------------------------------
        private void a_processStarter_ProcessAborted(object a_sender, EventArgs a_e)
        //-----------------------------------------------------------------------
        {
            // Runs on whichever thread raises ProcessAborted. It finds the entry by reference to
            // the sending starter and removes it under the dictionary lock.
            if (a_sender is ATProcessStarter processStarter)
            {
                lock (m_lockProcessDict)
                {
                    // If no entry matches, because the starter was already removed, the empty key
                    // matches nothing and RemoveProcessInfo does nothing.
                    string key = string.Empty;
                    foreach (KeyValuePair<string, ProcessInfo> pair in m_processDict)
                    {
                        if (pair.Value.ProcessStarter == processStarter)
                        {
                            key = pair.Key;
                        }
                    }
                    RemoveProcessInfo(key);
                }
            }
        }

        //-----------------------------------------------------------------------
        private void RemoveProcessInfo(string a_key)
        //-----------------------------------------------------------------------
        {
            // A missing key is a no-op. For a present entry the order is: unsubscribe from the
            // abort event, dispose the starter, then remove the entry. The handler is detached
            // before disposal so it isn't called for a starter that is already being torn down.
            lock (m_lockProcessDict)
            {
                if (m_processDict.ContainsKey(a_key))
                {
                    var processInfo = m_processDict[a_key];
                    if (processInfo != null)
                    {
                        processInfo.ProcessStarter.ProcessAborted -= a_processStarter_ProcessAborted;
                        processInfo.Dispose();
                        m_processDict.Remove(a_key);
                    }
                }
            }
        }

        //-----------------------------------------------------------------------
        private ATWcfNamedPipeConnector<TContract> CreateConnection<TContract>(ProcessInfo a_processInfo,
                                                                               ConnectionStartInfo a_connectorInfo)
        //-----------------------------------------------------------------------
        {
            // CallbackInstance is passed through to the connector together with the shared
            // Log.Common logger, not the per-request Logging.
            var wcf = new ATWcfNamedPipeConnector<TContract>(a_connectorInfo.CallbackInstance, Log.Common);

            // The address combines the process's connection id with the caller's
            // WcfAddressExtension, so several contracts can reach one process under different
            // extensions.
            string address = ATExternalProcessHelper.CreateAddress(a_processInfo.ConnectionId,
                                                                   a_connectorInfo.WcfAddressExtension);

            wcf.Start(address);
            return wcf;
        }

        //-----------------------------------------------------------------------
        private readonly Dictionary<string, VDProcessConnectionFactory.ProcessInfo> m_processDict = new Dictionary<string, VDProcessConnectionFactory.ProcessInfo>();
        /// <summary>
        /// Guards m_processDict, which maps each CreateHashKey key to its running process. Every
        /// read and write of the dictionary in this class takes this lock.
        /// </summary>
        private readonly object m_lockProcessDict = new object();
        //-----------------------------------------------------------------------

        //-----------------------------------------------------------------------
        private class ProcessInfo : IDisposable
        //-----------------------------------------------------------------------
        {
            //-----------------------------------------------------------------------
            public string ConnectionId { get; set; }
            //-----------------------------------------------------------------------

            //-----------------------------------------------------------------------
            public ATProcessStarter ProcessStarter { get; set; }
            //-----------------------------------------------------------------------

            //-----------------------------------------------------------------------
            public void Dispose()
            //-----------------------------------------------------------------------
            {
                // Exceptions from disposing the starter are swallowed, so RemoveProcessInfo always
                // goes on to remove the dictionary entry.
                try
                {
                    ProcessStarter.Dispose();
                }
                catch (Exception)
                {
                }
            }
        }

        //-----------------------------------------------------------------------
        public class ConnectionStartInfo
        //-----------------------------------------------------------------------
        {
            //-----------------------------------------------------------------------
            public string ProcessName { get; set; }
            //-----------------------------------------------------------------------

            //-----------------------------------------------------------------------
            public string Argument { get; set; }
            //-----------------------------------------------------------------------

            //-----------------------------------------------------------------------
            public string SharedProcessId { get; set; }
            //-----------------------------------------------------------------------

            //-----------------------------------------------------------------------
            public string WcfAddressExtension { get; set; }
            //-----------------------------------------------------------------------

            //-----------------------------------------------------------------------
            public object CallbackInstance { get; set; }
            //-----------------------------------------------------------------------

            //-----------------------------------------------------------------------
            public IATLoggingEx Logging { get; set; }
            //-----------------------------------------------------------------------

            //-----------------------------------------------------------------------
            internal string Key { get; set; }
            //-----------------------------------------------------------------------
        }
    }
}

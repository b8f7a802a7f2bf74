/*
 * Watches a registry key from a background thread. The constructor keeps only the key's full name.
 * The thread opens the key again read-only, asks Windows through RegNotifyChangeKeyValue to signal
 * an event on the next change, and waits for that event or the stop event. Each signalled change
 * raises RegChanged and registers again; any exception ends the thread and is reported through
 * Error. Start does nothing while m_thread is set, so after an error Stop must run before Start
 * starts a new thread.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;

namespace CALBEREL.Atlas
{
    /// <summary>
    /// Watches a registry key (and its subkeys) and raises RegChanged on each change the
    /// NotifyFilter names. The key is opened again by its name, so the caller may close its own.
    /// </summary>
    public sealed class ATRegistryMonitor : IDisposable
    {
        [Flags]
        public enum RegChangeNotifyFilter
        {
            /// <summary>
            /// These are the Win32 REG_NOTIFY_CHANGE_NAME, _ATTRIBUTES, _LAST_SET and _SECURITY
            /// flags and are passed to the API unchanged.
            /// </summary>
            Key = 1,
            Attribute = 2,
            Value = 4,
            Security = 8
        }

        public event EventHandler RegChanged;
        public event EventHandler<ErrorEventArgs> Error;

        public RegChangeNotifyFilter NotifyFilter { get; set; } = RegChangeNotifyFilter.Key | RegChangeNotifyFilter.Attribute | RegChangeNotifyFilter.Value |
                                                                   RegChangeNotifyFilter.Security;

        private readonly string m_keyName;
        private readonly ManualResetEvent m_stop = new ManualResetEvent(false);
        private Thread m_thread;

        public ATRegistryMonitor(RegistryKey a_key)
        {
            m_keyName = (a_key ?? throw new ArgumentNullException(nameof(a_key))).Name;
        }

        public void Start()
        {
            if (m_thread != null)
                return;
            m_stop.Reset();
            m_thread = new Thread(MonitorThread) { IsBackground = true, Name = nameof(ATRegistryMonitor) };
            m_thread.Start();
        }

        public void Stop()
        {
            m_stop.Set();
            m_thread?.Join();
            m_thread = null;
        }

        public void Dispose()
        {
            // Stop runs first so the thread has ended before the stop event is closed.
            Stop();
            m_stop.Close();
        }

        private void MonitorThread()
        {
            try
            {
                int split = m_keyName.IndexOf('\\');
                string hiveName = split < 0 ? m_keyName : m_keyName.Substring(0, split);
                // Only these three hive names are matched; any other prefix opens the key under
                // CurrentUser.
                RegistryHive hive = hiveName switch
                {
                    "HKEY_LOCAL_MACHINE" => RegistryHive.LocalMachine,
                    "HKEY_CLASSES_ROOT" => RegistryHive.ClassesRoot,
                    "HKEY_USERS" => RegistryHive.Users,
                    _ => RegistryHive.CurrentUser
                };
                using RegistryKey key = RegistryKey.OpenBaseKey(hive, RegistryView.Default).OpenSubKey(split < 0 ? string.Empty : m_keyName.Substring(split + 1), false)
                                        ?? throw new IOException($"Registry key {m_keyName} not found");
                using var changed = new AutoResetEvent(false);
                while (true)
                {
                    // In asynchronous mode the call returns at once and signals changed for one
                    // change only, so it is repeated on each pass; NotifyFilter is read anew each
                    // time.
                    int result = RegNotifyChangeKeyValue(key.Handle, true, NotifyFilter, changed.SafeWaitHandle, true);
                    if (result != 0)
                        throw new System.ComponentModel.Win32Exception(result);
                    // m_stop has index 0, so a stop wins when both events are set.
                    if (WaitHandle.WaitAny(new WaitHandle[] { m_stop, changed }) == 0)
                        return;
                    RegChanged?.Invoke(this, EventArgs.Empty);
                }
            }
            catch (Exception e)
            {
                Error?.Invoke(this, new ErrorEventArgs(e));
            }
        }

        [DllImport("advapi32.dll")]
        private static extern int RegNotifyChangeKeyValue(Microsoft.Win32.SafeHandles.SafeRegistryHandle a_key, bool a_watchSubtree, RegChangeNotifyFilter a_notifyFilter,
            Microsoft.Win32.SafeHandles.SafeWaitHandle a_event, bool a_asynchronous);
    }
}

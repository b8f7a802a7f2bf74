/*
 * Process-wide singleton that publishes and reads the commander client's running state in the
 * registry, and can launch the client and wait for it. In the commander process, a non-null token
 * from CommanderApi.IsFirstInstance makes it the first instance. That instance writes UpAndRunning
 * 1 with its process id and path, SetRunning later writes 2, and Exit writes 0. Other processes
 * open the key read-only and resolve FirstInstance from the stored process id. AutoStart polls
 * until that process is live and UpAndRunning is 2, launching from LastInstancePath when no live
 * process exists.
 */
using System;
using Microsoft.Win32;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Resource;

namespace CALBEREL.XPhone.Commander.Api
{
    /// <summary>
    /// Process-wide singleton that tracks the client through
    /// HKCU\Software\CALBEREL\XPhone50\Instance. Only the first client instance writes UpAndRunning,
    /// ProcessId and LastInstancePath. Every other process only reads them.
    /// </summary>
    public sealed class CommanderInstance : IDisposable
    {
        /// <summary>
        /// m_instance is created and replaced only under m_lock, and a disposed instance is
        /// replaced on the next access.
        /// </summary>
        static CommanderInstance m_instance = null;

        static readonly object m_lock = new object();

        readonly ATClientResourceLanguageSingle m_resourceLanguageInspector;

        /// <summary>
        /// Only the first instance opens the key writable with CreateSubKey. Every other instance
        /// opens it read-only, and if that fails m_key stays null and every registry-based property
        /// returns its default.
        /// </summary>
        private CommanderInstance(bool a_isCommander = false)
        {
            IsCommander = a_isCommander;
            if (IsCommander == true)
            {
                m_firstInstance = CommanderApi.IsFirstInstance();
                // The token returned by CommanderApi.IsFirstInstance is kept in m_firstInstance
                // until Exit disposes it.
                IsFirstInstance = m_firstInstance != null;
                if (IsFirstInstance == true)
                {
                    m_key = Registry.CurrentUser.CreateSubKey(@"Software\CALBEREL\XPhone50\Instance");
                    // m_firstInstanceProcess must be set before the writes below, because for the
                    // first instance FirstInstance returns that cached process and does not read
                    // the registry.
                    m_firstInstanceProcess = Process.GetCurrentProcess();
                    m_key.SetValue("UpAndRunning", 1, RegistryValueKind.DWord);
                    m_key.SetValue("ProcessId", FirstInstance.Id, RegistryValueKind.DWord);
                    m_key.SetValue("LastInstancePath", FirstInstance.MainModule.FileName, RegistryValueKind.String);
                }
            }

            if (m_key == null)
            {
                try
                {
                    m_key = Registry.CurrentUser.OpenSubKey(@"Software\CALBEREL\XPhone50\Instance");
                }
                catch { }
            }

            m_resourceLanguageInspector = new ATClientResourceLanguageSingle();
            // Creating any instance registers a new resource language inspector process-wide.
            ATResourceServices.SetResourceLanguageInspector(m_resourceLanguageInspector);
        }

        public static CommanderInstance Instance
        {
            get { return GetInstance(); }
        }

        public static CommanderInstance InstanceForCommander
        {
            get { return GetInstance(a_isCommander: true); }
        }

        /// <summary>
        /// The first call fixes IsCommander. After Instance, a call to InstanceForCommander throws
        /// ArgumentOutOfRangeException; in the reverse order Instance returns the commander
        /// instance. A disposed instance is rebuilt with the flag of the current call.
        /// </summary>
        static CommanderInstance GetInstance(bool a_isCommander = false)
        {
            lock (m_lock)
            {
                if (m_instance == null || m_instance.m_disposed)
                {
                    m_instance = new CommanderInstance(a_isCommander: a_isCommander);
                }
                else
                {
                    if (m_instance.IsCommander == false && a_isCommander == true)
                    {
                        throw new ArgumentOutOfRangeException("a_isCommander");
                    }
                }
                return m_instance;
            }
        }

        #region IDisposal Support
        private bool m_disposed = false;

        ~CommanderInstance()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool a_disposing)
        {
            if (!m_disposed)
            {
                m_disposed = true;

                Exit(a_disposing);
            }
        }
        #endregion

        public bool IsCommander { get; private set; }

        public bool IsFirstInstance { get; private set; }

        IDisposable m_firstInstance;

        RegistryKey m_key;

        RegistryKey m_keyHKLM;

        Process m_firstInstanceProcess;

        /// <summary>
        /// In non-first processes, the stored pid is compared with the cached process. For example,
        /// cached 100 and stored 200 disposes 100 and fetches 200. A stored 0 keeps whatever is
        /// cached, and any exception, such as a pid with no running process, gives null.
        /// </summary>
        public Process FirstInstance
        {
            get
            {
                try
                {
                    if (m_key != null && IsFirstInstance == false)
                    {
                        int nPid = (int)m_key.GetValue("ProcessId", 0);
                        Process FirstInstanceProcess = m_firstInstanceProcess;
                        if (nPid != 0 && ( FirstInstanceProcess == null || FirstInstanceProcess.Id != nPid))
                        {
                            if (FirstInstanceProcess != null)
                            {
                                m_firstInstanceProcess = null;
                                try
                                {
                                    FirstInstanceProcess.Dispose();
                                }
                                catch { }
                            }
                            FirstInstanceProcess = Process.GetProcessById(nPid);
                            m_firstInstanceProcess = FirstInstanceProcess;
                            return m_firstInstanceProcess;
                        }
                    }

                    return m_firstInstanceProcess;
                }
                catch { }
                return null;
            }
        }

        /// <summary>
        /// IsStarted needs a resolved process that has not exited; a stale or missing pid gives
        /// false.
        /// </summary>
        public bool IsStarted
        {
            get
            {
                Process FirstInstanceProcess = FirstInstance;
                return FirstInstanceProcess != null && FirstInstanceProcess.HasExited == false;
            }
        }

        /// <summary>
        /// The current user's LastInstancePath is preferred if that file exists, then the machine
        /// InstallPath. If neither file exists, the last string read is still returned, so
        /// IsInstalled can be true for a path that is not on disk.
        /// </summary>
        public string LastInstancePath
        {
            get
            {
                string sPath = null;
                try
                {
                    if (m_key != null)
                    {
                        // from current user
                        sPath = (string)m_key.GetValue("LastInstancePath", string.Empty);
                        if (string.IsNullOrEmpty(sPath) == false && System.IO.File.Exists(sPath) == true)
                        {
                            return sPath;
                        }
                    }
                }
                catch { }

                try
                {
                    if (m_keyHKLM == null)
                    {
                        m_keyHKLM = Registry.LocalMachine.OpenSubKey(@"Software\CALBEREL\XPhone50");
                    }
                    // from local machine
                    sPath = (string)m_keyHKLM.GetValue("InstallPath", string.Empty);
                    if (string.IsNullOrEmpty(sPath) == false && System.IO.File.Exists(sPath) == true)
                    {
                        return sPath;
                    }
                }
                catch { }

                return sPath == null ? string.Empty : sPath;
            }
        }

        public bool IsInstalled
        {
            get { return LastInstancePath.Length > 0; }
        }

        /// <summary>
        /// UpAndRunning reads 0 when the key or value is missing and after Exit, 1 once the first
        /// instance has started, and 2 after SetRunning.
        /// </summary>
        public int UpAndRunning
        {
            get
            {
                try
                {
                    if (m_key != null)
                    {
                        return (int)m_key.GetValue("UpAndRunning", 0);
                    }
                }
                catch { }
                return 0;
            }
        }

        public void SetRunning()
        {
            if (IsFirstInstance == false)
            {
                // only first instance is allowed to set this state
                return;
            }
            m_key.SetValue("UpAndRunning", 2, RegistryValueKind.DWord);
        }

        public void Exit()
        {
            Exit(true);
        }

        /// <summary>
        /// The registry state is reset before any handle is disposed, because m_key is needed for
        /// the writes. Exit runs for both explicit disposal and finalization, with a_disposing
        /// passed through to SafeDispose.
        /// </summary>
        void Exit(bool a_disposing)
        {
            try
            {
                if (IsFirstInstance == true && m_key != null)
                {
                    m_key.SetValue("UpAndRunning", 0, RegistryValueKind.DWord);
                    m_key.SetValue("ProcessId", 0, RegistryValueKind.DWord);
                }
            }
            catch
            {
            }
            m_firstInstance.SafeDispose(a_disposing);
            m_firstInstance = null;

            m_firstInstance.SafeDispose(a_disposing);
            m_firstInstance = null;

            m_firstInstanceProcess.SafeDispose(a_disposing);
            m_firstInstanceProcess = null;

            m_key.SafeDispose(a_disposing);
            m_key = null;

            m_keyHKLM.SafeDispose(a_disposing);
            m_keyHKLM = null;
        }

        /// <summary>
        /// The first instance and the commander process return true at once. Others poll every 300
        /// ms on a LongRunning task. Each pass starts the client if no live process is known, then
        /// succeeds when the registry pid matches that process and UpAndRunning is 2. The timeout
        /// is checked after the success test, so a 5 s timeout gives about 17 passes.
        /// </summary>
        public Task<bool> AutoStart(TimeSpan a_timeout)
        {
            if (a_timeout == TimeSpan.Zero)
            {
                a_timeout = CommanderApi.DefaultAutostartTime;
            }

            if (IsFirstInstance == true)
            {
                // first instance
                return Task.FromResult(true);
            }

            if (IsCommander == true)
            {
                // is commander 
                return Task.FromResult(true);
            }

            // run the Autostart stuff on thread pool thread
            return Task.Factory.StartNew(() =>
            {
                Process FirstInstanceProcess = FirstInstance;
                Stopwatch sw = Stopwatch.StartNew();
                while (true)
                {
                    if (FirstInstanceProcess == null || FirstInstanceProcess.HasExited == true)
                    {
                        string path = LastInstancePath;
                        if (string.IsNullOrEmpty(path) == true)
                        {
                            // With no known install path there is nothing to launch, so autostart
                            // fails at once without waiting.
                            return false;
                        }
                        FirstInstanceProcess = Process.Start(new ProcessStartInfo(path) { WindowStyle = ProcessWindowStyle.Normal, UseShellExecute = true });
                    }

                    // FirstInstance is read again on each pass, so the pid written by the newly
                    // started process is seen once its registry write lands.
                    if (FirstInstance != null && FirstInstance.Id == FirstInstanceProcess.Id && UpAndRunning == 2)
                    {
                        return true;
                    }

                    if (sw.Elapsed > a_timeout)
                    {
                        break;
                    }

                    Thread.Sleep(300);
                }

                return false;
            }, TaskCreationOptions.LongRunning);
        }

        public override string ToString()
        {
            // The arguments are ordered so that {4} is the resolved process id, or 0 when none,
            // and {3} is the path.
            return string.Format("CommanderInstance: IsCommander={0}, IsFirstInstance={1}, UpAndRunning={2}, ProcessId={4}, Path={3}", IsCommander, IsFirstInstance, UpAndRunning, LastInstancePath, FirstInstance != null ? FirstInstance.Id : 0);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using CALBEREL.Atlas.Telephony.Softphone.Properties;

namespace CALBEREL.Atlas.Telephony.Softphone
{
    /// <summary>
    /// Copies the fake Teams executable from resources to a (temp) folder, and starts it along with a mutex to let Teams start.
    /// Let it run as long in background until you want to end it.
    /// </summary>
    internal sealed class TeamsFakeLauncher : IDisposable
    {
        /// <summary>
        /// Without a "Global\" prefix the name lives in the current session's namespace.
        /// </summary>
        private const string MutexName = "CALBERELTelephonyHIDTeamsFakeMutex";
        /// <summary>
        /// Fixed folder name, so every run finds the same copy. An empty name would make TempFile
        /// use a new GUID folder each time.
        /// </summary>
        private const string TempFolderName = "E3C305DA-619E-437F-A76C-E62A5C9B5DEE";
        private const string TeamsName = "Teams.exe";
        /// <summary>
        /// Compared with the FileVersion of the copy already on disk. If it differs from the
        /// embedded binary's version, the copy is deleted and written again.
        /// </summary>
        private const string TeamsBinaryVersion = "9.0.240.1276";

        private readonly Mutex m_mux;
        private readonly Process m_teamsProcess;
        private readonly Thread m_muxThread;
        private readonly ManualResetEventSlim m_muxThreadSignal;

        /// <summary>
        /// Physically shared between instances
        /// </summary>
        private static TempFile m_teamsPath;

        private bool m_disposed;

        public TeamsFakeLauncher()
        {
            // First instance of TeamsFakeLauncher shall take care, that file is present
            if (m_teamsPath == null)
                m_teamsPath = new TempFile(TeamsName, () => Resources.Teams, TempFolderName, null, TeamsBinaryVersion);

            // If this mutex has never existed before, then we attach mutex to everybody
            MutexSecurity mutexSecurity = new MutexSecurity();
            // Any account may wait on the mutex and release it once it owns it, as the Teams helper
            // does, but gets no other right. This security is applied only when this call creates
            // the mutex; an existing one keeps its own.
            MutexAccessRule allowEveryoneRule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                    MutexRights.Synchronize | MutexRights.Modify, AccessControlType.Allow);
            mutexSecurity.AddAccessRule(allowEveryoneRule);
            m_mux = new Mutex(false, MutexName, out bool createdNew, mutexSecurity); // creates mutex new if it does not exists

            // Hold the Mutex in a separate thread because it is thread bound
            m_muxThreadSignal = new ManualResetEventSlim();
            m_muxThread = new Thread(MuxThread)
            {
                IsBackground = true // application will not remain alive if this thread and the mux remains
            };
            m_muxThread.Start();

            // Now that Telops SW shall find Teams to be already running
            ProcessStartInfo si = new ProcessStartInfo(m_teamsPath.FilePath)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                LoadUserProfile = false
            };
            m_teamsProcess = Process.Start(si);
        }

        ~TeamsFakeLauncher()
        {
            Dispose(false);
        }

        /// <summary>
        /// A mutex is owned by the thread that acquired it, and only that thread may release it, so
        /// acquiring, holding and releasing all happen here. While another process holds it,
        /// WaitOne is retried every 0.6 s. Once acquired, the thread blocks on the signal until
        /// Dispose.
        /// </summary>
        private void MuxThread()
        {
            // Since we hold the mutex as a kind of "TeamsIsRunning" signal we need to keep the Mutex
            // and thus by thread-bound it is neccessary to keep the thread running
            try
            {
                bool waitOne = false;

                while (!m_disposed)
                {
                    // try to wait the mutex initially for at most 0.6s; if already waiting to acquire the mutex 
                    // keep waiting in the loop for 0.6s;
                    // If waiting condition is true, then keep waiting for a signal for infinite time
                    if (!waitOne)
                        waitOne = m_mux.WaitOne(600);
                    else
                        m_muxThreadSignal.Wait();
                }

                // If Mutex is currently acquired, then release it now
                if (waitOne)
                    m_mux.ReleaseMutex();
            }
            catch
            {
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this); // cancel outstanding destructor
        }

        private void Dispose(bool a_disposing)
        {
            if (m_disposed)
                return;

            // Set before the signal, so the woken thread sees the flag and leaves its loop instead
            // of calling Wait again.
            m_disposed = true;

            // Make the fake headless
            try
            {
                m_muxThreadSignal.Set();
                if (!m_muxThread.Join(1000))
                    m_muxThread.Abort(); // Must be Abort(), otherwise a waiting/working thread may hold the Mutex forever
                ATCSServices.SafeDispose(m_muxThreadSignal);
            }
            catch
            {
            }

            // Disposed after the thread has ended or been aborted, so no WaitOne or ReleaseMutex
            // is still running on it.
            ATCSServices.SafeDispose(m_mux);

            try
            {
                // False only if the process exists and has not exited within 1 s. A null process
                // gives null, so Kill is not reached.
                if (m_teamsProcess?.WaitForExit(1000) == false)
                    m_teamsProcess.Kill();
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Ensures, that one temp file physically exists in user temp folder. 
    /// All instances of <see cref="TempFile"/> share that single (same) temp file path via <see cref="FilePath"/>
    /// </summary>
    internal class TempFile
    {
        public TempFile(
                            string a_fileName,
                            Func<byte[]> a_binary,
                            string a_tempSubFolderName = null,
                            IEnumerable<ValueTuple<string, Func<byte[]>>> a_companionFiles = null,
                            string a_binaryVersion = null)
        {
            // Whitespace-only names are rejected like null. a_binary is invoked only when the file
            // has to be written.
            if (string.IsNullOrWhiteSpace(a_fileName))
                throw new ArgumentNullException(nameof(a_fileName));
            if (a_binary == null)
                throw new ArgumentNullException(nameof(a_binary));

            string tempDirectory = GetTemporaryDirectory(a_tempSubFolderName);

            FilePath = Path.Combine(tempDirectory, a_fileName);

            bool createFile = true;

            if (File.Exists(FilePath))
            {
                // If the version is the same, reuse the file

                if (m_currentVersion == null)
                    m_currentVersion = FileVersionInfo.GetVersionInfo(Assembly.GetCallingAssembly().Location).FileVersion;

                // Without a_binaryVersion, the file version of the assembly that first called this
                // constructor is used. It is cached for all later instances.
                if (FileVersionInfo.GetVersionInfo(FilePath).FileVersion == (a_binaryVersion ?? m_currentVersion))
                    createFile = false;
                else
                    File.Delete(FilePath);
            }

            if (createFile)
            {
                File.WriteAllBytes(FilePath, a_binary());

                // Companion files are written only together with a new main file; when the main
                // file is reused they are not checked.
                if (a_companionFiles != null)
                {
                    foreach (var a_companionFile in a_companionFiles)
                    {
                        string companionName = Path.Combine(tempDirectory, a_companionFile.Item1);
                        if (File.Exists(companionName))
                            File.Delete(companionName);

                        File.WriteAllBytes(companionName, a_companionFile.Item2());
                    }
                }
            }
        }

        private static string m_currentVersion;

        /// <summary>
        /// Path and file name of physical temporary file associated with this <see cref="TempFile"/> instance.
        /// </summary>
        public string FilePath { get; }

        private static string GetTemporaryDirectory(string a_tempSubFolderName = null)
        {
            if (string.IsNullOrWhiteSpace(a_tempSubFolderName))
                a_tempSubFolderName = Guid.NewGuid().ToString();

            string tempDirectory = Path.Combine(Path.GetTempPath(), a_tempSubFolderName);
            if (!Directory.Exists(tempDirectory))
                Directory.CreateDirectory(tempDirectory);

            return tempDirectory;
        }
    }
}

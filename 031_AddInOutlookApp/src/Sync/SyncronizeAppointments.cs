/*
 * Gatekeeper for a client-side appointment sync. It rejects overlapping calls, then checks in turn
 * for a running forms registration, for server-side sync on automatic runs, and for licensing.
 * Only then does it record a sync request in the user's registry and hand off to the sync
 * component taken from the dependency container.
 */
using CALBEREL.AddIn.Common;
using CALBEREL.GetClientSettings.Atlas;
using CALBEREL.GetUMSettings.Atlas;
using Microsoft.Win32;
using System;

namespace AddinOutlookApp.Sync
{
    internal class SyncronizeAppointments
    {
        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;
        readonly IsOLFormsRegistrationRunning m_isOlFormsRegistrationRunning;
        readonly object m_sync = new object();

        bool m_isSyncRunning;
        bool m_isOlFormsRunning;

        public SyncronizeAppointments()
        {
            m_isOlFormsRegistrationRunning = new IsOLFormsRegistrationRunning();
            m_isOlFormsRegistrationRunning.Out_Log_Debug += (x) => this.Out_Log_Debug?.Invoke(x);
            m_isOlFormsRegistrationRunning.Out_Log_Error += (x) => this.Out_Log_Error?.Invoke(x);
            // Keeps the last value reported through Out_IsRunning; In_Execute reads it right after
            // asking the checker to run.
            m_isOlFormsRegistrationRunning.Out_IsRunning += (x) => m_isOlFormsRunning = x;
        }

        public void In_Execute(bool a_showUi)
        {
            // Only one In_Execute proceeds at a time; a concurrent call sees the flag and returns
            // instead of waiting.
            lock (m_sync)
            {
                this.Out_Log_Debug?.Invoke($"{LogPrefix} _isSyncRunning = {m_isSyncRunning}");
                if (m_isSyncRunning)
                {
                    return;
                }
                m_isSyncRunning = true;
            }

            try
            {
                m_isOlFormsRegistrationRunning.In_Execute();

                if (m_isOlFormsRunning)
                {
                    this.Out_Log_Error?.Invoke($"{LogPrefix} OLFormsRegistration running - cancel syncronization.");
                    return;
                }

                // Only automatic runs give way to server-side sync: In_Execute(false) with
                // SyncServerSided true stops here, while In_Execute(true) continues.
                if (IsAutomaticSync(a_showUi) && SyncModule.SyncServerSided)
                {
                    this.Out_Log_Debug?.Invoke($"{LogPrefix} ServerSideSync is enabled - cancel syncronization.");
                    return;
                }

                if (!AccessCheck.AllowCalendarSyncUsage())
                {
                    this.Out_Log_Debug?.Invoke($"{LogPrefix} Clientside sync is not allowed due license or feature restrictions - cancel syncronization.");
                    return;
                }

                // Registry write failures are logged inside the method, so the sync still starts.
                SetCalendarSyncRequest();

                var syncOLAppointments = AddinModule.CurrentInstance.DI.GetSyncOLAppointments();
                syncOLAppointments.In_StartSync(a_showUi);
            }
            catch (Exception ex)
            {
                this.Out_Log_Error?.Invoke($"{LogPrefix}.In_Execute {ex}");
            }
            finally
            {
                // Cleared on every exit path, including the early returns above, so later calls
                // are not blocked.
                lock (m_sync)
                {
                    m_isSyncRunning = false;
                }
            }
        }

        private void SetCalendarSyncRequest()
        {
            RegistryKey key = null;
            try
            {
                this.Out_Log_Debug?.Invoke($"{LogPrefix} Set CalendarSyncRequested.");

                key = Registry.CurrentUser.CreateSubKey(@"Software\CALBEREL\XPhone50\UserPresence\Outlook");
                // RegistryKey.SetValue stores a bool value in its string form.
                key?.SetValue("CalendarSyncRequested", true);
            }
            catch (Exception exception)
            {
                this.Out_Log_Error?.Invoke($"{LogPrefix} Exception: {exception}");
            }
            finally
            {
                key?.Close();
            }
        }

        static bool IsAutomaticSync(bool a_showUi)
        {
            return !a_showUi;
        }

        public const string LogPrefix = "AddinOutlookApp.Sync.SyncronizeAppointments";
    }
}

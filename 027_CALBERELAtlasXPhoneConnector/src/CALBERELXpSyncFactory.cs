/*
 * Creates a groupware sync COM object from its ProgID and exposes one sync run as a Task<int>. A
 * string or enum value selects the ProgID. StartGroupWareSyncAsync creates the object, subscribes
 * a GroupwareSyncTask to its events, then starts the sync and returns the task. The task completes
 * when the object raises OnStopped, or faults if Start returns false.
 */
using System;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.XPhoneConnector
{
    public static class CALBERELXpSyncFactory
    {
        public static IC4BGroupWareSync CreateGroupWareSync(EnCALBERELGroupWareSync a_type)
        {
            string syncType;

            switch (a_type)
            {
                case EnCALBERELGroupWareSync.Outlook:
                    syncType = "XpSyncOutlook.CAppSync";
                    break;

                case EnCALBERELGroupWareSync.Notes:
                    syncType = "XpSyncNotes.CAppSync";
                    break;

                default:
                    // Auto has no ProgID here, so it is rejected like any unknown value.
                    throw new ArgumentOutOfRangeException(nameof(a_type));
            }

            // Passing true makes GetTypeFromProgID throw for an unregistered ProgID, so the null
            // check below only catches CreateInstance returning null.
            var result = (IC4BGroupWareSync)Activator.CreateInstance(Type.GetTypeFromProgID(syncType, true));
            if (result == null)
                throw new InvalidOperationException($"Failed creating COM-object {syncType}");

            return result;
        }

        public static EnCALBERELGroupWareSync GroupWareTypeFromString(string a_groupWareType)
        {
            if (string.IsNullOrWhiteSpace(a_groupWareType))
                throw new ArgumentNullException(nameof(a_groupWareType));

            // Matching is case-sensitive, so "OUTLOOK" throws; the full ProgIDs are accepted as
            // well.
            switch (a_groupWareType)
            {
                case "outlook":
                case "Outlook":
                case "XpSyncOutlook.CAppSync":
                    return EnCALBERELGroupWareSync.Outlook;

                case "notes":
                case "Notes":
                case "XpSyncNotes.CAppSync":
                    return EnCALBERELGroupWareSync.Notes;

                default:
                    throw new ArgumentOutOfRangeException(nameof(a_groupWareType));
            }
        }

        public static Task<int> StartGroupWareSyncAsync(string a_groupWareType, bool? a_showUI = null)
        {
            return StartGroupWareSyncAsync(GroupWareTypeFromString(a_groupWareType), a_showUI);
        }

        public static Task<int> StartGroupWareSyncAsync(EnCALBERELGroupWareSync a_type, bool? a_showUI = null)
        {
            var service = CreateGroupWareSync(a_type);
            // Subscribing before Start lets events raised while the sync is starting reach the
            // task.
            var groupwareSyncTask = new GroupwareSyncTask(service);

            var syncFlags = EnCALBERELGroupWareSyncFlags.Empty;
            // null maps to ShowExistingUI, true to ShowUI and false to NoUI.
            if (a_showUI.HasValue)
                syncFlags = a_showUI.Value ? EnCALBERELGroupWareSyncFlags.ShowUI : EnCALBERELGroupWareSyncFlags.NoUI;
            else
                syncFlags = EnCALBERELGroupWareSyncFlags.ShowExistingUI;

            // If a sync is already running, Start is skipped and the task waits for that run's
            // OnStopped.
            if (!service.IsStarted && !service.Start(syncFlags, null))
                groupwareSyncTask.OnStartFailed();

            return groupwareSyncTask.Task;
        }

        private class GroupwareSyncTask : TaskCompletionSource<int>, IC4BGroupWareSyncEvents
        {
            private readonly IC4BGroupWareSync m_service;
            /// <summary>
            /// Holds the cookie returned by Advise; 0 means unsubscribed, so Unadvise runs at most
            /// once.
            /// </summary>
            private int m_cookie;

            public GroupwareSyncTask(IC4BGroupWareSync a_service)
            {
                m_service = a_service;
                m_cookie = m_service.Advise(this);
            }

            public void OnStarted(EnCALBERELGroupWareSyncFlags a_flags, object a_options)
            {
            }

            public void OnStartFailed()
            {
                if (m_cookie != 0)
                {
                    try { m_service.Unadvise(m_cookie); }
                    catch { }
                    finally { m_cookie = 0; }
                }

                // TrySetException does nothing if the task has already completed.
                TrySetException(new InvalidOperationException("Failed starting the groupware sync"));
            }

            /// <summary>
            /// The result is the sum of the three counts, for example 3 new, 2 changed and 1
            /// deleted give 6. SetResult throws if the task has already completed.
            /// </summary>
            public void OnStopped(int a_nNewAppointments, int a_nChangedAppointments, int a_nDeletedAppointments, object a_options)
            {
                if (m_cookie != 0)
                {
                    try { m_service.Unadvise(m_cookie); }
                    catch { }
                    finally { m_cookie = 0; }
                }

                // Result
                SetResult(a_nNewAppointments + a_nChangedAppointments + a_nDeletedAppointments);
            }
        }
    }
}

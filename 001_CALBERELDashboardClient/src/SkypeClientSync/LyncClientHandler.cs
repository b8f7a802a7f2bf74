/*
 * Watches the local Lync client and tells subscribers when communication with it is lost and when
 * it resumes. TryGetLyncClient is the shared entry point: if the client is missing or not signed
 * in, it starts a 5-second repeating watchdog timer, stops the presence synchronizer and raises
 * the lost event. Only the call that creates the timer reports the loss, so repeated failures stay
 * silent. Each timer tick retries the client, and once it is SignedIn the timer is disposed and
 * the resumed event is raised. All access to the timer field goes through one lock object.
 */
using System;
using System.Timers;
using CALBEREL.Dashboard.SkypeClientSync;
using Microsoft.Lync.Model;

namespace CALBEREL.Dashboard.Client.SkypeClientSync
{
    using static CALBEREL.Dashboard.Log;
    public class LyncClientHandler : ILyncClientHandler
    {
        /// <summary>
        /// Null while no watchdog runs; non-null from a detected loss until the client is seen
        /// signed in again.
        /// </summary>
        private Timer m_lyncClientRestartListener;

        /// <summary>
        /// Needed because Elapsed runs on thread-pool threads while other calls may come from the
        /// UI thread.
        /// </summary>
        private readonly object m_lyncClientRestartListenerSync = new object();

        private readonly LyncPresenceSynchronizer m_lyncPresenceSynchronizer;

        public event EventHandler<LyncCommunicationLostEventArgs> OnLyncCommunicationLost;

        public event EventHandler<EventArgs> OnLyncCommunicationResumed;

        public LyncClientHandler(LyncPresenceSynchronizer a_lyncPresenceSynchronizer)
        {
            m_lyncPresenceSynchronizer = a_lyncPresenceSynchronizer;
        }

        /// <summary>
        /// A false result may already have started the watchdog, as a side effect of
        /// TryGetLyncClient.
        /// </summary>
        public bool StartListening()
        {
            LyncClient lyncClient;
            if (!TryGetLyncClient(out lyncClient))
            {
                return false;
            }

            lyncClient.ClientDisconnected += LyncClient_ClientDisconnected;
            return true;
        }

        public bool StopListening()
        {
            LyncClient lyncClient;
            if (!TryGetLyncClient(out lyncClient))
            {
                return false;
            }

            lyncClient.ClientDisconnected -= LyncClient_ClientDisconnected;

            return true;
        }

        /// <summary>
        /// Returns true whenever GetClient succeeds, even for a client that is not signed in; in
        /// that case the not-signed-in path has already started the watchdog.
        /// </summary>
        public bool TryGetLyncClient(out LyncClient a_lyncClient)
        {
            a_lyncClient = null;
            try
            {
                a_lyncClient = LyncClient.GetClient(false);

                HandleLyncClientNotSignedIn(a_lyncClient);

                return true;
            }
            catch (ClientNotFoundException ex)
            {
                // A false result means a watchdog already exists, so this loss has already been
                // reported and nothing is raised again.
                if (InitAndStartWatchDog())
                {
                    m_lyncPresenceSynchronizer.Stop(true);
                    RaiseOnLyncCommunicationLost(new LyncCommunicationLostEventArgs(
                        "ClientNotFoundException"));
                    Common.ERROR(ex);
                }
            }
            catch (Exception e)
            {
                // Other failures are only logged; no watchdog starts and no event is raised.
                Common.ERROR(e);
            }

            return false;
        }

        /// <summary>
        /// Returns true only to the caller that creates the timer. AutoReset with a 5000 ms
        /// interval makes it fire every 5 seconds until it is stopped.
        /// </summary>
        private bool InitAndStartWatchDog()
        {
            lock (m_lyncClientRestartListenerSync)
            {
                if (m_lyncClientRestartListener != null)
                {
                    return false;
                }

                m_lyncClientRestartListener = new Timer { Interval = 5000, AutoReset = true };
                m_lyncClientRestartListener.Elapsed += LyncClientRestartListener_Elapsed;
                m_lyncClientRestartListener.Start();

                return true;
            }
        }

        /// <summary>
        /// Expects the timer to exist. A null field would throw here, which StopListeningAndNotify
        /// catches and logs.
        /// </summary>
        private void DeinitAndStopWatchDog()
        {
            lock (m_lyncClientRestartListenerSync)
            {
                m_lyncClientRestartListener.Stop();
                m_lyncClientRestartListener.Dispose();
                m_lyncClientRestartListener = null;
            }
        }

        /// <summary>
        /// An Invalid state is handled synchronously on the WPF dispatcher thread, other
        /// non-SignedIn states on the calling thread. SignedIn does nothing.
        /// </summary>
        private void HandleLyncClientNotSignedIn(LyncClient a_lyncClient)
        {
            if (a_lyncClient.State == ClientState.Invalid)
            {
                Common.INFO(string.Format("Lync state invalid."));

                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    OnLyncClientNotSignedIn(a_lyncClient.State);
                }));
                return;
            }

            if (a_lyncClient.State != ClientState.SignedIn)
            {
                OnLyncClientNotSignedIn(a_lyncClient.State);
            }
        }

        private void OnLyncClientNotSignedIn(ClientState a_lyncClientState)
        {
            if (InitAndStartWatchDog())
            {
                m_lyncPresenceSynchronizer.Stop(true);

                const string reason = "Lync not signed in.";
                RaiseOnLyncCommunicationLost(new LyncCommunicationLostEventArgs(reason));
                Common.INFO(reason);
            }
        }

        private void StopListeningAndNotify()
        {
            try
            {
                Common.TRACE("Lync client restarted. ");
                DeinitAndStopWatchDog();
                RaiseOnLyncCommunicationResumed(new EventArgs());
            }
            catch (Exception e)
            {
                Common.ERROR(e);
            }
        }

        private void RaiseOnLyncCommunicationResumed(EventArgs a_eventArgs)
        {
            Common.TRACE("Lync client communication resumed.");
            OnLyncCommunicationResumed?.Invoke(this, a_eventArgs);
        }

        private void RaiseOnLyncCommunicationLost(LyncCommunicationLostEventArgs a_eventArgs)
        {
            Common.TRACE("Lync client communication lost.");
            OnLyncCommunicationLost?.Invoke(this, a_eventArgs);
        }

        /// <summary>
        /// During a tick, TryGetLyncClient may take the not-signed-in path again, but
        /// InitAndStartWatchDog then returns false because the timer exists, so no duplicate lost
        /// event follows.
        /// </summary>
        private void LyncClientRestartListener_Elapsed(object a_sender, ElapsedEventArgs a_e)
        {
            try
            {
                LyncClient lyncClient;
                if (!TryGetLyncClient(out lyncClient))
                {
                    return;
                }

                // States other than Invalid and SignedIn leave the timer running, so the check
                // repeats 5 seconds later.
                switch (lyncClient.State)
                {
                    case ClientState.Invalid:
                        // Pauses ticks while the state is rechecked on the UI thread, so
                        // overlapping checks cannot pile up. The timer is restarted if the client
                        // is still not signed in.
                        lock (m_lyncClientRestartListenerSync)
                        {
                            m_lyncClientRestartListener.Stop();
                        }

                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            if (ClientState.SignedIn == lyncClient.State)
                            {
                                StopListeningAndNotify();
                                return;
                            }

                            lock (m_lyncClientRestartListenerSync)
                            {
                                m_lyncClientRestartListener.Start();
                            }
                        }));
                        break;

                    case ClientState.SignedIn:
                        StopListeningAndNotify();
                        break;
                }
            }
            catch (Exception e)
            {
                Common.ERROR(e);
            }
        }

        /// <summary>
        /// Unlike TryGetLyncClient, this handler raises the lost event even when a watchdog is
        /// already running.
        /// </summary>
        private void LyncClient_ClientDisconnected(object a_sender, EventArgs a_e)
        {
            try
            {
                m_lyncPresenceSynchronizer.Stop(true);
                InitAndStartWatchDog();
                const string reason = "Lync client disconnected. ";
                Common.TRACE(reason);
                RaiseOnLyncCommunicationLost(new LyncCommunicationLostEventArgs(reason));
            }
            catch (Exception e)
            {
                Common.ERROR(e);
            }
        }
    }
}

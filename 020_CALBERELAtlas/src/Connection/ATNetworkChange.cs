/*
 * Relays operating-system notifications about network address changes, network availability and
 * power mode changes to this object's own events. The constructor queues the subscription to the
 * static NetworkChange and SystemEvents events on the thread pool, and Dispose queues the matching
 * unsubscription, so neither call blocks its caller. Each incoming notification is raised again on
 * its own thread-pool work item. Subscribers therefore run off the system's notification thread,
 * and any exception a subscriber throws is swallowed.
 */
using Microsoft.Win32;
using System;
using System.Net.NetworkInformation;
using System.Threading;

namespace CALBEREL.Atlas.Connection
{
    internal sealed class ATNetworkChange : IDisposable
    {
        public event EventHandler NetworkAvailabilityChanged;

        public event NetworkAddressChangedEventHandler NetworkAddressChanged;

        public event PowerModeChangedEventHandler PowerModeChanged;

        public ATNetworkChange()
        {
            // Alternativ or Extended-Handling for windows-systems.
            // Overhead & Async/Threads, because the higher time-consuming of winAPI-calls
            Register();
        }

        private void Register()
        {
            // Runs on a worker thread. A failure to subscribe is caught and ignored, which leaves
            // the instance silent instead of throwing from the constructor.
            ThreadPool.QueueUserWorkItem((a_state) =>
            {
                try
                {
                    NetworkChange.NetworkAddressChanged += NetworkChangeOnNetworkAddressChanged;
                    NetworkChange.NetworkAvailabilityChanged += NetworkChangeOnNetworkAvailabilityChanged;
                    SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
                }
                catch (Exception)
                {
                }
            }
            );
        }

        private void Unregister()
        {
            // Removes the same three handlers that Register added. Because the removal is queued,
            // it takes effect at some point after Dispose has returned.
            ThreadPool.QueueUserWorkItem((a_state) =>
            {
                try
                {
                    NetworkChange.NetworkAddressChanged -= NetworkChangeOnNetworkAddressChanged;
                    NetworkChange.NetworkAvailabilityChanged -= NetworkChangeOnNetworkAvailabilityChanged;
                    SystemEvents.PowerModeChanged -= SystemEvents_PowerModeChanged;
                }
                catch (Exception)
                {
                }
            }
            );
        }

        private void NetworkChangeOnNetworkAvailabilityChanged(object a_sender, NetworkAvailabilityEventArgs a_args)
        {
            RaiseNetworkAvailabilityChanged(a_args);
        }

        private void NetworkChangeOnNetworkAddressChanged(object a_sender, EventArgs a_args)
        {
            RaiseNetworkAddressChanged(a_args);
        }

        private void SystemEvents_PowerModeChanged(object a_sender, PowerModeChangedEventArgs a_args)
        {
            RaisePowerModeChanged(a_args);
        }

        private void RaiseNetworkAvailabilityChanged(NetworkAvailabilityEventArgs a_args)
        {
            ThreadPool.QueueUserWorkItem((a_state) =>
            {
                try
                {
                    // Copying the delegate to a local before the null check means a concurrent
                    // unsubscribe cannot leave it null between the check and the call.
                    EventHandler changed = NetworkAvailabilityChanged;
                    if (changed != null)
                    {
                        // The sender passed on is this relay, not the system event source.
                        changed(this, a_args);
                    }
                }
                catch (Exception)
                {
                }
            });
        }

        private void RaiseNetworkAddressChanged(EventArgs a_args)
        {
            ThreadPool.QueueUserWorkItem((a_state) =>
            {
                try
                {
                    NetworkAddressChangedEventHandler changed = NetworkAddressChanged;
                    if (changed != null)
                    {
                        changed(this, a_args);
                    }
                }
                catch (Exception)
                {
                }
            });
        }

        private void RaisePowerModeChanged(PowerModeChangedEventArgs a_args)
        {
            ThreadPool.QueueUserWorkItem((a_state) =>
            {
                try
                {
                    PowerModeChangedEventHandler changed = PowerModeChanged;
                    if (changed != null)
                    {
                        changed(this, a_args);
                    }
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// Dispose only unsubscribes. Notifications already queued on the thread pool can still
        /// reach subscribers afterwards.
        /// </summary>
        public void Dispose()
        {
            Unregister();
        }
    }
}

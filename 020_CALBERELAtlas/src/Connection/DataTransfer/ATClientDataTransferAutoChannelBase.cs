/*
 * Runs stream downloads and uploads over a WCF channel that opens on demand and closes after an
 * idle period. Each transfer is queued on a concurrency-limited task scheduler. Its worker
 * increments a counter under m_sync, opens or reuses the channel, transfers, then decrements. When
 * the counter reaches zero, a one-shot timer is armed; if no transfer is running when it fires,
 * the channel is torn down. A failed connect delays the next attempt until 30 seconds after the
 * failure.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Schedulers;

namespace CALBEREL.Atlas.Connection.DataTransfer
{
    internal class ATClientDataTransferAutoChannelBase : IDisposable
    {
        /// <summary>
        /// Minimum gap between a failed channel creation and the next attempt, enforced by sleeping
        /// in InitWcfIfRequired.
        /// </summary>
        private static readonly TimeSpan s_timeBetweenFailedReconnects = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Not readonly because SetMaxConcurrencyTransfers replaces it.
        /// </summary>
        private LimitedConcurrencyLevelTaskScheduler m_taskScheduler;
        private readonly TaskFactory m_taskFactory;

        /// <summary>
        /// Number of transfers between CheckAndOpenChannel and CheckAndCloseChannel. Guarded by
        /// m_sync; the close timer only tears down when it is zero.
        /// </summary>
        private int m_currentExecutingThreads;
        /// <summary>
        /// Item1 is the channel factory and Item2 the channel used for calls. The timer callback
        /// sets this to null once the channel is closed for idleness.
        /// </summary>
        private Tuple<ChannelFactory<IATDataTransferContract>, IATDataTransferContract> m_wcfData;
        private readonly IATClientDataTransferChannelFactory m_connectorDataTransferChannelFactory;
        private Timer m_closeChannelTimer;
        private readonly object m_sync = new object();
        private TimeSpan m_idleTimeSpan;
        /// <summary>
        /// MinValue means no recent failure: MinValue plus 30 seconds lies far in the past, so no
        /// wait happens.
        /// </summary>
        private DateTime m_lastFailedConnectionTime = DateTime.MinValue;

        protected CancellationTokenSource CancellationTokenSource { get; private set; }

        internal ATClientDataTransferAutoChannelBase(IATClientDataTransferChannelFactory a_connectorDataTransferChannelFactory, int a_maxConcurrencyTransfers, TimeSpan a_idleTimeSpan)
        {
            m_connectorDataTransferChannelFactory = a_connectorDataTransferChannelFactory;
            m_idleTimeSpan = a_idleTimeSpan;

            m_taskScheduler = new LimitedConcurrencyLevelTaskScheduler(a_maxConcurrencyTransfers);
            // HideScheduler makes code inside a transfer see the default scheduler as current.
            // Tasks it starts therefore do not take slots of the limited scheduler.
            m_taskFactory = new TaskFactory(CancellationToken.None, TaskCreationOptions.HideScheduler, TaskContinuationOptions.HideScheduler, m_taskScheduler);

            CancellationTokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Only later QueueTask calls use the new scheduler; tasks already queued finish on the old
        /// one. An unchanged limit returns early and keeps the existing scheduler.
        /// </summary>
        internal void SetMaxConcurrencyTransfers(int a_maxConcurrencyTransfers)
        {
            if (m_taskScheduler.MaximumConcurrencyLevel == a_maxConcurrencyTransfers) return;
            m_taskScheduler = new LimitedConcurrencyLevelTaskScheduler(a_maxConcurrencyTransfers);
        }

        /// <summary>
        /// The callback receives the channel's stream and, as third argument, the DownloadTask
        /// itself. Delegate contravariance lets the object-typed parameter accept a TransferTask.
        /// </summary>
        protected Task DownloadStreamAsync(ATDataUri a_dataUri, Action<ATDataUri, Stream, object> a_downloadAction)
        {
            var downloadTask = new DownloadTask
            {
                DataUri = a_dataUri,
                HandleDownload = a_downloadAction
            };
            return QueueTask(downloadTask);
        }

        /// <summary>
        /// The factory receives the URI and the UploadTask itself. The stream it returns is
        /// disposed after the upload.
        /// </summary>
        protected Task UploadStreamAsync(ATDataUri a_dataUri, Func<ATDataUri, object, Stream> a_createUploadStream)
        {
            var uploadTask = new UploadTask
            {
                DataUri = a_dataUri,
                CreateUploadStream = a_createUploadStream,
            };
            return QueueTask(uploadTask);
        }

        protected Task QueueTask(TransferTask a_transferTask)
        {
            // The scheduler is passed explicitly, so the current m_taskScheduler is used rather
            // than the one the factory was built with. An exception in TryDoWork faults the
            // returned task.
            return m_taskFactory.StartNew(() => { TryDoWork(a_transferTask); }, CancellationToken.None, TaskCreationOptions.HideScheduler, m_taskScheduler);
        }

        /// <summary>
        /// The finally always decrements, also when opening the channel throws after the counter
        /// was incremented. The count therefore stays balanced.
        /// </summary>
        private void TryDoWork(TransferTask a_transferTask)
        {
            AtlasCltLog.Connection.TRACE("Start: {0}", new object[] { a_transferTask.DataUri.ToString() });

            try
            {
                CheckAndOpenChannel();
                DoWork(a_transferTask);
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.TRACE(ex);
                throw;
            }
            finally
            {
                CheckAndCloseChannel();
            }
        }

        /// <summary>
        /// Dispatches on the runtime type; a TransferTask that is neither a download nor an upload
        /// does nothing and returns normally.
        /// </summary>
        private void DoWork(TransferTask a_transferTask)
        {
            {
                var downloadTask = a_transferTask as DownloadTask;
                if (downloadTask != null)
                {
                    // The returned stream goes to HandleDownload and is not disposed in this
                    // method.
                    var stream = m_wcfData.Item2.Download(downloadTask.DataUri);
                    downloadTask.HandleDownload(downloadTask.DataUri, stream, downloadTask);
                    return;
                }
            }

            {
                var uploadTask = a_transferTask as UploadTask;
                if (uploadTask != null)
                {
                    // Finished progress is raised before the using block disposes the stream.
                    using (var uploadStream = uploadTask.CreateUploadStream(uploadTask.DataUri, uploadTask))
                    {
                        var uploadData = new ATUploadStreamData
                        {
                            DataUri = uploadTask.DataUri,
                            Data = uploadStream
                        };
                        m_wcfData.Item2.Upload(uploadData);

                        ATUploadProgressStream.RaiseFinishedProgressInfo(uploadStream);
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Incrementing before opening, inside the same lock the timer callback uses, stops an idle
        /// close from running while this transfer starts. Channel creation also runs inside the
        /// lock, so concurrent transfers wait here during a reconnect delay of up to 30 seconds.
        /// </summary>
        private void CheckAndOpenChannel()
        {
            lock (m_sync)
            {
                m_currentExecutingThreads++;

                StopCloseTimer();
                InitWcfIfRequired();
            }
        }

        private void CheckAndCloseChannel()
        {
            lock (m_sync)
            {
                m_currentExecutingThreads--;
                // Only the last finishing transfer arms the idle timer.
                if (m_currentExecutingThreads == 0)
                {
                    StartCloseTimer();
                }
            }
        }

        private void StartCloseTimer()
        {
            lock (m_sync)
            {
                // Created disarmed on first use; Change then arms it to fire once after
                // m_idleTimeSpan, with an infinite period.
                if (m_closeChannelTimer == null)
                    m_closeChannelTimer = new Timer(CallbackCloseChannelTimer, null, Timeout.Infinite, Timeout.Infinite);
                m_closeChannelTimer.Change(m_idleTimeSpan, Timeout.InfiniteTimeSpan);
            }
        }

        private void CallbackCloseChannelTimer(object a_state)
        {
            Tuple<ChannelFactory<IATDataTransferContract>, IATDataTransferContract> oldWcfData = null;
            lock (m_sync)
            {
                // Re-checked because a transfer may start after the timer fired but before this
                // lock was taken. The channel is detached under the lock and closed outside it,
                // keeping the lock short.
                if (m_currentExecutingThreads == 0)
                {
                    oldWcfData = m_wcfData;
                    m_wcfData = null;
                }
            }

            if (oldWcfData != null)
                DeinitWcf(oldWcfData);
        }

        private void StopCloseTimer()
        {
            lock (m_sync)
            {
                if (m_closeChannelTimer != null)
                {
                    m_closeChannelTimer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
                }
            }
        }

        private void InitWcfIfRequired()
        {
            // Called for every transfer, even when the channel is still alive.
            m_connectorDataTransferChannelFactory.CheckSignalChannelConnection();

            if (!IsAlive())
            {
                try
                {
                    // Example: a failure at 12:00:00 and a transfer at 12:00:10 sleep 20 seconds;
                    // a transfer at 12:00:40 does not wait.
                    if ((m_lastFailedConnectionTime + s_timeBetweenFailedReconnects) > DateTime.UtcNow)
                    {
                        var waitTimeSpan = (m_lastFailedConnectionTime + s_timeBetweenFailedReconnects) - DateTime.UtcNow;

                        if (waitTimeSpan.TotalMilliseconds > 0)
                        {
                            // Caps the wait at 30 seconds, which only matters if the UTC clock
                            // moved backwards since the failure.
                            if (waitTimeSpan.TotalMilliseconds > s_timeBetweenFailedReconnects.TotalMilliseconds)
                                waitTimeSpan = s_timeBetweenFailedReconnects;

                            Thread.Sleep(waitTimeSpan);
                        }
                    }

                    m_wcfData = m_connectorDataTransferChannelFactory.CreateWcfChannel();
                    m_lastFailedConnectionTime = DateTime.MinValue;
                }
                catch (Exception)
                {
                    // Records the failure time for the next attempt, then rethrows so the transfer
                    // task faults.
                    m_lastFailedConnectionTime = DateTime.UtcNow;
                    throw;
                }
            }
        }

        private bool IsAlive()
        {
            try
            {
                // A throwing liveness check counts as not alive, which leads to a new channel.
                return (m_wcfData != null) && (m_wcfData.Item2.IsAlive());
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.TRACE(ex);
                return false;
            }
        }

        /// <summary>
        /// An opened factory gets a graceful Close with a 30-second timeout, and any other state is
        /// aborted. Exceptions are logged and not rethrown.
        /// </summary>
        private void DeinitWcf(Tuple<ChannelFactory<IATDataTransferContract>, IATDataTransferContract> a_wcfData)
        {
            try
            {
                // close the client
                if (a_wcfData.Item1.State == CommunicationState.Opened)
                {
                    a_wcfData.Item1.Close(TimeSpan.FromSeconds(30));
                }
                else
                {
                    a_wcfData.Item1.Abort();
                }
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.TRACE(ex);
            }
        }

        public virtual void Close()
        {
            Dispose();
        }

        /// <summary>
        /// Cancels the shared token source, which derived classes read. The timer is disarmed
        /// before disposal so it cannot fire afterwards.
        /// </summary>
        public void Dispose()
        {
            try
            {
                CancellationTokenSource.Cancel();

                if (m_closeChannelTimer != null)
                {
                    m_closeChannelTimer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
                    m_closeChannelTimer.Dispose();
                    m_closeChannelTimer = null;
                }

                DeinitWcf(m_wcfData);
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.TRACE(ex);
            }
        }

        public class TransferTask
        {
            public ATDataUri DataUri { get; set; }
            public object State { get; set; }
        }
        public class DownloadTask : TransferTask
        {
            public Action<ATDataUri, Stream, TransferTask> HandleDownload { get; set; }
        }
        public class UploadTask : TransferTask
        {
            public Func<ATDataUri, TransferTask, Stream> CreateUploadStream { get; set; }
        }
    }
}

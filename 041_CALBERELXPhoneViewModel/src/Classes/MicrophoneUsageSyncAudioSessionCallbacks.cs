namespace CALBEREL.XPhone.ViewModel.Classes
{
    using System;
    using System.Threading.Tasks;
    using Atlas;
    using Atlas.TPL;
    using Extensions;
    using NAudio.CoreAudioApi;
    using NAudio.CoreAudioApi.Interfaces;

    /// <summary>
    /// Represents the concurrency-protected, asynchronous, TPL-task-based callback 
    /// handling for micophone device audio sessions, of MicrophoneUsageSync instances.
    /// </summary>
    public sealed class MicrophoneUsageSyncAudioSessionCallbacks : IAudioSessionEventsHandler, IDisposable
    {
        #region Fields

        /// <summary>
        /// Read and released under m_asyncLock by the handlers. Cleared only by Dispose(bool), so
        /// the handlers leave the reference in place after releasing it.
        /// </summary>
        private AudioSessionControl m_audioSessionControl;
        /// <summary>
        /// Set only at the end of Dispose(bool). The handlers read it before taking the lock.
        /// </summary>
        private bool m_disposed;
        /// <summary>
        /// Serializes both handlers so a status refresh and a session release never interleave. The
        /// helper that releases the session also disposes this lock, so it is released after the
        /// first expiry or disconnect.
        /// </summary>
        private readonly ATAsyncLock m_asyncLock = new ATAsyncLock();

        #endregion
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MicrophoneUsageSyncAudioSessionCallbacks"/> class.
        /// </summary>
        /// <param name="a_audioSessionControl">
        ///   <para>
        ///     The <see cref="AudioSessionControl"/> instance of the 'given' 
        ///     <see cref="MicrophoneUsageSync"/> instance.
        ///   </para>
        /// </param>
        public MicrophoneUsageSyncAudioSessionCallbacks(AudioSessionControl a_audioSessionControl)
        {
            // May be null. Every release goes through the null-tolerant helper.
            m_audioSessionControl = a_audioSessionControl;
        }

        #endregion
        #region [Public] Destructors/Finalizers

        /// <summary>
        /// Finalizes an instance of the <see cref="MicrophoneUsageSyncAudioSessionCallbacks"/> class.
        /// </summary>
        ~MicrophoneUsageSyncAudioSessionCallbacks()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }

        #endregion
        #region [Interface] IAudioSessionEventsHandler Implementation
        #region Event Handlers

        /// <summary>
        /// Called when the session's grouping parameter has changed.
        /// </summary>
        /// <param name="groupingId">The new grouping parameter</param>
        void IAudioSessionEventsHandler.OnGroupingParamChanged(ref Guid groupingId)
        {
            // Nothing to do...
        }

        /// <summary>
        /// Called when the channel volume has changed.
        /// </summary>
        /// <param name="channelCount">The new channel count.</param>
        /// <param name="newVolumes">The new volumes.</param>
        /// <param name="channelIndex">The index of the channel that has been changed.</param>
        void IAudioSessionEventsHandler.OnChannelVolumeChanged(uint channelCount, IntPtr newVolumes, uint channelIndex)
        {
            // Nothing to do...
        }

        /// <summary>
        /// Called when the display name has changed.
        /// </summary>
        /// <param name="displayName">New display name</param>
        void IAudioSessionEventsHandler.OnDisplayNameChanged(string displayName)
        {
            // Nothing to do...
        }

        /// <summary>
        /// Called when the icon path has changed.
        /// </summary>
        /// <param name="iconPath">New icon path</param>
        void IAudioSessionEventsHandler.OnIconPathChanged(string iconPath)
        {
            // Nothing to do...
        }

        /// <summary>
        /// Called when the volume level or muting state of the audio session has changed.
        /// </summary>
        /// <param name="volume">New volume level (0.0 to 1.0)</param>
        /// <param name="isMuted">A flag with the new mute state (true, if muted, otherwise false)</param>
        void IAudioSessionEventsHandler.OnVolumeChanged(float volume, bool isMuted)
        {
            // Nothing to do...
        }

        /// <summary>
        /// Called when the session state changed, due to the client application state changes.
        /// </summary>
        /// <param name="state">New state</param>
        async void IAudioSessionEventsHandler.OnStateChanged(AudioSessionState state)
        {
            // Concurrently safe execution of handling below...
            await this.HandleStateChanged(state);
        }

        /// <summary>
        /// Called when the session gets disconnected, due to client application state changes.
        /// </summary>
        /// <param name="disconnectReason">The reason why the session has been disconnected</param>
        async void IAudioSessionEventsHandler.OnSessionDisconnected(AudioSessionDisconnectReason disconnectReason)
        {
            // Concurrently safe execution of handling below...
            await this.HandleSessionDisconnected(disconnectReason);
        }

        #endregion
        #region Methods

        /// <summary>
        /// Handles the <see cref="IAudioSessionEventsHandler.OnStateChanged(AudioSessionState)"/> event 
        /// concurrently safely, ensuring exclusive synchronization execution.
        /// </summary>
        /// <returns>Task handling this event</returns>
        /// <param name="a_state">New state</param>
        private async Task HandleStateChanged(AudioSessionState a_state)
        {
            try
            {
                // Skips work once Dispose(bool) has completed. A callback queued just before that
                // point may still run.
                if (!this.m_disposed)
                {
                    // This force an execution of the entire 'inner thread's logic' on 
                    // a .NET threadpool thread
                    await Task.Run(
                        async () =>
                        {
                            // IMPORTANT: to provide concurrently safety (sync section) around 
                            //   -internal/related variables read/write access e.g. m_audioSessionControl 
                            using (await this.m_asyncLock.LockAsync().ContinueWithThreadPool())
                            {
                                MasterViewModel.Instance.Logger.TRACE($"MicrophoneUsageSync IAudioSessionEventsHandler.OnStateChanged" +
                                    $" of some observed AudioSession to {a_state}.");

                                // The refresh runs inside the lock and before any release, so
                                // every state change updates availability first.
                                await MicrophoneUsageSync.Instance.RefreshAppointmentStatus();

                                // Only the expired state releases the session. Active and inactive
                                // states keep it observed.
                                if (a_state == AudioSessionState.AudioSessionStateExpired)
                                {
                                    // Ensure next invocations to work on a valid state... 
                                    this.DisposeSafeWithSuppressFinalizeOnError(this.m_audioSessionControl);
                                }
                            }
                        });
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged rather than rethrown because the caller is an async void
                // event handler, where an escaping exception is not observed by any caller and can
                // end the process.
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Handles the <see cref="IAudioSessionEventsHandler.OnSessionDisconnected(AudioSessionDisconnectReason)"/>
        /// event concurrently safely, ensuring exclusive synchronization execution.
        /// </summary>
        /// <returns>Task handling this event</returns>
        /// <param name="a_disconnectReason">The reason why the session has been disconnected</param>
        private async Task HandleSessionDisconnected(AudioSessionDisconnectReason a_disconnectReason)
        {
            try
            {
                if (!this.m_disposed)
                {
                    // This force an execution of the entire 'inner thread's logic' on 
                    // a .NET threadpool thread
                    await Task.Run(
                        async () =>
                        {
                            // IMPORTANT: to provide concurrently safety (sync section) around 
                            //   -internal/related variables read/write access e.g. m_audioSessionControl 
                            using (await this.m_asyncLock.LockAsync().ContinueWithThreadPool())
                            {
                                MasterViewModel.Instance.Logger.TRACE("MicrophoneUsageSync IAudioSessionEventsHandler.OnSessionDisconnected" +
                                    $" of some observed AudioSession reason: {a_disconnectReason}.");

                                // Unlike the state handler, a disconnect always releases the
                                // session, whatever the reason.
                                await MicrophoneUsageSync.Instance.RefreshAppointmentStatus();

                                // Ensure next invocations to work on a valid state... 
                                this.DisposeSafeWithSuppressFinalizeOnError(this.m_audioSessionControl);
                            }
                        });
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        #endregion
        #endregion
        #region [Public] {Methods}

        /// <summary>
        /// Disposes managed and unmanaged resources associated with the actual instance.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // Dispose(true) has already released the session, so the finalizer has nothing left to
            // do.
            GC.SuppressFinalize(this);
        }

        #endregion
        #region [Private] {Methods}

        /// <summary>
        /// Equivalent to <see cref="Dispose()"/>.
        /// </summary>
        /// <param name="disposing">
        /// <see langword="true"/> to release both managed and unmanaged resources; 
        /// <see langword="false"/> to release only unmanaged resources.
        /// </param>
        private void Dispose(bool disposing)
        {
            try
            {
                // Makes a second Dispose, or a finalizer run after Dispose, a no-op.
                if (!this.m_disposed)
                {
                    // The lock is touched only when called from Dispose(). During finalization it
                    // may already have been finalized.
                    if (disposing)
                    {
                        // Dispose managed instances here
                        this.m_asyncLock.Dispose();
                    } // else, finalizing

                    // Runs the release on a thread-pool thread and blocks until it finishes, so
                    // m_audioSessionControl is cleared only after the release attempt has
                    // returned.
                    Task.Run(() =>
                    {
                        this.DisposeSafeWithSuppressFinalizeOnError(this.m_audioSessionControl);
                    }).Wait();
                    // Clearing the field makes any later helper call skip the session.
                    this.m_audioSessionControl = null;

                    // Set last, so if anything above throws, the instance stays undisposed and a
                    // later Dispose or the finalizer tries again.
                    this.m_disposed = true;
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed because this also runs on the finalizer thread, where an
                // unhandled exception ends the process.
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Disposes the given <see cref="AudioSessionControl"/> safely
        /// [<see langword="try"/>-<see langword="catch"/>'ed] and afterwards the lock instance.
        /// </summary>
        /// <param name="a_toDispose">
        /// The <see cref="AudioSessionControl"/> to be disposed; may be <c>null</c>.
        /// </param>
        private void DisposeSafeWithSuppressFinalizeOnError(AudioSessionControl a_toDispose)
        {
            // The null-conditional call skips a session already cleared by Dispose(bool).
            try { a_toDispose?.Dispose(); }
            catch (Exception ex) 
            {
                if (a_toDispose != null)
                {
                    // Prevent the failed instance from being finalized
                    GC.SuppressFinalize(a_toDispose);
                }
                MasterViewModel.Instance.Logger.ERROR(ex); 
            }

            // Now dispose managed instances
            ATCSServices.SafeDispose(this.m_asyncLock);
        }
        #endregion
    }
}

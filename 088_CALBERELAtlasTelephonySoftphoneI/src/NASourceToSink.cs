/*
 * Passes every audio frame this source raises straight to an inner sink, linking capture to
 * render. A property observer on the root switches the capture or render device when its selection
 * changes and then retries auto-start. Dispose detaches the observer, stops and then destroys both
 * halves.
 */
using System;
using System.Threading.Tasks;
using VALMEBEX.IceLink;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
    public sealed class NASourceToSink : NASource, IDisposable {
        readonly ATPropertyObserver m_observer = ATPropertyObserver.Create();
        readonly NASink m_sink;
        bool m_autoStart;

        public NASourceToSink(SoftphoneIceLink a_root, AudioConfig a_config, bool a_autoStart = false) : base(a_root, a_config) {
            m_sink = new(a_root, a_config, false);
            m_autoStart = a_autoStart;
            // Each handler switches the device before calling AutoStart, so a start uses the new
            // device. A config change switches capture and sink first.
            m_observer.RegisterHandler<SoftphoneIceLink>(SoftphoneIceLink.SelectedAudioCaptureDeviceProperty, async (s, c) => {
                await ChangeDevice().ContinueWithThreadPool(false);
                await AutoStart().ContinueWithThreadPool(false);
            });
            m_observer.RegisterHandler<SoftphoneIceLink>(SoftphoneIceLink.SelectedAudioRenderDeviceProperty, async (s, c) => {
                await m_sink.ChangeDevice().ContinueWithThreadPool(false);
                await AutoStart().ContinueWithThreadPool(false);
            });
            m_observer.RegisterHandler<SoftphoneIceLink>(SoftphoneIceLink.UsedAudioDeviceConfigProperty, async (s, c) => {
                await ChangeDevice().ContinueWithThreadPool(false);
                await m_sink.ChangeDevice().ContinueWithThreadPool(false);
                await AutoStart().ContinueWithThreadPool(false);
            });
            m_observer.AddSource(a_root);
            // Not awaited. If a device is not yet active, the handlers above retry when a device
            // property changes.
            ATCSServices.Forget(AutoStart());
        }

        async Task AutoStart() {
            try {
                // Starts only when auto-start is on, audio is not already started, and both
                // capture and render devices are active. Errors are logged, not thrown.
                if (m_autoStart && !IsStarted && Root.ActiveCaptureDeviceObject is not null && Root.ActiveRenderDeviceObject is not null)
                    await Start().ToTask().ContinueWithThreadPool(false);
            } catch (Exception ex) {
                Log.ERROR(ex, a_level: ATLogLevel.Information);
            }
        }

        protected override void RaiseFrame(AudioFrame frame) {
            m_sink.ProcessFrame(frame);
        }

        public void Destroy() {
            // Cleared first so a handler still running cannot restart audio. Each Destroy is
            // wrapped, so the sink is still destroyed if the base throws.
            m_autoStart = false;
            try { base.Destroy(); } catch { }
            try { m_sink?.Destroy(); } catch { }
        }

        public void Dispose() {
            m_autoStart = false;
            // Detached before Stop so no device-change handler runs during teardown.
            m_observer.SafeDispose();
            try { Stop().WaitForPromise(); } catch { }
            Destroy();
        }
    }
}

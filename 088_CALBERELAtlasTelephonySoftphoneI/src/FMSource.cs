/*
 * Wraps an audio capture source so callers can switch devices, read stats, volume, voice activity
 * and an enable flag the same way whatever the source type. Construct picks a wrapper by the
 * source's runtime type and starts a capture and a render device switch, which it does not await.
 * The base class reads the capture device from the root and does nothing for render devices. The
 * NAudio wrapper hands each call to its NASource, and the DMO wrapper moves the voice capture
 * source to the root's active render device.
 */
namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
	using System;
	using System.Threading.Tasks;
	using VALMEBEX.IceLink;
    using NAudio.CoreAudioApi;
    using CALBEREL.Atlas.Log;

    public class FMAudioSource {

		#region Fields

		protected readonly SoftphoneIceLink Root;

		protected readonly IATLog Log;

		#endregion

		#region Constructors

		protected FMAudioSource(SoftphoneIceLink a_root, AudioSource a_source) {

			this.Root = a_root ?? throw new ArgumentNullException(nameof(a_root));

			this.Source = a_source ?? throw new ArgumentNullException(nameof(a_source));

			this.Log = Root.Log.Verify();
		}

		public AudioSource Source { get; }

		public static FMAudioSource Construct(SoftphoneIceLink a_root, AudioSource a_source) {

			if (a_root == null)
				throw new ArgumentNullException(nameof(a_root));
			
			if (a_source == null)
				throw new ArgumentNullException(nameof(a_source));
			
			FMAudioSource source = null;

			// NASource is checked first; any other type that is neither NASource nor a DMO voice
			// capture source gets the plain base wrapper.
			if (a_source is NASource)
				source = new FMAudioSourceNAudio(a_root, (NASource)a_source);
			else if (a_source is VALMEBEX.IceLink.Dmo.VoiceCaptureSource)
				source = new FMAudioSourceDmo(a_root, (VALMEBEX.IceLink.Dmo.VoiceCaptureSource)a_source);
			else
				source = new FMAudioSource(a_root, a_source);
			
			source.ChangeDevice().Forget();
			source.ChangeSinkDevice().Forget();
			
			return source;
		}

		#endregion

		#region AudioSource
		
		public virtual Tuple<long, long, long, long, long, long, int> SnapshotStats {
			
			// Sources without their own counters report the shared empty stats from NASource.
			get { return NASource.EmptyStats; }
		}

		public virtual float Volume {

			get { return (float)this.Source.Volume; }
			set { this.Source.Volume = value; }
		}

		public virtual async Task ChangeDevice() {

			try {
				var device = Root.ActiveCaptureDeviceObject;
				
				// With no active capture device, the current input is kept.
				if (device == null) return;

				var si = new SourceInput(device.GetDeviceID(), device.GetFriendlyName());

				await this.Source.ChangeInput(si).ToTask();
			}
			catch { }
		}

		public virtual Task ChangeSinkDevice() {
			
			// Already-completed task: the base source has no render device to follow.
			return Task.FromResult(false);
		}

		public virtual bool VoiceDetected => false;

		public virtual bool IsEnabled {

			// Always true, and the setter ignores the value.
			get { return true; }
			set { }
		}
		#endregion
	}

	public class FMAudioSourceNAudio : FMAudioSource {

		#region Fields

		private readonly NASource m_source;
		
		#endregion

		#region Constructors

		public FMAudioSourceNAudio(SoftphoneIceLink a_root, NASource a_source) : base(a_root, a_source) {
		
			m_source = a_source;
		}

		#endregion

		#region AudioSource

		public override Tuple<long, long, long, long, long, long, int> SnapshotStats {
			
			get { return m_source.SnapshotStats; }
		}

		public override float Volume {

			get { return m_source.Volume; }
			set { m_source.Volume = value; }
		}

		public override Task ChangeDevice() {

			// Device switching is left to NASource; ChangeSinkDevice keeps the base no-op.
			return m_source.ChangeDevice();
		}
		
		public override bool IsEnabled {

			get { return m_source.IsEnabled; }
			set { m_source.IsEnabled = value; }
		}

		#endregion
	}

	public class FMAudioSourceDmo : FMAudioSource {

		#region Fields

		private readonly VALMEBEX.IceLink.Dmo.VoiceCaptureSource m_source;

		private readonly DmoVoiceCaptureSource m_sourceDmo;

		#endregion

		#region Constructors

		public FMAudioSourceDmo(SoftphoneIceLink a_root, VALMEBEX.IceLink.Dmo.VoiceCaptureSource a_source) : base(a_root, a_source) {

			m_source = a_source;

			// Null when the source is not a DmoVoiceCaptureSource; then IsEnabled reads as true
			// and setting it has no effect.
			m_sourceDmo = a_source as DmoVoiceCaptureSource;
		}

		#endregion

		#region AudioSource

		public override async Task ChangeSinkDevice() {
			
			try {

				// Only the first tuple item, the device object, is used.
				var device = Root.ActiveRenderDeviceObject?.Item1;
	
				if (device == null) return;

				var so = new SinkOutput(device.GetDeviceID(), device.GetFriendlyName());

				// Skips the switch when the render device id already matches.
				if (so.Id == m_source.RenderDevice?.Id) return;
				
				// A running source is stopped, retargeted and started again; a source that is not
				// running is only retargeted.
				if (m_source.State == MediaSourceState.Started) {

					await m_source.Stop().ToTask();

					m_source.RenderDevice = so;

					await m_source.Start().ToTask();
				}
				else {
					
					m_source.RenderDevice = so;
				}
			}
			catch {}
		}

		public override bool VoiceDetected => m_source.VoiceDetected == VoiceState.Detected;

		public override bool IsEnabled {

			get { return m_sourceDmo?.IsEnabled ?? true; }
			set { if (m_sourceDmo != null) m_sourceDmo.IsEnabled = value; }
		}

		#endregion
	}

	public class DmoVoiceCaptureSource : VALMEBEX.IceLink.Dmo.VoiceCaptureSource {

		#region Fields

		private static int m_voiceFrameCount = 20;
		
		private int m_voiceDetected = 0;
		
		public bool IsEnabled { get; set; }

		#endregion

		#region Constructors

		public DmoVoiceCaptureSource(bool a_aec) : base(a_aec) {}

		#endregion

		#region VoiceCaptureSource

		protected override void RaiseFrame(AudioFrame frame) {

			// IsEnabled starts false, so frames are dropped until it is set to true.
			if (!this.IsEnabled) return;

			base.RaiseFrame(frame);
		}

		#endregion
	}
}

/*
 * Chooses and builds the echo canceller and the speaker-side output sink for a softphone root.
 * CreateProcessor uses the platform DMO canceller where it is supported, and otherwise a software
 * canceller sized to the NAudio buffering. CreateOutputMixerSink builds an NASink tied to the
 * root.
 */
namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
	using System;
	using VALMEBEX.IceLink;

	///<summary>
	/// A platform AEC context.
	///</summary>
	public class FMAecContext : AecContext {

		#region Fields

		private readonly SoftphoneIceLink Root;
		
		private static SoftphoneIceLink NextRoot;

		#endregion

		#region Constructors

		internal static FMAecContext Create(SoftphoneIceLink a_root) {

			if (a_root == null)
				throw new ArgumentNullException("a_root");
			
			// Stored statically so that a call made before this constructor's body has assigned
			// Root can still find a root.
			NextRoot = a_root;

			return new FMAecContext(a_root);
		}
		
		private FMAecContext(SoftphoneIceLink a_root) {

			if(a_root == null)
				throw new ArgumentNullException("a_root");

			Root = a_root;
		}
		
		#endregion

		#region AecContext

		protected override AecPipe CreateProcessor() {

			if (VALMEBEX.IceLink.Dmo.AecProcessor.IsSupported()) {

				return new VALMEBEX.IceLink.Dmo.AecProcessor();
			}
			else {

				var config = new AudioConfig(16000, 1);

				// The software canceller runs at 16 kHz mono, and its delay is the NASink buffer
				// delay plus the NASource buffer delay for that format.
				return new VALMEBEX.IceLink.AudioProcessing.AecProcessor(config, NASink.GetBufferDelay(config) + NASource.GetBufferDelay(config));
			}
		}
		
		protected override AudioSink CreateOutputMixerSink(AudioConfig config) {

			// Falls back to the root stored by Create when Root is still null.
			return new NASink(this.Root ?? NextRoot, config, false);
		}

		#endregion

		#region Properties

		internal NASink AudioSink {

			// Null when the output mixer sink is not an NASink.
			get { return this.OutputMixerSink as NASink; }
		}

		#endregion
	}
}

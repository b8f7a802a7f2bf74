/*
 * Turns compressed frames into I420 buffers through a native decoder, attaches each decoded buffer
 * to the frame and raises it, then asks upstream for a keyframe whenever the native decoder
 * reports that it needs one.
 */
namespace VALMEBEX.IceLink.Vpx
{
	public abstract class Decoder : VideoDecoder
	{
		private Native _Decoder;

		public abstract Codec Codec
		{
			get;
		}

		public bool NeedsKeyFrame
		{
			get
			{
				return _Decoder.NeedsKeyFrame;
			}
			private set
			{
				_Decoder.NeedsKeyFrame = value;
			}
		}

		public Decoder(VideoFormat inputFormat)
			: base(inputFormat, VideoFormat.I420)
		{
			_Decoder = new Native(false);
			_Decoder.Codec = this.Codec;
		}

        protected override void DoProcessFrame(VideoFrame frame, VideoBuffer inputBuffer)
		{
			base.DoProcessFrame(frame, inputBuffer);

			if (DelayDecode)
			{
				return;
			}

			VideoBuffer outputBuffer = _Decoder.Decode(inputBuffer, OutputFormat);
			if (outputBuffer != null)
			{
				frame.AddBuffer(outputBuffer);
				RaiseFrame(frame);
				outputBuffer.DataBuffer.Free();
			}

			// This is checked after every decode attempt, so a request goes out on each incoming
			// frame until the native flag clears.
			if (NeedsKeyFrame)
			{
				SendKeyFrameRequest(Label + " needs a keyframe.");
			}
		}

		protected override void DoDestroy()
		{
			_Decoder.Destroy();
			_Decoder = null;
		}
	}
}

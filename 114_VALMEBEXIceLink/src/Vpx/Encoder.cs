/*
 * Encodes planar video into compressed buffers through a native encoder. It keeps its own copy of
 * an EncoderConfig, which Quality edits and SetCodecConfig pushes to the native side. Before each
 * frame is encoded, it updates the native bitrate whenever the target output bitrate has changed.
 */
using System;

namespace VALMEBEX.IceLink.Vpx
{
	public abstract class Encoder : VideoEncoder
	{
		private EncoderConfig _Config;
		public EncoderConfig CodecConfig
		{
			get
			{
				return _Config.DeepCopy();
			}
		}

		private Native _Encoder;

		public override bool ForceKeyFrame
		{
			get
			{
				return _Encoder.ForceKeyFrame;
			}
			set
			{
				_Encoder.ForceKeyFrame = value;
			}
		}

		public double Quality
		{
			get
			{
				// Maps MaxQuantizer 31..63 back to 1..0; for example, 47 gives 1 - 16/32 = 0.5.
				return 1.0 - ((double)(_Config.MaxQuantizer - 31) / 32.0);
			}
			set
			{
				// The input is clamped to 0..1 and then mapped to 63..31, with the fraction
				// truncated. So 0.5 gives 31 + 16 = 47, while 0.7 gives 31 + 9 = 40, which reads
				// back as 0.71875. An unchanged quantizer skips the native call.
				int maxQuantizer = 31 + (int)((1.0 - (value < 0.0 ? 0.0 : value > 1.0 ? 1.0 : value)) * 32.0);
				if (maxQuantizer == _Config.MaxQuantizer)
				{
					return;
				}
				_Config.MaxQuantizer = maxQuantizer;

				int result = SetCodecConfig(_Config);
				if (result != 0)
				{
					throw new Exception("Unable to update " + Label + " configuration.");
				}
			}
		}

		public Encoder(VideoFormat outputFormat)
			: base(VideoFormat.I420, outputFormat)
		{
			_Encoder = new Native(true);
			_Encoder.Codec = this.Codec;

			_Config = new EncoderConfig();
			SetCodecConfig(_Config);

			TargetBitrate = 768;
		}

		public int SetCodecConfig(EncoderConfig config)
		{
			int result = _Encoder.SetEncoderConfig(config.GetNativeConfig());
			if (result != 0)
			{
				return result;
			}
			// The config is stored only on success, and as a copy, so later edits to the caller's
			// object do not change the encoder's record.
			_Config = config.DeepCopy();
			return result;
		}

		protected override void DoProcessFrame(VideoFrame frame, VideoBuffer inputBuffer)
		{
			int configBitrate = Bitrate;
			int newBitrate = TargetOutputBitrate;
			if (newBitrate > 0 && newBitrate != configBitrate)
			{
				// The change is logged only when a bitrate was already set, so the first
				// assignment is silent.
				if (configBitrate > 0)
				{
					Log.Debug(string.Format("Changing {0} bitrate from {1}kbps to {2}kbps.", Label, configBitrate.ToString(), newBitrate.ToString()));
				}
				_Encoder.Bitrate = newBitrate;
				this.Bitrate = newBitrate;
			}

			VideoBuffer outputBuffer = _Encoder.Encode(inputBuffer.ToPlanar(), OutputFormat);

			if (outputBuffer != null)
			{
				if (IsKeyFrame(outputBuffer.DataBuffer))
				{
					Log.Debug(string.Format("{0} generated keyframe.", Label));
				}
				frame.AddBuffer(outputBuffer);
				RaiseFrame(frame);
				outputBuffer.DataBuffer.Free();
			}
		}

		protected override void DoDestroy()
		{
			_Encoder.Destroy();
			_Encoder = null;
		}

		public abstract Codec Codec
		{
			get;
		}

		protected abstract bool IsKeyFrame(DataBuffer buffer);
	}
}

namespace VALMEBEX.IceLink
{
	namespace Vp9
	{
		/// <summary>
		/// VP9 <see cref="Vpx.Encoder" />.
		/// </summary>
		public class Encoder : Vpx.Encoder
        {
			/// <summary>
			/// Gets the label, for logging and debugging purposes only.
			/// </summary>
			/// <value>The label.</value>
			public override string Label
			{
				get { return "VP9 Encoder"; }
			}

			/// <summary>
			/// Gets the codec.
			/// </summary>
			/// <value>The codec.</value>
			public override Vpx.Codec Codec
			{
				get { return Vpx.Codec.Vp9; }
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="Encoder" /> class.
			/// </summary>
			public Encoder()
                : base(new Vp9.Format())
			{
				// CodecConfig is read, changed and written back through SetCodecConfig, so the new
				// Cpu value only takes effect once the whole config is passed back in.
				var config = CodecConfig;
				// Cpu is set to 7 here only for VP9; the VP8 encoder keeps the base default from
				// its format.
				config.Cpu = 7;
				SetCodecConfig(config);
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="Encoder" /> class.
			/// </summary>
			/// <param name="input">The input video source.</param>
			public Encoder(IVideoOutput input)
				: this()
			{
				// Runs after the parameterless constructor, so the input is wired only once the
				// codec config has been applied.
				AddInput(input);
			}

			/// <summary>
			/// Determines whether this buffer is a key frame.
			/// </summary>
			/// <param name="buffer">The buffer.</param>
			/// <returns><c>true</c> if this buffer is a key frame, <c>false</c> otherwise.</returns>
			protected override bool IsKeyFrame(DataBuffer buffer)
			{
				return Utility.IsKeyFrame(buffer);
			}
		}
	}
}

namespace VALMEBEX.IceLink
{
	namespace Vp8
	{
		/// <summary>
		/// VP8 <see cref="Vpx.Encoder" />.
		/// </summary>
		public class Encoder : Vpx.Encoder
        {
			/// <summary>
			/// Gets the label, for logging and debugging purposes only.
			/// </summary>
			/// <value>The label.</value>
			public override string Label
			{
				get { return "VP8 Encoder"; }
			}

			/// <summary>
			/// Gets the codec.
			/// </summary>
			/// <value>The codec.</value>
			public override Vpx.Codec Codec
			{
				get { return Vpx.Codec.Vp8; }
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="Encoder" /> class.
			/// </summary>
			public Encoder()
                : base(new Vp8.Format())
			{}

			/// <summary>
			/// Initializes a new instance of the <see cref="Encoder" /> class.
			/// </summary>
			/// <param name="input">The input video source.</param>
			public Encoder(IVideoOutput input)
				: this()
			{
				// The parameterless constructor runs first, so the VP8 format is in place before
				// the input source is attached.
				AddInput(input);
			}

			/// <summary>
			/// Determines whether this buffer is a key frame.
			/// </summary>
			/// <param name="buffer">The buffer.</param>
			/// <returns><c>true</c> if this buffer is a key frame, <c>false</c> otherwise.</returns>
			protected override bool IsKeyFrame(DataBuffer buffer)
			{
				// Key frame detection is delegated to the Utility in this namespace, which reads
				// the encoded VP8 data.
				return Utility.IsKeyFrame(buffer);
			}
		}
	}
}

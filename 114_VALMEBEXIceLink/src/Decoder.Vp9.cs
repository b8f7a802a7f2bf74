namespace VALMEBEX.IceLink
{
	namespace Vp9
	{
		/// <summary>
		/// VP9 <see cref="Vpx.Decoder" />.
		/// </summary>
		public class Decoder : Vpx.Decoder
        {
			/// <summary>
			/// Gets the label, for logging and debugging purposes only.
			/// </summary>
			/// <value>The label.</value>
			public override string Label
			{
				get { return "VP9 Decoder"; }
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
			/// Initializes a new instance of the <see cref="Decoder" /> class.
			/// </summary>
            public Decoder()
                : base(new Vp9.Format())
			{}

			/// <summary>
			/// Initializes a new instance of the <see cref="Decoder" /> class.
			/// </summary>
			/// <param name="input">The input video source.</param>
			public Decoder(IVideoOutput input)
				: this()
			{
				// The parameterless constructor runs first, so the VP9 format is in place before
				// the input source is attached.
				AddInput(input);
			}

			/// <summary>
			/// Determines whether this data buffer is a key frame.
			/// </summary>
			/// <param name="dataBuffer">The data buffer.</param>
			/// <returns><c>true</c> if this data buffer is a key frame, <c>false</c> otherwise.</returns>
			protected override bool IsKeyFrame(DataBuffer dataBuffer)
			{
				// Uses the Utility in this namespace, so detection follows VP9 encoded data rather
				// than VP8.
				return Utility.IsKeyFrame(dataBuffer);
			}
		}
	}
}

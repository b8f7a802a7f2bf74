namespace VALMEBEX.IceLink
{
	namespace Vp8
	{
		/// <summary>
		/// VP8 <see cref="Vpx.Decoder" />.
		/// </summary>
		public class Decoder : Vpx.Decoder
        {
			/// <summary>
			/// Gets the label, for logging and debugging purposes only.
			/// </summary>
			/// <value>The label.</value>
			public override string Label
			{
				get { return "VP8 Decoder"; }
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
			/// Initializes a new instance of the <see cref="Decoder" /> class.
			/// </summary>
            public Decoder()
                : base(new Vp8.Format())
			{}

			/// <summary>
			/// Initializes a new instance of the <see cref="Decoder" /> class.
			/// </summary>
			/// <param name="input">The input video source.</param>
			public Decoder(IVideoOutput input)
				: this()
			{
				AddInput(input);
			}

			/// <summary>
			/// Determines whether this data buffer is a key frame.
			/// </summary>
			/// <param name="dataBuffer">The data buffer.</param>
			/// <returns><c>true</c> if this data buffer is a key frame, <c>false</c> otherwise.</returns>
			protected override bool IsKeyFrame(DataBuffer dataBuffer)
			{
				return Utility.IsKeyFrame(dataBuffer);
			}
		}
	}
}

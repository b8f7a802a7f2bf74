namespace VALMEBEX.IceLink.Yuv
{
	/// <summary>
	/// Scales images passing through it.
	/// </summary>
	public class ImageScaler : ImageScalePipe
	{
		private Native _YuvFM;
		private int _FilterMode;

		/// <summary>
		/// Gets the label for this object.
		/// </summary>
		public override string Label { get { return "Image Scaler"; } }

		/// <summary>
		/// Gets and sets what filter mode to use. Possible values are available in the VALMEBEX.IceLink.Yuv.FilterMode class.
		/// </summary>
		public int FilterMode
		{
			get
			{
				return _FilterMode;
			}
			set
			{
				_FilterMode = value;
			}
		}
		
		/// <summary>
		/// Creates a scaler object with a specified scale.
		/// </summary>
		/// <param name="scale">The scale to apply.</param>
		public ImageScaler(double scale)
			: base(VideoFormat.I420, VideoFormat.I420)
		{
			this.TargetScale = scale;
		}
		
		/// <summary>
		/// Creates a scaler object with a specified scale.
		/// </summary>
		/// <param name="scale">The scale to apply.</param>
		/// <param name="input">The input video output to use.</param>
		public ImageScaler(double scale, IVideoOutput input)
			: this (scale)
		{
			this.AddInput(input);
		}
		
		/// <summary>
		/// Creates a scaler object with a specified scale.
		/// </summary>
		/// <param name="scale">The scale to apply.</param>
		/// <param name="inputs">The input video outputs to use.</param>
		public ImageScaler(double scale, IVideoOutput[] inputs)
			: this (scale)
		{
			this.AddInputs(inputs);
		}
		
		/// <summary>
		/// Scale the given frame with the given input buffer.
		/// </summary>
		/// <param name="frame">Frame to process.</param>
		/// <param name="inputBuffer">Input buffer to process.</param>
		protected override void DoProcessFrame(VideoFrame frame, VideoBuffer inputBuffer)
		{
			if (_YuvFM == null)
			{
				_YuvFM = new Native();
			}
			
			double scale = this.Scale;
			
			// A scale of -1 means no scaling.
			if (scale == -1.0)
			{
				scale = 1.0;
			}
			
			// Pass-through requires zero orientation as well as unit scale and equivalent formats.
			if (scale == 1.0 && inputBuffer.Orientation == 0 && this.InputFormat.IsEquivalent(this.OutputFormat))
			{
				this.RaiseFrame(frame);
				
				return;
			}
			
			VideoBuffer workingBuffer = inputBuffer;
			// Keep balances the Free in DoScale, so the input buffer is still valid for the caller
			// after scaling.
			workingBuffer.Keep();
			
			if (scale != 1.0)
			{
				workingBuffer = this.DoScale(workingBuffer, scale);
			}

			VideoBuffer outputBuffer = workingBuffer.ToPlanar();

			if (outputBuffer == null)
			{
				return;
			}
			
			frame.AddBuffer(outputBuffer);
			
			this.RaiseFrame(frame);
			
			// Frees this stage's reference after the frame has been raised downstream.
			outputBuffer.Free();
		}
		
		private VideoBuffer DoScale(VideoBuffer buffer, double scale)
		{
			if (scale == 1.0)
			{
				return buffer;
			}

			int originalWidth = (int)(buffer.Width * scale);
			int originalHeight = (int)(buffer.Height * scale);
			
			// Both dimensions are rounded down to even values for the half-size chroma planes,
			// e.g. 0.5 of 1280x721 gives 640x360.
			int width = originalWidth - (originalWidth % 2);
			int height = originalHeight - (originalHeight % 2);
			
			buffer = buffer.ToPlanar();
			
			VideoBuffer scaledBuffer = _YuvFM.Scale(buffer, width, height, this.FilterMode);
			// Only orientation is carried onto the scaled buffer; other transformation attributes
			// are not copied.
			scaledBuffer.Orientation = buffer.Orientation;
			
			buffer.Free();

			return scaledBuffer;
		}

		/// <summary>
		/// Destroys this object.
		/// </summary>
		protected override void DoDestroy()
		{
			if (_YuvFM == null)
			{
				return;
			}
			
			_YuvFM.Destroy();
			_YuvFM = null;
		}
	}
}

using System;

namespace VALMEBEX.IceLink.Yuv
{
	/// <summary>
	/// Converts images to given format.
	/// </summary>
	public class ImageConverter : ImageScalePipe
	{
		private Native _YuvFM;
		private int _FilterMode;

		/// <summary>
		/// Gets the label for this object.
		/// </summary>
		public override string Label { get { return "Image Converter"; } }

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
		/// Gets and sets row alignment. Values such as 16, 32, 64 are commonly used.
		/// </summary>
		public int Alignment
		{
			get
			{
				return _Alignment;
			}
			set
			{
				_Alignment = value;
			}
		}

		private int _Alignment = 16;
		
		/// <summary>
		/// Creates a converter object with a specified output format.
		/// </summary>
		/// <param name="outputFormat">The format that this pipe will move media frames onto.</param>
		public ImageConverter(VideoFormat outputFormat)
			: base (outputFormat)
		{
			this.TargetScale = 1.0f;
		}
		
		/// <summary>
		/// Creates a converter object with a specified input format and output format.
		/// </summary>
		/// <param name="inputFormat">The format that this pipe will take media frames from.</param>
		/// <param name="outputFormat">The format that this pipe will move media frames onto.</param>
		public ImageConverter(VideoFormat inputFormat, VideoFormat outputFormat)
			: base (inputFormat, outputFormat)
		{
			this.TargetScale = 1.0f;
		}
		
		/// <summary>
		/// Creates a converter object with a specified input and output format.
		/// </summary>
		/// <param name="input">The input video output to use.</param>
		/// <param name="outputFormat">The output format to use.</param>
		public ImageConverter(IVideoOutput input, VideoFormat outputFormat)
			: this(input.OutputFormat, outputFormat)
		{
			this.AddInput(input);
		}
		
		/// <summary>
		/// Creates a converter object with a specified input and output format.
		/// </summary>
		/// <param name="inputs">The input video outputs to use.</param>
		/// <param name="outputFormat">The output format to use.</param>
		public ImageConverter(IVideoOutput[] inputs, VideoFormat outputFormat)
			: this(inputs[0].OutputFormat, outputFormat)
		{
			this.AddInputs(inputs);
		}
		
		/// <summary>
		/// Processes the given frame with the given input buffer.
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
			
			// A scale of -1 is treated as no scaling.
			if (scale == -1.0)
			{
				scale = 1.0;
			}
			
			// Pass-through only when nothing changes, so the frame is raised without allocating a
			// new buffer.
			if (scale == 1.0 && !inputBuffer.TransformRequired && this.InputFormat.IsEquivalent(this.OutputFormat))
			{
				inputBuffer.ResetTransformationAttributes();
				
				this.RaiseFrame(frame);
				
				return;
			}
			
			VideoBuffer workingBuffer = inputBuffer;
			// Keep balances the Free each step calls on the buffer it replaces, so the caller's
			// input buffer survives the chain.
			workingBuffer.Keep();
			
			workingBuffer = this.DoConvertToI420(workingBuffer, this.Alignment);
			
			// Downscaling happens before rotation so the rotation works on fewer pixels; upscaling
			// is deferred until after it for the same reason.
			if (scale < 1.0)
			{
				workingBuffer = this.DoScale(workingBuffer, scale);
			}
			
			// Only RGB and RGBA inputs go through rotation here, decided by the original input
			// buffer rather than the working one.
			if (inputBuffer.IsRgbaType || inputBuffer.IsRgbType)
			{
				workingBuffer = this.DoRotate(workingBuffer);
			}
			
			if (scale > 1.0)
			{
				workingBuffer = this.DoScale(workingBuffer, scale);
			}
			
			// The result is forced to planar layout before the transformation attributes are
			// cleared.
			VideoBuffer outputBuffer = this.DoConvertToOutputFormat(workingBuffer).ToPlanar();

			if (outputBuffer == null)
			{
				return;
			}
			outputBuffer.ResetTransformationAttributes();
			
			frame.AddBuffer(outputBuffer);
			
			this.RaiseFrame(frame);
			
			// Frees this stage's reference once downstream pipes have been raised the frame.
			outputBuffer.Free();
		}
		
		private VideoBuffer DoRotate(VideoBuffer buffer)
		{
			if (buffer.RotationRequired == 0)
			{
				return buffer;
			}
			
			buffer = buffer.ToPlanar();
			
			VideoBuffer rotatedBuffer = _YuvFM.Rotate(buffer);
			rotatedBuffer.CopyTransformationAttributes(buffer);
			
			buffer.Free();
			
			return rotatedBuffer;
		}
		
		private VideoBuffer DoScale(VideoBuffer buffer, double scale)
		{
			if (scale == 1.0)
			{
				return buffer;
			}

			int originalWidth = (int)(buffer.Width * scale);
			int originalHeight = (int)(buffer.Height * scale);
			
			// Dimensions are rounded down to even values so the half-size I420 chroma planes
			// divide exactly, e.g. 641x361 at 0.5 gives 320x180, and 1281 becomes 1280.
			int width = originalWidth - (originalWidth % 2);
			int height = originalHeight - (originalHeight % 2);
			
			buffer = buffer.ToPlanar();
			
			VideoBuffer scaledBuffer = _YuvFM.Scale(buffer, width, height, this.FilterMode);
			scaledBuffer.CopyTransformationAttributes(buffer);
			
			buffer.Free();

			return scaledBuffer;
		}
		
		private VideoBuffer DoConvertToI420(VideoBuffer buffer, int alignment)
		{
			// Already I420 with no pending transform needs no conversion and keeps its reference.
			if (buffer.IsI420 && !buffer.TransformRequired)
			{
				return buffer;
			}
			
			if (buffer.IsRgbaType || buffer.IsRgbType)
			{
				// Orientation is cleared during the RGB conversion and restored afterwards, so the
				// native converter does not apply it and rotation is left to DoRotate.
				int orientation = buffer.Orientation;

				buffer.Orientation = 0;
				
				VideoBuffer i420Buffer = _YuvFM.ConvertToI420(buffer, alignment);

				buffer.Orientation = orientation;

				i420Buffer.CopyTransformationAttributes(buffer);
				
				buffer.Free();
				
				return i420Buffer;
			}
			else if (buffer.IsI420)
			{
				// Other I420 buffers are repacked first so the native converter receives a packed
				// layout.
				buffer = buffer.ToPacked();
			}
			
			VideoBuffer newBuffer = _YuvFM.ConvertToI420(buffer, alignment);
			newBuffer.CopyTransformationAttributes(buffer);
			
			buffer.Free();
			
			return newBuffer;
		}
		
		private VideoBuffer DoConvertToOutputFormat(VideoBuffer buffer)
		{
			// Names are compared ignoring case, so "i420" and "I420" count as the same format.
			if (buffer.Format.Name.Equals(this.OutputFormat.Name, StringComparison.OrdinalIgnoreCase))
			{
				return buffer;
			}
			
			VideoBuffer newBuffer = _YuvFM.ConvertFromI420(buffer.ToPlanar(), this.OutputFormat);
			newBuffer.CopyTransformationAttributes(buffer);
			
			buffer.Free();
			
			return newBuffer;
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
			
			// Native resources are released once and the field cleared, so repeated calls do
			// nothing.
			_YuvFM.Destroy();
			_YuvFM = null;
		}
	}
}

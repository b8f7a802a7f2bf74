using System;
using System.Drawing;
using System.Windows.Forms;

namespace VALMEBEX.IceLink.WinForms
{
	/// <summary>
	/// Display video in a <code>PictureBoxControl</code>.
	/// </summary>
	public class PictureBoxSink : ViewSink<PictureBoxControl>
	{
		private PictureBoxControl _View;
		
        /// <summary>
        /// The view that will be used for rendering.
        /// </summary>
        public override PictureBoxControl View
        {
            get { return _View; }
        }

        /// <summary>
        /// Gets or sets the view's layout scale.
        /// </summary>
        public override LayoutScale ViewScale
        {
            get
            {
                return _View.InternalScale;
            }
            set
            {
                _View.InternalScale = value;
            }
        }

        /// <summary>
		/// Mirror the video when rendering.
		/// </summary>
		public override bool ViewMirror { get; set; }
		
		/// <summary>
		/// The label for this output. Useful for debugging.
		/// </summary>
		public override string Label
		{
			get { return "PictureBox Sink"; }
		}
		
		/// <summary>
		/// Create a PictureBoxSink.
		/// </summary>
		public PictureBoxSink()
            : base(VideoFormat.Bgr)
		{
            Initialize(null);
		}
		
		/// <summary>
		/// Create a PictureBoxSink.
		/// </summary>
		public PictureBoxSink(IVideoOutput input)
            : base(input)
		{
            Initialize(null);
		}
		
		/// <summary>
		/// Create a PictureBoxSink.
		/// </summary>
		public PictureBoxSink(IVideoOutput[] inputs)
            : base(inputs)
		{
            Initialize(null);
		}
		
		/// <summary>
		/// Create a PictureBoxSink.
		/// </summary>
		public PictureBoxSink(PictureBoxControl view)
            : base(VideoFormat.Bgr)
		{
            Initialize(view);
		}
		
		/// <summary>
		/// Create a PictureBoxSink.
		/// </summary>
		public PictureBoxSink(PictureBoxControl view, IVideoOutput input)
            : base(input)
		{
            Initialize(view);
		}
		
		/// <summary>
		/// Create a PictureBoxSink.
		/// </summary>
		public PictureBoxSink(PictureBoxControl view, IVideoOutput[] inputs)
            : base(inputs)
		{
            Initialize(view);
		}

        private void Initialize(PictureBoxControl view)
        {
            // Throws for any non-RGB input format; the view is not created in that case.
            if (!InputFormat.IsRgbType)
            {
                throw new Exception("Input format must be BGR or RGB.");
            }

            // Without a supplied view, the sink creates and owns a new one.
            if (view == null)
			{
                view = new PictureBoxControl();
			}
            _View = view;
        }
		
		/// <summary>
		/// Render the buffer in the picture box control.
		/// </summary>
		/// <param name="buffer">The buffer to render.</param>
		protected override void RenderBuffer(VideoBuffer buffer)
		{
			RenderBitmap(ImageUtility.BufferToBitmap(buffer));
		}
		
		/// <summary>
		/// Render the bitmap in the picture box control.
		/// </summary>
		/// <param name="bitmap">The bitmap to render.</param>
		public void RenderBitmap(Bitmap bitmap)
		{
			if (bitmap == null)
			{
				return;
			}
			
			// The flip changes the bitmap in place before it is handed to the UI thread.
			if (ViewMirror)
			{
				bitmap.RotateFlip(RotateFlipType.RotateNoneFlipX);
			}
			
		    // The dispatch is asynchronous from other threads, so only errors raised while
		    // dispatching are caught here, not errors inside the lambda.
		    try
		    {
                Utility.DispatchToMainThread(_View, () =>
                {
				    // The previous image is disposed once replaced, so each bitmap passed in must
				    // be a new one; passing the same bitmap again skips disposal.
				    Image oldImage = _View.Image;
				    _View.Image = (Image)bitmap;
				    if (oldImage != null && oldImage != (Image)bitmap)
				    {
					    oldImage.Dispose();
				    }
                });
		    }
			catch (Exception ex)
			{
				Log.Error(ToString() + " could not render bitmap.", ex);
			}
		}
	}
}

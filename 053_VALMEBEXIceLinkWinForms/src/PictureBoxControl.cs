using System.Drawing;
using System.Windows.Forms;

namespace VALMEBEX.IceLink.WinForms
{
	/// <summary>
	/// Represents a picture box control that can be used
	/// on the Windows platform.
	/// </summary>
	public class PictureBoxControl : PictureBox
	{
		/// <summary>
		/// Get the current raw video width.
		/// </summary>
		/// <value>The raw video width.</value>
		public int VideoWidth { get; private set; }
		
		/// <summary>
		/// Get the current raw video height.
		/// </summary>
		/// <value>The raw video height.</value>
		public int VideoHeight { get; private set; }
		
		/// <summary>
		/// Gets or sets the event to be called when the
		/// video changes size.
		/// </summary>
		public event Action0 OnVideoResize;
		
		/// <summary>
		/// Zoom is the default; the constructor applies it so SizeMode matches.
		/// </summary>
		private LayoutScale _Scale = LayoutScale.Zoom;
		
		internal LayoutScale InternalScale
		{
            get
            {
				return _Scale;
            }
            set
            {
				// Center leaves SizeMode unchanged and relies on OnPaint drawing the image itself;
				// ResizeRedraw forces a repaint on resize so the image stays centred.
				switch (value)
				{
					case LayoutScale.Zoom:
						SizeMode = PictureBoxSizeMode.Zoom; break;
					case LayoutScale.Center:
						ResizeRedraw = true; break;
					case LayoutScale.Stretch:
                        SizeMode = PictureBoxSizeMode.StretchImage; break;
				}
				_Scale = value;
            }
		}
		
		/// <summary>
		/// Create a PictureBoxControl.
		/// </summary>
        public PictureBoxControl()
        {
			InternalScale = LayoutScale.Zoom;
        }
		
		/// <summary>
		/// OnPaint handler.
		/// </summary>
		/// <param name="pe">Paint event args.</param>
		protected override void OnPaint(PaintEventArgs pe)
        {
            // Video size is only refreshed during paint, so OnVideoResize fires on the first
            // painted frame of a new size, not when the image is assigned.
            var image = Image;
			if (image != null)
			{
				var rawVideoWidth = image.Width;
				var rawVideoHeight = image.Height;
				
				var oldVideoWidth = VideoWidth;
				var oldVideoHeight = VideoHeight;
				VideoWidth = rawVideoWidth;
				VideoHeight = rawVideoHeight;
				if (rawVideoWidth != oldVideoWidth ||
					rawVideoHeight != oldVideoHeight)
				{
					var onVideoResize = OnVideoResize;
					if (onVideoResize != null)
					{
						onVideoResize();
					}
				}
			}
			
			// Center is drawn here at the frame from GetScaledFrame; every other scale uses the
			// PictureBox's own drawing.
			if (_Scale == LayoutScale.Center && image != null)
			{
				var frame = LayoutFrame.GetScaledFrame(_Scale, this.Width, this.Height, image.Width, image.Height);
				
				pe.Graphics.DrawImage(image, new System.Drawing.Rectangle(frame.X, frame.Y, frame.Width, frame.Height));
			}
			else
			{
				base.OnPaint(pe);
			}
        }
	}
}

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace VALMEBEX.IceLink.WinForms
{
	using WinForms = System.Windows.Forms;

	/// <summary>
	/// The screen source API.
	/// </summary>
	public enum ScreenSourceApi
	{
		/// <summary>
		/// Use the CopyFromScreen API on images.
		/// Seems to be slower than BitBlt but works
		/// with DirectX and OpenGL.
		/// </summary>
		CopyFromScreen = 1,

		/// <summary>
		/// Use the BitBlt API on the screen HDC.
		/// Seems to be faster than CopyFromScreen but
		/// records a black screen when using DirectX
		/// or OpenGL.
		/// </summary>
		BitBlt = 2
	}
	
	/// <summary>
	/// Capture video from a screen on Windows.
	/// </summary>
	public class ScreenSource : ScreenSourceBase
	{
		private WinForms.Screen _screen;
        private ManagedTimer _timer;
		private Bitmap _bitmap;
		private Graphics _graphics;
		private int _hdcSrc;
		private int _hdcDest;
		private IntPtr _hdcDestPointer;
		
		[DllImport("gdi32", CharSet = CharSet.Ansi, SetLastError=true)]
		private static extern int BitBlt(int hDestDC, int x, int y, int nWidth, int nHeight, int hSrcDC, int xSrc, int ySrc, int dwRop);
		
		[DllImport("user32", CharSet=CharSet.Ansi, SetLastError=true)]
		private static extern int GetDC(int hwnd);
		
		[DllImport("user32", CharSet=CharSet.Ansi, SetLastError=true)]
		private static extern int ReleaseDC(int hwnd, int hdc);
		
		/// <summary>
		/// Select the screen source API to use.
		/// </summary>
		public ScreenSourceApi TargetApi { get; set; }
		
		/// <summary>
		/// Get the actual screen source API used.
		/// </summary>
		public ScreenSourceApi Api { get; private set; }
		
		/// <summary>
		/// The labe for this object. Useful for debugging.
		/// </summary>
		public override string Label
		{
			get
			{
				return "WinForms Screen Source";
			}
		}
		
		/// <summary>
		/// Create a ScreenSource.
		/// </summary>
		/// <param name="targetFrameRate">The target frame rate.</param>
		public ScreenSource(double targetFrameRate)
            : this(Rectangle.Empty, targetFrameRate)
		{
		}
		
		/// <summary>
		/// Create a ScreenSource.
		/// </summary>
        /// <param name="targetRegion">The target region.</param>
		/// <param name="targetFrameRate">The target frame rate.</param>
		public ScreenSource(Rectangle targetRegion, double targetFrameRate)
            : this(new ScreenConfig(targetRegion, targetFrameRate))
		{
		}
		
		/// <summary>
		/// Create a ScreenSource.
		/// </summary>
		/// <param name="targetConfig">The target config.</param>
        public ScreenSource(ScreenConfig targetConfig)
            : base(VideoFormat.Bgr, targetConfig)
		{
			TargetApi = ScreenSourceApi.CopyFromScreen;
		}
		
		/// <summary>
		/// Get the inputs for this source. For example, a
		/// multi-monitor webcam might have two inputs, one
		/// for camera 1 and one for camera 2.
		/// </summary>
		/// <returns>The inputs for this source.</returns>
		public override Future<SourceInput[]> GetInputs()
		{
			var promise = new Promise<SourceInput[]>();
			var inputs = new List<SourceInput>();
			foreach (var screen in WinForms.Screen.AllScreens)
			{
				inputs.Add(new SourceInput(screen.DeviceName, screen.DeviceName));
			}
			promise.Resolve(inputs.ToArray());
			return promise;
		}
		
        /// <summary>
		/// Start the source.
		/// </summary>
		protected override Future<object> DoStart()
		{
            return Promise<object>.WrapAsync(() =>
			{
				var input = Input;
				if (input != null)
				{
					foreach (var screen in WinForms.Screen.AllScreens)
					{
						if (screen.DeviceName == input.Id)
						{
							_screen = screen;
							break;
						}
					}
				}
				
				if (_screen == null)
				{
					_screen = WinForms.Screen.PrimaryScreen;
				}
                
                // The target config is applied only at start; later changes to TargetConfig or
                // TargetApi take effect on the next start.
                Config = TargetConfig;
				
				Api = TargetApi;

                // Input is reset to the screen actually used, which is the primary screen when no
                // input was given or its Id matched no screen.
                Input = new SourceInput(_screen.DeviceName, _screen.DeviceName);

				// Each tick captures one frame on the timer's thread.
				_timer = new ManagedTimer(ManagedTimer.PerSecondInterval(FrameRate), CaptureFrame);
				_timer.Start();
			});
		}
		
		/// <summary>
		/// Stop the source.
		/// </summary>
		protected override Future<object> DoStop()
		{
			return _timer.StopAsync();
		}
		
		private void CaptureFrame()
		{
			var region = Region;

			// An empty region means the whole bounds of the chosen screen.
			if (region == Rectangle.Empty)
			{
				region = Rectangle.FromStruct(_screen.Bounds);
			}
			
			// Width and height are rounded down to even values, e.g. 1365 becomes 1364, as some
			// video formats need even dimensions.
			var width = region.Width;
			for (; (width % 2) != 0; width--) { }
			var height = region.Height;
			for (; (height % 2) != 0; height--) { }
			
			var api = Api;
			// The bitmap and its graphics are reused across frames and rebuilt only when the
			// even-rounded size or the API changes. Device contexts taken for BitBlt must be released before
			// the graphics that owns them is disposed.
			if (_bitmap != null)
			{
				if (_bitmap.Width != width || _bitmap.Height != height || (_hdcDestPointer != IntPtr.Zero) != (api == ScreenSourceApi.BitBlt))
				{
					if (_hdcDestPointer != IntPtr.Zero)
					{
						_graphics.ReleaseHdc(_hdcDestPointer);
						ReleaseDC(0, _hdcSrc);
						_hdcDestPointer = IntPtr.Zero;
					}
					
					_graphics.Dispose();
					_graphics = null;
					
					_bitmap.Dispose();
					_bitmap = null;
				}
			}
			
			if (_bitmap == null)
			{
				_bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
				_graphics = Graphics.FromImage(_bitmap);
			
				// The screen DC and bitmap DC are held for as long as this bitmap lives, not
				// fetched per frame. While GetHdc is held the Graphics cannot be drawn on, which
				// is fine because BitBlt writes through the DC.
				if (api == ScreenSourceApi.BitBlt)
				{
					_hdcSrc = GetDC(0);
					_hdcDestPointer = _graphics.GetHdc();
					_hdcDest = _hdcDestPointer.ToInt32();
				}
			}
			
			var success = false;
			if (api == ScreenSourceApi.BitBlt)
			{
				success = GetScreenImageBitBlt(region, _hdcSrc, _hdcDest);
			}
			else if (api == ScreenSourceApi.CopyFromScreen)
			{
				success = GetScreenImageCopyFromScreen(region, _graphics);
			}
			
			if (success)
			{
				// The buffer is freed in all cases once the frame has been raised, so consumers
				// must not keep it after RaiseFrame returns.
				var buffer = ImageUtility.BitmapToBuffer(_bitmap);
				try
				{
					RaiseFrame(new VideoFrame(buffer));
				}
				catch (Exception ex)
				{
					Log.Error("WinForms screen source could not raise video frame.", ex);
				}
				finally
				{
					buffer.Free();
				}
			}
			else
			{
                // Blocks the timer thread for one second after a failed capture, which lowers the
                // frame rate while failures continue.
                ManagedThread.Sleep(1000); // Wait a bit before trying to capture again.
			}
        }
		
		private static bool GetScreenImageCopyFromScreen(Rectangle region, Graphics graphics)
		{
			try
			{
				graphics.CopyFromScreen(region.X, region.Y, 0, 0, region.Size.ToStruct(), CopyPixelOperation.SourceCopy);
                return true;
			}
			catch
			{
				return false;
			}
		}
		
		private static bool GetScreenImageBitBlt(Rectangle region, int hdcSrc, int hdcDest)
		{
			try
			{
				// BitBlt reports failure through its return value, not an exception, so this
				// returns true even when the copy fails.
				BitBlt(hdcDest, 0, 0, region.Width, region.Height, hdcSrc, region.X, region.Y, 13369376);
			    return true;
			}
			catch
			{
				return false;
			}
		}
	}
}

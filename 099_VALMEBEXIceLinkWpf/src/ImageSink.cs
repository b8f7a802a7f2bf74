using System;
using System.Runtime.InteropServices;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Controls = System.Windows.Controls;

namespace VALMEBEX.IceLink.Wpf
{
	/// <summary>
	/// An image sink, useful for viewing audio and video.
	/// </summary>
	public class ImageSink : ViewSink<Controls.Image>
	{
		private Controls.Image _View;
		private LayoutScale _ViewScale;
		private ScaleTransform _MirrorTransform;
		/// <summary>
		/// Set by RenderBuffer and cleared only by the render thread after the buffer is freed, so
		/// at most one frame is held at a time.
		/// </summary>
		private volatile bool _RenderRequested;
		/// <summary>
		/// True only while DoRender runs; DoDestroy spins on it so base teardown never happens
		/// mid-render.
		/// </summary>
		private volatile bool _Rendering;
		/// <summary>
		/// Once set, the render loop exits and DispatchMain stops retrying, so no further UI work
		/// is queued.
		/// </summary>
		private volatile bool _Destroying;
		private VideoBuffer _RenderBuffer;
		private ManagedCondition _RenderCondition = new ManagedCondition();
		private ManagedThread _RenderThread;
		private WriteableBitmap _Bitmap;
		private int _BitmapWidth;
		private int _BitmapHeight;
		private PixelFormat _Format;

		/// <summary>
		/// Gets the view.
		/// </summary>
		/// <value>The view.</value>
		public override Controls.Image View
		{
			get { return _View; }
		}

		/// <summary>
		/// The current subject scale mode. Use this to override the scale mode
		/// automatically determined from layout preset. Monotonic subject scales only.
		/// </summary>
		/// <value>The scale mode.</value>
		public override LayoutScale ViewScale
		{
			get { return _ViewScale; }
			set
			{
				// Values other than the three handled leave Stretch unchanged but are still
				// stored.
				switch (value)
				{
					case LayoutScale.Contain:
						_View.Stretch = Stretch.Uniform;
						break;
					case LayoutScale.Cover:
						_View.Stretch = Stretch.UniformToFill;
						break;
					case LayoutScale.Stretch:
						_View.Stretch = Stretch.Fill;
						break;
				}
				_ViewScale = value;
			}
		}

		/// <summary>
		/// Whether we mirror the main subject view horizontally. Usually used in combination with
		/// the local sink pipe monotonic layout preset.
		/// </summary>
		public override bool ViewMirror { get; set; }

		/// <summary>
		/// Gets the label.
		/// </summary>
		/// <value>The label.</value>
		public override string Label
		{
			get { return "Image Sink"; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ImageSink"/> class. Must be
		/// constructed on a UI thread or constructed with a UI dispatcher.
		/// </summary>
		public ImageSink() : this(System.Windows.Application.Current.Dispatcher) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="ImageSink"/> class. Must be
		/// constructed on a UI thread or constructed with a UI dispatcher.
		/// </summary>
		/// <param name="input">The input.</param>
		public ImageSink(IVideoOutput input) : this(System.Windows.Application.Current.Dispatcher, input) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="ImageSink"/> class. Must be
		/// constructed on a UI thread or constructed with a UI dispatcher.
		/// </summary>
		/// <param name="inputs">The inputs.</param>
		public ImageSink(IVideoOutput[] inputs) : this(System.Windows.Application.Current.Dispatcher, inputs) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="ImageSink"/> class. 
		/// </summary>
		public ImageSink(Controls.Image view) : base(VideoFormat.Bgr)
		{
			// A null view throws here rather than failing later on the render thread.
			Initialize(view);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ImageSink"/> class. 
		/// </summary>
		/// <param name="input">The input.</param>
		public ImageSink(Controls.Image view, IVideoOutput input) : base(input)
		{
			Initialize(view);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ImageSink"/> class. 
		/// </summary>
		/// <param name="inputs">The inputs.</param>
		public ImageSink(Controls.Image view, IVideoOutput[] inputs) : base(inputs)
		{
			Initialize(view);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ImageSink"/> class. 
		/// Automatically creates an image.
		/// </summary>
		public ImageSink(Dispatcher dispatcher) : base(VideoFormat.Bgr)
		{
			Initialize(dispatcher);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ImageSink"/> class. 
		/// Automatically creates an image.
		/// </summary>
		/// <param name="input">The input.</param>
		public ImageSink(Dispatcher dispatcher, IVideoOutput input) : base(input)
		{
			Initialize(dispatcher);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ImageSink"/> class. 
		/// Automatically creates an image.
		/// </summary>
		/// <param name="inputs">The inputs.</param>
		public ImageSink(Dispatcher dispatcher, IVideoOutput[] inputs) : base(inputs)
		{
			Initialize(dispatcher);
		}

		/// <summary>
		/// Runs synchronously on the dispatcher; if the Image cannot be created the error is only
		/// logged, and _View, _Format and the render thread stay unset.
		/// </summary>
		private void Initialize(Dispatcher dispatcher)
		{
			// always call this on the main thread
			Utility.DispatchToMainThread(dispatcher, delegate
			{
				try
				{
					Initialize(new Controls.Image());
				}
				catch (Exception ex)
				{
					Log.Error("Could not create Image. ImageSink needs to be created on a UI thread or constructed with a UI dispatcher or Image reference.", ex);
				}
			}, true);
		}

		private void Initialize(Controls.Image view)
		{
			if (view == null)
			{
				throw new Exception("Image (view) cannot be null.");
			}

			// always bind to main thread, make sure were not in a context where we need to return immediately, need to wait
			Utility.DispatchToMainThread(view.Dispatcher, delegate
			{
				_View = view;
				_View.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
				_View.VerticalAlignment = System.Windows.VerticalAlignment.Center;
				_MirrorTransform = new ScaleTransform(-1, 1);
			}, true);

			// format
			if (InputFormat.IsBgr)
			{
				_Format = System.Windows.Media.PixelFormats.Bgr24;
			}
			else if (InputFormat.IsRgb)
			{
				_Format = System.Windows.Media.PixelFormats.Rgb24;
			}
			else if (InputFormat.IsBgra)
			{
				_Format = System.Windows.Media.PixelFormats.Bgra32;
			}
			else
			{
				throw new Exception($"Unsupported input format ({InputFormat.Name}).");
			}

			// create a thread to handle renders
			_RenderThread = new ManagedThread(Render);
			_RenderThread.Start();
		}

		protected override void DoDestroy()
		{
			// destroy render thread
			_Destroying = true;
			lock (_RenderCondition)
			{
				_RenderCondition.Pulse();
			}
			// Waits until any frame being drawn has finished before base teardown.
			while (_Rendering)
			{
				ManagedThread.Sleep(10);
			}

			base.DoDestroy();
		}

		protected override void RenderBuffer(VideoBuffer buffer)
		{
			// don't queue more than one render at a time, 
			// as we don't need to waste resources and we don't really have a mechanism for queuing renders
			// anyway we always want to display the most recent frame possible
			if (_RenderRequested)
			{
				return;
			}

			// queue render

			_RenderRequested = true;

			// keep the reference & buffer, as we never know
			// if we will have scope (perf is important here, so we can't always copy frames on the main thread)
			_RenderBuffer = buffer;
			// Keep holds the buffer past this call; the render thread's finally always frees it,
			// keeping Keep and Free paired.
			_RenderBuffer.Keep();

			// notify renderer
			lock (_RenderCondition)
			{
				_RenderCondition.Pulse();
			}
		}

		private void Render(ManagedThread thread)
		{
			// The flag is read again under the lock before halting, so a frame queued after the
			// last check is picked up without waiting for another pulse.
			while (!_Destroying)
			{
				// try to render if requested
				if (_RenderRequested)
				{
					try
					{
						if (!_Destroying)
						{
							_Rendering = true;
							try
							{
								if (!_Destroying)
								{
									DoRender(_RenderBuffer);
								}
							}
							finally
							{
								_Rendering = false;
							}
						}
					}
					catch (Exception ex)
					{
						Log.Error("Could not render frame.", ex);
					}
					finally
					{
						// Runs even if rendering threw, so the buffer is released and the next
						// frame can be accepted.
						_RenderBuffer.Free();
						_RenderRequested = false;
					}
				}

				// pause
				lock (_RenderCondition)
				{
					if (!_RenderRequested && !_Destroying)
					{
						_RenderCondition.Halt();
					}
				}
			}
		}

		/// <summary>
		/// Runs on the render thread; only bitmap creation, locking and unlocking go to the UI
		/// thread, while the pixel copy runs here to keep the UI thread free.
		/// </summary>
		private void DoRender(VideoBuffer videoBuffer)
		{
			// BitmapSource requires that we lock the pixels on the UI thread

			// ensure we have a bitmap instance and are capable of rendering
			// (live swapping of views not monitored, sink is currently based on ImageSource and read only for the most part)
			if (_Bitmap == null || _BitmapWidth != videoBuffer.Width || _BitmapHeight != videoBuffer.Height)
			{
				this.DispatchMain(delegate
				{
					try
					{
						_Bitmap = new WriteableBitmap(videoBuffer.Width, videoBuffer.Height, 96.0, 96.0, _Format, null);
						_BitmapWidth = videoBuffer.Width;
						_BitmapHeight = videoBuffer.Height;
						_View.Source = _Bitmap;
					}
					catch (Exception ex)
					{
						Log.Error("Could not initialize writeable bitmap for WPF image sink.", ex);
					}
				});
			}

			// get out if we could not create our bitmap
			if (_Bitmap == null)
			{
				return;
			}

			// prepare to write video
			IntPtr backBufferPointer = IntPtr.Zero;
			int backBufferStride = 0;
			this.DispatchMain(delegate
			{
				try
				{
					// update mirror status
					if (ViewMirror)
					{
						if (_View.RenderTransform != _MirrorTransform)
						{
							_View.RenderTransformOrigin = new System.Windows.Point(0.5f, 0.5f);
							_View.RenderTransform = _MirrorTransform;
						}
					}
					else
					{
						if (_View.RenderTransform != Transform.Identity)
						{
							_View.RenderTransformOrigin = new System.Windows.Point(0, 0);
							_View.RenderTransform = Transform.Identity;
						}
					}

					// lock the bitmap
					if (!_Bitmap.TryLock(System.TimeSpan.FromMilliseconds(10)))
					{
						return;
					}
					backBufferPointer = _Bitmap.BackBuffer;
					backBufferStride = _Bitmap.BackBufferStride;
				}
				catch (Exception ex)
				{
					Log.Error("Could not lock writeable bitmap for WPF image sink.", ex);
				}
			});

			// write video
			if (backBufferPointer != IntPtr.Zero)
			{
				if (backBufferStride != 0)
				{
					try
					{
						var src = videoBuffer.DataBuffer;
						var srcStride = videoBuffer.Stride;
						// Equal strides allow one bulk copy; otherwise each row is copied
						// separately, honouring both paddings.
						if (srcStride == backBufferStride)
						{
							Marshal.Copy(src.Data, src.Index, backBufferPointer, srcStride * _BitmapHeight);
						}
						else
						{
							// Only visible pixels are copied per row: 3 bytes for RGB/BGR, 4 for
							// BGRA, e.g. width 641 gives 1923 of a 1924-byte stride.
							int bytesPerLine = videoBuffer.IsRgbType ? _BitmapWidth * 3 : _BitmapWidth * 4;
							int srcOffset = src.Index;
							int offsetIndex = 0;
							for (int y = 0; y < _BitmapHeight; y++)
							{
								Marshal.Copy(src.Data, srcOffset, new IntPtr(backBufferPointer.ToInt64() + offsetIndex), bytesPerLine);
								srcOffset += srcStride;
								offsetIndex += backBufferStride;
							}
						}
					}
					finally
					{
						this.DispatchMain(delegate
						{
							try
							{
								// The whole frame is marked dirty so WPF redraws the full image.
								_Bitmap.AddDirtyRect(new System.Windows.Int32Rect(0, 0, (int)_Bitmap.Width, (int)_Bitmap.Height));
								_Bitmap.Unlock();
							}
							catch (Exception ex)
							{
								Log.Error("Could not unlock writeable bitmap for WPF image sink.", ex);
							}
						});
					}
				}
			}
		}

		/// <summary>
		/// Blocks until the action has run once on the UI thread or destroy begins; each Invoke
		/// waits at most 10 ms and is retried on timeout.
		/// </summary>
		private void DispatchMain(Action0 action)
		{
			bool completed = false;
			while (!completed && !_Destroying)
			{
				_View.Dispatcher.Invoke(new Action(delegate
				{
					// make sure we're not destroyed in the mean time...this would result in bad data
					if (completed || _Destroying)
					{
						return;
					}
					action();
					completed = true;
				}), TimeSpan.FromMilliseconds(10));
			}
		}
	}
}

using Controls = System.Windows.Controls;

namespace VALMEBEX.IceLink.Wpf
{
	/// <summary>
	/// Layout Manager
	/// </summary>
	public class LayoutManager : LayoutManager<System.Windows.FrameworkElement>
	{
		private Controls.Canvas _Container;
		/// <summary>
		/// The `Panel` in which the subject/remote views should be rendered.
		/// </summary>
		/// <value>The container. It is parent to all subject/remote views given to the manager in `AddView`. Resize monitoring is attached to this panel.</value>
		public Controls.Canvas Container
		{
			get { return this._Container; }
			private set
			{
				if (value == null)
				{
					throw new System.Exception("Container cannot be null.");
				}
				_Container = value;
				// Handlers are attached via the container's dispatcher, so the setter may be
				// called from any thread.
				_Container.Dispatcher.BeginInvoke((System.Action)(() =>
				{
					_Container.SizeChanged += ((object s, System.Windows.SizeChangedEventArgs e) =>
					{
						Layout();
					});
				}));
				// Only a direct ScrollViewer parent enables scrolling; any other parent leaves
				// _ScrollViewer null.
				_ScrollViewer = value.Parent as Controls.ScrollViewer;
				if (_ScrollViewer != null)
				{
					_ScrollViewer.Dispatcher.BeginInvoke((System.Action)(() =>
					{
						_ScrollViewer.SizeChanged += ((object s, System.Windows.SizeChangedEventArgs e) =>
						{
							Layout();
						});
					}));
				}
				ValidateInlineOverflow();
			}
		}
		private Controls.ScrollViewer _ScrollViewer;

		/// <summary>
		/// The mode in which to layout all AV views relative to local and remote subjects, assuming there are multiple subjects.
		/// Both modes allow all subjects to be arranged using `preset`.
		/// </summary>
		/// <value>The layout mode.</value>
		public override LayoutMode Mode
		{
			get
			{
				 return base.Mode;
			}
			set
			{
				base.Mode = value;
				ValidateInlineOverflow();
			}
		}

		private void ValidateInlineOverflow()
		{
			// Checked on both Container and Mode changes because either may be set first.
			if (Mode == LayoutMode.InlineOverflow && Container != null && _ScrollViewer == null)
			{
				throw new System.Exception("Inline overflow mode requires ScrollViewer as container parent.");
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LayoutManager"/> class.
		/// </summary>
		/// <param name="container">The container.</param>
		public LayoutManager(Controls.Canvas container) : this(container, null) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="LayoutManager"/> class.
		/// </summary>
		/// <param name="container">The container.</param>
		/// <param name="preset">The preset.</param>
		public LayoutManager(Controls.Canvas container, LayoutPreset preset) : base(preset)
		{
			Container = container;
		}

		protected override void AddView(System.Windows.FrameworkElement view)
		{
			Controls.Grid grid = new Controls.Grid();
			grid.Children.Add(view);
			// Each view is wrapped in its own Grid; Layout sizes and positions that Grid through
			// view.Parent.
			Container.Children.Add(grid);
		}
		protected override void RemoveView(System.Windows.FrameworkElement view)
		{
			// Removes only the first Grid holding the view, and breaks right away so the
			// collection is not enumerated after being changed.
			foreach (var child in Container.Children)
			{
				Controls.Grid grid = child as Controls.Grid;
				if (grid != null && grid.Children.Contains(view))
				{
					grid.Children.Remove(view);
					Container.Children.Remove(grid);
					break;
				}
			}
		}
		protected override void DispatchToMainThread(Action2<object, object> action, object arg1, object arg2)
		{
			Utility.DispatchToMainThread(Container.Dispatcher, delegate
			{
				action(arg1, arg2);
			});
		}
		public override void Layout()
		{
			// get local and remote info to compute layout
			var localView = this.GetLocalView();
			var remoteViewIds = this.GetRemoteViewIds();
			var remoteViews = this.GetRemoteViews(remoteViewIds);
			var localSize = this.GetVideoSize(localView);
			var remoteSizes = new Size[remoteViews.Count];
			for (int i = 0; i < remoteSizes.Length; i++)
			{
				remoteSizes[i] = this.GetVideoSize(remoteViews[i]);
			}

			// get dimensions
			var uiWidth = Container.ActualWidth;
			var uiHeight = Container.ActualHeight;
			if (Mode == LayoutMode.InlineOverflow && _ScrollViewer != null)
			{
				uiWidth = _ScrollViewer.ViewportWidth;
				uiHeight = _ScrollViewer.ViewportHeight;
				if (_ScrollViewer.ComputedHorizontalScrollBarVisibility == System.Windows.Visibility.Visible)
				{
					uiHeight += System.Windows.SystemParameters.HorizontalScrollBarHeight;
				}
				if (_ScrollViewer.ComputedVerticalScrollBarVisibility == System.Windows.Visibility.Visible)
				{
					uiWidth += System.Windows.SystemParameters.VerticalScrollBarWidth;
				}
			}

			// layout
			var layout = this.GetLayout((int)uiWidth, (int)uiHeight, localView != null, remoteViews.Count, remoteViewIds, localSize, remoteSizes);

			// workaround checks falls within scroll bar width restraints
			bool overflowX = false;
			bool overflowY = false;
			if (Mode == LayoutMode.InlineOverflow && _ScrollViewer != null)
			{
				// Horizontal overflow needs a horizontal bar, so its height is taken back out and
				// the layout recomputed to fit above it.
				if (this.Direction == LayoutDirection.Horizontal)
				{
					if (layout.Width > uiWidth)
					{
						uiHeight -= System.Windows.SystemParameters.HorizontalScrollBarHeight;
						layout = this.GetLayout((int)uiWidth, (int)uiHeight, localView != null, remoteViews.Count, remoteViewIds, localSize, remoteSizes);
						overflowY = true;
					}
				}
				else
				{
					if (layout.Height > uiHeight)
					{
						uiWidth -= System.Windows.SystemParameters.VerticalScrollBarWidth;
						layout = this.GetLayout((int)uiWidth, (int)uiHeight, localView != null, remoteViews.Count, remoteViewIds, localSize, remoteSizes);
						overflowX = true;
					}
				}
				// Never smaller than the viewport, and as large as the layout, so the ScrollViewer
				// can scroll the overflow.
				Container.MaxWidth = System.Math.Max(layout.Width, (int)uiWidth);
				Container.MaxHeight = System.Math.Max(layout.Height, (int)uiHeight);
			}

			// lay out local view 
			var localFrame = layout.LocalFrame;
			if (localView != null && localFrame != null)
			{
				var parentView = (System.Windows.FrameworkElement)localView.Parent;
				parentView.Width = localFrame.Width;
				parentView.Height = localFrame.Height;
				System.Windows.Controls.Canvas.SetTop(parentView, localFrame.Y);
				System.Windows.Controls.Canvas.SetLeft(parentView, localFrame.X);

				// floating local view sits over remote videos
				if (Mode == LayoutMode.FloatLocal)
				{
					// Set to the remote count, one above the highest remote index (count - 1), so
					// the local view stays on top.
					System.Windows.Controls.Panel.SetZIndex(parentView, remoteViews.Count);
				}
				// floating remote views sit over the local video
				else if (Mode == LayoutMode.FloatRemote)
				{
					System.Windows.Controls.Panel.SetZIndex(parentView, 0);
				}
			}

			// lay out remote views 
			var remoteFrames = layout.RemoteFrames;
			for (int i = 0; i < remoteFrames.Length; i++)
			{
				var remoteView = remoteViews[i];
				var remoteFrame = remoteFrames[i];
				if (remoteView != null && remoteFrame != null)
				{
					var parentView = (System.Windows.FrameworkElement)remoteView.Parent;
					parentView.Width = remoteFrame.Width;
					parentView.Height = remoteFrame.Height;
					System.Windows.Controls.Canvas.SetTop(parentView, remoteFrame.Y);
					System.Windows.Controls.Canvas.SetLeft(parentView, remoteFrame.X);

					// floating local view sits over remote videos
					if (Mode == LayoutMode.FloatLocal)
					{
						System.Windows.Controls.Panel.SetZIndex(parentView, i);
					}
					// floating remote views sit over the local video
					else if (Mode == LayoutMode.FloatRemote)
					{
						// Indexes start at 1 so every remote sits above the local view at 0.
						System.Windows.Controls.Panel.SetZIndex(parentView, i + 1);
					}
				}
			}

			// workaround to show and hide scroll bars
			if (_ScrollViewer != null)
			{
				// Only the overflowing direction shows a bar; the other is disabled so it cannot
				// scroll.
				_ScrollViewer.HorizontalScrollBarVisibility = overflowY ? System.Windows.Controls.ScrollBarVisibility.Visible : System.Windows.Controls.ScrollBarVisibility.Disabled;
				_ScrollViewer.VerticalScrollBarVisibility = overflowX ? System.Windows.Controls.ScrollBarVisibility.Visible : System.Windows.Controls.ScrollBarVisibility.Disabled;
			}
		}

		private Size GetVideoSize(System.Windows.FrameworkElement view)
		{
			if (view == null)
			{
				return null;
			}
			var image = view as Controls.Image;
			if (image == null)
			{
				return null;
			}
			var source = image.Source;
			if (source != null)
			{
				// Size comes from the image source in pixels; views that are not Image controls,
				// or have no source, give null.
				return new VALMEBEX.IceLink.Size((int)source.Width, (int)source.Height);
			}
			return null;
		}
	}
}

using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace VALMEBEX.IceLink.WinForms
{
	/// <summary>
	/// Manages the layout of multiple views.
	/// </summary>
	public class LayoutManager : VALMEBEX.IceLink.LayoutManager<Control>
	{
		private Control _Container;
		private ScrollableControl _ScrollableContainer;
		
		/// <summary>
		/// The container used by this layout manager. All views managed
		/// by this layout manager will be added automatically to
		/// this control, and clippped if necessary.
		/// </summary>
		public Control Container
		{
			get { return _Container; }
			private set
			{
				if (value == null)
				{
					throw new Exception("Container cannot be null.");
				}
				_Container = value;
				// The handler is never removed, so assigning Container repeatedly would stack
				// Resize handlers on each control.
				_Container.Resize += (s, e) =>
				{
					Layout();
				};
				// Null when the container cannot scroll; inline overflow mode is then rejected by
				// ValidateInlineOverflow.
				_ScrollableContainer = value as ScrollableControl;
				ValidateInlineOverflow();
			}
		}
		
		/// <summary>
		/// Change the display mode.
		/// </summary>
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
		
		/// <summary>
		/// Runs from both the Container and Mode setters, so the check holds whichever of the two
		/// is set last. Container is null while the base constructor runs, so no check happens
		/// before it is assigned.
		/// </summary>
		private void ValidateInlineOverflow()
		{			
			if (Mode == LayoutMode.InlineOverflow && Container != null && _ScrollableContainer == null)
			{
				throw new Exception("Inline overflow mode requires a scrollable container.");
			}
		}
		
		/// <summary>
		/// Create a LayoutManager.
		/// </summary>
		/// <param name="container">The container.</param>
		public LayoutManager(Control container)
			: this(container, null)
		{
		}
		
		/// <summary>
		/// Create a LayoutManager.
		/// </summary>
		/// <param name="container">The container.</param>
		/// <param name="preset">The preset.</param>
		public LayoutManager(Control container, LayoutPreset preset)
			: base(preset)
		{
			Container = container;
		}
		
		/// <summary>
		/// Add a view. This views will automatically
		/// be added to the layout manager container.
		/// </summary>
		/// <param name="view">The view.</param>
		protected override void AddView(Control view)
		{
			Container.Controls.Add(view);
		}
		
		/// <summary>
		/// Remove a view. This views will automatically
		/// be removed from the layout manager container.
		/// </summary>
		/// <param name="view">The view.</param>
		protected override void RemoveView(Control view)
		{
			Container.Controls.Remove(view);
		}
		
		/// <summary>
		/// Dispatch to main thread control.
		/// </summary>
		protected override void DispatchToMainThread(Action2<object, object> action, object arg1, object arg2)
		{
			Utility.DispatchToMainThread(Container, () =>
            {
			    action(arg1, arg2);
            });
		}
		
		/// <summary>
		/// Update the layout.
		/// </summary>
		public override void Layout()
		{
			// Sizes come from the current images, so a view with no frame yet gets a null size
			// that GetLayout receives as is.
			var localView = GetLocalView();
			var remoteViewIds = GetRemoteViewIds();
			var remoteViews = GetRemoteViews(remoteViewIds);
			
			var localVideoSize = GetVideoSize(localView);
			var remoteVideoSizes = new Size[remoteViews.Count];
			for (var i = 0; i < remoteVideoSizes.Length; i++)
			{
				remoteVideoSizes[i] = GetVideoSize(remoteViews[i]);
			}
			
			var containerWidth = _Container.Width;
			var containerHeight = _Container.Height;
			var layout = GetLayout(containerWidth, containerHeight, localView != null, remoteViews.Count, remoteViewIds, localVideoSize, remoteVideoSizes);
			
			var scrollPositionX = 0;
			var scrollPositionY = 0;
			var scrollableX = false;
			var scrollableY = false;
			// Only one axis ever scrolls, chosen by Direction. The layout is computed a second
			// time with the scroll bar's thickness removed so the bar does not cover the views;
			// e.g. a 400 px high container with a 17 px bar is laid out at 383 px.
			if (Mode == LayoutMode.InlineOverflow && _ScrollableContainer != null)
			{
				if (Direction == LayoutDirection.Horizontal)
				{
					// AutoScrollPosition is zero or negative once scrolled, so adding it keeps
					// views in place relative to the scrolled content.
					scrollPositionX = _ScrollableContainer.AutoScrollPosition.X;
					if (layout.Width > containerWidth)
					{
						var newContainerHeight = containerHeight - SystemInformation.HorizontalScrollBarHeight;
						layout = GetLayout(containerWidth, newContainerHeight, localView != null, remoteViews.Count, remoteViewIds, localVideoSize, remoteVideoSizes);
						scrollableX = true;
					}
				}
				else
				{
					scrollPositionY = _ScrollableContainer.AutoScrollPosition.Y;
					if (layout.Height > containerHeight)
					{
						var newContainerWidth = containerWidth - SystemInformation.VerticalScrollBarWidth;
						layout = GetLayout(newContainerWidth, containerHeight, localView != null, remoteViews.Count, remoteViewIds, localVideoSize, remoteVideoSizes);
						scrollableY = true;
					}
				}
			}
			
			var localFrame = layout.LocalFrame;
			if (localView != null && localFrame != null)
			{
				localView.Location = new System.Drawing.Point(scrollPositionX + localFrame.X, scrollPositionY + localFrame.Y);
				localView.Width = localFrame.Width;
				localView.Height = localFrame.Height;
				// In Local mode the local view is brought in front of any remote views it
				// overlaps.
				if (Mode == LayoutMode.Local)
				{
					localView.BringToFront();
				}
			}
			
			var remoteFrames = layout.RemoteFrames;
			// Assumes RemoteFrames has no more entries than remoteViews, since both are indexed by
			// i.
			for (var i = 0; i < remoteFrames.Length; i++)
			{
				var remoteView = remoteViews[i];
				var remoteFrame = remoteFrames[i];
				if (remoteView != null && remoteFrame != null)
				{
					remoteView.Location = new System.Drawing.Point(scrollPositionX + remoteFrame.X, scrollPositionY + remoteFrame.Y);
					remoteView.Width = remoteFrame.Width;
					remoteView.Height = remoteFrame.Height;
					if (Mode == LayoutMode.Single)
					{
						remoteView.BringToFront();
					}
				}
			}
			
			if (_ScrollableContainer != null)
			{
				// AutoScroll is switched off first so the scroll bar visibility can be set, then
				// switched back on only in inline overflow mode.
				_ScrollableContainer.AutoScroll = false;
				_ScrollableContainer.HorizontalScroll.Visible = scrollableX;
				_ScrollableContainer.VerticalScroll.Visible = scrollableY;
				_ScrollableContainer.AutoScroll = Mode == LayoutMode.InlineOverflow;
			}
		}
		
		/// <summary>
		/// Returns null for a missing view, a view that is not a PictureBoxControl, or one with no
		/// image yet.
		/// </summary>
		private Size GetVideoSize(Control view)
        {
			if (view == null)
			{
				return null;
			}
			var videoView = view as PictureBoxControl;
			if (videoView == null)
			{
				return null;
			}
			
			var image = videoView.Image;
			if (image != null)
			{
				return new Size(image.Width, image.Height);
			}
			
			return null;
        }
	}
}

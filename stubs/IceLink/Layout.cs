// Stand-in for the IceLink core library (media engine, not served): sizes and the layout of local and
// remote video views. The toolkit libraries (WinForms, WPF) place the views where GetLayout says.
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALMEBEX.IceLink
{
    public class Size
    {
        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public System.Drawing.Size ToStruct()
        {
            return new System.Drawing.Size(Width, Height);
        }
    }

    public class Rectangle
    {
        public static readonly Rectangle Empty = new Rectangle(0, 0, 0, 0);

        public Rectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public static Rectangle FromStruct(System.Drawing.Rectangle rectangle)
        {
            return new Rectangle(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        }

        public int X { get; private set; }

        public int Y { get; private set; }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public Size Size
        {
            get { return new Size(Width, Height); }
        }
    }

    public enum LayoutScale
    {
        /// <summary>
        /// Fit inside, keeping the aspect ratio.
        /// </summary>
        Contain,
        /// <summary>
        /// Fill, keeping the aspect ratio; the overflow is cut.
        /// </summary>
        Cover,
        /// <summary>
        /// Fill, ignoring the aspect ratio.
        /// </summary>
        Stretch,
        /// <summary>
        /// Unscaled, in the middle.
        /// </summary>
        Center,
        /// <summary>
        /// The WinForms name of Contain.
        /// </summary>
        Zoom = Contain
    }

    public enum LayoutMode
    {
        /// <summary>
        /// Remote views tile the container, the local view floats small over them.
        /// </summary>
        FloatLocal,
        /// <summary>
        /// The local view fills the container, the remote views float small over it.
        /// </summary>
        FloatRemote,
        /// <summary>
        /// Every view fills the container; the local one is in front.
        /// </summary>
        Local,
        /// <summary>
        /// Every view fills the container; a remote one is in front.
        /// </summary>
        Single,
        /// <summary>
        /// All views in one row or column of 4:3 frames as high or wide as the container, which may scroll.
        /// </summary>
        InlineOverflow
    }

    public enum LayoutDirection
    {
        Horizontal,
        Vertical
    }

    public class LayoutPreset
    {
        public LayoutMode Mode { get; set; }

        public LayoutDirection Direction { get; set; }
    }

    public class LayoutFrame
    {
        public LayoutFrame(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public int X { get; private set; }

        public int Y { get; private set; }

        public int Width { get; private set; }

        public int Height { get; private set; }

        /// <summary>
        /// Where a picture of the inner size goes in an area of the outer size.
        /// </summary>
        public static LayoutFrame GetScaledFrame(LayoutScale scale, int outerWidth, int outerHeight, int innerWidth, int innerHeight)
        {
            int width = innerWidth, height = innerHeight;
            if (scale == LayoutScale.Stretch || innerWidth <= 0 || innerHeight <= 0)
            {
                width = outerWidth;
                height = outerHeight;
            }
            else if (scale != LayoutScale.Center)
            {
                var ratioX = (double)outerWidth / innerWidth;
                var ratioY = (double)outerHeight / innerHeight;
                var ratio = scale == LayoutScale.Cover ? Math.Max(ratioX, ratioY) : Math.Min(ratioX, ratioY);
                width = (int)(innerWidth * ratio);
                height = (int)(innerHeight * ratio);
            }
            return new LayoutFrame((outerWidth - width) / 2, (outerHeight - height) / 2, width, height);
        }
    }

    /// <summary>
    /// Frames of the local and remote views and the size of the whole layout.
    /// </summary>
    public class Layout
    {
        public int Width { get; set; }

        public int Height { get; set; }

        public LayoutFrame LocalFrame { get; set; }

        public LayoutFrame[] RemoteFrames { get; set; }
    }

    public abstract class LayoutManager<T>
        where T : class
    {
        private const int FloatMargin = 10;
        private T _LocalView;
        private readonly List<string> _RemoteViewIds = new List<string>();
        private readonly Dictionary<string, T> _RemoteViews = new Dictionary<string, T>();

        protected LayoutManager(LayoutPreset preset)
        {
            preset = preset ?? new LayoutPreset();
            Mode = preset.Mode;
            Direction = preset.Direction;
        }

        public virtual LayoutMode Mode { get; set; }

        public LayoutDirection Direction { get; set; }

        protected abstract void AddView(T view);

        protected abstract void RemoveView(T view);

        protected abstract void DispatchToMainThread(Action2<object, object> action, object arg1, object arg2);

        public abstract void Layout();

        public void SetLocalView(T view)
        {
            DispatchToMainThread((newView, unused) =>
            {
                if (_LocalView != null)
                {
                    RemoveView(_LocalView);
                }
                _LocalView = (T)newView;
                AddView(_LocalView);
                Layout();
            }, view, null);
        }

        public void AddRemoteView(string id, T view)
        {
            DispatchToMainThread((viewId, newView) =>
            {
                T oldView;
                if (_RemoteViews.TryGetValue((string)viewId, out oldView))
                {
                    RemoveView(oldView);
                }
                else
                {
                    _RemoteViewIds.Add((string)viewId);
                }
                _RemoteViews[(string)viewId] = (T)newView;
                AddView((T)newView);
                Layout();
            }, id, view);
        }

        protected T GetLocalView()
        {
            return _LocalView;
        }

        protected string[] GetRemoteViewIds()
        {
            return _RemoteViewIds.ToArray();
        }

        protected List<T> GetRemoteViews(string[] remoteViewIds)
        {
            return remoteViewIds.Select(id => _RemoteViews[id]).ToList();
        }

        /// <summary>
        /// Computes the frames for the mode and direction; the video sizes are not looked at.
        /// </summary>
        protected Layout GetLayout(int width, int height, bool hasLocalView, int remoteViewCount, string[] remoteViewIds, Size localVideoSize, Size[] remoteVideoSizes)
        {
            var layout = new Layout { Width = width, Height = height, RemoteFrames = new LayoutFrame[remoteViewCount] };
            var full = new LayoutFrame(0, 0, width, height);
            var small = new Size(width / 4, height / 4);
            switch (Mode)
            {
                case LayoutMode.InlineOverflow:
                    var horizontal = Direction == LayoutDirection.Horizontal;
                    var cellWidth = horizontal ? height * 4 / 3 : width;
                    var cellHeight = horizontal ? height : width * 3 / 4;
                    var index = 0;
                    if (hasLocalView)
                    {
                        layout.LocalFrame = new LayoutFrame(0, 0, cellWidth, cellHeight);
                        index++;
                    }
                    for (var i = 0; i < remoteViewCount; i++, index++)
                    {
                        layout.RemoteFrames[i] = horizontal
                            ? new LayoutFrame(index * cellWidth, 0, cellWidth, cellHeight)
                            : new LayoutFrame(0, index * cellHeight, cellWidth, cellHeight);
                    }
                    layout.Width = horizontal ? index * cellWidth : width;
                    layout.Height = horizontal ? height : index * cellHeight;
                    break;
                case LayoutMode.FloatRemote:
                    layout.LocalFrame = full;
                    for (var i = 0; i < remoteViewCount; i++)
                    {
                        layout.RemoteFrames[i] = new LayoutFrame(width - (i + 1) * (small.Width + FloatMargin), height - small.Height - FloatMargin, small.Width, small.Height);
                    }
                    break;
                case LayoutMode.FloatLocal:
                    var columns = (int)Math.Ceiling(Math.Sqrt(remoteViewCount));
                    var rows = columns == 0 ? 0 : (remoteViewCount + columns - 1) / columns;
                    for (var i = 0; i < remoteViewCount; i++)
                    {
                        layout.RemoteFrames[i] = new LayoutFrame(i % columns * width / columns, i / columns * height / rows, width / columns, height / rows);
                    }
                    layout.LocalFrame = remoteViewCount == 0 ? full : new LayoutFrame(width - small.Width - FloatMargin, height - small.Height - FloatMargin, small.Width, small.Height);
                    break;
                default:
                    layout.LocalFrame = full;
                    for (var i = 0; i < remoteViewCount; i++)
                    {
                        layout.RemoteFrames[i] = full;
                    }
                    break;
            }
            return layout;
        }
    }
}

// Stand-in for the Vintasoft imaging library (not served): WinForms viewers drawn with System.Drawing. An
// ImageViewer shows the focused page of its image collection; a ThumbnailViewer lists the pages as
// thumbnails to focus and select. A viewer with a MasterViewer shares the master's pages and focus.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Vintasoft.Imaging.Utils;

namespace Vintasoft.Imaging.UI
{
    /// <summary>
    /// Normal shows a page at its size in inches (96 pixels an inch), PixelToPixel one screen pixel per
    /// page pixel, Zoom the Normal size times Zoom percent; the Fit modes scale the page to the viewer.
    /// </summary>
    public enum ImageSizeMode
    {
        Normal,
        BestFit,
        FitToWidth,
        FitToHeight,
        PixelToPixel,
        Zoom,
        FitWidth = FitToWidth,
        FitHeight = FitToHeight
    }

    public class FocusedIndexChangedEventArgs : EventArgs
    {
        internal FocusedIndexChangedEventArgs(int oldValue, int newValue) { OldValue = oldValue; NewValue = newValue; }

        public int OldValue { get; }
        public int NewValue { get; }
    }

    /// <summary>Raised after a thumbnail is drawn; Graphics has its origin at the thumbnail's top left corner.</summary>
    public class ThumbnailPaintEventArgs : EventArgs
    {
        internal ThumbnailPaintEventArgs(Graphics graphics, VintasoftImage thumbnail) { Graphics = graphics; Thumbnail = thumbnail; }

        public Graphics Graphics { get; }
        public VintasoftImage Thumbnail { get; }
    }

    public class ThumbnailAppearance
    {
        public Color BackColor { get; set; } = Color.Transparent;
        public Color BorderColor { get; set; } = Color.Transparent;
        public ButtonBorderStyle BorderStyle { get; set; } = ButtonBorderStyle.Solid;
        public int BorderWidth { get; set; }

        internal void DrawBackground(Graphics g, Rectangle r)
        {
            if (BackColor.A == 0)
                return;
            using (Brush brush = new SolidBrush(BackColor))
                g.FillRectangle(brush, r);
        }

        internal void DrawBorder(Graphics g, Rectangle r)
        {
            if (BorderWidth > 0 && BorderColor.A > 0)
                ControlPaint.DrawBorder(g, r, BorderColor, BorderWidth, BorderStyle, BorderColor, BorderWidth, BorderStyle, BorderColor, BorderWidth, BorderStyle, BorderColor, BorderWidth, BorderStyle);
        }
    }

    public abstract class ImageViewerBase : UserControl
    {
        private ImageCollection m_images;
        private ImageViewerBase m_masterViewer;
        private int m_focusedIndex = -1;

        private protected ImageViewerBase()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
            AutoScroll = true;
            SetImages(new ImageCollection());
        }

        public event EventHandler<FocusedIndexChangedEventArgs> FocusedIndexChanged;

        public ImageCollection Images => m_images;

        /// <summary>Index of the focused page, -1 for none.</summary>
        public int FocusedIndex
        {
            get { return m_focusedIndex; }
            set
            {
                if (value < -1 || value >= m_images.Count)
                    throw new ArgumentOutOfRangeException(nameof(value));
                SetFocus(value);
            }
        }

        /// <summary>The viewer whose pages and focus this viewer shares.</summary>
        public ImageViewerBase MasterViewer
        {
            get { return m_masterViewer; }
            set
            {
                if (m_masterViewer != null)
                    m_masterViewer.FocusedIndexChanged -= Master_FocusedIndexChanged;
                m_masterViewer = value;
                if (value != null)
                {
                    SetImages(value.Images);
                    value.FocusedIndexChanged += Master_FocusedIndexChanged;
                    SetFocus(value.FocusedIndex);
                }
            }
        }

        private protected void SetFocus(int index)
        {
            if (index == m_focusedIndex)
                return;
            int oldIndex = m_focusedIndex;
            m_focusedIndex = index;
            if (m_masterViewer != null && m_masterViewer.FocusedIndex != index)
                m_masterViewer.SetFocus(index);
            OnFocusedIndexChanged(oldIndex, index);
        }

        private protected virtual void OnFocusedIndexChanged(int oldIndex, int newIndex)
        {
            Invalidate();
            FocusedIndexChanged?.Invoke(this, new FocusedIndexChangedEventArgs(oldIndex, newIndex));
        }

        /// <summary>Keeps the focus on a page: the first one when pages come into an empty collection.</summary>
        private protected virtual void OnImagesChanged(ImageCollectionChangeEventArgs e)
        {
            int count = m_images.Count;
            if (m_focusedIndex >= count)
                SetFocus(count - 1);
            else if (m_focusedIndex == -1 && count > 0)
                SetFocus(0);
            Invalidate();
        }

        private protected virtual void OnImageChanged(VintasoftImage image)
        {
            Invalidate();
        }

        /// <summary>Where the page fits into r with its shape kept, centred.</summary>
        internal static RectangleF FitInto(VintasoftImage image, RectangleF r)
        {
            SizeF size = new SizeF(image.Width * 96f / image.Resolution.Horizontal, image.Height * 96f / image.Resolution.Vertical);
            float scale = Math.Min(r.Width / size.Width, r.Height / size.Height);
            return new RectangleF(r.X + (r.Width - size.Width * scale) / 2, r.Y + (r.Height - size.Height * scale) / 2, size.Width * scale, size.Height * scale);
        }

        private void SetImages(ImageCollection images)
        {
            if (m_images != null)
            {
                m_images.ImageCollectionChanged -= Images_ImageCollectionChanged;
                m_images.ImageChanged -= Images_ImageChanged;
            }
            m_images = images;
            images.ImageCollectionChanged += Images_ImageCollectionChanged;
            images.ImageChanged += Images_ImageChanged;
            OnImagesChanged(new ImageCollectionChangeEventArgs(ImageCollectionChangeAction.Add, new VintasoftImage[0]));
        }

        private void Images_ImageCollectionChanged(object sender, ImageCollectionChangeEventArgs e) => OnImagesChanged(e);

        private void Images_ImageChanged(object sender, EventArgs e) => OnImageChanged((VintasoftImage)sender);

        private void Master_FocusedIndexChanged(object sender, FocusedIndexChangedEventArgs e) => SetFocus(m_masterViewer.FocusedIndex);
    }

    /// <summary>Shows the focused page.</summary>
    public class ImageViewer : ImageViewerBase
    {
        private ImageSizeMode m_sizeMode = ImageSizeMode.BestFit;
        private int m_zoom = 100;
        private VintasoftImage m_shownImage;
        private bool m_layingOut;
        private bool m_layoutChanged;

        public event EventHandler<ImageLoadedEventArgs> ImageLoaded;

        public VintasoftImage Image => FocusedIndex >= 0 && FocusedIndex < Images.Count ? Images[FocusedIndex] : null;

        public ImageSizeMode SizeMode
        {
            get { return m_sizeMode; }
            set { m_sizeMode = value; UpdateImageLayout(); }
        }

        /// <summary>Zoom in percent, used in the Zoom size mode.</summary>
        public int Zoom
        {
            get { return m_zoom; }
            set { m_zoom = value; UpdateImageLayout(); }
        }

        /// <summary>The zoom in percent of the shown page in every size mode (100 = Normal).</summary>
        public float ZoomExtended => DevicePerDip.Width * 100;

        /// <summary>Kept for the callers; the stand-in draws on the UI thread.</summary>
        public int MaxThreadsForRendering { get; set; } = 1;

        public PointF PointToImageF(Point point)
        {
            RectangleF r = ImageRectangle;
            SizeF scale = PixelScale;
            return new PointF((point.X - r.X) / scale.Width, (point.Y - r.Y) / scale.Height);
        }

        public PointF PointToControl(PointF imagePoint)
        {
            RectangleF r = ImageRectangle;
            SizeF scale = PixelScale;
            return new PointF(r.X + imagePoint.X * scale.Width, r.Y + imagePoint.Y * scale.Height);
        }

        public bool IsPointOnImage(Point point) => Image != null && ImageRectangle.Contains(point);

        /// <summary>Mono keeps visible scroll bars inside the client area; .NET takes them out of it.</summary>
        private static readonly bool s_scrollBarsInClientArea = Type.GetType("Mono.Runtime") != null;

        /// <summary>The part of the client area that shows the page.</summary>
        private Size ViewportSize
        {
            get
            {
                Size size = ClientSize;
                if (s_scrollBarsInClientArea && VerticalScroll.Visible)
                    size.Width -= SystemInformation.VerticalScrollBarWidth;
                if (s_scrollBarsInClientArea && HorizontalScroll.Visible)
                    size.Height -= SystemInformation.HorizontalScrollBarHeight;
                return size;
            }
        }

        /// <summary>Screen pixels per page pixel.</summary>
        internal SizeF PixelScale
        {
            get
            {
                VintasoftImage image = Image;
                if (image == null)
                    return new SizeF(1, 1);
                if (m_sizeMode == ImageSizeMode.PixelToPixel)
                    return new SizeF(1, 1);
                SizeF dip = new SizeF(image.Width * 96f / image.Resolution.Horizontal, image.Height * 96f / image.Resolution.Vertical);
                Size viewport = ViewportSize;
                float factor;
                switch (m_sizeMode)
                {
                    case ImageSizeMode.Normal: factor = 1; break;
                    case ImageSizeMode.Zoom: factor = m_zoom / 100f; break;
                    case ImageSizeMode.FitToWidth: factor = viewport.Width / dip.Width; break;
                    case ImageSizeMode.FitToHeight: factor = viewport.Height / dip.Height; break;
                    default: factor = Math.Min(viewport.Width / dip.Width, viewport.Height / dip.Height); break;
                }
                factor = Math.Max(factor, 0.01f);
                return new SizeF(factor * 96f / image.Resolution.Horizontal, factor * 96f / image.Resolution.Vertical);
            }
        }

        /// <summary>Screen pixels per DIP of the page.</summary>
        internal SizeF DevicePerDip
        {
            get
            {
                VintasoftImage image = Image;
                SizeF scale = PixelScale;
                return image == null ? scale : new SizeF(scale.Width * image.Resolution.Horizontal / 96f, scale.Height * image.Resolution.Vertical / 96f);
            }
        }

        /// <summary>Where the page is drawn, in control coordinates: centred when it is smaller than the viewer, else scrolled.</summary>
        internal RectangleF ImageRectangle
        {
            get
            {
                VintasoftImage image = Image;
                if (image == null)
                    return RectangleF.Empty;
                SizeF scale = PixelScale;
                Size viewport = ViewportSize;
                float width = image.Width * scale.Width, height = image.Height * scale.Height;
                return new RectangleF(
                    width < viewport.Width ? (viewport.Width - width) / 2 : AutoScrollPosition.X,
                    height < viewport.Height ? (viewport.Height - height) / 2 : AutoScrollPosition.Y,
                    width, height);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            VintasoftImage image = Image;
            if (image == null)
                return;
            e.Graphics.InterpolationMode = InterpolationMode.HighQualityBilinear;
            e.Graphics.DrawImage(image.Bitmap, ImageRectangle);
        }

        /// <summary>The scroll bars are settled in the layout; the page then gets what they leave.</summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            // A new scroll area takes effect in a later layout.
            if (UpdateImageLayout() && IsHandleCreated)
                BeginInvoke(new Action(PerformLayout));
        }

        private protected override void OnFocusedIndexChanged(int oldIndex, int newIndex)
        {
            base.OnFocusedIndexChanged(oldIndex, newIndex);
            CheckShownImage();
        }

        private protected override void OnImagesChanged(ImageCollectionChangeEventArgs e)
        {
            base.OnImagesChanged(e);
            CheckShownImage();
        }

        private protected override void OnImageChanged(VintasoftImage image)
        {
            base.OnImageChanged(image);
            UpdateImageLayout();
        }

        /// <summary>Raises ImageLoaded when another page comes into view.</summary>
        private void CheckShownImage()
        {
            if (m_shownImage == Image)
                return;
            m_shownImage = Image;
            UpdateImageLayout();
            if (m_shownImage != null)
                ImageLoaded?.Invoke(this, new ImageLoadedEventArgs(FocusedIndex));
        }

        /// <summary>Sets the scroll area to the page (again when scroll bars coming or going change the viewport); true if it changed.</summary>
        private bool UpdateImageLayout()
        {
            if (m_layingOut)
            {
                m_layoutChanged = true;
                return false;
            }
            m_layingOut = true;
            bool changed = false;
            try
            {
                for (int i = 0; i < 3; i++)
                {
                    RectangleF r = ImageRectangle;
                    Size size = new Size((int)r.Width, (int)r.Height);
                    if (size == AutoScrollMinSize && !m_layoutChanged)
                        break;
                    m_layoutChanged = false;
                    AutoScrollMinSize = size;
                    changed = true;
                }
            }
            finally
            {
                m_layingOut = false;
            }
            Invalidate();
            return changed;
        }
    }

    /// <summary>The selected thumbnails, in page order.</summary>
    public class SelectedIndexCollection : IEnumerable<int>
    {
        private readonly ThumbnailViewer m_viewer;
        private List<int> m_indices = new List<int>();

        internal SelectedIndexCollection(ThumbnailViewer viewer) { m_viewer = viewer; }

        public event EventHandler Changed;

        public int Count => m_indices.Count;

        public int this[int index] => m_indices[index];

        public void Add(int index)
        {
            if (index < 0 || index >= m_viewer.Images.Count)
                throw new ArgumentOutOfRangeException(nameof(index));
            Set(m_indices.Concat(new[] { index }));
        }

        internal bool Contains(int index) => m_indices.Contains(index);

        internal void Set(IEnumerable<int> indices)
        {
            List<int> list = indices.Distinct().OrderBy(i => i).ToList();
            if (list.SequenceEqual(m_indices))
                return;
            m_indices = list;
            m_viewer.Invalidate();
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public IEnumerator<int> GetEnumerator() => m_indices.ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Lists the pages as thumbnails; a click focuses and selects one, Ctrl adds or removes, Shift selects a range.</summary>
    public class ThumbnailViewer : ImageViewerBase
    {
        private Size m_thumbnailSize = new Size(100, 100);
        private Padding m_thumbnailMargin = new Padding(3);
        private int m_hoveredIndex = -1;
        private bool m_selecting;
        private readonly Dictionary<VintasoftImage, Tuple<int, Bitmap>> m_thumbnails = new Dictionary<VintasoftImage, Tuple<int, Bitmap>>();

        public ThumbnailViewer()
        {
            SelectedIndices = new SelectedIndexCollection(this);
        }

        public event EventHandler<ThumbnailPaintEventArgs> ThumbnailPainted;

        public SelectedIndexCollection SelectedIndices { get; }

        public Size ThumbnailSize
        {
            get { return m_thumbnailSize; }
            set { m_thumbnailSize = value; UpdateThumbnailLayout(); }
        }

        public Padding ThumbnailMargin
        {
            get { return m_thumbnailMargin; }
            set { m_thumbnailMargin = value; UpdateThumbnailLayout(); }
        }

        public ThumbnailAppearance ThumbnailAppearance { get; set; } = new ThumbnailAppearance();
        public ThumbnailAppearance SelectedThumbnailAppearance { get; set; } = new ThumbnailAppearance { BackColor = SystemColors.Highlight };
        public ThumbnailAppearance HoveredThumbnailAppearance { get; set; } = new ThumbnailAppearance();
        public ThumbnailAppearance FocusedThumbnailAppearance { get; set; } = new ThumbnailAppearance { BorderColor = Color.Gray, BorderWidth = 1, BorderStyle = ButtonBorderStyle.Dotted };

        /// <summary>Kept for the callers: thumbnails are made when drawn, so none is ever shown as not ready.</summary>
        public ThumbnailAppearance NotReadyThumbnailAppearance { get; set; } = new ThumbnailAppearance();

        /// <summary>Shown on a right click on a thumbnail.</summary>
        public ContextMenuStrip ThumbnailContextMenu { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            for (int i = 0; i < Images.Count; i++)
            {
                Rectangle r = ThumbnailRectangle(i);
                if (!r.IntersectsWith(e.ClipRectangle))
                    continue;
                ThumbnailAppearance[] appearances = new[]
                {
                    ThumbnailAppearance,
                    SelectedIndices.Contains(i) ? SelectedThumbnailAppearance : null,
                    i == m_hoveredIndex ? HoveredThumbnailAppearance : null,
                    i == FocusedIndex ? FocusedThumbnailAppearance : null
                }.Where(a => a != null).ToArray();
                foreach (ThumbnailAppearance appearance in appearances)
                    appearance.DrawBackground(g, r);
                Rectangle picture = r;
                picture.Inflate(-2, -2);
                DrawThumbnail(g, Images[i], FitInto(Images[i], picture));
                foreach (ThumbnailAppearance appearance in appearances)
                    appearance.DrawBorder(g, r);
                GraphicsState state = g.Save();
                g.TranslateTransform(r.X, r.Y);
                ThumbnailPainted?.Invoke(this, new ThumbnailPaintEventArgs(g, Images[i]));
                g.Restore(state);
            }
        }

        /// <summary>Draws the picture of a page into box.</summary>
        internal virtual void DrawThumbnail(Graphics g, VintasoftImage image, RectangleF box)
        {
            Size size = new Size(Math.Max(1, (int)box.Width), Math.Max(1, (int)box.Height));
            Tuple<int, Bitmap> thumbnail;
            if (!m_thumbnails.TryGetValue(image, out thumbnail) || thumbnail.Item1 != image.Version || thumbnail.Item2.Size != size)
            {
                thumbnail?.Item2.Dispose();
                m_thumbnails[image] = thumbnail = Tuple.Create(image.Version, BitmapTools.Draw(image.Bitmap, size.Width, size.Height, 96, 96));
            }
            g.DrawImage(thumbnail.Item2, box.Location);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            int index = IndexAt(e.Location);
            if (index < 0)
                return;
            if (e.Button == MouseButtons.Left || !SelectedIndices.Contains(index))
            {
                IEnumerable<int> selection;
                if ((ModifierKeys & Keys.Control) != 0)
                    selection = SelectedIndices.Contains(index) && SelectedIndices.Count > 1 ? SelectedIndices.Where(i => i != index) : SelectedIndices.Concat(new[] { index });
                else if ((ModifierKeys & Keys.Shift) != 0 && FocusedIndex >= 0)
                    selection = Enumerable.Range(Math.Min(FocusedIndex, index), Math.Abs(FocusedIndex - index) + 1);
                else
                    selection = new[] { index };
                m_selecting = true;
                try
                {
                    SelectedIndices.Set(selection.ToList());
                    FocusedIndex = index;
                }
                finally
                {
                    m_selecting = false;
                }
            }
            if (e.Button == MouseButtons.Right)
                ThumbnailContextMenu?.Show(this, e.Location);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            SetHovered(IndexAt(e.Location));
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            SetHovered(-1);
        }

        protected override void OnClientSizeChanged(EventArgs e)
        {
            base.OnClientSizeChanged(e);
            UpdateThumbnailLayout();
        }

        /// <summary>A focused page is selected, alone unless it already is, and scrolled into view.</summary>
        private protected override void OnFocusedIndexChanged(int oldIndex, int newIndex)
        {
            if (!m_selecting && newIndex >= 0 && !SelectedIndices.Contains(newIndex))
                SelectedIndices.Set(new[] { newIndex });
            if (newIndex >= 0)
            {
                Rectangle r = ThumbnailRectangle(newIndex);
                if (r.Top < 0 || r.Bottom > ClientSize.Height)
                    AutoScrollPosition = new Point(-AutoScrollPosition.X, r.Top - AutoScrollPosition.Y - m_thumbnailMargin.Top);
            }
            base.OnFocusedIndexChanged(oldIndex, newIndex);
        }

        private protected override void OnImagesChanged(ImageCollectionChangeEventArgs e)
        {
            if (e.Action != ImageCollectionChangeAction.Add)
            {
                foreach (VintasoftImage image in e.Images.Where(m_thumbnails.ContainsKey))
                {
                    m_thumbnails[image].Item2.Dispose();
                    m_thumbnails.Remove(image);
                }
                SelectedIndices?.Set(new int[0]);
            }
            base.OnImagesChanged(e);
            if (SelectedIndices != null && SelectedIndices.Count == 0 && FocusedIndex >= 0)
                SelectedIndices.Set(new[] { FocusedIndex });
            UpdateThumbnailLayout();
        }

        private Size CellSize => new Size(m_thumbnailSize.Width + m_thumbnailMargin.Horizontal, m_thumbnailSize.Height + m_thumbnailMargin.Vertical);

        private int Columns => Math.Max(1, ClientSize.Width / Math.Max(1, CellSize.Width));

        private Rectangle ThumbnailRectangle(int index)
        {
            Size cell = CellSize;
            return new Rectangle(
                AutoScrollPosition.X + index % Columns * cell.Width + m_thumbnailMargin.Left,
                AutoScrollPosition.Y + index / Columns * cell.Height + m_thumbnailMargin.Top,
                m_thumbnailSize.Width, m_thumbnailSize.Height);
        }

        private int IndexAt(Point point)
        {
            for (int i = 0; i < Images.Count; i++)
            {
                if (ThumbnailRectangle(i).Contains(point))
                    return i;
            }
            return -1;
        }

        private void SetHovered(int index)
        {
            if (index == m_hoveredIndex)
                return;
            m_hoveredIndex = index;
            Invalidate();
        }

        private void UpdateThumbnailLayout()
        {
            int rows = (Images.Count + Columns - 1) / Columns;
            AutoScrollMinSize = new Size(Columns * CellSize.Width, rows * CellSize.Height);
            Invalidate();
        }
    }
}

namespace Vintasoft.Imaging.UI.VisualTools
{
    public class VisualToolMouseEventArgs : MouseEventArgs
    {
        internal VisualToolMouseEventArgs(ImageViewer viewer, MouseEventArgs e) : base(e.Button, e.Clicks, e.X, e.Y, e.Delta) { Viewer = viewer; }

        public ImageViewer Viewer { get; }
    }
}

namespace Vintasoft.Imaging.UI.VisualTools.UserInteraction
{
    /// <summary>Builds or transforms an annotation through the areas a user drags.</summary>
    public interface IInteractionController
    {
        IList<InteractionArea> InteractionAreas { get; }
    }

    public abstract class InteractionArea
    {
        public Pen BorderPen { get; set; } = new Pen(Color.Black, 1);
        public Brush FillBrush { get; set; } = new SolidBrush(Color.White);
    }

    /// <summary>A round handle: drawn with Radius, grabbed within InteractionRadius (screen pixels).</summary>
    public class InteractionPoint : InteractionArea
    {
        internal InteractionPoint() { }

        public float Radius { get; set; } = 4;
        public float InteractionRadius { get; set; } = 6;

        internal void Draw(Graphics g, PointF center)
        {
            RectangleF r = new RectangleF(center.X - Radius, center.Y - Radius, 2 * Radius, 2 * Radius);
            if (FillBrush != null)
                g.FillEllipse(FillBrush, r);
            if (BorderPen != null)
                g.DrawEllipse(BorderPen, r);
        }

        internal bool Contains(PointF center, PointF point)
        {
            float dx = point.X - center.X, dy = point.Y - center.Y;
            float radius = Math.Max(Radius, InteractionRadius);
            return dx * dx + dy * dy <= radius * radius;
        }

        /// <summary>Four handles for the corners of a box: top left, top right, bottom right, bottom left.</summary>
        internal static List<InteractionArea> Corners()
        {
            return Enumerable.Range(0, 4).Select(i => (InteractionArea)new InteractionPoint()).ToList();
        }
    }
}

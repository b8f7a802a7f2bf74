// Stand-in for the Vintasoft imaging library (not served): the WinForms annotation viewer. It draws the
// annotations of the focused page over it through one view per annotation (AnnotationViewFactory makes
// them), lets a user select (Ctrl adds), move, resize at the corner handles and turn at the rotation point,
// builds new annotations by dragging, edits the text of a text annotation on a double click, and burns
// annotations into page pixels.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Vintasoft.Imaging.Annotation.UI.VisualTools;
using Vintasoft.Imaging.Annotation.UI.VisualTools.UserInteraction;
using Vintasoft.Imaging.UI;
using Vintasoft.Imaging.UI.VisualTools.UserInteraction;
using Vintasoft.Imaging.Utils;

namespace Vintasoft.Imaging.Annotation.UI
{
    /// <summary>Tells which view class shows which annotation class; a derived data class falls back to its base's view.</summary>
    public static class AnnotationViewFactory
    {
        /// <summary>
        /// Keeps one view per annotation of the shown page and turns mouse input into changes of
        /// the annotation data. Reading the viewer's annotation properties, painting and pressing
        /// first check whether the shown image changed; if so, building, selection, focus and drag
        /// state are dropped and the viewer rebinds to that page's list, whose ItemsChanged event
        /// lets the view collection reuse or create views. A left press starts a pending build,
        /// grabs a handle of the focused view, or selects a view and begins a move, and mouse moves
        /// update the data until release. Points convert between control pixels and page DIP
        /// through ImageRectangle and DevicePerDip.
        /// </summary>
        private static readonly Dictionary<Type, Type> s_views = new Dictionary<Type, Type>
        {
            { typeof(HighlightAnnotationData), typeof(HighlightAnnotationView) },
            { typeof(EllipseAnnotationData), typeof(EllipseAnnotationView) },
            { typeof(LineAnnotationData), typeof(LineAnnotationView) },
            { typeof(LinesAnnotationData), typeof(LinesAnnotationView) },
            { typeof(TextAnnotationData), typeof(TextAnnotationView) },
            { typeof(StampAnnotationData), typeof(StampAnnotationView) }
        };

        public static void RegisterViewForAnnotationData(Type annotationDataType, Type annotationViewType)
        {
            lock (s_views)
                s_views[annotationDataType] = annotationViewType;
        }

        public static AnnotationView CreateView(AnnotationData annotationData)
        {
            lock (s_views)
            {
                for (Type type = annotationData.GetType(); type != null; type = type.BaseType)
                {
                    Type viewType;
                    if (s_views.TryGetValue(type, out viewType))
                        return (AnnotationView)Activator.CreateInstance(viewType, annotationData);
                }
            }
            throw new NotSupportedException("No view is registered for " + annotationData.GetType().FullName + ".");
        }
    }

    /// <summary>Shows one annotation in a viewer. Transformer null means it can't be moved or resized.</summary>
    public abstract class AnnotationView
    {
        private IInteractionController m_transformer = new CornerTransformer();

        private protected AnnotationView(AnnotationData annotationData)
        {
            Data = annotationData;
        }

        public AnnotationData Data { get; }

        public PointF Location { get { return Data.Location; } set { Data.Location = value; } }

        public SizeF Size { get { return Data.Size; } set { Data.Size = value; } }

        /// <summary>Builds the annotation while it is drawn; null builds it from the two points of the drag.</summary>
        public IInteractionController Builder { get; set; }

        public virtual IInteractionController Transformer
        {
            get { return m_transformer; }
            set { m_transformer = value; }
        }

        public bool IsSelected => Viewer != null && Viewer.SelectedAnnotations.Contains(this);

        internal AnnotationViewer Viewer { get; set; }

        /// <summary>The bounding box on the page, DIP.</summary>
        public virtual RectangleF GetAuthorBoundingBox() => GetAuthorBoundingBox(Data.Location, Data.Size, Data.Rotation);

        public virtual RectangleF GetAuthorBoundingBox(PointF location, SizeF size, float rotation) => Data.GetBounds(location, size, rotation);

        /// <summary>Called after the annotation is drawn, with the graphics in page DIP.</summary>
        protected virtual void OnDrawn(Graphics g) { }

        /// <summary>Called when the view is selected or unselected, focused or not, built or transformed.</summary>
        protected virtual void OnStateChanged() { }

        private protected void SetTransformer(IInteractionController transformer) { m_transformer = transformer; }

        internal void Draw(Graphics g)
        {
            Data.Draw(g);
            OnDrawn(g);
        }

        internal void RaiseStateChanged() => OnStateChanged();
    }

    public class HighlightAnnotationView : AnnotationView
    {
        public HighlightAnnotationView(HighlightAnnotationData annotationData) : base(annotationData) { }
    }

    public class EllipseAnnotationView : AnnotationView
    {
        public EllipseAnnotationView(EllipseAnnotationData annotationData) : base(annotationData) { }
    }

    public class LineAnnotationView : AnnotationView
    {
        public LineAnnotationView(LineAnnotationData annotationData) : base(annotationData) { }
    }

    public class LinesAnnotationView : AnnotationView, IPointBasedAnnotation
    {
        public LinesAnnotationView(LinesAnnotationData annotationData) : base(annotationData) { }

        List<PointF> IPointBasedAnnotation.Points => ((LinesAnnotationData)Data).Points;
    }

    internal class StampAnnotationView : AnnotationView
    {
        public StampAnnotationView(StampAnnotationData annotationData) : base(annotationData) { }
    }

    public class TextAnnotationView : AnnotationView
    {
        public TextAnnotationView(TextAnnotationData annotationData) : base(annotationData)
        {
            TextTransformer = new RectangularTextAnnotationTransformer(this);
            SetTransformer(TextTransformer);
        }

        /// <summary>Transforms the annotation and edits its text in a text box.</summary>
        public RectangularTextAnnotationTransformer TextTransformer { get; }
    }

    /// <summary>The views of the annotations of the shown page, in drawing order; it follows the page's annotation list.</summary>
    public class AnnotationViewCollection : IEnumerable<AnnotationView>
    {
        private readonly AnnotationViewer m_viewer;
        private readonly AnnotationDataCollection m_data;
        private List<AnnotationView> m_views = new List<AnnotationView>();
        private AnnotationView m_adding;

        internal AnnotationViewCollection(AnnotationViewer viewer, AnnotationDataCollection data)
        {
            m_viewer = viewer;
            m_data = data;
            Reconcile();
        }

        public int Count => m_views.Count;

        public AnnotationView this[int index] => m_views[index];

        public int IndexOf(AnnotationView view) => m_views.IndexOf(view);

        /// <summary>Adds the view's annotation to the page.</summary>
        public void Add(AnnotationView view)
        {
            m_adding = view;
            try
            {
                m_data.Add(view.Data);
            }
            finally
            {
                m_adding = null;
            }
        }

        /// <summary>Removes every annotation from the page.</summary>
        public void Clear() => m_data.Clear();

        public IEnumerator<AnnotationView> GetEnumerator() => m_views.ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>Keeps a view per annotation: the ones it has, the one being added, new ones from the factory.</summary>
        internal void Reconcile()
        {
            Dictionary<AnnotationData, AnnotationView> known = m_views.ToDictionary(v => v.Data);
            if (m_adding != null)
                known[m_adding.Data] = m_adding;
            List<AnnotationView> views = m_data.Select(d => known.ContainsKey(d) ? known[d] : AnnotationViewFactory.CreateView(d)).ToList();
            AnnotationView[] removed = m_views.Except(views).ToArray();
            m_views = views;
            foreach (AnnotationView view in views)
                view.Viewer = m_viewer;
            m_viewer.OnViewsRemoved(removed);
        }
    }

    public class SelectedAnnotationViewCollection : IEnumerable<AnnotationView>
    {
        private readonly AnnotationViewer m_viewer;
        private readonly List<AnnotationView> m_views = new List<AnnotationView>();

        internal SelectedAnnotationViewCollection(AnnotationViewer viewer) { m_viewer = viewer; }

        public event EventHandler Changed;

        public int Count => m_views.Count;

        public AnnotationView this[int index] => m_views[index];

        public void Add(AnnotationView view)
        {
            if (m_views.Contains(view))
                return;
            m_views.Add(view);
            OnChanged(new[] { view });
        }

        public void Clear()
        {
            if (m_views.Count == 0)
                return;
            AnnotationView[] old = m_views.ToArray();
            m_views.Clear();
            OnChanged(old);
        }

        public void ClearAndAddRange(params AnnotationView[] views)
        {
            AnnotationView[] old = m_views.ToArray();
            m_views.Clear();
            m_views.AddRange(views.Distinct());
            OnChanged(old.Concat(views));
        }

        /// <summary>A copy is walked, so a caller may remove annotations while it walks the selection.</summary>
        public IEnumerator<AnnotationView> GetEnumerator() => m_views.ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal bool Contains(AnnotationView view) => m_views.Contains(view);

        internal void Remove(AnnotationView view)
        {
            if (m_views.Remove(view))
                OnChanged(new[] { view });
        }

        private void OnChanged(IEnumerable<AnnotationView> affected)
        {
            foreach (AnnotationView view in affected.Distinct().ToArray())
                view.RaiseStateChanged();
            m_viewer.Invalidate();
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class AnnotationViewController
    {
        public AnnotationViewController(AnnotationDataController annotationDataController)
        {
            DataController = annotationDataController;
        }

        internal AnnotationDataController DataController { get; }

        /// <summary>Draws the annotations of a page into its pixels; they are part of the page then and leave its annotation list.</summary>
        public void BurnAnnotationCollectionOnImage(int index)
        {
            VintasoftImage image = DataController.Images[index];
            AnnotationDataCollection annotations = DataController.GetAnnotations(index);
            image.Bitmap = Burn(image, annotations);
            annotations.Clear();
        }

        /// <summary>A copy of a page with its annotations drawn into it.</summary>
        public VintasoftImage GetImageWithAnnotations(int index)
        {
            VintasoftImage image = DataController.Images[index];
            return new VintasoftImage(Burn(image, DataController.GetAnnotations(index)), image.SourceInfo, true) { Tag = image.Tag };
        }

        private static Bitmap Burn(VintasoftImage image, AnnotationDataCollection annotations)
        {
            Bitmap result = BitmapTools.ToRgb(image.Bitmap);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.ScaleTransform(image.Resolution.Horizontal / 96f, image.Resolution.Vertical / 96f);
                foreach (AnnotationData annotation in annotations)
                    annotation.Draw(g);
            }
            return result;
        }
    }

    /// <summary>Thumbnails that show the annotations of their pages.</summary>
    public class AnnotatedThumbnailViewer : ThumbnailViewer
    {
        internal override void DrawThumbnail(Graphics g, VintasoftImage image, RectangleF box)
        {
            base.DrawThumbnail(g, image, box);
            AnnotationDataCollection annotations = Images.AnnotationController?.Find(image);
            if (annotations == null || annotations.Count == 0)
                return;
            GraphicsState state = g.Save();
            g.SetClip(box);
            g.TranslateTransform(box.X, box.Y);
            g.ScaleTransform(box.Width * image.Resolution.Horizontal / (image.Width * 96f), box.Height * image.Resolution.Vertical / (image.Height * 96f));
            foreach (AnnotationData annotation in annotations)
                annotation.Draw(g);
            g.Restore(state);
        }
    }

    public class AnnotationViewer : ImageViewer
    {
        private enum DragMode { None, Move, Resize, Rotate }

        /// <summary>Screen pixels around an annotation that still hit it.</summary>
        private const float HIT_TOLERANCE = 4;

        private VintasoftImage m_viewsImage;
        private AnnotationDataCollection m_viewsData;
        private AnnotationViewCollection m_views;
        private AnnotationView m_focusedView;
        private AnnotationView m_buildingView;
        private bool m_buildingStarted;
        private PointF m_buildingStart;
        private DragMode m_dragMode;
        private AnnotationView m_dragView;
        private PointF m_dragStart;
        private PointF m_dragLocation;
        private SizeF m_dragSize;
        private RectangleF m_dragBounds;
        private int m_dragCorner;
        private Cursor m_cursorBeforeHandle;
        private AnnotationViewController m_viewController;

        public AnnotationViewer()
        {
            SelectedAnnotations = new SelectedAnnotationViewCollection(this);
            SyncViews();
        }

        public event EventHandler<AnnotationViewEventArgs> AnnotationBuildingStarted;
        public event EventHandler<AnnotationViewEventArgs> AnnotationBuildingFinished;
        public event EventHandler<AnnotationViewEventArgs> AnnotationBuildingCanceled;
        public event EventHandler<AnnotationViewEventArgs> AnnotationTransformingStarted;
        public event EventHandler<AnnotationViewEventArgs> AnnotationTransformingFinished;
        public event EventHandler<AnnotationViewChangedEventArgs> FocusedAnnotationViewChanged;

        /// <summary>Raised when Delete is pressed in the viewer; the viewer itself removes nothing.</summary>
        public event EventHandler<KeyEventArgs> DeleteKeyPressed;

        /// <summary>Kept for the callers; the stand-in bounds no annotation by it.</summary>
        public Rectangle AnnotationBoundingRect { get; set; }

        public AnnotationVisualTool AnnotationVisualTool { get; } = new AnnotationVisualTool();

        public AnnotationDataController AnnotationDataController => Images.AnnotationController ?? new AnnotationDataController(Images);

        public AnnotationViewController AnnotationViewController
        {
            get
            {
                AnnotationDataController dataController = AnnotationDataController;
                if (m_viewController == null || m_viewController.DataController != dataController)
                    m_viewController = new AnnotationViewController(dataController);
                return m_viewController;
            }
        }

        /// <summary>The annotations of the shown page; null without a page.</summary>
        public AnnotationDataCollection AnnotationDataCollection
        {
            get { SyncViews(); return m_viewsData; }
        }

        public AnnotationViewCollection AnnotationViewCollection
        {
            get { SyncViews(); return m_views; }
        }

        public SelectedAnnotationViewCollection SelectedAnnotations { get; }

        public AnnotationView FocusedAnnotationView
        {
            get { SyncViews(); return m_focusedView; }
            set
            {
                SyncViews();
                if (m_focusedView == value)
                    return;
                AnnotationView old = m_focusedView;
                m_focusedView = value;
                old?.RaiseStateChanged();
                value?.RaiseStateChanged();
                Invalidate();
                FocusedAnnotationViewChanged?.Invoke(this, new AnnotationViewChangedEventArgs(old, value));
            }
        }

        public AnnotationData FocusedAnnotationData => FocusedAnnotationView?.Data;

        public bool IsAnnotationBuilding => m_buildingView != null;

        /// <summary>Adds the view's annotation to the shown page and builds it with the next drag (or the one going on).</summary>
        public void AddAndBuildAnnotation(AnnotationView view)
        {
            SyncViews();
            if (m_views == null)
                throw new InvalidOperationException("No page is shown.");
            CancelAnnotationBuilding();
            m_views.Add(view);
            m_buildingView = view;
            m_buildingStarted = false;
            view.RaiseStateChanged();
            AnnotationBuildingStarted?.Invoke(this, new AnnotationViewEventArgs(view));
        }

        /// <summary>Ends building: the new annotation is focused and selected.</summary>
        public void FinishAnnotationBuilding()
        {
            AnnotationView view = m_buildingView;
            if (view == null)
                return;
            m_buildingView = null;
            SelectedAnnotations.ClearAndAddRange(view);
            FocusedAnnotationView = view;
            MasterViewer?.Invalidate();
            AnnotationBuildingFinished?.Invoke(this, new AnnotationViewEventArgs(view));
        }

        /// <summary>Ends building and takes the new annotation off the page.</summary>
        public void CancelAnnotationBuilding()
        {
            AnnotationView view = m_buildingView;
            if (view == null)
                return;
            m_buildingView = null;
            m_viewsData?.Remove(view.Data);
            AnnotationBuildingCanceled?.Invoke(this, new AnnotationViewEventArgs(view));
        }

        public void BringFocusedAnnotationToBack()
        {
            if (FocusedAnnotationView != null)
                m_viewsData.Move(m_focusedView.Data, 0);
        }

        public void BringFocusedAnnotationToFront()
        {
            if (FocusedAnnotationView != null)
                m_viewsData.Move(m_focusedView.Data, m_viewsData.Count - 1);
        }

        protected virtual void OnAnnotationTransformingStarted(AnnotationViewEventArgs e)
        {
            AnnotationTransformingStarted?.Invoke(this, e);
        }

        protected virtual void OnAnnotationTransformingFinished(AnnotationViewEventArgs e)
        {
            AnnotationTransformingFinished?.Invoke(this, e);
        }

        /// <summary>A page rectangle (DIP) in control coordinates.</summary>
        internal RectangleF ToControl(RectangleF dip)
        {
            PointF location = ToControl(dip.Location);
            SizeF scale = DevicePerDip;
            return new RectangleF(location, new SizeF(dip.Width * scale.Width, dip.Height * scale.Height));
        }

        internal void OnViewsRemoved(AnnotationView[] removed)
        {
            foreach (AnnotationView view in removed)
            {
                SelectedAnnotations.Remove(view);
                if (m_focusedView == view)
                    FocusedAnnotationView = null;
                if (m_buildingView == view)
                    m_buildingView = null;
                if (m_dragView == view)
                    m_dragMode = DragMode.None;
                (view as TextAnnotationView)?.TextTransformer.HideTextBox();
                view.Viewer = null;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            SyncViews();
            if (m_views == null)
                return;
            Graphics g = e.Graphics;
            RectangleF page = ImageRectangle;
            SizeF scale = DevicePerDip;
            GraphicsState state = g.Save();
            g.SetClip(page);
            g.TranslateTransform(page.X, page.Y);
            g.ScaleTransform(scale.Width, scale.Height);
            foreach (AnnotationView view in m_views)
                view.Draw(g);
            g.Restore(state);
            foreach (AnnotationView view in m_views.Where(v => v.IsSelected || v == m_focusedView))
                DrawSelection(g, view);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Handlers of MouseDown may start building, which then takes this press.
            base.OnMouseDown(e);
            SyncViews();
            if (m_views == null || e.Button != MouseButtons.Left)
                return;
            Focus();
            PointF point = ToDip(e.Location);
            if (m_buildingView != null)
            {
                if (!m_buildingStarted)
                {
                    m_buildingStarted = true;
                    m_buildingStart = point;
                    Build(point);
                }
                return;
            }
            int corner;
            DragMode handle = HandleAt(e.Location, out corner);
            if (handle != DragMode.None)
            {
                BeginDrag(handle, m_focusedView, point, corner);
                return;
            }
            AnnotationView hit = ViewAt(e.Location);
            if (hit == null)
            {
                FocusedAnnotationView = null;
                SelectedAnnotations.Clear();
                return;
            }
            if ((ModifierKeys & Keys.Control) != 0 && hit.IsSelected)
                SelectedAnnotations.Remove(hit);
            else if ((ModifierKeys & Keys.Control) != 0)
                SelectedAnnotations.Add(hit);
            else if (!hit.IsSelected)
                SelectedAnnotations.ClearAndAddRange(hit);
            FocusedAnnotationView = hit;
            if (hit.Transformer != null)
                BeginDrag(DragMode.Move, hit, point, -1);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (Image == null)
                return;
            PointF point = ToDip(e.Location);
            if (m_buildingView != null && m_buildingStarted)
            {
                Build(point);
                Invalidate();
            }
            else if (m_dragMode != DragMode.None)
            {
                Drag(point);
            }
            else
            {
                int corner;
                DragMode handle = HandleAt(e.Location, out corner);
                if (handle != DragMode.None && m_cursorBeforeHandle == null)
                {
                    m_cursorBeforeHandle = base.Cursor;
                    base.Cursor = handle == DragMode.Rotate ? Cursors.Hand : corner % 2 == 0 ? Cursors.SizeNWSE : Cursors.SizeNESW;
                }
                else if (handle == DragMode.None && m_cursorBeforeHandle != null)
                {
                    base.Cursor = m_cursorBeforeHandle;
                    m_cursorBeforeHandle = null;
                }
            }
        }

        /// <summary>The release point ends the shape being built; then MouseUp handlers run (they may finish or cancel building), then building or a drag ends.</summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && m_buildingView != null && m_buildingStarted)
                Build(ToDip(e.Location));
            base.OnMouseUp(e);
            if (e.Button != MouseButtons.Left)
                return;
            if (m_buildingView != null && m_buildingStarted)
            {
                FinishAnnotationBuilding();
            }
            else if (m_dragMode != DragMode.None)
            {
                AnnotationView view = m_dragView;
                m_dragMode = DragMode.None;
                m_dragView = null;
                view.RaiseStateChanged();
                MasterViewer?.Invalidate();
                OnAnnotationTransformingFinished(new AnnotationViewEventArgs(view));
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            TextAnnotationView view = ViewAt(e.Location) as TextAnnotationView;
            if (view != null && view.Transformer != null && m_buildingView == null)
                view.TextTransformer.ShowTextBox(this);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Delete)
                DeleteKeyPressed?.Invoke(this, e);
        }

        private protected override void OnFocusedIndexChanged(int oldIndex, int newIndex)
        {
            SyncViews();
            base.OnFocusedIndexChanged(oldIndex, newIndex);
        }

        private protected override void OnImagesChanged(ImageCollectionChangeEventArgs e)
        {
            base.OnImagesChanged(e);
            SyncViews();
        }

        /// <summary>Follows the shown page: its annotation list and a view for each annotation.</summary>
        private void SyncViews()
        {
            if (SelectedAnnotations == null || m_viewsImage == Image)
                return;
            // Set first, so the calls below find the views in step and don't come back here.
            m_viewsImage = Image;
            CancelAnnotationBuilding();
            SelectedAnnotations.Clear();
            FocusedAnnotationView = null;
            m_dragMode = DragMode.None;
            if (m_viewsData != null)
            {
                m_viewsData.ItemsChanged -= ViewsData_ItemsChanged;
                m_viewsData.ItemPropertyChanged -= ViewsData_ItemPropertyChanged;
            }
            m_viewsData = m_viewsImage == null ? null : AnnotationDataController.GetAnnotations(m_viewsImage);
            m_views = m_viewsData == null ? null : new AnnotationViewCollection(this, m_viewsData);
            if (m_viewsData != null)
            {
                m_viewsData.ItemsChanged += ViewsData_ItemsChanged;
                m_viewsData.ItemPropertyChanged += ViewsData_ItemPropertyChanged;
            }
            Invalidate();
        }

        private void ViewsData_ItemsChanged(object sender, EventArgs e)
        {
            m_views.Reconcile();
            Invalidate();
            MasterViewer?.Invalidate();
        }

        private void ViewsData_ItemPropertyChanged(object sender, AnnotationDataPropertyChangedEventArgs e)
        {
            Invalidate();
            MasterViewer?.Invalidate();
        }

        private PointF ToDip(PointF point)
        {
            RectangleF page = ImageRectangle;
            SizeF scale = DevicePerDip;
            return new PointF((point.X - page.X) / scale.Width, (point.Y - page.Y) / scale.Height);
        }

        private PointF ToControl(PointF dip)
        {
            RectangleF page = ImageRectangle;
            SizeF scale = DevicePerDip;
            return new PointF(page.X + dip.X * scale.Width, page.Y + dip.Y * scale.Height);
        }

        /// <summary>Corner 0 is top left, then clockwise.</summary>
        private static PointF Corner(RectangleF r, int corner)
        {
            return new PointF(corner == 1 || corner == 2 ? r.Right : r.Left, corner >= 2 ? r.Bottom : r.Top);
        }

        private PointF RotationPointLocation(RectangleF box)
        {
            return new PointF(box.X + box.Width / 2, box.Top - AnnotationVisualTool.RotationPointDistance);
        }

        /// <summary>The topmost view whose bounding box holds the point.</summary>
        private AnnotationView ViewAt(Point location)
        {
            return m_views?.Reverse().FirstOrDefault(view =>
            {
                RectangleF box = view.GetAuthorBoundingBox();
                if (box == RectangleF.Empty)
                    return false;
                box = ToControl(box);
                box.Inflate(HIT_TOLERANCE, HIT_TOLERANCE);
                return box.Contains(location);
            });
        }

        /// <summary>Which handle of the focused view is at the point: a corner (resize) or the rotation point.</summary>
        private DragMode HandleAt(Point location, out int corner)
        {
            corner = -1;
            AnnotationView view = m_focusedView;
            if (view?.Transformer == null || view.GetAuthorBoundingBox() == RectangleF.Empty)
                return DragMode.None;
            RectangleF box = ToControl(view.GetAuthorBoundingBox());
            if (view.Data.CanRotate && AnnotationVisualTool.RotationPoint.Contains(RotationPointLocation(box), location))
                return DragMode.Rotate;
            IList<InteractionArea> areas = view.Transformer.InteractionAreas;
            for (int i = 0; view.Data.CanResize && i < Math.Min(4, areas.Count); i++)
            {
                if ((areas[i] as InteractionPoint)?.Contains(Corner(box, i), location) == true)
                {
                    corner = i;
                    return DragMode.Resize;
                }
            }
            return DragMode.None;
        }

        private void Build(PointF point)
        {
            PointBasedAnnotationFreehandBuilder freehand = m_buildingView.Builder as PointBasedAnnotationFreehandBuilder;
            if (freehand == null)
                m_buildingView.Data.Build(m_buildingStart, point);
            else if (point == m_buildingStart)
                freehand.Start(point);
            else
                freehand.Add(point, DevicePerDip);
        }

        private void BeginDrag(DragMode mode, AnnotationView view, PointF point, int corner)
        {
            m_dragMode = mode;
            m_dragView = view;
            m_dragStart = point;
            m_dragLocation = view.Data.Location;
            m_dragSize = view.Data.Size;
            m_dragBounds = view.GetAuthorBoundingBox();
            m_dragCorner = corner;
            view.RaiseStateChanged();
            OnAnnotationTransformingStarted(new AnnotationViewEventArgs(view));
        }

        private void Drag(PointF point)
        {
            AnnotationData data = m_dragView.Data;
            if (m_dragMode == DragMode.Move)
            {
                data.Location = new PointF(m_dragLocation.X + point.X - m_dragStart.X, m_dragLocation.Y + point.Y - m_dragStart.Y);
            }
            else if (m_dragMode == DragMode.Rotate)
            {
                data.Rotation = (float)(Math.Atan2(point.Y - data.Location.Y, point.X - data.Location.X) * 180 / Math.PI + 90);
            }
            else
            {
                // The opposite corner stays; the annotation grows by the factor its bounding box grows.
                PointF fixedCorner = Corner(m_dragBounds, (m_dragCorner + 2) % 4);
                RectangleF box = RectangleF.FromLTRB(Math.Min(fixedCorner.X, point.X), Math.Min(fixedCorner.Y, point.Y), Math.Max(fixedCorner.X, point.X), Math.Max(fixedCorner.Y, point.Y));
                data.Location = new PointF(box.X + box.Width / 2, box.Y + box.Height / 2);
                data.Size = new SizeF(
                    m_dragBounds.Width > 0 ? m_dragSize.Width * box.Width / m_dragBounds.Width : box.Width,
                    m_dragBounds.Height > 0 ? m_dragSize.Height * box.Height / m_dragBounds.Height : box.Height);
            }
        }

        private void DrawSelection(Graphics g, AnnotationView view)
        {
            RectangleF dip = view.GetAuthorBoundingBox();
            if (dip == RectangleF.Empty)
                return;
            RectangleF box = ToControl(dip);
            Pen pen = AnnotationVisualTool.AnnotationSelectionPen;
            if (pen != null)
                g.DrawRectangle(pen, box.X, box.Y, box.Width, box.Height);
            if (view != m_focusedView || view.Transformer == null)
                return;
            IList<InteractionArea> areas = view.Transformer.InteractionAreas;
            for (int i = 0; view.Data.CanResize && i < Math.Min(4, areas.Count); i++)
                (areas[i] as InteractionPoint)?.Draw(g, Corner(box, i));
            if (!view.Data.CanRotate)
                return;
            PointF rotationPoint = RotationPointLocation(box);
            if (pen != null)
                g.DrawLine(pen, rotationPoint, new PointF(rotationPoint.X, box.Top));
            if (m_dragMode == DragMode.Rotate && AnnotationVisualTool.RotationAssistant.IsEnabled && pen != null)
            {
                PointF centre = ToControl(view.Data.Location);
                float radius = (float)Math.Sqrt((rotationPoint.X - centre.X) * (rotationPoint.X - centre.X) + (rotationPoint.Y - centre.Y) * (rotationPoint.Y - centre.Y));
                g.DrawEllipse(pen, centre.X - radius, centre.Y - radius, 2 * radius, 2 * radius);
            }
            AnnotationVisualTool.RotationPoint.Draw(g, rotationPoint);
        }
    }
}

namespace Vintasoft.Imaging.Annotation.UI.VisualTools
{
    public class AnnotationViewEventArgs : EventArgs
    {
        internal AnnotationViewEventArgs(AnnotationView annotationView) { AnnotationView = annotationView; }

        public AnnotationView AnnotationView { get; }
    }

    public class AnnotationViewChangedEventArgs : EventArgs
    {
        internal AnnotationViewChangedEventArgs(AnnotationView oldValue, AnnotationView newValue) { OldValue = oldValue; NewValue = newValue; }

        public AnnotationView OldValue { get; }
        public AnnotationView NewValue { get; }
    }

    /// <summary>How selected annotations and their handles look.</summary>
    public class AnnotationVisualTool
    {
        internal AnnotationVisualTool() { }

        public Pen AnnotationSelectionPen { get; set; } = new Pen(Color.RoyalBlue, 1) { DashStyle = DashStyle.Dash };

        public RotationAssistant RotationAssistant { get; } = new RotationAssistant();

        public InteractionPoint RotationPoint { get; } = new InteractionPoint();

        /// <summary>Distance of the rotation point above the selection, screen pixels.</summary>
        public float RotationPointDistance { get; set; } = 30;
    }

    /// <summary>While enabled, a circle shows the path of the rotation point during a turn.</summary>
    public class RotationAssistant
    {
        internal RotationAssistant() { }

        public bool IsEnabled { get; set; } = true;
    }
}

namespace Vintasoft.Imaging.Annotation.UI.VisualTools.UserInteraction
{
    /// <summary>The four corner handles of a selected annotation.</summary>
    internal class CornerTransformer : IInteractionController
    {
        public IList<InteractionArea> InteractionAreas { get; } = InteractionPoint.Corners();
    }

    /// <summary>An annotation made of points relative to its Location.</summary>
    public interface IPointBasedAnnotation
    {
        PointF Location { get; set; }
        List<PointF> Points { get; }
    }

    /// <summary>
    /// Builds a point-based annotation from the mouse path: a point is kept once the mouse is at least
    /// minPointDistance screen pixels from the last one, and a longer jump than maxPointDistance is filled in.
    /// </summary>
    public class PointBasedAnnotationFreehandBuilder : IInteractionController
    {
        private readonly IPointBasedAnnotation m_annotation;
        private readonly float m_minPointDistance;
        private readonly float m_maxPointDistance;
        private PointF m_last;

        public PointBasedAnnotationFreehandBuilder(IPointBasedAnnotation annotation, float minPointDistance, float maxPointDistance)
        {
            m_annotation = annotation;
            m_minPointDistance = minPointDistance;
            m_maxPointDistance = maxPointDistance;
        }

        public IList<InteractionArea> InteractionAreas { get; } = new List<InteractionArea>();

        internal void Start(PointF point)
        {
            m_annotation.Points.Clear();
            m_annotation.Location = point;
            m_annotation.Points.Add(PointF.Empty);
            m_last = point;
        }

        internal void Add(PointF point, SizeF devicePerDip)
        {
            float dx = (point.X - m_last.X) * devicePerDip.Width, dy = (point.Y - m_last.Y) * devicePerDip.Height;
            float distance = (float)Math.Sqrt(dx * dx + dy * dy);
            if (distance < m_minPointDistance)
                return;
            int steps = m_maxPointDistance > 0 ? Math.Max(1, (int)Math.Ceiling(distance / m_maxPointDistance)) : 1;
            PointF origin = m_annotation.Location;
            for (int i = 1; i <= steps; i++)
            {
                float t = (float)i / steps;
                m_annotation.Points.Add(new PointF(m_last.X + (point.X - m_last.X) * t - origin.X, m_last.Y + (point.Y - m_last.Y) * t - origin.Y));
            }
            m_last = point;
        }
    }

    public class RectangularTextAnnotationTransformerTextBoxEventArgs : EventArgs
    {
        internal RectangularTextAnnotationTransformerTextBoxEventArgs(RichTextBox textBox) { TextBox = textBox; }

        public RichTextBox TextBox { get; }
    }

    /// <summary>
    /// Transforms a text annotation at its corners and edits its text in a text box over it: shown on a
    /// double click, closed (the text goes into the annotation) when it loses the focus or on HideTextBox.
    /// </summary>
    public class RectangularTextAnnotationTransformer : IInteractionController
    {
        private readonly TextAnnotationView m_view;
        private RichTextBox m_textBox;
        private AnnotationViewer m_viewer;

        internal RectangularTextAnnotationTransformer(TextAnnotationView view)
        {
            m_view = view;
        }

        public event EventHandler<RectangularTextAnnotationTransformerTextBoxEventArgs> TextBoxShowing;
        public event EventHandler<RectangularTextAnnotationTransformerTextBoxEventArgs> TextBoxShown;
        public event EventHandler<RectangularTextAnnotationTransformerTextBoxEventArgs> TextBoxClosing;

        public IList<InteractionArea> InteractionAreas { get; } = InteractionPoint.Corners();

        /// <summary>When set, the text box is laid over the annotation; else the caller places it.</summary>
        public bool AutomaticallyCalculateTextBoxLocationAndSize { get; set; } = true;

        public RichTextBox TextBox
        {
            get
            {
                if (m_textBox == null)
                {
                    m_textBox = new RichTextBox { BorderStyle = BorderStyle.None };
                    m_textBox.LostFocus += (sender, e) => HideTextBox();
                }
                return m_textBox;
            }
        }

        public void HideTextBox()
        {
            AnnotationViewer viewer = m_viewer;
            if (viewer == null)
                return;
            RectangularTextAnnotationTransformerTextBoxEventArgs args = new RectangularTextAnnotationTransformerTextBoxEventArgs(TextBox);
            TextBoxClosing?.Invoke(this, args);
            ((TextAnnotationData)m_view.Data).Text = TextBox.Text;
            m_viewer = null;
            viewer.Controls.Remove(TextBox);
            viewer.Focus();
        }

        internal void ShowTextBox(AnnotationViewer viewer)
        {
            if (m_viewer != null)
                return;
            TextAnnotationData data = (TextAnnotationData)m_view.Data;
            RichTextBox box = TextBox;
            box.Text = data.Text;
            using (Font font = data.Font.CreateFont())
                box.Font = new Font(font.FontFamily, Math.Max(1, font.Size * viewer.DevicePerDip.Height), GraphicsUnit.Pixel);
            Color color = (data.FontBrush as AnnotationSolidBrush)?.Color ?? Color.Black;
            box.ForeColor = color.A == 0 ? SystemColors.WindowText : color;
            m_viewer = viewer;
            RectangularTextAnnotationTransformerTextBoxEventArgs args = new RectangularTextAnnotationTransformerTextBoxEventArgs(box);
            TextBoxShowing?.Invoke(this, args);
            if (AutomaticallyCalculateTextBoxLocationAndSize)
                box.Bounds = Rectangle.Round(viewer.ToControl(m_view.GetAuthorBoundingBox()));
            viewer.Controls.Add(box);
            box.BringToFront();
            box.Focus();
            TextBoxShown?.Invoke(this, args);
        }
    }
}

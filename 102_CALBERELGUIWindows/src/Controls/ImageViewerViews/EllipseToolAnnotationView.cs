/*
 * Ellipse view that withholds interaction until drawing ends. While the data is not Finished,
 * Transformer is null and both author bounding boxes are empty. After that they come from the base
 * view, and each state change reapplies Scale and the selection colors to the transformer's
 * interaction areas.
 */
using System.Drawing;
using CALBEREL.GUI.Windows.Controls.ImageViewerAnnotations;
using CALBEREL.GUI.Windows.Extensions;
using Vintasoft.Imaging.Annotation;
using Vintasoft.Imaging.Annotation.UI;
using Vintasoft.Imaging.UI.VisualTools.UserInteraction;

namespace CALBEREL.GUI.Windows.Controls.ImageViewerViews
{
    public class EllipseToolAnnotationView : EllipseAnnotationView, IToolAnnotationView
    {
        #region Con-/Destructors

        /// <summary>
        /// The data passed in must also implement IToolAnnotationData, because the hard casts below
        /// throw InvalidCastException otherwise. Scale starts at 0 and both selection colors start
        /// transparent.
        /// </summary>
        public EllipseToolAnnotationView(EllipseAnnotationData annotationData)
            : base(annotationData)
        {
            Scale = 0;
            SelectionBorderColor = Color.Transparent;
            SelectionFillColor = Color.Transparent;
        }

        #endregion

        #region Propeties

        public float Scale { get; set; }

        public Color SelectionBorderColor { get; set; }

        public Color SelectionFillColor { get; set; }

        public override IInteractionController Transformer
        {
            get
            {
                // The setter still stores values, but they are hidden until Finished becomes true.
                if (!((IToolAnnotationData)Data).Finished) return null;
                return base.Transformer;
            }
            set
            {
                base.Transformer = value;
            }
        }

        #endregion

        #region Functions

        public override RectangleF GetAuthorBoundingBox()
        {
            // An empty rectangle is returned while drawing, and the base box is returned once
            // finished.
            if (!((IToolAnnotationData)Data).Finished)
                return RectangleF.Empty;

            return base.GetAuthorBoundingBox();
        }

        public override RectangleF GetAuthorBoundingBox(PointF location, SizeF size, float rotation)
        {
            if (!((IToolAnnotationData)Data).Finished)
                return RectangleF.Empty;

            return base.GetAuthorBoundingBox(location, size, rotation);
        }

        protected override void OnStateChanged()
        {
            // The base handling runs first, and the custom area setup follows only when a
            // transformer is visible.
            base.OnStateChanged();

            if (Transformer != null)
                Transformer.InitializeInteractionAreas(Scale, SelectionBorderColor, SelectionFillColor);
        }

        #endregion
    }
}

/*
 * Marker view that keeps a stroke inert until it is finished. While the data's Finished flag is
 * false, Transformer is null and the author bounding boxes are empty. Afterwards both defer to the
 * base multi-line view, and each state change passes Scale and the selection colors to the
 * transformer's interaction-area setup.
 */
using System.Drawing;
using CALBEREL.GUI.Windows.Controls.ImageViewerAnnotations;
using CALBEREL.GUI.Windows.Extensions;
using Vintasoft.Imaging.Annotation;
using Vintasoft.Imaging.Annotation.UI;
using Vintasoft.Imaging.UI.VisualTools.UserInteraction;

namespace CALBEREL.GUI.Windows.Controls.ImageViewerViews
{
    public class MarkerToolAnnotationView : LinesAnnotationView, IToolAnnotationView
    {
        #region Con-/Destructors

        /// <summary>
        /// Data has to implement IToolAnnotationData as well, because the hard casts below throw
        /// InvalidCastException otherwise. Scale 0 and transparent colors are used until callers
        /// set other values.
        /// </summary>
        public MarkerToolAnnotationView(LinesAnnotationData annotationData)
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
                // A value assigned through the setter stays stored but is reported as null until
                // Finished becomes true.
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
            // Empty while drawing, and the base result afterwards. The overload below follows the
            // same rule.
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
            base.OnStateChanged();

            // Skipped while drawing, because the Transformer getter is null until the data is
            // Finished.
            if (Transformer != null)
                Transformer.InitializeInteractionAreas(Scale, SelectionBorderColor, SelectionFillColor);
        }
        #endregion
    }
}

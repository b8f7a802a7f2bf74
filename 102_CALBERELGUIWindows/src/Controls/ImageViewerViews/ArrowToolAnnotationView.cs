/*
 * Arrow view that stays inert while its annotation is still being drawn. Until the data reports
 * Finished, it exposes no transformer and an empty author bounding box. Once the data is finished,
 * both come from the base line view. After each state change it re-initializes the transformer's
 * interaction areas from Scale and the two selection colors.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using CALBEREL.GUI.Windows.Controls.ImageViewerAnnotations;
using CALBEREL.GUI.Windows.Extensions;
using Vintasoft.Imaging.Annotation;
using Vintasoft.Imaging.Annotation.UI;
using Vintasoft.Imaging.UI.VisualTools.UserInteraction;

namespace CALBEREL.GUI.Windows.Controls.ImageViewerViews
{
    public class ArrowToolAnnotationView : LineAnnotationView, IToolAnnotationView
    {
        #region Con-/Destructors

        /// <summary>
        /// Data must implement IToolAnnotationData, because every Finished check below uses a hard
        /// cast that throws InvalidCastException otherwise. Scale 0 and transparent colors are the
        /// values handed to interaction-area setup until a caller changes them.
        /// </summary>
        public ArrowToolAnnotationView(LineAnnotationData annotationData)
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
                // Returning null while the drawing is unfinished also makes OnStateChanged skip
                // area setup.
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

        protected override void OnDrawn(Graphics g)
        {
            base.OnDrawn(g);
        }

        /// <summary>
        /// Both overloads return RectangleF.Empty until the data is Finished, then defer to the
        /// base.
        /// </summary>
        public override RectangleF GetAuthorBoundingBox()
        {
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

            // The getter is null until the drawing is finished, so this setup runs only for
            // completed arrows.
            if (Transformer != null)
                Transformer.InitializeInteractionAreas(Scale, SelectionBorderColor, SelectionFillColor);
        }

        #endregion
    }
}

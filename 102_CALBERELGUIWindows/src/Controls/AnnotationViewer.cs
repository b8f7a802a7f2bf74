using System.Drawing;
using System.Windows.Forms;

using Vintasoft.Imaging;
using Vintasoft.Imaging.Annotation.UI;
using Vintasoft.Imaging.Annotation.UI.VisualTools;

using CALBEREL.GUI.Windows.Controls.ImageViewerViews;

namespace CALBEREL.GUI.Windows.Controls
{
    /// <summary>
    /// Implements a control that displays an image with annotations and provides UI for editing annotations.
    /// </summary>
    public class AnnotationViewer : Vintasoft.Imaging.Annotation.UI.AnnotationViewer
    {
        /// <summary>
        /// Gets/sets the cursor that is being displayed when the mouse pointer is over the control.
        /// </summary>
        public override Cursor Cursor
        {
            get
            {
                // OverrideCursor wins over any cursor the base class or a visual tool assigns, so
                // a tool cannot replace it until it is set back to null.
                if (OverrideCursor != null)
                    return OverrideCursor;

                return base.Cursor;
            }
            set
            {
                // Setting always goes to the base cursor; while OverrideCursor is set the new
                // value is stored but not reported by the getter.
                base.Cursor = value;
            }
        }

        /// <summary>
        /// Gets/sets the cursor, that is displayed when the mouse pointer is over the control.
        /// </summary>
        public Cursor OverrideCursor
        {
            // Null means no override; the getter then falls back to the base cursor.
            get;
            set;
        }

        /// <summary>
        /// Gets the scale metric between image horizontal resolution and DIP resolution 96.
        /// </summary>
        public float ImageScaleX
        {
            get
            {
                // Image is read once into a local so the null check and the resolution read use
                // the same instance.
                VintasoftImage image = Image;
                if (image != null)
                {
                    double resolutionX = (double)image.Resolution.Horizontal;
                    // A 96 DPI image gives 1, a 300 DPI image gives 300 / 96 = 3.125.
                    return (float)(resolutionX / 96);
                }
                // Without an image the scale is 1, so callers dividing by it keep the point
                // unchanged.
                return 1;
            }
        }

        /// <summary>
        /// Gets the scale metric between image vertical resolution and DIP resolution 96.
        /// </summary>
        public float ImageScaleY
        {
            get
            {
                VintasoftImage image = Image;
                if (image != null)
                {
                    double resolutionY = (double)image.Resolution.Vertical;
                    // Same as the horizontal scale: 192 DPI vertical gives 2.
                    return (float)(resolutionY / 96);
                }
                return 1;
            }
        }

        /// <summary>
        /// Gets the image minimal size in DIP.
        /// </summary>
        public float ImageMinSizeInDIP
        {
            get
            {
                VintasoftImage image = Image;
                if (image != null)
                {
                    // Uses the shorter side of the image, converted to DIP at 96 per inch.
                    if (image.Height < image.Width)
                        return (float)System.Math.Max(image.Height / image.Resolution.Vertical * 96, 384);
                    else
                        return (float)System.Math.Max(image.Width / image.Resolution.Horizontal * 96, 384);
                }
                // Zero without an image; the 384 floor applies only when an image is present.
                return 0;
            }
        }

        /// <summary>
        /// Gets a value indicating whether a user currently edits an annotation text.
        /// </summary>
        public bool IsAnnotationTextEditing
        {
            get
            {
                // Read once into a local so the loop works on the collection that passed the null
                // check.
                AnnotationViewCollection annotationViewCollection = AnnotationViewCollection;
                if (annotationViewCollection != null)
                {
                    foreach (AnnotationView annotationView in annotationViewCollection)
                    {
                        TextToolAnnotationView textAnnotationView = annotationView as TextToolAnnotationView;
                        if (textAnnotationView != null && textAnnotationView.IsEditing)
                            return true;
                    }
                }

                // Also false when there is no annotation view collection.
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether an annotation is being transforming.
        /// </summary>
        public bool IsAnnotationTransforming
        {
            // Set only by the transforming started and finished overrides below.
            get;
            private set;
        }

        /// <summary>
        /// Gets the zoom factor of viewer.
        /// </summary>
        public float ViewerZoom
        {
            get
            {
                // ZoomExtended is a percentage, so 150 becomes 1.5.
                return (float)ZoomExtended / 100;
            }
        }

        /// <summary>
        /// Converts a point in the coordinate system of the viewer to a point in
        /// the coordinate system of the image.
        /// </summary>
        /// <param name="clientPoint">
        /// Point in the coordinate system of the viewer.
        /// </param>
        /// <returns>
        /// A point in the coordinate system of the image.
        /// </returns>
        public PointF ClientPointToImagePoint(Point clientPoint)
        {
            return PointToImageF(clientPoint);
        }

        /// <summary>
        /// Converts a point in the coordinate system of the viewer to a point in
        /// the coordinate system of the image in DIP.
        /// </summary>
        /// <param name="clientPoint">
        /// Point in the coordinate system of the viewer.
        /// </param>
        /// <returns>
        /// A point in the coordinate system of the image.
        /// </returns>
        public PointF ClientPointToImagePointInDIP(Point clientPoint)
        {
            PointF imagePoint = ClientPointToImagePoint(clientPoint);
            // Dividing by the resolution scale maps image pixels to DIP: at 300 DPI, pixel 300
            // becomes 96.
            imagePoint.X /= ImageScaleX;
            imagePoint.Y /= ImageScaleY;
            return imagePoint;
        }

        /// <summary>
        /// Ends a text editing.
        /// </summary>
        public void EndAnnotationTextEditing()
        {
            // Ends editing on every text view that is editing, not only the first; does nothing
            // without a collection.
            AnnotationViewCollection annotationViewCollection = AnnotationViewCollection;
            if (annotationViewCollection != null)
            {
                foreach (AnnotationView annotationView in annotationViewCollection)
                {
                    TextToolAnnotationView textAnnotationView = annotationView as TextToolAnnotationView;
                    if (textAnnotationView != null && textAnnotationView.IsEditing)
                        textAnnotationView.EndEditing();
                }
            }
        }

        /// <summary>
        /// Converts a point in the coordinate system of the image to coordinate system of the viewer.
        /// </summary>
        /// <param name="imagePoint">
        /// Point in the coordinate system of the image.
        /// </param>
        /// <returns>
        /// A point in the coordinate system of the viewer.
        /// </returns>
        public PointF ImagePointToClientPoint(PointF imagePoint)
        {
            return PointToControl(imagePoint);
        }

        /// <summary>
        /// Determines whether the pointer is over the displayed image on the viewer.
        /// </summary>
        /// <param name="location">The pointer location in the viewer coordinate system.</param>
        /// <returns>
        /// <b>True</b> if the pointer is over the image; otherwise, <b>False</b>.
        /// </returns>
        public bool IsPointerLocationInsideImage(Point location)
        {
            return IsPointOnImage(location);
        }

        /// <summary>
        /// Raises the AnnotationTransformingFinished event.
        /// </summary>
        /// <param name="e">
        /// An instance of <see cref="AnnotationViewEventArgs"/> that contains the event data.
        /// </param>
        protected override void OnAnnotationTransformingFinished(AnnotationViewEventArgs e)
        {
            // Cleared before the base raises the event so handlers already see the transform as
            // finished.
            IsAnnotationTransforming = false;
            base.OnAnnotationTransformingFinished(e);
        }

        /// <summary>
        /// Raises the AnnotationTransformingStarted event.
        /// </summary>
        /// <param name="e">
        /// An instance of <see cref="AnnotationViewEventArgs"/> that contains the event data.
        /// </param>
        protected override void OnAnnotationTransformingStarted(AnnotationViewEventArgs e)
        {
            // Set before the base raises the event so handlers already see the transform as
            // running.
            IsAnnotationTransforming = true;
            base.OnAnnotationTransformingStarted(e);
        }
    }
}

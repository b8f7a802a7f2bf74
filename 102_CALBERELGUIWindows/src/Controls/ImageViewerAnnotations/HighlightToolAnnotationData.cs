/*
 * Highlight annotation data carrying the tool properties. Both constructors fix Type to Highlight
 * and the blending mode to Multiply, so every instance of this class starts out with those two
 * values.
 */
using System.Drawing;
using System.Runtime.Serialization;
using CALBEREL.GUI.Windows.Extensions;
using Vintasoft.Imaging;
using Vintasoft.Imaging.Annotation;
using Vintasoft.Imaging.ImageProcessing;

namespace CALBEREL.GUI.Windows.Controls.ImageViewerAnnotations
{
    public class HighlightToolAnnotationData : HighlightAnnotationData, IToolAnnotationData
    {
        public HighlightToolAnnotationData()
            : base()
        {
            ((IToolAnnotationData)this).Type = AnnotationTypes.Highlight;
            // Multiply blending darkens the image by the highlight color instead of painting over
            // it, so content under the mark stays visible.
            BlendingMode = BlendingMode.Multiply;
        }

        public HighlightToolAnnotationData(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            ((IToolAnnotationData)this).Type = AnnotationTypes.Highlight;
            // Set after the base constructor, so it overrides whatever blending mode the
            // serialized data held.
            BlendingMode = BlendingMode.Multiply;
        }

        public override object Clone()
        {
            // The new instance starts with Multiply and Type Highlight. CopyTo and the extension
            // call then run on it in that order.
            HighlightToolAnnotationData clone = new HighlightToolAnnotationData();

            CopyTo(clone);
            this.CopyToolAnnoationDataTo(clone);

            return clone;
        }

        public Color Color { get; set; }
        public bool Finished { get; set; }
        public bool IsInitialized { get; set; }
        public Color Stroke { get; set; }
        public AnnotationTypes Type { get; set; }
    }
}

/*
 * Ellipse annotation data extended with the tool properties, with Type fixed to Ellipse in both
 * the normal and the deserialization constructor.
 */
using System.Drawing;
using System.Runtime.Serialization;
using CALBEREL.GUI.Windows.Extensions;
using Vintasoft.Imaging.Annotation;

namespace CALBEREL.GUI.Windows.Controls.ImageViewerAnnotations
{
    public class EllipseToolAnnotationData : EllipseAnnotationData, IToolAnnotationData
    {
        public EllipseToolAnnotationData()
            : base()
        {
            ((IToolAnnotationData)this).Type = AnnotationTypes.Ellipse;
        }

        /// <summary>
        /// Type is assigned after base deserialization, so it is Ellipse whatever was stored. The
        /// other tool properties keep their defaults here.
        /// </summary>
        public EllipseToolAnnotationData(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            ((IToolAnnotationData)this).Type = AnnotationTypes.Ellipse;
        }

        public override object Clone()
        {
            // Building the clone through the parameterless constructor sets Type before CopyTo and
            // the extension call copy the remaining state.
            EllipseToolAnnotationData clone = new EllipseToolAnnotationData();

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

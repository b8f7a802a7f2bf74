/*
 * Multi-line annotation data for the pen tool. It shares the marker's base type but is told apart
 * by Type, which is set to Pen in both constructors.
 */
using System.Drawing;
using System.Runtime.Serialization;
using CALBEREL.GUI.Windows.Extensions;
using Vintasoft.Imaging.Annotation;

namespace CALBEREL.GUI.Windows.Controls.ImageViewerAnnotations
{
    public class PenToolAnnotationData : LinesAnnotationData, IToolAnnotationData
    {
        public PenToolAnnotationData()
            : base()
        {
            ((IToolAnnotationData)this).Type = AnnotationTypes.Pen;
        }

        /// <summary>
        /// Type is set after the base constructor, so it is Pen whatever was serialized. The
        /// remaining tool properties keep their defaults.
        /// </summary>
        public PenToolAnnotationData(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            ((IToolAnnotationData)this).Type = AnnotationTypes.Pen;
        }

        public override object Clone()
        {
            // Type is already Pen when CopyTo and the extension call fill the clone.
            PenToolAnnotationData clone = new PenToolAnnotationData();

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

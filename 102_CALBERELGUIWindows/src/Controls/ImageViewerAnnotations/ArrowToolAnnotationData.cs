/*
 * Line annotation data for the arrow tool that also carries the tool properties and pins Type to
 * Arrow, whether the object is built new or deserialized.
 */
using System.Drawing;
using System.Runtime.Serialization;
using CALBEREL.GUI.Windows.Extensions;
using Vintasoft.Imaging.Annotation;

namespace CALBEREL.GUI.Windows.Controls.ImageViewerAnnotations
{
    public class ArrowToolAnnotationData : LineAnnotationData, IToolAnnotationData
    {
        public ArrowToolAnnotationData()
            : base()
        {
            ((IToolAnnotationData)this).Type = AnnotationTypes.Arrow;
        }

        /// <summary>
        /// Only Type is set after the base restores its state, so Color, Finished, IsInitialized
        /// and Stroke keep their default values on this path.
        /// </summary>
        public ArrowToolAnnotationData(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            ((IToolAnnotationData)this).Type = AnnotationTypes.Arrow;
        }

        public override object Clone()
        {
            // The parameterless constructor has already set Type. CopyTo then fills in the
            // library-defined state, and the extension call runs on the same clone.
            ArrowToolAnnotationData clone = new ArrowToolAnnotationData();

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

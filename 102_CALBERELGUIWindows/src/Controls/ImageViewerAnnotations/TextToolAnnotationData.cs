/*
 * Text annotation data with the tool properties added. Type is pinned to Text whether the object
 * is created directly or deserialized.
 */
using System.Drawing;
using System.Runtime.Serialization;
using CALBEREL.GUI.Windows.Extensions;
using Vintasoft.Imaging.Annotation;

namespace CALBEREL.GUI.Windows.Controls.ImageViewerAnnotations
{
    public class TextToolAnnotationData : TextAnnotationData, IToolAnnotationData
    {
        public TextToolAnnotationData()
            : base()
        {
            ((IToolAnnotationData)this).Type = AnnotationTypes.Text;
        }

        /// <summary>
        /// Only Type is assigned here. Color, Finished, IsInitialized and Stroke keep their default
        /// values on the deserialization path.
        /// </summary>
        public TextToolAnnotationData(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            ((IToolAnnotationData)this).Type = AnnotationTypes.Text;
        }

        public override object Clone()
        {
            // The parameterless constructor sets Type, then CopyTo copies the base state and the
            // extension call runs on the clone.
            TextToolAnnotationData clone = new TextToolAnnotationData();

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

/*
 * Multi-line annotation data for the marker tool, with the tool properties added and Type fixed to
 * Marker on creation and on deserialization.
 */
using System.Drawing;
using System.Runtime.Serialization;
using CALBEREL.GUI.Windows.Extensions;
using Vintasoft.Imaging.Annotation;

namespace CALBEREL.GUI.Windows.Controls.ImageViewerAnnotations
{
    public class MarkerToolAnnotationData : LinesAnnotationData, IToolAnnotationData
    {
        public MarkerToolAnnotationData()
            : base()
        {
            ((IToolAnnotationData)this).Type = AnnotationTypes.Marker;
        }

        /// <summary>
        /// Only Type is restored here. Color, Finished, IsInitialized and Stroke stay at their
        /// defaults after this constructor.
        /// </summary>
        public MarkerToolAnnotationData(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            ((IToolAnnotationData)this).Type = AnnotationTypes.Marker;
        }

        public override object Clone()
        {
            // The parameterless constructor sets Type first. CopyTo then copies the library state
            // and the extension call follows on the same clone.
            MarkerToolAnnotationData clone = new MarkerToolAnnotationData();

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

using System.Diagnostics.CodeAnalysis;
using System.Drawing;


namespace CALBEREL.GUI.Windows.Controls.ImageViewerAnnotations
{
    // связанные пространства имён
    using Vintasoft.Imaging;
    using Vintasoft.Imaging.Annotation;
    using Vintasoft.Imaging.Annotation.UI;
    using Vintasoft.Imaging.Annotation.UI.VisualTools;


    /// <summary>
    /// Типы аннотаций.
    /// </summary>
    public enum AnnotationTypes
    {
        /// <summary>
        /// Неизвестный тип.
        /// </summary>
        Unknown,

        /// <summary>
        /// Стрелка.
        /// </summary>
        Arrow,

        /// <summary>
        /// Эллипс.
        /// </summary>
        Ellipse,

        /// <summary>
        /// Выделение.
        /// </summary>
        Highlight,

        /// <summary>
        /// Маркер.
        /// </summary>
        Marker,

        /// <summary>
        /// Карандаш.
        /// </summary>
        Pen,

        /// <summary>
        /// Текст.
        /// </summary>
        Text
    }
}

using System.Drawing;


namespace CALBEREL.GUI.Windows.Controls.ImageViewerViews
{
    /// <summary>
    /// Предоставляет описание представления аннотаций для рисования.
    /// </summary>
    internal interface IToolAnnotationView
    {
        /// <summary>
        /// Масштаб линии аннотации на панели.
        /// </summary>
        float Scale { get; set; }

        /// <summary>
        /// Цвет изображения ее выделения, когда аннотация выбрана. 
        /// </summary>
        Color SelectionBorderColor { get; set; }

        /// <summary>
        /// Цвет изображения заливки, когда аннотация выбрана. 
        /// </summary>
        Color SelectionFillColor { get; set; }
    }
}

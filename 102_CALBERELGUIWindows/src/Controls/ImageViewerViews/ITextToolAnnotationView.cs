using System.Drawing;


namespace CALBEREL.GUI.Windows.Controls.ImageViewerViews
{
    /// <summary>
    /// Предоставляет описание текстового представления аннотации.
    /// </summary>
    internal interface ITextToolAnnotationView : IToolAnnotationView
    {
        /// <summary>
        /// Представление, которое содержит аннотацию.
        /// </summary>
        AnnotationViewer AnnotationViewer { get; set; }

        /// <summary>
        /// Цвет вводимого текста.
        /// </summary>
        Color TextEditColor { get; set; }

        /// <summary>
        /// Цвет плейсхолдера при отсутствии текста.
        /// </summary>
        Color TextPlaceholderColor { get; set; }

        /// <summary>
        /// Шрифт текста.
        /// </summary>
        string TextFont { get; set; }
    }
}

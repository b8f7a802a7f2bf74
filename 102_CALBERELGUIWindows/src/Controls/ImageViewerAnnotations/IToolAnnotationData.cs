using System.Drawing;


namespace CALBEREL.GUI.Windows.Controls.ImageViewerAnnotations
{
    /// <summary>
    /// Предоставляет описание данных аннотаций для рисования.
    /// </summary>
    internal interface IToolAnnotationData
    {
        /// <summary>
        /// Цвет аннотации.
        /// </summary>
        Color Color { get; set; }

        /// <summary>
        /// Признак того, что рисование аннотации завершено.
        /// </summary>
        bool Finished { get; set; }

        /// <summary>
        /// Признак того, что данные аннотации инициализированы.
        /// </summary>
        bool IsInitialized { get; set; }

        /// <summary>
        /// Цвет обводки аннотации.
        /// </summary>
        Color Stroke { get; set; }

        /// <summary>
        /// Тип аннотации.
        /// </summary>
        AnnotationTypes Type { get; set; }
    }
}

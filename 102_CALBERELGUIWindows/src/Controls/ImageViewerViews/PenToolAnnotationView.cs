using System.Drawing;

using Vintasoft.Imaging.Annotation;
using Vintasoft.Imaging.Annotation.UI;
using Vintasoft.Imaging.UI.VisualTools.UserInteraction;

using CALBEREL.GUI.Windows.Controls.ImageViewerAnnotations;


namespace CALBEREL.GUI.Windows.Controls.ImageViewerViews
{
    /// <summary>
    /// Представление аннотации для инструмента "Карандаш".
    /// </summary>
    public class PenToolAnnotationView : LinesAnnotationView, IToolAnnotationView
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="PenToolAnnotationView"/>.
        /// </summary>
        /// <param name="annotationData">Данные аннотации.</param>
        public PenToolAnnotationView(LinesAnnotationData annotationData)
            : base(annotationData)
        {
            // Until set, the selection areas stay invisible and unscaled.
            Scale = 0.0f;
            SelectionBorderColor = Color.Transparent;
            SelectionFillColor = Color.Transparent;
        }

        /// <summary>
        /// Масштаб линии на панели.
        /// </summary>
        public float Scale { get; set; }

        /// <summary>
        /// Цвет изображения ее выделения, когда аннотация выбрана. 
        /// </summary>
        public Color SelectionBorderColor { get; set; }

        /// <summary>
        /// Цвет изображения заливки, когда аннотация выбрана. 
        /// </summary>
        public Color SelectionFillColor { get; set; }

        /// <summary>
        /// Перобразователь (манипулятор) аннотации.
        /// </summary>
        public override IInteractionController Transformer
        {
            get
            {
                // No controller until the pen stroke is finished, so a stroke being drawn cannot
                // be selected or dragged.
                return ((IToolAnnotationData) Data).Finished ? base.Transformer : null;
            }
            set
            {
                base.Transformer = value;
            }
        }

        /// <summary>
        /// Возвращает ограничивающий прямоугольник аннотации.
        /// </summary>
        public override RectangleF GetAuthorBoundingBox()
        {
            // An empty box while drawing keeps the unfinished stroke out of hit testing.
            return ((IToolAnnotationData) Data).Finished ? base.GetAuthorBoundingBox() : RectangleF.Empty;
        }

        /// <summary>
        /// Возвращает ограничивающий прямоугольник для аннотации.
        /// </summary>
        /// <param name="location">Точка, которая определяет центр масштабирования аннотации.</param>
        /// <param name="size">Размер аннотации.</param>
        /// <param name="rotation">Угол поворота аннотации (измеряется по часовой стрелкой).</param>
        public override RectangleF GetAuthorBoundingBox(PointF location, SizeF size, float rotation)
        {
            return ((IToolAnnotationData) Data).Finished ? base.GetAuthorBoundingBox(location, size, rotation) : RectangleF.Empty;
        }

        /// <summary>
        /// Вызывается, когда состояние представления аннотации изменилось.
        /// </summary>
        protected override void OnStateChanged()
        {
            base.OnStateChanged();

            if (base.Transformer != null)
            {
                // The controller is restyled on each state change with the current Scale and
                // colours.
                Extensions.IInteractionControllerExtensions.InitializeInteractionAreas(base.Transformer, Scale, SelectionBorderColor, SelectionFillColor);
            }
        }
    }
}

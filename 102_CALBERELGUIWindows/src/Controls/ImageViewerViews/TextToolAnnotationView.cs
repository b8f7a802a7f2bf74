using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

using Vintasoft.Imaging.Annotation;
using Vintasoft.Imaging.Annotation.UI;
using Vintasoft.Imaging.Annotation.UI.VisualTools.UserInteraction;
using Vintasoft.Imaging.UI.VisualTools.UserInteraction;

using CALBEREL.GUI.Windows.Controls.ImageViewerAnnotations;
using CALBEREL.GUI.Windows.Properties;


namespace CALBEREL.GUI.Windows.Controls.ImageViewerViews
{
    /// <summary>
    /// Представление аннотации для инструмента "Текст".
    /// </summary>
    public class TextToolAnnotationView : TextAnnotationView, ITextToolAnnotationView
    {

        #region КОНСТАНТЫ

        /// <summary>
        /// Отступ окна с текстом от границ аннотации.
        /// </summary>
        private const int TEXTBOX_INSET = 1;

        /// <summary>
        /// Непечатаемые клавиши.
        /// </summary>
        private static readonly Keys[] NON_PRINTABLE_KEYS = new[]
        {
            Keys.Alt, Keys.Apps, Keys.Attn,
            Keys.Back,
            Keys.BrowserBack, Keys.BrowserFavorites, Keys.BrowserForward, Keys.BrowserHome,
            Keys.BrowserRefresh, Keys.BrowserSearch,  Keys.BrowserStop,
            Keys.Cancel, Keys.CapsLock, Keys.Capital,
            Keys.Clear,
            Keys.Control,Keys.ControlKey,
            Keys.Crsel, 
            Keys.Delete,
            Keys.Down,
            Keys.End, Keys.EraseEof, Keys.Execute, Keys.Exsel,
            Keys.F1,  Keys.F10, Keys.F11, Keys.F12, Keys.F13, Keys.F14, Keys.F15,
            Keys.F16, Keys.F17, Keys.F18, Keys.F19, Keys.F2,  Keys.F20, Keys.F21, 
            Keys.F22, Keys.F23, Keys.F24, Keys.F3,  Keys.F4,  Keys.F5,  Keys.F6, 
            Keys.F7,  Keys.F8,  Keys.F9,  
            Keys.FinalMode,            
            Keys.HanguelMode, Keys.HangulMode,
            Keys.HanjaMode, Keys.Help, Keys.Home, 
            Keys.IMEAccept, Keys.IMEAceept, Keys.IMEConvert, Keys.IMEModeChange, 
            Keys.IMENonconvert, Keys.Insert,
            Keys.JunjaMode, 
            Keys.KanaMode, Keys.KanjiMode,
            Keys.LaunchApplication1, Keys.LaunchApplication2, Keys.LaunchMail, 
            Keys.LButton, Keys.LControlKey, Keys.Left, Keys.LineFeed, Keys.LMenu, 
            Keys.LShiftKey, Keys.LWin,
            Keys.MButton, Keys.MediaNextTrack, Keys.MediaPlayPause, Keys.MediaPreviousTrack, 
            Keys.MediaStop, Keys.Menu,
            Keys.Next, Keys.NoName, Keys.NumLock,
            Keys.OemClear,
            Keys.Pa1, Keys.Packet, Keys.PageDown, Keys.PageUp, Keys.Pause, Keys.Play, 
            Keys.Print, Keys.PrintScreen, Keys.Prior, Keys.ProcessKey,
            Keys.RButton, Keys.RControlKey, Keys.Right, Keys.RMenu, Keys.RShiftKey, 
            Keys.RWin,
            Keys.Scroll, Keys.Select, Keys.SelectMedia, Keys.Shift, Keys.ShiftKey, 
            Keys.Sleep, Keys.Snapshot,
            Keys.Up,
            Keys.VolumeDown, Keys.VolumeMute, Keys.VolumeUp,
            Keys.XButton1, Keys.XButton2,
            Keys.Zoom
        };

        #endregion


        #region ПОЛЯ
        
        /// <summary>
        /// Признак того, что представление инициализировано.
        /// </summary>
        public bool initialized = false;

        #endregion


        #region КОНСТРУКТОРЫ

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="TextToolAnnotationView"/>.
        /// </summary>
        /// <param name="annotationData">Данные аннотации.</param>
        public TextToolAnnotationView(TextAnnotationData annotationData)
            : base(annotationData)
        {
            // Starts unset; the owning viewer must assign it before the text box is shown or
            // redrawn, since UpdateTextBox and the text box handlers use it without a null check.
            AnnotationViewer = null;

            // These defaults leave selection areas invisible and scaled to zero until the caller
            // sets real values.
            Scale = 0.0f;
            SelectionBorderColor = Color.Transparent;
            SelectionFillColor = Color.Transparent;

            TextEditColor = Color.Transparent;
            TextPlaceholderColor = Color.Transparent;
            
            // TextFont must be set before editing starts, because UpdateTextBox builds a Font from
            // this name.
            TextFont = null;
        }

        #endregion


        #region СВОЙСТВА

        /// <summary>
        /// Представление, которое содержит аннотацию.
        /// </summary>
        public AnnotationViewer AnnotationViewer { get; set; }

        /// <summary>
        /// Возвращает признак того, что текст редактируется.
        /// </summary>
        public bool IsEditing { get; private set; }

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
        /// Цвет редактируемого текста.
        /// </summary>
        public Color TextEditColor { get; set; }

        /// <summary>
        /// Цвет плейсхолдера при отсутствии текста.
        /// </summary>
        public Color TextPlaceholderColor { get; set; }

        /// <summary>
        /// Шрифт текста.
        /// </summary>
        public string TextFont { get; set; }

        /// <summary>
        /// Перобразователь (манипулятор) аннотации.
        /// </summary>
        public override IInteractionController Transformer
        {
            get
            {
                // Returns no controller while drawing is unfinished, so the annotation cannot be
                // selected or transformed mid-draw.
                return ((IToolAnnotationData) Data).Finished ? base.Transformer : null;
            }
            
            set
            {
                base.Transformer = value;
                
                if (value != null)
                {
                    // Interaction areas are restyled with the current Scale and colours whenever a
                    // controller is assigned, so set those first.
                    Extensions.IInteractionControllerExtensions.InitializeInteractionAreas(value, Scale, SelectionBorderColor, SelectionFillColor);
                }
            }
        }

        #endregion


        #region МЕТОДЫ

        /// <summary>
        /// Прерывает редактирование надписи.
        /// </summary>
        public void EndEditing()
        {
            TextTransformer.HideTextBox();
        }

        /// <summary>
        /// Возвращает ограничивающий прямоугольник аннотации.
        /// </summary>
        public override RectangleF GetAuthorBoundingBox()
        {
            // An empty box while drawing is unfinished keeps the annotation out of hit testing and
            // selection.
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
        /// Рисует область объекта с применением указанного графического объекта.
        /// </summary>
        /// <param name="g">Графический объект, который используется для рисования.</param>
        protected override void OnDrawn(Graphics g)
        {
            base.OnDrawn(g);

            if (IsEditing)
            {
                // Editing moves the text box along with every redraw, so it follows zoom and
                // scroll.
                UpdateTextBox();
            }
        }

        /// <summary>
        /// Вызывается, когда состояние представления аннотации изменилось.
        /// </summary>
        protected override void OnStateChanged()
        {
            base.OnStateChanged();
            
            if (base.Transformer != null)
            {
                // OnStateChanged also restyles the controller, because the base may replace it on
                // a state change.
                Extensions.IInteractionControllerExtensions.InitializeInteractionAreas(base.Transformer, Scale, SelectionBorderColor, SelectionFillColor);
            }
            
            // The flag makes the handlers attach only once, on the first state change that has a
            // text transformer; a second subscription would run every handler twice.
            if (!initialized && TextTransformer != null)
            {
                initialized = true;

                // отключение автоматической установки размера и расположения окна с текстом
                TextTransformer.AutomaticallyCalculateTextBoxLocationAndSize = false;

                // отключение полос прокрутки
                TextTransformer.TextBox.ScrollBars = RichTextBoxScrollBars.None;

                TextTransformer.TextBoxClosing += TextTransformer_TextBoxClosing;
                TextTransformer.TextBoxShowing += TextTransformer_TextBoxShowing;
                TextTransformer.TextBoxShown += TextTransformer_TextBoxShown;

                TextTransformer.TextBox.KeyDown += TextTransformer_TextBoxKeyDown;
                TextTransformer.TextBox.KeyUp += TextTransformer_TextBoxKeyUp;
            }
        }

        /// <summary>
        /// Обновляет окно текста.
        /// </summary>
        private void UpdateTextBox()
        {
            if (TextTransformer != null)
            {
                // Location is the annotation centre; subtracting half the size gives the top-left
                // corner in image coordinates.
                var controlLocation = AnnotationViewer.PointToControl(new PointF(Location.X - Size.Width / 2.0f, Location.Y - Size.Height / 2.0f));
                // Size is converted as a point, so the offset of the origin (controlEmptyPoint) is
                // subtracted below to get a pure length.
                var controlSize = AnnotationViewer.PointToControl(new PointF(Size.Width, Size.Height));
                var controlEmptyPoint = AnnotationViewer.PointToControl(new PointF(0, 0));

                // The font size in inches follows the smaller image side and the zoom. For
                // example, 960 × 1.0 / 24 × 0.75 / 96 gives 0.3125 in.
                var printableTextSize = AnnotationViewer.ImageMinSizeInDIP * AnnotationViewer.ViewerZoom / 24.0f * 75.0f / 100.0f / 96.0f;
                // The small constant subtracted here shrinks the font slightly below the computed
                // size, unless the computed size is too small to be reduced by it.
                TextTransformer.TextBox.Font = new Font(TextFont, printableTextSize > 0.020833334f ? printableTextSize - 0.020833334f : printableTextSize, GraphicsUnit.Inch);

                float viewerWidth = AnnotationViewer.Width;
                float viewerHeight = AnnotationViewer.Height;

                float imageWidth = AnnotationViewer.PointToControl(new PointF(AnnotationViewer.Image.Width, AnnotationViewer.Image.Height)).X;
                float imageHeight = AnnotationViewer.PointToControl(new PointF(AnnotationViewer.Image.Width, AnnotationViewer.Image.Height)).Y;

                float viewerScrollX = 0.0f;
                float viewerScrollY = 0.0f;

                if (AnnotationViewer.SizeMode == Vintasoft.Imaging.UI.ImageSizeMode.PixelToPixel && 
                    (AnnotationViewer.HorizontalScroll.Visible || AnnotationViewer.VerticalScroll.Visible))
                {
                    // With PixelToPixel and visible scroll bars, the scroll offsets are used to
                    // correct the position for the image scale.
                    viewerScrollX = AnnotationViewer.HorizontalScroll.Value;
                    viewerScrollY = AnnotationViewer.VerticalScroll.Value;

                    TextTransformer.TextBox.Location = new Point(
                        (int)((controlLocation.X * AnnotationViewer.ImageScaleX) + (viewerScrollX * (AnnotationViewer.ImageScaleX - 1))) + TEXTBOX_INSET,
                        (int)((controlLocation.Y * AnnotationViewer.ImageScaleY) + (viewerScrollY * (AnnotationViewer.ImageScaleX - 1))) + TEXTBOX_INSET
                    );
                }
                else
                {
                    // Otherwise the image is taken as centred, and the offset is half the free
                    // space: a viewer width of 800 and an image width of 600 give 100.
                    viewerScrollX = (viewerWidth - imageWidth) / 2;
                    viewerScrollY = (viewerHeight - imageHeight) / 2;

                    TextTransformer.TextBox.Location = new Point(
                        (int)((controlLocation.X * AnnotationViewer.ImageScaleX) - (viewerScrollX * (AnnotationViewer.ImageScaleX - 1) * 2)) + TEXTBOX_INSET,
                        (int)((controlLocation.Y * AnnotationViewer.ImageScaleY) - (viewerScrollY * (AnnotationViewer.ImageScaleY - 1) * 2)) + TEXTBOX_INSET
                    );
                }

                // The inset is subtracted on both sides so the box stays inside the annotation
                // border.
                TextTransformer.TextBox.Size = new Size(
                    (int)((controlSize.X - controlEmptyPoint.X) * AnnotationViewer.ImageScaleX) - 2 * TEXTBOX_INSET,
                    (int)((controlSize.Y - controlEmptyPoint.Y) * AnnotationViewer.ImageScaleY) - 2 * TEXTBOX_INSET
                );
            }
        }

        /// <summary>
        /// Обработчик закрытия окна с текстом. Если текст пуст или является плейсхолдером,
        /// то в текстовое поле записывается подсказка.
        /// </summary>
        /// <param name="sender">Объект, который вызывает событие.</param>
        /// <param name="e">Аргументы события.</param>
        private void TextTransformer_TextBoxClosing(object sender, RectangularTextAnnotationTransformerTextBoxEventArgs e)
        {
            // An empty or placeholder text is replaced with the hint on close, so a finished
            // annotation never stores the placeholder.
            IsEditing = false;
            if (string.IsNullOrWhiteSpace(e.TextBox.Text) || e.TextBox.ForeColor.Equals(TextPlaceholderColor)) 
            {
                e.TextBox.ForeColor = TextEditColor;
                e.TextBox.Text = Resources.ImageViewer_TextEditingHint;
            }
        }

        /// <summary>
        /// Обработка нажатия клавиш, если содержимое является плейсхолдером.
        /// </summary>
        private void TextTransformer_TextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (IsEditing)
            {
                if (e.KeyCode == Keys.Escape)
                {
                    EndEditing();
                    e.Handled = true;
                    return;
                }

                // Non-printable keys are swallowed while the placeholder is shown, so the caret
                // and Delete cannot edit the placeholder text.
                if (NON_PRINTABLE_KEYS.Contains(e.KeyCode))
                {
                    if (TextTransformer.TextBox.ForeColor.Equals(TextPlaceholderColor) &&
                        TextTransformer.TextBox.Text.Equals(Resources.ImageViewer_TextEditingPlaceholder))
                    {
                        e.Handled = true;
                        return;
                    }
                }
                else
                {
                    if (TextTransformer.TextBox.ForeColor.Equals(TextPlaceholderColor) &&
                        TextTransformer.TextBox.Text.Equals(Resources.ImageViewer_TextEditingPlaceholder))
                    {
                        // The first printable key clears the placeholder before the character is
                        // typed, so it does not join the placeholder text.
                        TextTransformer.TextBox.ForeColor = TextEditColor;
                        TextTransformer.TextBox.Text = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Обработка нажатия клавиш, если после удаления содержимого вместо него должен появиться плейсхолдер.
        /// </summary>
        private void TextTransformer_TextBoxKeyUp(object sender, KeyEventArgs e)
        {
            // On KeyUp, emptying the box restores the placeholder in its own colour, which is what
            // the KeyDown checks look for.
            if (IsEditing && string.IsNullOrWhiteSpace(TextTransformer.TextBox.Text))
            {
                TextTransformer.TextBox.ForeColor = TextPlaceholderColor;
                TextTransformer.TextBox.Text = Resources.ImageViewer_TextEditingPlaceholder;
            }
        }

        /// <summary>
        /// Обработчик открытия окна с текстом.
        /// </summary>
        /// <param name="sender">Объект, который вызывает событие.</param>
        /// <param name="e">Аргументы события.</param>
        private void TextTransformer_TextBoxShowing(object sender, RectangularTextAnnotationTransformerTextBoxEventArgs e)
        {
            // Layout and auto-scroll stay off from Showing until the delayed continuation in
            // Shown, so the viewer does not scroll while the box is placed.
            AnnotationViewer.SuspendLayout();
            AnnotationViewer.AutoScroll = false;

            IsEditing = true;
            
            // если в текстовом поле содержится подсказка, то она заменяется плейсхолдером
            if (e.TextBox.Text.Equals(Resources.ImageViewer_TextEditingHint)) 
            {
                e.TextBox.ForeColor = TextPlaceholderColor;
                e.TextBox.Text = Resources.ImageViewer_TextEditingPlaceholder;
            }

            UpdateTextBox();
        }

        /// <summary>
        /// Обработчик появления окна с текстом.
        /// </summary>
        /// <param name="sender">Объект, который вызывает событие.</param>
        /// <param name="e">Аргументы события.</param>
        private void TextTransformer_TextBoxShown(object sender, RectangularTextAnnotationTransformerTextBoxEventArgs e) 
        {
            // After a 100 ms delay, scrolling and layout are restored and focus is set, running on
            // the UI context captured here; this requires that TextBoxShown is raised on the UI
            // thread.
            Task.Delay(100).ContinueWith((t) => {
                AnnotationViewer.AutoScroll = true;
                AnnotationViewer.ResumeLayout();

                if (e.TextBox != null)
                {
                    e.TextBox.Focus();
                }

                // продолжение выполняется в потоке пользовательского интерфейса
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        #endregion

    }
}

using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace CALBEREL.XPhone.Controls
{
    /// <summary>
    /// The class XScrollBar represents an extended ScrollBar with additional properties like CornerRadius. 
    /// </summary>
    [Description("The class XScrollBar represents an extended ScrollBar with additional properties like CornerRadius.")]
    [Category("CALBEREL Additional")]
    public sealed class XScrollBar : ScrollBar
    {
        #region Public properties

        /// <summary>
        /// The CornerRadiusProperty.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius), typeof(XScrollBar),
                                        new PropertyMetadata(new CornerRadius()));

        /// <summary>
        /// Gets or sets the CornerRadius.
        /// </summary>
        [Description("Gets or sets the CornerRadius.")]
        [Category("CALBEREL Additional")]
        public CornerRadius CornerRadius
        {
            // The wrapper only forwards to the dependency property. Styles and bindings bypass it,
            // so add no logic here.
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        /// <summary>
        /// The HighlightBorderThicknessProperty.
        /// </summary>
        public static readonly DependencyProperty HighlightBorderThicknessProperty =
            DependencyProperty.Register(nameof(HighlightBorderThickness), typeof(Thickness), typeof(XScrollBar),
                                        new PropertyMetadata(new Thickness()));

        /// <summary>
        /// Gets or sets the HighlightBorderThickness.
        /// </summary>
        [Description(" Gets or sets the HighlightBorderThickness.")]
        [Category("CALBEREL Additional")]
        public Thickness HighlightBorderThickness
        {
            // The default is a zero Thickness, so there is no highlight border unless one is set.
            get { return (Thickness)GetValue(HighlightBorderThicknessProperty); }
            set { SetValue(HighlightBorderThicknessProperty, value); }
        }

        /// <summary>
        /// The HighlightBorderBrushProperty.
        /// </summary>
        public static readonly DependencyProperty HighlightBorderBrushProperty =
            DependencyProperty.Register(nameof(HighlightBorderBrush), typeof(Brush), typeof(XScrollBar),
                                        new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the HighlightBorderBrushProperty.
        /// </summary>
        [Description("Gets or sets the HighlightBorderBrushProperty.")]
        [Category("CALBEREL Additional")]
        public Brush HighlightBorderBrush
        {
            // The default is null, so the highlight border paints nothing until a brush is
            // supplied.
            get { return (Brush)GetValue(HighlightBorderBrushProperty); }
            set { SetValue(HighlightBorderBrushProperty, value); }
        }

        /// <summary>
        /// The IsScrollingProperty.
        /// </summary>
        public static readonly DependencyProperty IsScrollingProperty =
            DependencyProperty.Register(nameof(IsScrolling), typeof(bool), typeof(XScrollBar),
                                        new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the IsScrollingProperty.
        /// </summary>
        [Description("Gets or sets the IsScrollingProperty.")]
        [Category("CALBEREL Additional")]
        public bool IsScrolling
        {
            get { return (bool)GetValue(IsScrollingProperty); }
            // The setter is private, so only the mouse capture overrides below change this flag.
            // Styles and triggers can only read it.
            private set { SetValue(IsScrollingProperty, value); }
        }
        #endregion

        #region Constructors
        /// <summary>
        ///     Static initialization of dependency properties.
        /// </summary>
        static XScrollBar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(XScrollBar),
                                                     new FrameworkPropertyMetadata(typeof(XScrollBar)));
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Raises the GotMouseCapture event.
        /// </summary>
        /// <param name="e">Contains state information and event data associated with the event.</param>
        protected override void OnGotMouseCapture(MouseEventArgs e)
        {
            // Only a capture taken while the left button is down counts as scrolling. Captures
            // gained with another button leave the flag unchanged.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                IsScrolling = true;
            }

            // The flag is set before the base call, so handlers raised by the base already see
            // IsScrolling as true.
            base.OnGotMouseCapture(e);
        }

        /// <summary>
        /// Raises the LostMouseCapture event.
        /// </summary>
        /// <param name="e">Contains state information and event data associated with the event.</param>
        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            // This is cleared on every capture loss, whatever the cause (button release, another
            // element taking capture, window deactivation). That keeps the flag from staying true
            // after a drag ends.
            IsScrolling = false;

            // The base runs after the flag is reset, so its handlers already see IsScrolling as
            // false.
            base.OnLostMouseCapture(e);
        }
        #endregion
    }
}

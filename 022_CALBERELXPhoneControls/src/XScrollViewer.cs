using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace CALBEREL.XPhone.Controls
{
    /// <summary>
    /// The class XScrollViewer represents an extended ScrollViewer with additional properties like AnimationHorizontalOffset or AnimationVerticalOffset.
    /// </summary>
    [Description("The class XScrollViewer represents an extended ScrollViewer with additional properties like AnimationHorizontalOffset or AnimationVerticalOffset.")]
    [Category("CALBEREL Additional")]
    [StyleTypedProperty(Property = "HorizontalScrollBarStyle", StyleTargetType = typeof(ScrollBar))]
    [StyleTypedProperty(Property = "VerticalScrollBarStyle", StyleTargetType = typeof(ScrollBar))]
    public sealed class XScrollViewer : ScrollViewer
    {
        #region Public properties

        /// <summary>
        /// The CornerRadiusProperty.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius), typeof(XScrollViewer),
                                        new PropertyMetadata(new CornerRadius()));

        /// <summary>
        /// Gets or sets the CornerRadius.
        /// </summary>
        [Description("Gets or sets the CornerRadius.")]
        [Category("CALBEREL Additional")]
        public CornerRadius CornerRadius
        {
            // The wrapper only forwards to the dependency property. Styles and bindings bypass it.
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        /// <summary>
        /// The HighlightBorderThicknessProperty.
        /// </summary>
        public static readonly DependencyProperty HighlightBorderThicknessProperty =
            DependencyProperty.Register(nameof(HighlightBorderThickness), typeof(Thickness), typeof(XScrollViewer),
                                        new PropertyMetadata(new Thickness()));

        /// <summary>
        /// Gets or sets the HighlightBorderThickness.
        /// </summary>
        [Description(" Gets or sets the HighlightBorderThickness.")]
        [Category("CALBEREL Additional")]
        public Thickness HighlightBorderThickness
        {
            get { return (Thickness)GetValue(HighlightBorderThicknessProperty); }
            set { SetValue(HighlightBorderThicknessProperty, value); }
        }

        /// <summary>
        /// The HighlightBorderBrushProperty.
        /// </summary>
        public static readonly DependencyProperty HighlightBorderBrushProperty =
            DependencyProperty.Register(nameof(HighlightBorderBrush), typeof(Brush), typeof(XScrollViewer),
                                        new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the HighlightBorderBrushProperty.
        /// </summary>
        [Description("Gets or sets the HighlightBorderBrushProperty.")]
        [Category("CALBEREL Additional")]
        public Brush HighlightBorderBrush
        {
            get { return (Brush)GetValue(HighlightBorderBrushProperty); }
            set { SetValue(HighlightBorderBrushProperty, value); }
        }

        /// <summary>
        /// The HorizontalScrollbarBackgroundColor.
        /// </summary>

        public static readonly DependencyProperty HorizontalScrollbarBackgroundColorProperty =
            DependencyProperty.Register(nameof(HorizontalScrollbarBackgroundColor), typeof(Brush), typeof(XScrollViewer),
                                        new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the color of the HorizontalScrollbarBackgroundColor
        /// </summary>
        [Description("Gets or sets the color of the HorizontalScrollbarBackgroundColor")]
        [Category("CALBEREL Additional")]
        public Brush HorizontalScrollbarBackgroundColor
        {
            // The default is null, so the horizontal scroll bar track shows no background of its
            // own unless the style or caller sets one.
            get { return (Brush)GetValue(HorizontalScrollbarBackgroundColorProperty); }
            set { SetValue(HorizontalScrollbarBackgroundColorProperty, value); }
        }

        /// <summary>
        /// The VerticalScrollbarBackgroundColor.
        /// </summary>
        public static readonly DependencyProperty VerticalScrollbarBackgroundColorProperty =
            DependencyProperty.Register(nameof(VerticalScrollbarBackgroundColor), typeof(Brush), typeof(XScrollViewer),
                                        new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the color of the VerticalScrollbarBackgroundColor
        /// </summary>
        [Description("Gets or sets the color of the VerticalScrollbarBackgroundColor")]
        [Category("CALBEREL Additional")]
        public Brush VerticalScrollbarBackgroundColor
        {
            // The default is null, so the vertical scroll bar track shows no background of its own
            // unless the style or caller sets one.
            get { return (Brush)GetValue(VerticalScrollbarBackgroundColorProperty); }
            set { SetValue(VerticalScrollbarBackgroundColorProperty, value); }
        }

        /// <summary>
        /// The FocusColorProperty.
        /// </summary>
        public static readonly DependencyProperty FocusColorProperty =
            DependencyProperty.Register(nameof(FocusColor), typeof(Brush), typeof(XScrollViewer),
                                        new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the color of the focus border.
        /// </summary>
        [Description("Gets or sets the color of the focus border.")]
        [Category("CALBEREL Additional")]
        public Brush FocusColor
        {
            get { return (Brush)GetValue(FocusColorProperty); }
            set { SetValue(FocusColorProperty, value); }
        }

        /// <summary>
        /// The IconProperty.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register(nameof(Icon), typeof(object), typeof(XScrollViewer),
                                        new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the IconProperty.
        /// </summary>
        [Description("Gets or sets the IconProperty.")]
        [Category("CALBEREL Additional")]
        public object Icon
        {
            get { return GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// The AnimationHorizontalOffsetProperty.
        /// </summary>
        public static DependencyProperty AnimationHorizontalOffsetProperty =
            DependencyProperty.Register(nameof(AnimationHorizontalOffset), typeof(double), typeof(XScrollViewer),
                                        new FrameworkPropertyMetadata(0.0,
                                                                      OnAnimationHorizontalOffsetPropertyChanged));

        /// <summary>
        /// Sets or gets the horizontal animation offset.
        /// </summary>
        [Description("Sets or gets the horizontal animation offset.")]
        [Category("CALBEREL Additional")]
        public double AnimationHorizontalOffset
        {
            // HorizontalOffset is read-only and cannot be the target of a storyboard. This
            // writable property acts as the animation target, and its change callback pushes each
            // animated value into the real offset. Setting the same value again raises no change,
            // so no scroll happens.
            get { return (double)GetValue(AnimationHorizontalOffsetProperty); }
            set { SetValue(AnimationHorizontalOffsetProperty, value); }
        }

        /// <summary>
        /// The AnimationVerticalOffsetProperty.
        /// </summary>
        public static DependencyProperty AnimationVerticalOffsetProperty =
            DependencyProperty.Register(nameof(AnimationVerticalOffset), typeof(double), typeof(XScrollViewer),
                                        new FrameworkPropertyMetadata(0.0,
                                                                      OnAnimationVerticalOffsetPropertyChanged));

        /// <summary>
        /// Sets or gets the vertical animation offset.
        /// </summary>
        [Description("Sets or gets the vertical animation offset.")]
        [Category("CALBEREL Additional")]
        public double AnimationVerticalOffset
        {
            // This works like AnimationHorizontalOffset but for the vertical direction. Reading it
            // does not return the current VerticalOffset, only the last value set or animated.
            get { return (double)GetValue(AnimationVerticalOffsetProperty); }
            set { SetValue(AnimationVerticalOffsetProperty, value); }
        }

        /// <summary>
        /// The HorizontalScrollBarStyleProperty.
        /// </summary>
        public static readonly DependencyProperty HorizontalScrollBarStyleProperty =
            DependencyProperty.Register(nameof(HorizontalScrollBarStyle), typeof(Style), typeof(XScrollViewer),
                                        new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Gets or sets the HorizontalScrollBarStyle.
        /// </summary>
        [Description("Gets or sets the HorizontalScrollBarStyle.")]
        [Category("CALBEREL Additional")]
        public Style HorizontalScrollBarStyle
        {
            // The default is null, so the template decides how the horizontal scroll bar looks
            // unless a style is supplied.
            get { return (Style)GetValue(HorizontalScrollBarStyleProperty); }
            set { SetValue(HorizontalScrollBarStyleProperty, value); }
        }

        /// <summary>
        /// The VerticalScrollBarStyleProperty.
        /// </summary>
        public static readonly DependencyProperty VerticalScrollBarStyleProperty =
            DependencyProperty.Register(nameof(VerticalScrollBarStyle), typeof(Style), typeof(XScrollViewer),
                                        new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Gets or sets the VerticalScrollBarStyle.
        /// </summary>
        [Description("Gets or sets the VerticalScrollBarStyle.")]
        [Category("CALBEREL Additional")]
        public Style VerticalScrollBarStyle
        {
            get { return (Style)GetValue(VerticalScrollBarStyleProperty); }
            set { SetValue(VerticalScrollBarStyleProperty, value); }
        }

        /// <summary>
        /// The HorizontalScrollBarMarginProperty.
        /// </summary>
        public static readonly DependencyProperty HorizontalScrollBarMarginProperty =
            DependencyProperty.Register(nameof(HorizontalScrollBarMargin), typeof(Thickness), typeof(XScrollViewer),
                                        new FrameworkPropertyMetadata(new Thickness()));

        /// <summary>
        /// Gets or sets the HorizontalScrollBarMargin.
        /// </summary>
        [Description("Gets or sets the HorizontalScrollBarMargin.")]
        [Category("CALBEREL Additional")]
        public Thickness HorizontalScrollBarMargin
        {
            get { return (Thickness)GetValue(HorizontalScrollBarMarginProperty); }
            set { SetValue(HorizontalScrollBarMarginProperty, value); }
        }

        /// <summary>
        /// The VerticalScrollBarMarginProperty.
        /// </summary>
        public static readonly DependencyProperty VerticalScrollBarMarginProperty =
            DependencyProperty.Register(nameof(VerticalScrollBarMargin), typeof(Thickness), typeof(XScrollViewer),
                                        new FrameworkPropertyMetadata(new Thickness()));

        /// <summary>
        /// Gets or sets the VerticalScrollBarMargin.
        /// </summary>
        [Description("Gets or sets the VerticalScrollBarMargin.")]
        [Category("CALBEREL Additional")]
        public Thickness VerticalScrollBarMargin
        {
            // The default is a zero Thickness, so the vertical bar has no margin unless one is
            // set.
            get { return (Thickness)GetValue(VerticalScrollBarMarginProperty); }
            set { SetValue(VerticalScrollBarMarginProperty, value); }
        }

        /// <summary>
        /// The IsScrollingProperty.
        /// </summary>
        public static readonly DependencyProperty IsScrollingProperty =
            DependencyProperty.Register(nameof(IsScrolling), typeof(bool), typeof(XScrollViewer),
                                        new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Gets or sets the IsScrolling.
        /// </summary>
        [Description("Gets or sets the IsScrolling.")]
        [Category("CALBEREL Additional")]
        public bool IsScrolling
        {
            get { return (bool)GetValue(IsScrollingProperty); }
            // Unlike the scroll bar's flag, this setter is public, so templates or callers can set
            // it, for example from a scroll bar's own IsScrolling.
            set { SetValue(IsScrollingProperty, value); }
        }

        /// <summary>
        /// The VerticalScrollDeltaProperty.
        /// </summary>
        public static readonly DependencyProperty VerticalScrollDeltaProperty =
            DependencyProperty.Register(nameof(VerticalScrollDelta), typeof(double), typeof(XScrollViewer),
                                        new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Gets or sets the vertical scroll selta.
        /// </summary>
        [Description("Gets or sets the vertical scroll selta.")]
        [Category("CALBEREL Additional")]
        public double VerticalScrollDelta
        {
            // A value of zero selects the standard line step in ScrollUp and ScrollDown. Any other
            // value is a fixed step in offset units, and a negative value reverses the direction.
            get { return (double)GetValue(VerticalScrollDeltaProperty); }
            set { SetValue(VerticalScrollDeltaProperty, value); }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Static constructor.
        /// </summary>
        static XScrollViewer()
        {
            // Without this override the control would use ScrollViewer's theme style, and the
            // added properties would not be wired into any template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(XScrollViewer),
                                                     new FrameworkPropertyMetadata(typeof(XScrollViewer)));
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Scrolls up.
        /// </summary>
        public void ScrollUp()
        {
            // The delta is a double, so it is compared to zero against Epsilon. A zero delta falls
            // back to LineUp. Otherwise, with an offset of 100 and a delta of 40, the new offset
            // requested is 60.
            if (Math.Abs(VerticalScrollDelta) < double.Epsilon)
                LineUp();
            else
                ScrollInfo.SetVerticalOffset(ScrollInfo.VerticalOffset - VerticalScrollDelta);
        }

        /// <summary>
        /// Scrolls down.
        /// </summary>
        public void ScrollDown()
        {
            // This mirrors ScrollUp. With an offset of 100 and a delta of 40, the new offset
            // requested is 140. A zero delta uses LineDown instead.
            if (Math.Abs(VerticalScrollDelta) < double.Epsilon)
                LineDown();
            else
                ScrollInfo.SetVerticalOffset(ScrollInfo.VerticalOffset + VerticalScrollDelta);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Raises the AnimationHorizontalOffsetPropertyChanged event.
        /// </summary>
        /// <param name="source">The element that the property exists on.</param>
        /// <param name="e">Contains state information and event data associated with the event.</param>
        private static void OnAnimationHorizontalOffsetPropertyChanged(DependencyObject source,
                                                                       DependencyPropertyChangedEventArgs e)
        {
            var scrollViewer = source as XScrollViewer;
            // The property can only be registered on XScrollViewer, so the cast succeeds in
            // practice. The null-conditional operator still guards against any other owner.
            scrollViewer?.ScrollToHorizontalOffset((double)e.NewValue);
        }

        /// <summary>
        /// Raises the AnimationVerticalOffsetPropertyChanged event.
        /// </summary>
        /// <param name="source">The element that the property exists on.</param>
        /// <param name="e">Contains state information and event data associated with the event.</param>
        private static void OnAnimationVerticalOffsetPropertyChanged(DependencyObject source,
                                                                     DependencyPropertyChangedEventArgs e)
        {
            var scrollViewer = source as XScrollViewer;
            // Every animation frame passes through here, so each tick requests a new vertical
            // offset.
            scrollViewer?.ScrollToVerticalOffset((double)e.NewValue);
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Raises the PreviewMouseWheel event.
        /// </summary>
        /// <param name="e">Contains state information and event data associated with the event.</param>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            // ...do scrolling in mousewheel bubble phase
        }
        #endregion
    }
}

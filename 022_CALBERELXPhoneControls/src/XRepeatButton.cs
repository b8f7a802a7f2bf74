/*
 * Extends the platform's repeat button with dependency properties for corner radius, highlight
 * radius, border thickness and brush, focus brush, icon and sub content, which a style template
 * can bind to. The static constructor points the default style key at this type, so the control
 * looks up its own theme style instead of the base button's. Each CLR property only wraps GetValue
 * and SetValue on its registered field, and no code in the class reacts to the values. Unset
 * values fall back to the registered defaults: all-zero CornerRadius and Thickness, null brushes
 * and content.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace CALBEREL.XPhone.Controls
{
    /// <summary>
    /// The class XRepeatButton represents an extended RepeatButton with additional properties like Icon or CornerRadius.
    /// </summary>
    [Description("The class XRepeatButton represents an extended RepeatButton with additional properties like Icon or CornerRadius.")]
    [Category("CALBEREL Additional")]
    public sealed class XRepeatButton : RepeatButton
    {
        #region Public properties

        /// <summary>
        /// The CornerRadiusProperty.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius), typeof(XRepeatButton),
                                        new PropertyMetadata(new CornerRadius()));

        /// <summary>
        /// Gets or sets the CornerRadius.
        /// </summary>
        [Description("Gets or sets the CornerRadius.")]
        [Category("CALBEREL Additional")]
        public CornerRadius CornerRadius
        {
            // The unboxing cast cannot fail on null because the property is registered with a
            // non-null CornerRadius default, so an unset value reads as 0,0,0,0.
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            // XAML and bindings write through the property system directly and skip this setter,
            // so any logic added here would not run for them.
            set { SetValue(CornerRadiusProperty, value); }
        }

        /// <summary>
        /// The HighlightCornerRadiusProperty.
        /// </summary>
        public static readonly DependencyProperty HighlightCornerRadiusProperty =
            DependencyProperty.Register(nameof(HighlightCornerRadius), typeof(CornerRadius), typeof(XRepeatButton),
                                        new PropertyMetadata(new CornerRadius()));

        /// <summary>
        /// Gets or sets the HightligtCornerRadius.
        /// </summary>
        [Description("Gets or sets the HightligtCornerRadius.")]
        [Category("CALBEREL Additional")]
        public CornerRadius HighlightCornerRadius
        {
            // This is a separate value from CornerRadius, and it also defaults to all-zero corners
            // when no style or local value sets it.
            get { return (CornerRadius)GetValue(HighlightCornerRadiusProperty); }
            set { SetValue(HighlightCornerRadiusProperty, value); }
        }

        /// <summary>
        /// The HighlightBorderThicknessProperty.
        /// </summary>
        public static readonly DependencyProperty HighlightBorderThicknessProperty =
            DependencyProperty.Register(nameof(HighlightBorderThickness), typeof(Thickness), typeof(XRepeatButton),
                                        new PropertyMetadata(new Thickness()));

        /// <summary>
        /// Gets or sets the HighlightBorderThickness.
        /// </summary>
        [Description(" Gets or sets the HighlightBorderThickness.")]
        [Category("CALBEREL Additional")]
        public Thickness HighlightBorderThickness
        {
            // Reads as a zero Thickness until a value is set, so a template border bound to it
            // draws nothing by default.
            get { return (Thickness)GetValue(HighlightBorderThicknessProperty); }
            set { SetValue(HighlightBorderThicknessProperty, value); }
        }

        /// <summary>
        /// The HighlightBorderBrushProperty.
        /// </summary>
        public static readonly DependencyProperty HighlightBorderBrushProperty =
            DependencyProperty.Register(nameof(HighlightBorderBrush), typeof(Brush), typeof(XRepeatButton),
                                        new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the HighlightBorderBrushProperty.
        /// </summary>
        [Description("Gets or sets the HighlightBorderBrushProperty.")]
        [Category("CALBEREL Additional")]
        public Brush HighlightBorderBrush
        {
            // Can return null, because the registered default is null rather than a brush, so
            // callers must allow for a missing brush.
            get { return (Brush)GetValue(HighlightBorderBrushProperty); }
            set { SetValue(HighlightBorderBrushProperty, value); }
        }

        /// <summary>
        /// The FocusColorProperty.
        /// </summary>
        public static readonly DependencyProperty FocusColorProperty =
            DependencyProperty.Register(nameof(FocusColor), typeof(Brush), typeof(XRepeatButton),
                                        new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the color of the focus border.
        /// </summary>
        [Description("Gets or sets the color of the focus border.")]
        [Category("CALBEREL Additional")]
        public Brush FocusColor
        {
            // Like HighlightBorderBrush, this defaults to null, so a template binding to it paints
            // no focus border unless a value is supplied.
            get { return (Brush)GetValue(FocusColorProperty); }
            set { SetValue(FocusColorProperty, value); }
        }

        /// <summary>
        /// The SubContentProperty.
        /// </summary>
        public static readonly DependencyProperty SubContentProperty =
            DependencyProperty.Register(nameof(SubContent), typeof(object), typeof(XRepeatButton),
                                        new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Gets or sets the IconProperty.
        /// </summary>
        [Description("Gets or sets the IconProperty.")]
        [Category("CALBEREL Additional")]
        public object Icon
        {
            // IconProperty is declared further down, but all static field initializers run before
            // any instance exists, so this getter always sees a registered property.
            get { return GetValue(IconProperty); }
            // The value is stored as a plain object, so it can hold any content, such as an
            // element or a string, and no type check is made.
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// Gets or sets a sub content.
        /// </summary>
        [Description("Gets or sets a sub content.")]
        [Category("CALBEREL Additional")]
        public object SubContent
        {
            // This uses FrameworkPropertyMetadata with a null default, and the getter returns the
            // stored object without a cast.
            get { return GetValue(SubContentProperty); }
            set { SetValue(SubContentProperty, value); }
        }

        /// <summary>
        /// The IconProperty.
        /// </summary>
       public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register(nameof(Icon), typeof(object), typeof(XRepeatButton),
                                        new PropertyMetadata(null));
        #endregion

        #region Constructors
        /// <summary>
        ///     Static initialization of dependency properties.
        /// </summary>
        static XRepeatButton()
        {
            // Without this override, the default style key would stay the base repeat button's
            // type, and the control would pick up that style, whose template knows none of the
            // added properties.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(XRepeatButton),
                                                     new FrameworkPropertyMetadata(typeof(XRepeatButton)));
        }
       
        #endregion
    }
}

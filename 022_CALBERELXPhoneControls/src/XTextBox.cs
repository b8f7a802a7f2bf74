/*
 * Extends the WPF text box with styling values held as dependency properties: a corner radius, a
 * highlight border thickness and brush, a focus brush, and an icon of any type. The class adds no
 * behaviour of its own. Each property is a plain wrapper over GetValue and SetValue with no change
 * callback, so the values take effect only where a style or template binds to them. The static
 * constructor makes the default style lookup use this type.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace CALBEREL.XPhone.Controls
{
    [Description("The class XTextBox represents an extended TextBox with additional properties like Icon or CornerRadius.")]
    [Category("CALBEREL Additional")]
    public sealed class XTextBox : TextBox
    {
        /// <summary>
        /// The radius and highlight thickness default to zero on every side, and both brushes
        /// default to null.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(XTextBox), new PropertyMetadata(new CornerRadius(0.0d)));

        public static readonly DependencyProperty HighlightBorderThicknessProperty = DependencyProperty.Register("HighlightBorderThickness", typeof(Thickness), typeof(XTextBox), new PropertyMetadata(new Thickness(0.0d)));

        public static readonly DependencyProperty HighlightBorderBrushProperty = DependencyProperty.Register("HighlightBorderBrush", typeof(System.Windows.Media.Brush), typeof(XTextBox), new PropertyMetadata(null));

        public static readonly DependencyProperty FocusColorProperty = DependencyProperty.Register("FocusColor", typeof(System.Windows.Media.Brush), typeof(XTextBox), new PropertyMetadata(null));

        /// <summary>
        /// Icon is typed object, so it accepts any value, such as a string or a visual element; it
        /// defaults to null.
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(object), typeof(XTextBox), new PropertyMetadata(null));

        static XTextBox()
        {
            // Switches the default style key from TextBox to XTextBox, so WPF looks for a style
            // keyed to this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(XTextBox), new FrameworkPropertyMetadata(typeof(XTextBox)));
        }

        [Description("Gets or sets the CornerRadius.")]
        [Category("CALBEREL Additional")]
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        [Description(" Gets or sets the HighlightBorderThickness.")]
        [Category("CALBEREL Additional")]
        public Thickness HighlightBorderThickness
        {
            get => (Thickness)GetValue(HighlightBorderThicknessProperty);
            set => SetValue(HighlightBorderThicknessProperty, value);
        }

        [Description("Gets or sets the HighlightBorderBrushProperty.")]
        [Category("CALBEREL Additional")]
        public System.Windows.Media.Brush HighlightBorderBrush
        {
            get => (System.Windows.Media.Brush)GetValue(HighlightBorderBrushProperty);
            set => SetValue(HighlightBorderBrushProperty, value);
        }

        [Description("Gets or sets the color of the focus border.")]
        [Category("CALBEREL Additional")]
        public System.Windows.Media.Brush FocusColor
        {
            get => (System.Windows.Media.Brush)GetValue(FocusColorProperty);
            set => SetValue(FocusColorProperty, value);
        }

        [Description("Gets or sets the IconProperty.")]
        [Category("CALBEREL Additional")]
        public object Icon
        {
            get => GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }
    }
}

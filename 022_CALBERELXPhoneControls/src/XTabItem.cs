/*
 * Extends the WPF tab item with extra styling values stored as dependency properties (corner
 * radii, highlight border, focus brush, badge text and a bubble flag) and a read-only position
 * value. None of these properties has a change callback or validation, so the class stores
 * whatever it is given and does nothing with it; the values matter only where a style or template
 * binds to them. The static constructor points default style lookup at this type. The position can
 * be read by anyone, but it can only be changed through the public _SetElementPosition method,
 * because its setter is private and writes through the read-only key.
 */
using CALBEREL.XPhone.Controls.ElementPositioner;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using CALBEREL.XPhone.Controls.Enum;

namespace CALBEREL.XPhone.Controls
{
    [Description("The class XTabItem represents a extended TabItem. This class also implements IElementPositon for getting a position within a items control.")]
    [Category("CALBEREL Additional")]
    public sealed class XTabItem : TabItem, IElementPositon
    {
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(XTabItem), new PropertyMetadata(new CornerRadius(0.0d)));

        /// <summary>
        /// Highlight values default to a zero radius, a zero thickness and a null brush until a
        /// style or caller sets them.
        /// </summary>
        public static readonly DependencyProperty HighlightCornerRadiusProperty = DependencyProperty.Register("HighlightCornerRadius", typeof(CornerRadius), typeof(XTabItem), new PropertyMetadata(new CornerRadius(0.0d)));

        public static readonly DependencyProperty HighlightBorderThicknessProperty = DependencyProperty.Register("HighlightBorderThickness", typeof(Thickness), typeof(XTabItem), new PropertyMetadata(new Thickness(0.0d)));

        public static readonly DependencyProperty HighlightBorderBrushProperty = DependencyProperty.Register("HighlightBorderBrush", typeof(System.Windows.Media.Brush), typeof(XTabItem), new PropertyMetadata(null));

        public static readonly DependencyProperty FocusColorProperty = DependencyProperty.Register("FocusColor", typeof(System.Windows.Media.Brush), typeof(XTabItem), new PropertyMetadata(null));

        static XTabItem()
        {
            // Makes WPF resolve the default style by the XTabItem type instead of inheriting
            // TabItem's, so a dedicated template can bind the extra properties.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(XTabItem), new FrameworkPropertyMetadata(typeof(XTabItem)));
        }

        [Description("Gets or sets the CornerRadius.")]
        [Category("CALBEREL Additional")]
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        [Description("Gets or sets the HightligtCornerRadius.")]
        [Category("CALBEREL Additional")]
        public CornerRadius HighlightCornerRadius
        {
            get => (CornerRadius)GetValue(HighlightCornerRadiusProperty);
            set => SetValue(HighlightCornerRadiusProperty, value);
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

        /// <summary>
        /// Read-only registration: GetValue works for any caller, but a write succeeds only through
        /// this key. The value stays Middle until a position is assigned.
        /// </summary>
        public static DependencyPropertyKey ElementPositionPropertyKey = DependencyProperty.RegisterReadOnly("ElementPosition", typeof(CALBEREL.XPhone.Controls.Enum.ElementPosition), typeof(XTabItem), new PropertyMetadata(CALBEREL.XPhone.Controls.Enum.ElementPosition.Middle));

        /// <summary>
        /// Public handle for reads and bindings. Calling SetValue with it throws, because the
        /// property was registered read-only.
        /// </summary>
        public static readonly DependencyProperty ElementPositionProperty = ElementPositionPropertyKey.DependencyProperty;

        [Description("Gets or sets the position of the element.")]
        [Category("CALBEREL Additional")]
        public CALBEREL.XPhone.Controls.Enum.ElementPosition ElementPosition
        {
            get { return (CALBEREL.XPhone.Controls.Enum.ElementPosition)GetValue(ElementPositionProperty); }
            // Writes through the key, which is the only path that changes the stored value.
            private set { SetValue(ElementPositionPropertyKey, value); }
        }

        /// <summary>
        /// Badge text defaults to null, and no length or format check is applied to it.
        /// </summary>
        public static readonly DependencyProperty BadgeProperty = DependencyProperty.Register("Badge", typeof(string), typeof(XTabItem), new PropertyMetadata(null));

        [Description("Gets or sets the Badge Text.")]
        [Category("CALBEREL Additional")]
        public string Badge
        {
            get => (string)GetValue(BadgeProperty);
            set => SetValue(BadgeProperty, value);
        }

        /// <summary>
        /// Bubble defaults to false.
        /// </summary>
        public static readonly DependencyProperty BubbleProperty = DependencyProperty.Register("Bubble", typeof(bool), typeof(XTabItem), new PropertyMetadata(false));

        [Description("Gets or sets a Bubble.")]
        [Category("CALBEREL Additional")]
        public bool Bubble
        {
            get => (bool)GetValue(BubbleProperty);
            set => SetValue(BubbleProperty, value);
        }

        /// <summary>
        /// Lets outside code assign the position despite the private setter. Passing Middle
        /// restores the registered default.
        /// </summary>
        public void _SetElementPosition(CALBEREL.XPhone.Controls.Enum.ElementPosition position)
        {
            ElementPosition = position;
        }
    }
}

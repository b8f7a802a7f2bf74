/*
 * Extends the WPF drag thumb with one corner radius dependency property, which defaults to zero on
 * every corner, and points the default style lookup at this type so a dedicated template can bind
 * the radius.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace CALBEREL.XPhone.Controls
{
    [Description("The class XThumb represents an extended Thumb with additional properties like CornerRadius.")]
    [Category("CALBEREL Additional")]
    public sealed class XThumb : Thumb
    {
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(XThumb), new PropertyMetadata(new CornerRadius(0.0d)));
        static XThumb()
        {
            // Without this override, the thumb would use the inherited Thumb style key.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(XThumb), new FrameworkPropertyMetadata(typeof(XThumb)));
        }

        [Description("Gets or sets the CornerRadius.")]
        [Category("CALBEREL Additional")]
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }
    }
}

/*
 * Extends the WPF toggle button with extra dependency properties that the class itself never
 * reads: corner radii, highlight border, focus brush, sub content, two icon values, an items
 * source and an extra template brush. These properties matter only where a style or template binds
 * to them. The class also supplies its own UI Automation peer, which builds the name that
 * assistive tools read from a chain of fallbacks. The chain tries, in order, the button's own
 * automation name, the nearest XExpander ancestor's automation name or header text, the base
 * peer's name, string content, and finally a fixed label.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace CALBEREL.XPhone.Controls
{
    [Description("The class XToggleButton represents an extended ToggleButton with additional properties like Icon or CornerRadius.")]
    [Category("CALBEREL Additional")]
    public sealed class XToggleButton : ToggleButton
    {
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(XToggleButton), new PropertyMetadata(new CornerRadius(0.0d)));

        public static readonly DependencyProperty HighlightCornerRadiusProperty = DependencyProperty.Register("HighlightCornerRadius", typeof(CornerRadius), typeof(XToggleButton), new PropertyMetadata(new CornerRadius(0.0d)));

        public static readonly DependencyProperty HighlightBorderThicknessProperty = DependencyProperty.Register("HighlightBorderThickness", typeof(Thickness), typeof(XToggleButton), new PropertyMetadata(new Thickness(0.0d)));

        public static readonly DependencyProperty HighlightBorderBrushProperty = DependencyProperty.Register("HighlightBorderBrush", typeof(System.Windows.Media.Brush), typeof(XToggleButton), new PropertyMetadata(null));

        public static readonly DependencyProperty FocusColorProperty = DependencyProperty.Register("FocusColor", typeof(System.Windows.Media.Brush), typeof(XToggleButton), new PropertyMetadata(null));

        /// <summary>
        /// Uses FrameworkPropertyMetadata with no flags, so SubContent behaves the same as the
        /// PropertyMetadata registrations: no inheritance and no layout invalidation.
        /// </summary>
        public static readonly DependencyProperty SubContentProperty = DependencyProperty.Register("SubContent", typeof(object), typeof(XToggleButton), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(object), typeof(XToggleButton), new PropertyMetadata(null));

        public static readonly DependencyProperty IconCheckedProperty = DependencyProperty.Register("IconChecked", typeof(object), typeof(XToggleButton), new PropertyMetadata(null));

        /// <summary>
        /// ItemsSource is typed object and is only stored; nothing here enumerates it or reacts to
        /// changes in a collection.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(object), typeof(XToggleButton), new PropertyMetadata(null));

        /// <summary>
        /// TemplateBrush1 defaults to null, like the other brush properties.
        /// </summary>
        public static readonly DependencyProperty TemplateBrush1Property = DependencyProperty.Register("TemplateBrush1", typeof(System.Windows.Media.Brush), typeof(XToggleButton), new PropertyMetadata(null));

        static XToggleButton()
        {
            // Switches the default style key to XToggleButton, so WPF looks for a style keyed to
            // this type instead of ToggleButton's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(XToggleButton), new FrameworkPropertyMetadata(typeof(XToggleButton)));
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

        [Description("Gets or sets a sub content.")]
        [Category("CALBEREL Additional")]
        public object SubContent
        {
            get => GetValue(SubContentProperty);
            set => SetValue(SubContentProperty, value);
        }

        [Description("Gets or sets the IconProperty.")]
        [Category("CALBEREL Additional")]
        public object Icon
        {
            get => GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        [Description("Gets or sets the IconCheckedProperty.")]
        [Category("CALBEREL Additional")]
        public object IconChecked
        {
            get => GetValue(IconCheckedProperty);
            set => SetValue(IconCheckedProperty, value);
        }

        [Description("Gets or sets the ItemsSourceProperty.")]
        [Category("CALBEREL Additional")]
        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        [Description("Gets or sets the TemplateBrush1Property.")]
        [Category("CALBEREL Additional")]
        public Brush TemplateBrush1
        {
            get => (Brush)GetValue(TemplateBrush1Property);
            set => SetValue(TemplateBrush1Property, value);
        }

        /// <summary>
        /// Returning the custom peer replaces the standard toggle button peer, so every automation
        /// name query on this control goes through the fallback chain below.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new XToggleButtonAutomationPeer(this);
        }
    }
    /// <summary>
    /// Inherits toggle state reporting from the base toggle button peer and overrides only naming
    /// and tree-view membership.
    /// </summary>
    public class XToggleButtonAutomationPeer : ToggleButtonAutomationPeer
    {
        public XToggleButtonAutomationPeer(XToggleButton owner) : base(owner) { }

        protected override string GetNameCore()
        {
            // 1) если кнопка явно подписана — используем её
            var explicitName = System.Windows.Automation.AutomationProperties.GetName(Owner);
            // IsNullOrWhiteSpace treats a name made only of spaces as missing, so such a name
            // falls through to the next source.
            if (!string.IsNullOrWhiteSpace(explicitName))
                return explicitName;

            // 2) иначе, пытаемся взять имя/хедер у ближайшего XExpander
            var parentExpander = FindParentExpander(Owner);
            // The expander's automation name wins over its header, which is used only when that
            // name is blank. Example: with no automation name and GetHeaderText returning "Calls",
            // the button reports "Calls".
            if (parentExpander != null)
            {
                var exName = System.Windows.Automation.AutomationProperties.GetName(parentExpander);
                if (!string.IsNullOrWhiteSpace(exName))
                    return exName;

                var header = parentExpander.GetHeaderText();
                if (!string.IsNullOrWhiteSpace(header))
                    return header;
            }

            // 3) падение — если Content это строка, возьмём её; иначе дефолт
            var baseName = base.GetNameCore();
            if (!string.IsNullOrWhiteSpace(baseName))
                return baseName;

            // Unlike the checks above, this accepts any non-empty string, so content made of a
            // single space is returned as is.
            if (Owner is ToggleButton tb && tb.Content is string s && s.Length > 0)
                return s;

            // Fixed last resort, so the method never returns null or an empty string.
            return "Toggle Button";
        }

        private static XExpander FindParentExpander(System.Windows.DependencyObject element)
        {
            // Walks up the visual tree one parent at a time and returns the nearest XExpander, so
            // with nested expanders the innermost one wins. It returns null when no XExpander is
            // found, for example when the button is not yet part of a visual tree.
            var current = System.Windows.Media.VisualTreeHelper.GetParent(element);
            while (current != null)
            {
                if (current is XExpander ex)
                    return ex;
                current = System.Windows.Media.VisualTreeHelper.GetParent(current);
            }
            return null;
        }

        protected override bool IsControlElementCore()
        {
            // Both this and the override below return true, so the peer appears in both the
            // control view and the content view of the automation tree.
            return true;
        }

        protected override bool IsContentElementCore()
        {
            return true;
        }

    }
}

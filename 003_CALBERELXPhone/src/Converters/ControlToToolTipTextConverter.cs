namespace CALBEREL.XPhone.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Threading;

    /// <summary>
    /// Represents ControlToToolTipText
    /// </summary>
    public sealed class ControlToToolTipTextConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="a_value">The value produced by the binding source.</param>
        /// <param name="a_targetType">The type of the binding target property.</param>
        /// <param name="a_parameter">The converter parameter to use.</param>
        /// <param name="a_culture">The culture to use in the converter.</param>
        /// <returns>  
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // Only a TextBlock value gets a tooltip; any other value passes through unchanged, so
            // the converter has no effect on other controls.
            var textBlock = a_value as TextBlock;
            if (textBlock != null)
            {
                textBlock.ToolTip = CalculateIsTextTrimmed(textBlock) ? textBlock.Text : null;
                // The handler is added on every conversion and never removed, so a re-evaluated
                // binding attaches it once more; the handler is static, so no converter instance
                // is held.
                textBlock.SizeChanged += OnTextBlockSizeChanged;
            }

            return a_value;
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Measures the full text wrapped to the block's current width and reports it as trimmed
        /// when the wrapped height exceeds the visible height.
        /// </summary>
        private static bool CalculateIsTextTrimmed(TextBlock a_textBlock)
        {
            // PixelsPerDip keeps the measured height in step with the monitor scaling the block is
            // shown on.
            var dpiScale = VisualTreeHelper.GetDpi(a_textBlock);
            var typeface = new Typeface(a_textBlock.FontFamily, a_textBlock.FontStyle, a_textBlock.FontWeight, a_textBlock.FontStretch);
            var formattedText = new FormattedText(
                a_textBlock.Text,
                Thread.CurrentThread.CurrentCulture,
                a_textBlock.FlowDirection,
                typeface,
                a_textBlock.FontSize,
                a_textBlock.Foreground,
                dpiScale.PixelsPerDip)
            {
                MaxTextWidth = a_textBlock.ActualWidth
            };
            // Before layout, ActualWidth and ActualHeight are zero; the size-changed handler
            // recomputes once real sizes arrive.
            return formattedText.Height > a_textBlock.ActualHeight;
        }

        private static void OnTextBlockSizeChanged(object a_sender, SizeChangedEventArgs e)
        {
            var textBlock = a_sender as TextBlock;
            if (textBlock != null)
            {
                textBlock.ToolTip = CalculateIsTextTrimmed(textBlock) ? textBlock.Text : null;
            }
        }
    }
}

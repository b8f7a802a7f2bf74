namespace CALBEREL.XPhone.Converters
{
    using CALBEREL.XPhone.Model;
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;

    /// <summary>
    /// Represents ToastMediaTypeToDrawingBrushConverter converter
    /// </summary>
    public sealed class ToastMediaTypeToDrawingBrushConverter : IValueConverter
    {
        /// <summary>
        /// The resource dictionary
        /// </summary>
        private static ResourceDictionary s_dictionary;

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
            // Only Brush targets bound to an XPCMediaType get a value; anything else stays unset.
            if (a_targetType != typeof(Brush) || !(a_value is XPCMediaType))
            {
                return DependencyProperty.UnsetValue;
            }

            // The icon dictionary is loaded once and shared by all instances; a failed load
            // returns null but is tried again on the next call.
            if (s_dictionary == null)
            {
                s_dictionary = Application.LoadComponent(new Uri("/CALBEREL.XPhone.Styling;component/VectorGraphics/VectorIcons.xaml", UriKind.RelativeOrAbsolute)) as ResourceDictionary;
            }

            if (s_dictionary != null)
            {
                var mediaType = (XPCMediaType)a_value;

                // Keys must exist in VectorIcons.xaml; a missing key or a non-DrawingBrush entry
                // gives null.
                switch (mediaType)
                {
                    case XPCMediaType.AudioFile: return s_dictionary["ToastCallActiveDrawingBrush"] as DrawingBrush;
                    case XPCMediaType.Chat: return s_dictionary["ToastChatDrawingBrush"] as DrawingBrush;
                    case XPCMediaType.Video: return s_dictionary["VideoCallHoverDrawingBrush"] as DrawingBrush;
                    case XPCMediaType.Sharing: return s_dictionary["SharingHoverDrawingBrush"] as DrawingBrush;
                    case XPCMediaType.GroupUser: return s_dictionary["ToastGroupUserDrawingBrush"] as DrawingBrush;
                    // Any media type without its own case, including plain audio calls, uses the
                    // phone-ring icon.
                    default: return s_dictionary["PhoneRingHoverDrawingBrush"] as DrawingBrush;
                }
            }

            return null;
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="a_value">The value that is produced by the binding target.</param>
        /// <param name="a_targetType">The type to convert to.</param>
        /// <param name="a_parameter">The converter parameter to use.</param>
        /// <param name="a_culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}

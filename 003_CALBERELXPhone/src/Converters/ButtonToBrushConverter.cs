/*
 * Looks up a named DrawingBrush in a vector-icon resource dictionary loaded from another assembly
 * and returns that brush's Drawing, so the converter parameter alone picks the icon and the bound
 * value is ignored. The dictionary is held in a static field, loaded on the first conversion and
 * then shared by every instance. Each known parameter string maps to one dictionary key. An
 * unknown parameter, a dictionary that failed to load or an entry that is not a DrawingBrush leads
 * to null.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Konvertiert Text in ein Symbol aus den VectorIcons.xaml
    /// </summary>
    public sealed class ButtonToBrushConverter : IValueConverter
    {
        /// <summary>
        /// Shared by all instances and conversions; it stays null until a load produces a
        /// ResourceDictionary.
        /// </summary>
        private static ResourceDictionary s_dictionary;

        /// <summary>
        /// Konvertiert Werte
        /// </summary>
        /// <param name="a_value">Wird nicht verwendet.</param>
        /// <param name="a_targetType"></param>
        ///<param name="a_parameter">Name des gewünschten Symbols.</param>
        /// <param name="a_culture"></param>
        /// <returns>Ein Element.</returns>
        public object Convert(object a_value, System.Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // Stays null unless a case below finds a DrawingBrush, and in that case the result is
            // null too.
            System.Windows.Media.DrawingBrush drawingBrush = null;

            // Lazy load: the first call pays for parsing the XAML, and later calls reuse the
            // cached dictionary.
            if (s_dictionary == null)
            {
                // LoadComponent with a component URI parses the XAML in the styling assembly; the
                // as-cast yields null if its root is not a ResourceDictionary, and the next call
                // then tries again.
                s_dictionary =
                    System.Windows.Application.LoadComponent(
                        new System.Uri(@"/CALBEREL.XPhone.Styling;component/VectorGraphics/VectorIcons.xaml",
                            System.UriKind.RelativeOrAbsolute)) as ResourceDictionary;
            }

            // Guards against a failed load, so the indexer is never called on a null dictionary.
            if (s_dictionary != null)
            {
                // A parameter that is not a string becomes null and matches no case, so the result
                // is null.
                switch (a_parameter as string)
                {
                    // Most cases read the dictionary key that equals the parameter text.
                    case "EditHoverDrawingBrush":
                        drawingBrush = s_dictionary["EditHoverDrawingBrush"] as System.Windows.Media.DrawingBrush;
                        break;
                    case "EditDrawingBrush":
                        drawingBrush = s_dictionary["EditDrawingBrush"] as System.Windows.Media.DrawingBrush;
                        break;
                    case "PlayVoicemailHoverDrawingBrush":
                        drawingBrush = s_dictionary["PlayVoicemailHoverDrawingBrush"] as System.Windows.Media.DrawingBrush;
                        break;
                    case "DeleteDrawingBrush":
                        drawingBrush = s_dictionary["DeleteDrawingBrush"] as System.Windows.Media.DrawingBrush;
                        break;
                    case "InfoDrawingBrush":
                        drawingBrush = s_dictionary["InfoDrawingBrush"] as System.Windows.Media.DrawingBrush;
                        break;
                    case "NotificationInfoDrawingBrush":
                        drawingBrush = s_dictionary["NotificationInfoDrawingBrush"] as System.Windows.Media.DrawingBrush;
                        break;
                    case "Info2DrawingBrush":
                        drawingBrush = s_dictionary["Info2DrawingBrush"] as System.Windows.Media.DrawingBrush;
                        break;
                    case "FlapDrawingBrush":
                        drawingBrush = s_dictionary["FlapDrawingBrush"] as System.Windows.Media.DrawingBrush;
                        break;
                    // The TeamPanel keys come as plain and hover pairs for the three Lasche
                    // variants: plain, Left and Right.
                    case "TeamPanelOnlyLascheDrawingBrush":
                        drawingBrush = s_dictionary["TeamPanelOnlyLascheDrawingBrush"] as System.Windows.Media.DrawingBrush;
                        break;
                    case "TeamPanelHoverOnlyLascheDrawingBrush":
                        drawingBrush = s_dictionary["TeamPanelHoverOnlyLascheDrawingBrush"] as System.Windows.Media.DrawingBrush;
                        break;
                    case "TeamPanelOnlyLeftLascheDrawingBrush":
                        drawingBrush = s_dictionary["TeamPanelOnlyLeftLascheDrawingBrush"] as System.Windows.Media.DrawingBrush;
                        break;
                    case "TeamPanelHoverOnlyLeftLascheDrawingBrush":
                        drawingBrush = s_dictionary["TeamPanelHoverOnlyLeftLascheDrawingBrush"] as System.Windows.Media.DrawingBrush;
                        break;
                    case "TeamPanelOnlyRightLascheDrawingBrush":
                        drawingBrush = s_dictionary["TeamPanelOnlyRightLascheDrawingBrush"] as System.Windows.Media.DrawingBrush;
                        break;
                    case "TeamPanelHoverOnlyRightLascheDrawingBrush":
                        drawingBrush = s_dictionary["TeamPanelHoverOnlyRightLascheDrawingBrush"] as System.Windows.Media.DrawingBrush;
                        break;
                    case "NewGroupDrawingBrush":
                        drawingBrush = s_dictionary["NewGroupDrawingBrush"] as System.Windows.Media.DrawingBrush;
                        break;
                    case "CopyDrawingBrush":
                        drawingBrush = s_dictionary["CopyDrawingBrush"] as System.Windows.Media.DrawingBrush;
                        break;
                    case "CopyHoverDrawingBrush":
                        drawingBrush = s_dictionary["CopyHoverDrawingBrush"] as System.Windows.Media.DrawingBrush;
                        break;
                    // The audio-sample play names reuse the voicemail play icons, so this key
                    // differs from the parameter text.
                    case "PlayAudioSampleHoverDrawingBrush":
                        drawingBrush = s_dictionary["PlayVoicemailHoverDrawingBrush"] as System.Windows.Media.DrawingBrush;
                        break;
                    case "PlayAudioSampleDrawingBrush":
                        drawingBrush = s_dictionary["PlayVoicemailDrawingBrush"] as System.Windows.Media.DrawingBrush;
                        break;
                    // The audio-sample stop names likewise read the record-stop icons.
                    case "StopAudioSampleHoverDrawingBrush":
                        drawingBrush = s_dictionary["RecordStopHoverDrawingBrush"] as System.Windows.Media.DrawingBrush;
                        break;
                    case "StopAudioSampleDrawingBrush":
                        drawingBrush = s_dictionary["RecordStopDrawingBrush"] as System.Windows.Media.DrawingBrush;
                        break;
                }
            }

            // The result is the Drawing inside the brush, not the brush itself; a null brush gives
            // null through the ?. operator.
            return drawingBrush?.Drawing;
        }

        /// <summary>
        /// Nicht unterstützt
        /// </summary>
        /// <returns>UnsetValue</returns>
        public object ConvertBack(object a_value, System.Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // UnsetValue leaves the binding source unchanged.
            return DependencyProperty.UnsetValue;
        }
    }
}

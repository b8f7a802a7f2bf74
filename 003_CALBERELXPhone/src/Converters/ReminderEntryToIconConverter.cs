using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Converters
{

  /// <summary>
  /// Converts a reminder entry or its expired state into the according reminder icon brush.
  /// </summary>
  public class ReminderEntryToIconConverter : IValueConverter
  {
    #region + Non-Public Constants +

    /// <summary>
    /// Loaded once on first use and then shared by all instances.
    /// </summary>
    private static ResourceDictionary s_vectorIcons;

    #endregion

    #region + Non-Public Methods +

    /// <summary>
    /// If loading yields no dictionary, the field stays null and the load is tried again on the
    /// next call.
    /// </summary>
    private static ResourceDictionary GetVectorIcons() {
      if (s_vectorIcons == null)
      {
        s_vectorIcons = Application.LoadComponent(new Uri("/CALBEREL.XPhone.Styling;component/VectorGraphics/VectorIcons.xaml", UriKind.RelativeOrAbsolute)) as ResourceDictionary;
      }

      return s_vectorIcons;
    }
    #endregion

    #region  IValueConverter Members
    /// <summary>
    /// Converts a reminder entry or a boolean expired state to the associated reminder brush.
    /// </summary>
    /// <param name="a_value">An <see cref="XPReminderEntry"/> or a boolean telling whether the reminder is expired.</param>
    /// <param name="a_targetType">The type of the target value.</param>
    /// <param name="a_parameter">The parameter in the binding.</param>
    /// <param name="a_culture">The current culture information.</param>
    /// <returns>The current converted brush.</returns>
    public Object Convert(Object a_value, Type a_targetType, Object a_parameter, CultureInfo a_culture)
    {
      // Transparent is returned when the icons cannot be loaded, the value has another type, or
      // the key holds no DrawingBrush.
      Brush emptyBrush = Brushes.Transparent;

      var vectorIcons = GetVectorIcons();
      if (vectorIcons != null)
      {
        if (a_value is XPReminderEntry reminder)
        {
          string brushName = GetBrushNameOfReminder(reminder.IsExpired);
          if (!string.IsNullOrEmpty(brushName))
          {
            // A key that exists but holds another brush type gives null here, not transparent.
            emptyBrush = vectorIcons[brushName] as DrawingBrush;
          }
        }
        else if (vectorIcons != null && a_value is bool isExpired)
        {
          string brushName = GetBrushNameOfReminder(isExpired);
          if (!string.IsNullOrEmpty(brushName))
          {
            emptyBrush = vectorIcons[brushName] as DrawingBrush;
          }
        }
      }      

      return emptyBrush;
    }

    /// <summary>
    /// The names must match keys in the VectorIcons dictionary.
    /// </summary>
    private static string GetBrushNameOfReminder(bool a_isExpired)
    {
        return (a_isExpired) ? "ReminderDrawingBrushExpired" : "ReminderDrawingBrush";
    }

    /// <summary>
    /// Converts the value back.
    /// </summary>
    /// <param name="a_value">The value that is produced by the binding target.</param>
    /// <param name="a_targetType">The type to convert to.</param>
    /// <param name="a_parameter">The converter parameter to use.</param>
    /// <param name="a_culture">The culture to use in the converter.</param>
    /// <returns>Nothing.</returns>
    public Object ConvertBack(Object a_value, Type a_targetType, Object a_parameter, CultureInfo a_culture)
    {
      return DependencyProperty.UnsetValue;
    }

    #endregion
  } // class ReminderEntryToIconConverter

} // namespace CALBEREL.XPhone.Converters

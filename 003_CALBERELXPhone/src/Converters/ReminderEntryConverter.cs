using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Converters
{
  /// <summary>
  /// Turns a reminder entry into a single-line text: the contact's name, company and department, or
  /// the description when there is no contact.
  /// </summary>
  public class ReminderEntryConverter : IValueConverter
  {

    #region IValueConverter Members

    public Object Convert(Object a_value, Type a_targetType, Object a_parameter, CultureInfo a_culture)
    {
      var value = a_value as XPReminderEntry;

      // it is not a reminder entry - we just return the value as text
      if (value == null)
        return a_value == null ? null : a_value.ToString();

      // only a description - no contact
      if (string.IsNullOrEmpty(value.ContactDisplayName))
      {
        return RemoveLineBreaks(value.Description);
      }

      // Empty company or department entries are left out, so no empty separators appear, e.g.
      // "Name | Department".
      List<string> list = new();
      list.Add(value.ContactDisplayName);
      if (!string.IsNullOrEmpty(value.ContactCompany))
        list.Add(value.ContactCompany);
      if (!string.IsNullOrEmpty(value.ContactDepartment))
        list.Add(value.ContactDepartment);

      // name + company + department
      return RemoveLineBreaks(string.Join(" | ", list.ToArray()));
    }    

    private string RemoveLineBreaks(string a_input)
    {
      // The first two replacements take literal backslash sequences stored in the text, not real
      // line breaks; real breaks are caught by Environment.NewLine only, so a lone line feed
      // remains. A null input gives null.
      return a_input?.Replace("\\r\\n", " ").Replace("\\n", " ").Replace(Environment.NewLine, " ");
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
      return System.Windows.DependencyProperty.UnsetValue;
    }
    #endregion
  }
}

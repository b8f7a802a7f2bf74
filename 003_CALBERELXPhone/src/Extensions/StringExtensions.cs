using System.Text.RegularExpressions;
using CALBEREL.Atlas;

namespace CALBEREL.XPhone.Extensions {

  /// <summary>
  /// Checks of user input: e-mail addresses and dialable phone numbers.
  /// </summary>
  public static class StringExtensions {
    /// <summary>
    /// A number as typed: an optional leading '+', digits and the separators " ()-/.", at least one digit.
    /// </summary>
    private static readonly Regex s_phoneNumber = new Regex(@"^\s*\+?[0-9 ()\-/.]*[0-9][0-9 ()\-/.]*$", RegexOptions.Compiled);

    public static bool IsValidEmail(this string a_value) {
      return ATValidation.IsValidEmail(a_value);
    }

    public static bool IsValidPhoneNumber(this string a_value) {
      return a_value != null && s_phoneNumber.IsMatch(a_value);
    }

    /// <summary>
    /// A time typed as digits only gets its colon: "9" -> "9:00", "930" -> "9:30", "1030" -> "10:30".
    /// Anything else is returned as it is.
    /// </summary>
    public static string AddColonToTimeString(this string a_value) {
      var digits = a_value?.Trim();
      if (string.IsNullOrEmpty(digits) || digits.Length > 4 || !Regex.IsMatch(digits, "^[0-9]+$"))
        return a_value;
      return digits.Length <= 2 ? digits + ":00" : digits.Insert(digits.Length - 2, ":");
    }

    /// <summary>
    /// A text longer than a_maxLength is cut to a_maxLength characters and gets a_tail appended.
    /// </summary>
    public static string TrimTail(this string a_value, int a_maxLength, string a_tail) {
      return a_value == null || a_value.Length <= a_maxLength ? a_value : a_value.Substring(0, a_maxLength) + a_tail;
    }
  }

}

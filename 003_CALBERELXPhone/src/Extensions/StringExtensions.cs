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
  }

}
